using UnityEngine;

/*	the touch pad that turns the view */
public class touchCntrl : MonoBehaviour {

	public float rotateSpeed = 10f; //look speed
}
