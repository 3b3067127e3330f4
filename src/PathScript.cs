/*
 * Declares an empty script that can be attached to objects but does nothing.
 */
using UnityEngine;

public class PathScript : MonoBehaviour {

}
