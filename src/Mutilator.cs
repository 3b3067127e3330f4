using UnityEngine;
using System.Collections.Generic;

/*	keeps the cover points that zombies have claimed */
public class Mutilator : MonoBehaviour {

	private static Mutilator instance;

	public List<Transform> takenHides = new List<Transform>(); //claimed cover points

	public static Mutilator Instance{
		get{
			// Found lazily and cached; it is null if no Mutilator exists.
			if(instance == null){
				instance = (Mutilator) FindObjectOfType(typeof(Mutilator));
			}
			return instance;
		}
	}
}
