/*
 * Tracks an enemy's health and reacts to hits on tagged body parts. DecreaseHealth scales damage
 * by the part hit, may push the AIScript into escaping or hiding, and plays a short hit reaction
 * on animator layer 1 that also panics the AI or changes its sight range. When health reaches zero
 * it relays the death once, sets Dead and calls OnDied. OnDied stops the AI, switches ToRagdoll
 * on, throws the hit part with impulses and destroys the object after four seconds. OnDisable sets
 * health to 18 and clears the death and headshot flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BPHealthZpmbie : MonoBehaviour	{

	public AudioClip[] goreSplat;
	public AudioClip[] dieGrowl;
	public float sniperForce;
	public GameObject bloodHead;
	public GameObject headGore;
	public Collider headCollider;
	public Transform GUN;
	private AudioSource aSource;
	private bool noHead = false;
	private bool nolHand = false;
	private bool norHand = false;
	private bool nolLeg = false;
	private bool norLeg = false;
	private bool Dead = false;

	/// <summary>
	/// Per-part hit points. Limb hits in DecreaseHealth lower the four limb values; headHP and
	/// chestHP are not changed here.
	/// </summary>
	[HideInInspector] public float headHP = 1f;

	[HideInInspector] public float chestHP = 3f;

	[HideInInspector] public float armLHP = 1f;

	[HideInInspector] public float armRHP = 1f;

	[HideInInspector] public float legRHP = 1f;

	[HideInInspector] public float legLHP = 1f;

	/// <summary>
	/// Total health, lowered by every hit and checked against zero. AdjustHealth adds to it and
	/// OnDisable sets it to 18.
	/// </summary>
	public float health = 3f;

	private AIScript _ai;
	private Animator _animator;
	private Transform _mCam;
	private Transform hips;
	private Transform lsho;
	private SkinnedMeshRenderer swapMat;

	private Vector3 direction;

	private float hitForce = 150f;

	private Rigidbody weapon;

	/// <summary>
	/// Gates TakingHit so a new reaction can't start until BlendHitOut has finished and cleared it.
	/// </summary>
	private bool isTakingHit = false;
	private bool headshot = false;
	private float hitTime;

	private void Start()
	{
		_animator = GetComponent<Animator>();
		noHead = false;
		nolLeg = false;
		nolHand = false;
		norLeg = false;
		norHand = false;
		Dead = false;
		_ai = GetComponent<AIScript>();
		aSource = GetComponent<AudioSource>();
		_mCam = Camera.main.transform;
	}
	/// <summary>
	/// Adds a bonus by kill count: 26 to 44 kills add 3, 45 to 79 add 7, 80 or more add 12, and 25
	/// or fewer add nothing. Each call adds again. Example: kills 45 turns the default health 3
	/// into 10.
	/// </summary>
	public void AdjustHealth (int kills){

		if(kills > 25 && kills < 45){
			health += 3f;
		}else if(kills >= 45 && kills < 80){
			health += 7f;
		}else if(kills >= 80){
			health += 12f;
		}

	}

	void TakingHit()
	{
		// The flag stays set for 0.6 s plus the blend-out time. Random.Range(0, 2) returns 0 or 1,
		// so the AI panics half the time and otherwise adjusts its sight.
		if (!isTakingHit) {
			isTakingHit = true;
			_animator.SetBool ("enemyHit", true);
			StartCoroutine(BlendHitIn());
			Invoke("NotTakingHit", 0.6f);

			if (UnityEngine.Random.Range(0, 2) == 0) {
				_ai.SetPanicSpeed (true);
			} else {
				_ai.AdjustRangeOfSight ();
			}
		}

	}

	/// <summary>
	/// Raises layer 1 weight in steps of 0.1, one every 0.015 s, so the blend-in takes about 0.15
	/// s.
	/// </summary>
	private IEnumerator BlendHitIn ()
	{
		// While we haven't reached our desired layer weight
		float j = 0.0f;
		while (j < 1f)
		{
			j+=0.1f;
			// Set the layer weight to the weight specified
			_animator.SetLayerWeight(1, j);
			// Wait for a short duration and start again
			yield return new WaitForSeconds(0.015f);
		}
	}
	/// <summary>
	/// Mirrors BlendHitIn downward, then clears enemyHit and isTakingHit, which is what lets
	/// TakingHit start another reaction.
	/// </summary>
	private IEnumerator BlendHitOut ()
	{
		// While we haven't reached our desired layer weight
		float j = 1.0f;

		while (j > 0f)
		{
			j-=0.1f;
			// Set the layer weight to the weight specified
			_animator.SetLayerWeight(1, j);

			// Wait for a short duration and start again
			yield return new WaitForSeconds(0.015f);
		}

		_animator.SetBool ("enemyHit", false);
		isTakingHit = false;
	}
	/// <summary>
	/// Reached through Invoke from TakingHit, 0.6 s after the reaction starts.
	/// </summary>
	void NotTakingHit()
	{
		StartCoroutine(BlendHitOut());
	}





	/// <summary>
	/// Same death step as in DecreaseHealth but with no Dead check. Health is raised to 99999 so it
	/// no longer reads as zero or below.
	/// </summary>
	private void IfShouldDie(Transform bpart)
	{
		if(health <= 0f)
		{
			health = 99999f;
			RelayEvents.RelayEnemyDeath(transform);
			Dead = true;
			OnDied(bpart);
		}
	}

	/// <summary>
	/// Acts only while the AI holds a gun. It unparents the gun, gives it a Rigidbody of mass 4 and
	/// a BoxCollider so it falls under physics, and destroys it after 3 s. Marking the AI unarmed
	/// makes a second call do nothing.
	/// </summary>
	void DropGun () {

		if (_ai._gunn != AIScript.curGun.none) {
			GUN.parent = null;
			weapon = GUN.gameObject.AddComponent<Rigidbody> ();
			weapon.mass = 4;
			GUN.gameObject.AddComponent<BoxCollider> ();
			Destroy (GUN.gameObject, 3f);
			_ai._gunn = AIScript.curGun.none;
		}
	}

	/// <summary>
	/// Sets health to 18 rather than the field's initial 3, and re-enables the head collider that a
	/// headshot death turned off.
	/// </summary>
	void OnDisable () {


		health = 18;
		Dead = false;
		headshot = false;
		headCollider.enabled = true;
	}





	/// <summary>
	/// Dispatches on the tag of the hit transform. Tags other than abs, WormHead, armL, armR, legL
	/// and legR only store direction and stop hiding. grenPos and gunForce are not read. direction
	/// is kept for OnDied's impulses.
	/// </summary>
	public void DecreaseHealth(float damage, Transform bpart, Vector3 grenPos,float gunForce, Vector3 dir)
	{
		hitForce = 600f;
		direction = dir;

		// Any hit pulls the AI out of hiding first.
		if (_ai.isHiding) {
			_ai.StopHiding ();
		}



		if (bpart.CompareTag ("abs")) {

			// Body hit takes full damage. Escape happens on a zero roll of Random.Range(0,
			// escapeProb); otherwise hiding is tried on a zero roll of Random.Range(0,
			// hitHideProb).
			health -= damage;
			if (UnityEngine.Random.Range (0, _ai.escapeProb) == 0) {
				_ai.SetEscape ();
			} else if (UnityEngine.Random.Range (0, _ai.hitHideProb) == 0) {
				_ai.LocateHide ();
			}

			// Dead keeps the relay and OnDied to one run. Health is set high so it stays above
			// zero.
			if (health <= 0f && !Dead) {
				health = 9999;
				RelayEvents.RelayEnemyDeath(transform);
				Dead = true;
				OnDied (bpart);
			} else {

				TakingHit ();

			}
		} else if (bpart.CompareTag ("WormHead")) {

			// A head hit deals triple damage. Example: damage 1 takes health 3 to 0.
			health -= damage*3f;
			if (UnityEngine.Random.Range (0, _ai.escapeProb) == 0) {
				_ai.SetEscape ();
			} else if (UnityEngine.Random.Range (0, _ai.hitHideProb) == 0) {
				_ai.LocateHide ();
			}

			if (health <= 0f && !Dead) {
				health = 9999;
				RelayEvents.RelayEnemyDeath(transform);
				Dead = true;
				// headshot makes OnDied spawn gore and makes ToRagdoll swap in the headless mesh.
				headshot = true;
				OnDied (bpart);
			} else {
				
				TakingHit ();
			}
		} else if (bpart.CompareTag ("armL")) {

			// A limb hit deals half damage to health and full damage to the limb. Example: damage 2
			// takes health 3 to 2 and the limb from 1 to -1. Death returns early, so no escape or
			// hide roll follows.
			health -= damage / 2f;
			armLHP -= damage;
			if (health <= 0f && !Dead) {
				health = 9999;
				RelayEvents.RelayEnemyDeath(transform);
				Dead = true;
				OnDied (bpart);
				return;
			} else {
				
				TakingHit ();
			}

			if (UnityEngine.Random.Range (0, _ai.escapeProb) == 0) {
				_ai.SetEscape ();
			} else if (UnityEngine.Random.Range (0, _ai.hitHideProb) == 0) {
				_ai.LocateHide ();
			}
		} else if (bpart.CompareTag ("armR")) {

			// Same as the left arm, for the right arm.
			health -= damage / 2f;
			armRHP -= damage;
			if (health <= 0f && !Dead) {
				health = 9999;
				RelayEvents.RelayEnemyDeath(transform);
				Dead = true;
				OnDied (bpart);
				return;
			} else {
				
				TakingHit ();

			}

			if (UnityEngine.Random.Range (0, _ai.escapeProb) == 0) {
				_ai.SetEscape ();
			} else if (UnityEngine.Random.Range (0, _ai.hitHideProb) == 0) {
				_ai.LocateHide ();
			}
		} else if (bpart.CompareTag ("legL")) {

			health -= damage / 2f;
			legLHP -= damage;
			if (health <= 0f && !Dead) {
				health = 9999;
				RelayEvents.RelayEnemyDeath(transform);
				Dead = true;
				OnDied (bpart);
				return;
			} else {
				
				TakingHit ();

			}

			if (UnityEngine.Random.Range (0, _ai.escapeProb) == 0) {
				_ai.SetEscape ();
			} else if (UnityEngine.Random.Range (0, _ai.hitHideProb) == 0) {
				_ai.LocateHide ();
			}
		} else if (bpart.CompareTag ("legR")) {

			health -= damage / 2f;
			legRHP -= damage;
			if (health <= 0f && !Dead) {
				health = 9999;
				RelayEvents.RelayEnemyDeath(transform);
				Dead = true;
				OnDied (bpart);
				return;
			} else {
				
				TakingHit ();

			}

			if (UnityEngine.Random.Range (0, _ai.escapeProb) == 0) {
				_ai.SetEscape ();
			} else if (UnityEngine.Random.Range (0, _ai.hitHideProb) == 0) {
				_ai.LocateHide ();
			}
		}

	}

	public void OnDied(Transform bpart)
	{
		_ai.OnDestroy2 ();
		GetComponent<ToRagdoll> ().InitiateRagdoll (headshot);

		// The impulses need bpart to have a Rigidbody. InitiateRagdoll runs just before, so the
		// ragdoll bodies are no longer kinematic when the forces apply.
		if (bpart) {

			if (!headshot) {
				aSource.Stop ();
				aSource.PlayOneShot (dieGrowl[UnityEngine.Random.Range(0, dieGrowl.Length)] );
				
				// Example: sniperForce 10 gives an impulse of 10 to 15 along the hit direction,
				// plus 5 to 10 upward.
				bpart.GetComponent<Rigidbody>().AddForce(direction * UnityEngine.Random.Range(sniperForce, sniperForce*1.5f), ForceMode.Impulse);
				bpart.GetComponent<Rigidbody>().AddForce(Vector3.up * UnityEngine.Random.Range(sniperForce/2, sniperForce), ForceMode.Impulse);

			} else {

	

				// Gore and blood spawn at the head's parent, rotated 270 degrees about X. The
				// blood is parented one level higher so it moves with the body. The push is weaker
				// than a body death: with sniperForce 10 it is 1 to 5 along direction and about
				// 3.3 up.
				Instantiate (headGore, bpart.parent.position, bpart.parent.rotation*Quaternion.Euler(270f,0,0));
				GameObject blood = Instantiate (bloodHead, bpart.parent.position, bpart.parent.rotation*Quaternion.Euler(270f,0,0)) as GameObject;
				blood.transform.parent = bpart.parent.parent;
				bpart.GetComponent<Rigidbody>().AddForce(direction * UnityEngine.Random.Range(1f, sniperForce/2), ForceMode.Impulse);
				bpart.GetComponent<Rigidbody>().AddForce(Vector3.up * sniperForce/3, ForceMode.Impulse);

				headCollider.enabled = false;

			}
		}



		Destroy (gameObject, 4f);
	}

	/// <summary>
	/// A timeScale of 0.0001 nearly halts scaled time, including WaitForSeconds in the blend
	/// coroutines.
	/// </summary>
	void Freeze () {

		Time.timeScale = 0.0001f;

	}

	/// <summary>
	/// On each physics step until Time.time passes hitTime, accelerates bpart along direction by
	/// hitForce/80. With the 600 set by DecreaseHealth, that is 7.5.
	/// </summary>
	private IEnumerator ApplyForce(Transform bpart)
	{
		
		Rigidbody rb = bpart.GetComponent<Rigidbody>();
		while(Time.time < hitTime) 
		{
			rb.AddForce(direction * hitForce/80, ForceMode.Acceleration);
			yield return new WaitForFixedUpdate();
		}
	}


	/// <summary>
	/// Returns the object to GameObjectPool instead of destroying it.
	/// </summary>
	private void RecycleEnemy()
	{
		GameObjectPool.Recycle(gameObject);
	}
}
