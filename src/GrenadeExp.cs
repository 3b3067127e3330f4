/*
 * Times a grenade: after the given seconds it spawns an explosion effect, pushes every rigidbody
 * in range, damages colliders on layer 14 and removes itself.
 */
using UnityEngine;

public class GrenadeExp : MonoBehaviour {

	public GameObject explosion;
	public int time = 10;

	public float expRad = 6f;
	public float expPow = 5000;

	// Use this for initialization
	void Start () {
		// Invoke takes seconds and uses scaled time, so a pause slows the fuse.
		Invoke ("Explode", time);
	}

	void Explode () {

		Instantiate (explosion, transform.position, Quaternion.identity);

		Collider[] cols = Physics.OverlapSphere (transform.position, expRad);

		foreach (Collider col in cols) {

			if(col && col.attachedRigidbody!=null){
				// The 0.3 upwards modifier lifts bodies as they are pushed away.
				col.attachedRigidbody.AddExplosionForce (expPow, transform.position, expRad, 0.3f); //upward flight force
				
				if (col.gameObject.layer == 14) {
					// The health script is taken from the collider's root object, so each part of
					// one body takes its own hit.
					col.transform.root.gameObject.GetComponent<BPHealthZpmbie> ().DecreaseHealth (3,col.transform, transform.position, 400, transform.position);
				}
			}


		}
			Destroy (gameObject);

	}
}
