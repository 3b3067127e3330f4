using UnityEngine;
using System.Collections.Generic;

/*	lists the player and the civilians that zombies can hunt */
public class CivilianMngr : MonoBehaviour {

	private static CivilianMngr instance;

	public List<GameObject> _targets = new List<GameObject>(); //the player and the civilians

	public static CivilianMngr Instance{
		get{
			// Found lazily and cached; it is null if no CivilianMngr exists.
			if(instance == null){
				instance = (CivilianMngr) FindObjectOfType(typeof(CivilianMngr));
			}
			return instance;
		}
	}
}
