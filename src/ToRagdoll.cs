/*
 * Switches a character between animation and ragdoll physics. Awake makes every child Rigidbody
 * kinematic. InitiateRagdoll disables the CharacterController and Animator and lets the bodies
 * simulate, swapping in the headless mesh on a headshot. OnDisable reverses these steps.
 */
using UnityEngine;

public class ToRagdoll : MonoBehaviour {

	public SkinnedMeshRenderer origMesh;
	public SkinnedMeshRenderer headless;
	public SkinnedMeshRenderer swapMesh;
	public GameObject eyes;
	Rigidbody neckRb;
	Rigidbody hipRb;
	Rigidbody rb1;
	Rigidbody rb2;
	CharacterJoint cj;
	bool hShot = false;

	Rigidbody[] rBodies;
	CharacterJoint[] joints;
	CharacterController cc;
	Animator _anim;
	AIScript aiScript;
	AudioSource aSource;

	void Awake()
	{
		rBodies = GetComponentsInChildren<Rigidbody>();
		joints = GetComponentsInChildren<CharacterJoint>();
		cc = GetComponent<CharacterController>();
		_anim = GetComponent<Animator>();
		aiScript = GetComponent<AIScript>();
		aSource = GetComponent<AudioSource>();
		
		for(int i = 0; i < rBodies.Length; i++)
		{
			// Kinematic bodies follow the animation until InitiateRagdoll releases them. Drag of
			// 0.5 damps the later fall.
			rBodies[i].isKinematic = true;
			rBodies[i].drag =0.5f;
			rBodies[i].angularDrag =0.5f;
		}

		for (int i = 0; i < joints.Length; i++) {
			joints[i].enableProjection = true;
		}

		
	}

	void OnDisable()
	{
		for(int i = 0; i < rBodies.Length; i++)
		{
			rBodies[i].isKinematic = true;
		}

		if (hShot) {
			if (eyes) {
				eyes.SetActive (true);
			}
			// InitiateRagdoll overwrote swapMesh's shared mesh, so it is restored from origMesh.
			swapMesh.sharedMesh = origMesh.sharedMesh;
		}

		cc.enabled = true;
		aiScript.enabled = true;
		_anim.enabled = true;

		hShot = false;
	}


	public void InitiateRagdoll (bool headshot) {



		hShot = headshot;

		if (hShot) {
			if (eyes) {
				eyes.SetActive (false);
			}
			swapMesh.sharedMesh = headless.sharedMesh;
		}
		cc.enabled = false;
		_anim.enabled = false;
		for(int i = 0; i < rBodies.Length; i++)
		{
			rBodies[i].isKinematic = false;
		}


	}

}
