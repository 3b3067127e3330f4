/*
 * Runs an enemy agent as a timer-driven state machine. Update moves the CharacterController
 * forward at speed every frame and turns it toward moveTarget. Update2, invoked every 0.35 s,
 * calls whichever state method delFunc holds, and states hand over by reassigning delFunc.
 * Repeating invokes refresh line of sight (gotVisual), target distance and target choice, while
 * the UpdateTrack coroutine replans an A* path every 0.5 s into _waypoints, with coroutineRunning
 * marking that it runs. Start must run before OnCreate, which uses the health component Start
 * fetches; OnDestroy2 cancels every timer and coroutine and frees the agent's claim on a shared
 * hide point.
 */
using UnityEngine;
using RootMotion.FinalIK;
using Lean;
using System.Collections;
using System.Collections.Generic;

public class AIScript : MonoBehaviour
{
	
	#region variables
	/// <summary>
	/// Animator bool names for the two melee attacks; Charge picks either at even odds, while Crawl
	/// always uses ATTACK_BIT_PARAM.
	/// </summary>
	private const string ATTACK_HAND_PARAM = "hitHand";
	private const string ATTACK_BIT_PARAM = "Hit";
	[HideInInspector]
	public GameObject _target;
	
	[HideInInspector]
	public AudioClip pistolFire;
	
	[HideInInspector]
	public AudioClip m60Fire;
	
	
	
	public ParticleSystem muzzleFireM60;
	
	private delegate void DelFunc();
	
	/// <summary>
	/// Current state method, run by Update2 every 0.35 s. Null pauses the state machine, as
	/// SetShoot does until Firing ends with SetCharge.
	/// </summary>
	private DelFunc delFunc;
	
	protected delegate IEnumerator DelEnum();
	
	
	
	[HideInInspector]
	public GameObject[] WPHides;
	
	[HideInInspector]
	public GameObject[] WPEscapes;
	
	
	/// <summary>
	/// Cached waits reused at every yield of their coroutines instead of allocating one per step.
	/// </summary>
	YieldInstruction astarWait = new WaitForSeconds(0.5f);
	
	YieldInstruction adjCrawlWait = new WaitForSeconds(0.07f);
	
	YieldInstruction lerpShotMoveWait = new WaitForSeconds(0.03f);
	
	YieldInstruction m60FireWait = new WaitForSeconds(0.2f);
	
	
	private bool coroutineOn;
	
	/// <summary>
	/// Compared with targetDist, which is a squared distance, so the 950 to 3999 that OnCreate
	/// rolls means about 31 to 63 units.
	/// </summary>
	public float rangeOfSight = 9999999f;

	public float attackRange = 2f;

	/// <summary>
	/// Also compared with the squared targetDist: 18 arms shooting only beyond about 4.2 units.
	/// </summary>
	public int shootDist = 18;

	private GameObject[] _targets;

	/// <summary>
	/// While true, ScanTargets keeps the current target and only refreshes targetDist.
	/// </summary>
	private bool targetLocked;
	
	/// <summary>
	/// Squared distance to _targetTrans; no square root is taken.
	/// </summary>
	private float targetDist;
	
	public Transform _targetTrans;

	public float setspeed;
	protected string panicPath = "panicpath";

	private Transform _zombiwp;

	private Astar_algorithm _astar;

	public List<Transform> _waypoints;

	/// <summary>
	/// Position in _waypoints; UpdateTrack resets it to 0 at every replan, so progress restarts
	/// from the new path's first point.
	/// </summary>
	private int indx;

	
	
	public enum curGun
	{
		shotGun,
		m60,
		pistol,
		grenade,
		none
	}
	
	public curGun _gunn = curGun.none;

	/// <summary>
	/// True while UpdateTrack runs. Every StopAllCoroutines here is paired with clearing it,
	/// otherwise the states, which only start tracking when it is false, would never track again.
	/// </summary>
	private bool coroutineRunning;

	protected string strTag = "Path1";

	public LayerMask lmask;

	public float speed = 0.5f;

	public float maxRotSpeed = 2000f;

	public float minTime = 0.01f;

	/// <summary>
	/// Arrival radius. Walk and GoingtoWP compare true distance against it, while Hide compares a
	/// squared distance.
	/// </summary>
	public float range = 0.7f;

	
	
	
	private bool visualLeft;
	
	private bool visualRight;

	
	public Transform shotLine;
	
	public GameObject bulTrail;
	
	public bool startShooting = true;
	
	
	
	/// <summary>
	/// Speed saved before it is zeroed or changed for attacking, hiding, shooting or crawling, and
	/// restored on exit.
	/// </summary>
	private float oldSpeed;
	
	private float oldAnimSpeed;
	
	private float firingSpeed;
	
	

	private AudioSource aSource;

	public Transform _gun;

	private float timeDelay;
	
	public Transform curHideWP;
	
	private bool goingHide;
	/// <summary>
	/// LookForHide tries LocateHide with odds of 1 in hideProb every 2 s; 4 gives 1 in 4, and 0 or
	/// 1 makes every tick try.
	/// </summary>
	public int hideProb;
	public int hitHideProb;
	public int escapeProb;
	
	public Transform escLoc;

	private Transform lastHide;

	private bool gotVisual;

	private Transform visTarget;

	public LayerMask groundMask;

	private bool isFiring;
	
	
	private int hitState;
	
	private GameObject bulObj;
	
	/// <summary>
	/// Only its y is ever set; SetCrawl uses it to rebuild a rotation that keeps yaw and zeroes
	/// pitch and roll.
	/// </summary>
	private Vector3 zeroVec;
	
	public AudioClip growl;
	
	#endregion
	#region setup
	
	#region Variables
	protected List<Transform> waypoint;
	protected List<Transform> waypointPanic;

	protected GameObject[] zombiWP;

	protected Transform _player;

	protected Transform _transform;

	protected CharacterController _controller;

	public Animator _animator;

	protected Vector3 moveDirection;

	protected float velocity;

	protected int index;

	protected PathScript _pathScript;
	#endregion
	#region essential function
	private Transform moveTarget;
	/// <summary>
	/// Caches the Animator and Transform that the other methods use.
	/// </summary>
	void Awake()
	{
		_animator = GetComponent<Animator>();
		
		_transform = GetComponent<Transform>();
	}

	private bool runUpdate;
	
	#region Start
	/// <summary>
	/// Wires up the timers: growl every 10 to 19 s (integer Range, fixed once per agent), sight
	/// every 0.2 s, state tick every 0.35 s, player check every 0.5 s, retargeting and hide search
	/// every 2 s. A GameObject named Player must exist, since GetComponent is called directly on
	/// the Find result.
	/// </summary>
	void Start()
	{
		_target = null;
		aSource = GetComponent<AudioSource>();
		_player = GameObject.Find("Player").GetComponent<Transform>();
		
		bpzombie = GetComponent<BPHealthZpmbie>();
		
		startShooting = true;
		
		_astar = GetComponent<Astar_algorithm>();

		targetLocked = false;
		InvokeRepeating("PlayGrowl", 1f, Random.Range(10, 20));
		InvokeRepeating("IsVisual", 0.2f, 0.2f);
		InvokeRepeating("Update2", 0f, 0.35f);
		InvokeRepeating("CheckPlayer", 0.5f, 0.5f);
		InvokeRepeating("ChangeTargets", 2f, 2f);
		InvokeRepeating("LookForHide", 2f, 2f);
		
		delFunc = Idle;
		
		coroutineRunning = false;
		
		// Starts true; ScanTargets at the end of Start recomputes it through IsVisual when it
		// finds a target.
		gotVisual = true;
		firingSpeed = 0f;
		

		_animator.SetFloat("runType", Random.Range(0f, 1f));
		
		_animator.SetFloat("speed", Random.Range(0f, 2f));
		
		zeroVec = Vector3.zero;
		
		_controller = GetComponent<CharacterController>();
		
		zombiWP = null;

		oldSpeed = speed;
		
		// Wander destinations that Idle picks from at random.
		nodes = GameObject.FindGameObjectsWithTag("node");
		bipedIK = GetComponent<BipedIK>();
		ScanTargets();
	
	}
	
	/// <summary>
	/// Shuts the agent down in place: stops timers and coroutines, clears the state, disables IK
	/// and this component, and drops its hide point from the shared takenHides list so LocateHide
	/// in other agents can claim it again.
	/// </summary>
	public void OnDestroy2()
	{
		CancelInvoke();
		speed = 0f;		
		delFunc = null;
		if(bipedIK) bipedIK.enabled = false;
		StopAllCoroutines();
		
		coroutineRunning = false;
		speed = 0;
		_waypoints = null;
        gotVisual = false;
		followingPlayer = false;
        panicSpeed = false;
        
		enabled = false;
		
		if(curHideWP != null)
		Mutilator.Instance.takenHides.Remove(curHideWP);
        
	}
	
	/// <summary>
	/// Per-spawn setup. panicSpeedBoost must be rolled before FollowPlayer(true), which adds it to
	/// speed. Random.Range(0, attackProba) == 1 starts following with odds 1 in attackProba, e.g. 1
	/// in 5 for 5; values of 1 or less never follow.
	/// </summary>
	public void OnCreate(float animspd, float speedMov, float speedFire, int attackProba, int kills)
	{
		bpzombie.AdjustHealth(kills);
		_animator.SetFloat("runType", Random.Range(0f, 1f));
		speed = speedMov;
		oldSpeed = speed;
		_animator.SetFloat("speed", speed);
		
		panicSpeedBoost = Random.Range(1f, 1.7f);
		
		// Turn rate tracks move speed: speed 1.5 gives 180 degrees per second.
		maxRotSpeed = speed * 120f;
		rangeOfSight = Random.Range(950, 4000);
		
		delFunc = Idle;
		
		if(Random.Range(0, attackProba) == 1)
		{
			FollowPlayer(true);
		}
		
	} 
	#endregion
	/// <summary>
	/// Advances index cyclically: with 3 waypoints it goes 1, 2, 0.
	/// </summary>
	protected void NextIndex(List<Transform> wayp)
	{
		if (++index == wayp.Count)
		{
			index = 0;
		}
	}
	

	
	/// <summary>
	/// Moves along the current facing; direction comes only from LookTarget turning the body.
	/// </summary>
	void Move(Transform target)
	{
		_controller.SimpleMove(_transform.forward * speed);
	}
	
	/// <summary>
	/// Turns only around the vertical axis, damped by SmoothDampAngle through the shared velocity
	/// field; pitch and roll are kept, which preserves AdjustCrawl's tilt. Null leaves the rotation
	/// unchanged.
	/// </summary>
	void LookTarget(Transform trans)
	{
		if(trans != null)
		{
			Vector3 targetRot = Quaternion.LookRotation(trans.position - _transform.position).eulerAngles;
			Vector3 myRotVar = _transform.rotation.eulerAngles;
			_transform.rotation = Quaternion.Euler(myRotVar.x, Mathf.SmoothDampAngle(myRotVar.y, targetRot.y,
			                                                                         ref velocity, minTime, maxRotSpeed), myRotVar.z);
		}
	}
	
	
	/// <summary>
	/// Runs every frame regardless of state: speed 0 halts movement, and SimpleMove still applies
	/// gravity.
	/// </summary>
	void Update()
	{
		
		_controller.SimpleMove(_transform.forward * speed);
		LookTarget(moveTarget);
	
	}
	
	
	private void Update2()
	{
		if(delFunc != null)
		{
			delFunc();
		}
	}
	
	bool followingPlayer;
	
	/// <summary>
	/// Idempotent through followingPlayer, so the panic boost is added or removed once. Following
	/// raises rangeOfSight to 999999 squared units (about 1000 units); stopping rolls a new 950 to
	/// 3999.
	/// </summary>
	public void FollowPlayer(bool follow)
	{
		if(follow && !followingPlayer)
		{
			followingPlayer = true;
			SetPanicSpeed(true);
			rangeOfSight = 999999f;
		}
		
		else if(!follow && followingPlayer)
		{
			followingPlayer = false;
			SetPanicSpeed(false);
			rangeOfSight = Random.Range(950, 4000);
		}

	}
	
	bool panicSpeed;
	float panicSpeedBoost;
	
	/// <summary>
	/// panicSpeedBoost is added and later subtracted as a pair; the panicSpeed flag keeps the boost
	/// from being applied twice. Rotation speed is tied to movement speed at 120 degrees per second
	/// per unit.
	/// </summary>
	public void SetPanicSpeed(bool set)
	{
		if(set && !panicSpeed)// setting panic
		{
			speed += panicSpeedBoost;
			maxRotSpeed = speed * 120f;
			_animator.SetFloat("speed", speed);
			panicSpeed = true;
		}
		else if(!set && panicSpeed)
		{
			speed -= panicSpeedBoost;
			maxRotSpeed = speed * 120f;
			_animator.SetFloat("speed", speed);
			panicSpeed = false;
		}
	}
	
	/// <summary>
	/// 50000 squared units is about 224 units.
	/// </summary>
	public void AdjustRangeOfSight()
	{
		rangeOfSight = 50000f;
	}
	
	#region Delegated functions
	
	/// <summary>
	/// A visible target drops any path and charges. Otherwise, with a target and no tracker
	/// running, it paths to the target when following, or picks a wander node; once a path has
	/// waypoints it switches to Walk.
	/// </summary>
	void Idle()
	{
		if(gotVisual) 
		{
			
			StopAllCoroutines();
			coroutineRunning = false;
			_animator.SetBool("Idle", false);
			FollowPlayer(true);
			SetCharge();
			return;
		}
		
		else if(!coroutineRunning && _target)
		{
			if(followingPlayer)
			{
				StartCoroutine(UpdateTrack(_targetTrans));
			}
			
			else
			{
				
				int nodeIndex;
				// Rerolls up to 100 times to avoid repeating the last node; the length check keeps
				// a single node from forcing every reroll. lastWPint starts at 9999, so the first
				// pick never matches.
				int breaker = 0;
				do
				{
					nodeIndex = Random.Range(0, nodes.Length);
					breaker++;
					if(breaker > 99) break;
				} while(nodeIndex == lastWPint && nodes.Length > 1);
				lastWPint = nodeIndex;
				
				
				
				lastWP = nodes[nodeIndex];
				
				// Nothing blocks the line from the node to a point 1 unit above the agent, so it
				// walks straight there in GoingtoWP without A*.
				if(!Physics.Linecast(lastWP.transform.position, _transform.position + Vector3.up, lmask.value))
				{
					_animator.SetBool("Idle", false);
					_animator.SetBool("Moving", true);
					moveTarget = lastWP.transform;
					delFunc = GoingtoWP;
					return;
				}
				// Blocked: starts pathing toward a node drawn again at random, independent of
				// nodeIndex.
				StartCoroutine(UpdateTrack(nodes[Random.Range(0, nodes.Length)].transform));
			}
			
			
		}
		
		if(_waypoints != null && indx < _waypoints.Count)
		{
			_animator.SetBool("Idle", false);
			_animator.SetBool("Moving", true);
			delFunc = Walk;
		}
	}
	
	/// <summary>
	/// Follows the A* waypoints, restarting the tracker when none runs. A visible target switches
	/// to Charge, a wander node that becomes directly reachable switches to GoingtoWP, and running
	/// past the last waypoint stops following and returns to Idle.
	/// </summary>
	void Walk()
	{
		if(_target == null)
		{
			SetIdle();
			return;
		}
		
		if(!coroutineRunning && followingPlayer)
		{
			StartCoroutine(UpdateTrack(_targetTrans));
		}
		
		else if(!coroutineRunning && !followingPlayer && lastWP) StartCoroutine(UpdateTrack(lastWP.transform));
		
		
		
		if(gotVisual)
		{
			StopAllCoroutines();
			coroutineRunning = false;
			FollowPlayer(true);
			SetCharge();
			return;
		}
		
		else if(_waypoints != null && indx < _waypoints.Count)
		{
			if(!followingPlayer && !Physics.Linecast(lastWP.transform.position, _transform.position + Vector3.up, lmask.value))
			{
				
				moveTarget = lastWP.transform;
				StopAllCoroutines();
				coroutineRunning = false;
				delFunc = GoingtoWP;
				return;
			}
				
			// A true distance below range, e.g. 0.6 < 0.7, moves on to the next waypoint; after
			// the last one indx equals Count and the next tick takes the else branch.
			if(Vector3.Distance(_transform.position, moveTarget.position) < range)
			{
				if(++indx < _waypoints.Count)
				moveTarget = _waypoints[indx];
			}
		}
		
		
		else
		{
			StopAllCoroutines();
			coroutineRunning = false;
			
			if(followingPlayer) FollowPlayer(false);
			
			
			
			SetIdle();
		}
	}
	
	/// <summary>
	/// Straight-line walk to lastWP. Seeing the target sets Charge without returning, so the
	/// arrival and line checks below can still replace it in the same tick. A blocked line hands
	/// over to Walk, which paths around.
	/// </summary>
	void GoingtoWP()
	{
		if(gotVisual)
		{
			FollowPlayer(true);
			SetCharge();
		}
		
		if(Vector3.Distance(_transform.position, moveTarget.position) < range)
		{
			SetIdle();
		}
		if(Physics.Linecast(lastWP.transform.position, _transform.position + Vector3.up, lmask.value))
		{
			delFunc = Walk;
		}
	}
	
	
	
	/// <summary>
	/// IsVisual checks the escape point here because SetEscape made it visTarget. Out of sight it
	/// steps along the A* path to escLoc; in sight it heads straight there, and within a squared
	/// distance of 2 (about 1.41 units) it relays EnemyEscaped and destroys the GameObject.
	/// </summary>
	void Escape()
	{
		if(!gotVisual)
		{
			if(!coroutineRunning) StartCoroutine(UpdateTrack(escLoc));
			if(_waypoints != null && indx < _waypoints.Count)
			{
				Move(_waypoints[indx]);
				LookTarget(_waypoints[indx]);
			
				if(Vector3.Distance(_transform.position, _waypoints[indx].position) < range)
				{
					indx++;
				}
			}
		}
		else
		{
			moveTarget = escLoc;
			Move(escLoc);
			
			if(coroutineRunning)
			{
				StopAllCoroutines();
				coroutineRunning = false;
			}
			
			LookTarget(escLoc);
			if((escLoc.position - _transform.position).sqrMagnitude < 2f)
			{
				RelayEvents.RelayThisEvent(RelayEvents.CurrentEvent.EnemyEscaped, 0);
				
				Destroy(this.gameObject);
			}
		}
		
		
		
	}
	
	/// <summary>
	/// Replans every 0.5 s while tgt exists, pointing moveTarget at the new path's first point. A
	/// destroyed tgt ends the loop but leaves coroutineRunning true until a state clears it.
	/// </summary>
	IEnumerator UpdateTrack(Transform tgt)
	{
		coroutineRunning = true;
		
		while(tgt)
		{
			_waypoints = _astar.ExecuteAstar(tgt);
			indx = 0;
			
			if(_waypoints != null) moveTarget = _waypoints[0];
			
				
			yield return astarWait;	
		}
	}
	
	/// <summary>
	/// A visible target beyond shootDist, with a gun, schedules SetShoot 3 to 6 s later (integer
	/// Range); startShooting false blocks rescheduling until SetCharge or SetShoot sets it again.
	/// Inside attackRange it freezes movement, saving speed in oldSpeed, and picks the bite or hand
	/// attack at even odds.
	/// </summary>
	void Charge()
	{
		if(_target == null)
		{
			SetIdle();
			return;
		}
		
		if(!gotVisual)
		{
			delFunc = Walk;
			return;
		}
		
		else if(_gunn != curGun.none && (startShooting == true)&& targetDist > shootDist)
		{
			
			Invoke("SetShoot", Random.Range(3, 7));
			
			startShooting = false;
		}
		
		if(targetDist < attackRange)
		{
			
			timeDelay = 0f;
			
			delFunc = Attack;
			
			if(Random.Range(0, 2) == 0)
			{
				attackType = ATTACK_BIT_PARAM;
			}
			
			else
			{
				attackType = ATTACK_HAND_PARAM;
			}
			
			_animator.SetBool(attackType, true);
			
			oldSpeed = speed;
			
			speed = 0f;
		}
	}
	
	string attackType;
	
	/// <summary>
	/// Leaves only when the target is more than 0.5 beyond attackRange, so small changes at the
	/// edge don't flip between Charge and Attack each tick. Returns to Crawl if the crawling bool
	/// is set, else Charge, restoring speed.
	/// </summary>
	void Attack()
	{
		if(_target == null)
		{
			speed = oldSpeed;
			_animator.SetBool(attackType, false);
			SetIdle();
			return;
		}
		
		if(targetDist> attackRange + 0.5f)
		{
			if(_animator.GetBool("crawling"))
			{
				delFunc = Crawl;
				}
				
			else
			{
				delFunc = Charge;
			}
			_animator.SetBool(attackType, false);
			speed = oldSpeed;
				
		}
	}
	
	/// <summary>
	/// Holds still while the target is out of sight and resumes at oldSpeed when it is seen; only
	/// the bite attack is used.
	/// </summary>
	void Crawl()
	{
		if(!gotVisual)
		{
			speed = 0f;
		}
		
		else if(speed == 0f) speed = oldSpeed;
		
		
		if(targetDist < attackRange)
		{
			timeDelay = 0f;
			delFunc = Attack;
			attackType = ATTACK_BIT_PARAM;
			_animator.SetBool(attackType, true);
		}

		
	}
	#endregion
	

	
	/// <summary>
	/// Resets to wandering: unlocks the target so ScanTargets can choose again, clears steering and
	/// stops tracking.
	/// </summary>
	public void SetIdle()
	{
		targetLocked = false;
		delFunc = Idle;
		moveTarget = null;
		StopAllCoroutines();
		coroutineRunning = false;
	}
	
	/// <summary>
	/// Re-arms startShooting so Charge can schedule a new SetShoot, and points both sight and
	/// steering at the current target.
	/// </summary>
	public void SetCharge()
	{
		
		_animator.SetBool("Moving", true);
		delFunc = Charge;
		timeDelay = 0f;
		
		startShooting = true;
		
		visTarget = _targetTrans;
		moveTarget = _targetTrans;
	}
	
	/// <summary>
	/// Guarded by the Crawl bool so speed is halved only once, e.g. 2 becomes 1 with a 90 degrees
	/// per second turn rate. ExitShooting runs first so speed is back from oldSpeed before halving;
	/// StopAllCoroutines also ends any firing or speed ramp, and rotation is reset to yaw only
	/// before AdjustCrawl starts tilting.
	/// </summary>
	public void SetCrawl()
	{
		if(!_animator.GetBool("Crawl"))
		{
			if(isFiring) ExitShooting();
			
			StopAllCoroutines();
			coroutineRunning = false;
			StartCoroutine(AdjustCrawl());
			delFunc = Crawl;
			visTarget = _targetTrans;
			moveTarget = _targetTrans;
			zeroVec.y = _transform.rotation.eulerAngles.y;
			_transform.rotation = Quaternion.Euler(zeroVec);
			
			if(delFunc != Escape)
			{
				speed = speed / 2f;
				oldSpeed = speed;
				maxRotSpeed = speed * 90f;
				_animator.SetBool("Crawl", true);
			}
			else{
				_animator.SetBool("Crawl", true);
			}
		}
		
		
	}
	
	/// <summary>
	/// Every 0.07 s casts down onto groundMask and slerps halfway toward a rotation aligning up
	/// with the surface normal while keeping yaw; runs until StopAllCoroutines.
	/// </summary>
	IEnumerator AdjustCrawl()
	{
        RaycastHit hit;
        while(true)
        {
            if (Physics.Raycast(_transform.position, -Vector3.up, out hit, Mathf.Infinity, groundMask))
            {
                Quaternion surf = Quaternion.FromToRotation(Vector3.up, hit.normal);
                Quaternion newRot = surf * Quaternion.AngleAxis(transform.rotation.eulerAngles.y, Vector3.up);
                _transform.rotation = Quaternion.Slerp(transform.rotation, newRot, 0.5f);
            }
            
            yield return adjCrawlWait;
            
        }
	}
	
	public void SetCrawling()
	{
		_animator.SetBool("crawling", true);
	}
	
	/// <summary>
	/// Runs through Invoke, so it acts only if the agent is still charging with a gun. delFunc
	/// becomes null, freezing the state machine while Firing runs, and speed drops to firingSpeed,
	/// which Start sets to 0.
	/// </summary>
	public void SetShoot()
	{
		if(delFunc == Charge && _gunn != curGun.none)
		{
			
			timeDelay = 0f;
			
			oldSpeed = speed;
			
			speed = firingSpeed;
			
			oldAnimSpeed = _animator.GetFloat("speed");
			
			StartCoroutine("LerpShooting");
			
			delFunc = null;
			
			startShooting = true;
			
			StartCoroutine(Firing());
			
			if(_gunn == curGun.pistol) _animator.SetBool("pistolShoot", true);
			
			if(_gunn == curGun.m60) _animator.SetBool("m60Shoot", true);
			
			isFiring = true;
			
		}
	}
	
	
	
	/// <summary>
	/// Ramps animator speed down in 40 steps, one every 0.03 s, about 1.2 s: from 2 to 0 each step
	/// is 0.05. The final SetFloat sets the exact end value after float steps overshoot.
	/// </summary>
	IEnumerator LerpShooting()
	{
		
		float fireAnimSpd;
		
		if(firingSpeed == 0f) fireAnimSpd = 0f;
		
		else fireAnimSpd = firingSpeed + 0.5f;
		
		float tempAnimSpd = oldAnimSpeed;
		
		float spdLerpChange = (oldAnimSpeed - fireAnimSpd) / 40f;
		
		while(tempAnimSpd > fireAnimSpd)
		{
			
			tempAnimSpd -= spdLerpChange;
			
			_animator.SetFloat("speed", tempAnimSpd);
			
			yield return lerpShotMoveWait;
		}
		
		_animator.SetFloat("speed", fireAnimSpd);
	}
	
	/// <summary>
	/// Mirror of LerpShooting, ramping from the firing value back up to oldAnimSpeed over the same
	/// 40 steps.
	/// </summary>
	IEnumerator LerpMoving()
	{
		
		float fireAnimSpd;
		
		if(firingSpeed == 0f) fireAnimSpd = 0f;
		
		else fireAnimSpd = firingSpeed + 0.5f;
		
		float tempAnimSpd = fireAnimSpd;
		
		float spdLerpChange = (oldAnimSpeed - fireAnimSpd) / 40f;
		
		while(tempAnimSpd < oldAnimSpeed)
		{
			
			tempAnimSpd += spdLerpChange; 
			
			_animator.SetFloat("speed", tempAnimSpd);
			
			yield return lerpShotMoveWait;
		}
		
		_animator.SetFloat("speed", oldAnimSpeed);
	}
	
	/// <summary>
	/// After a 2 s wind-up, fires for 4 to 6 s (integer Range) or until the gun is lost or the
	/// target destroyed. Pistol aims shotLine once and shoots every 1 to 2 s; m60 keeps shotLine's
	/// current aim and shoots every 0.2 s, about 20 to 30 shots. Other gun values go straight to
	/// ExitShooting, LerpMoving and SetCharge, which restart the state machine.
	/// </summary>
	IEnumerator Firing()
	{
		switch(_gunn)
		{
			case curGun.pistol:
				yield return new WaitForSeconds(2f);

				float pistolStopTime = Time.time + Random.Range(4, 7);
				shotLine.LookAt(_targetTrans);
				while(Time.time < pistolStopTime && _gunn != curGun.none && _targetTrans)
				{
					aSource.PlayOneShot(pistolFire);
					muzzleFireM60.Play();
					bulObj = LeanPool.Spawn(bulTrail);
					bulObj.transform.rotation = shotLine.rotation;
					bulObj.transform.position = shotLine.position;
					RaycastHit hit;
					if(Physics.Raycast(shotLine.position, shotLine.forward, out hit))
					{
						Vector3 hitVec = Vector3.zero;
						hitVec.z = hit.distance;
						bulObj.GetComponent<LineRenderer>().SetPosition(1, hitVec);
						// Layer 9 hits take 2 damage through PlayerManager; layer 14 hits take 3
						// through the BPHealthZpmbie on the hit object's root.
						if(hit.collider.gameObject.layer == 9)
						{
							hit.collider.gameObject.GetComponent<PlayerManager>().InjectDamage(2);
						}
						
						else if(hit.collider.gameObject.layer == 14)
						{
							hit.transform.root.gameObject.GetComponent<BPHealthZpmbie>().DecreaseHealth(3f, hit.collider.transform, Vector3.zero, 200f, shotLine.forward);
						}
						
				}
					
					yield return new WaitForSeconds(Random.Range(1f, 2f));
				}
				break;

			case curGun.m60:
				yield return new WaitForSeconds(2f);

				float m60StopTime = Time.time + Random.Range(4, 7);
				while(Time.time < m60StopTime && _gunn != curGun.none && _targetTrans)
				{
					aSource.PlayOneShot(m60Fire);
					muzzleFireM60.Play();
					bulObj = LeanPool.Spawn(bulTrail);
					bulObj.transform.rotation = shotLine.rotation;
					bulObj.transform.position = shotLine.position;
					RaycastHit hit;
					if(Physics.Raycast(shotLine.position, shotLine.forward, out hit))
					{
						Vector3 hitVec = Vector3.zero;
						hitVec.z = hit.distance;
						bulObj.GetComponent<LineRenderer>().SetPosition(1, hitVec);
						if(hit.collider.gameObject.layer == 9)
						{
							hit.collider.gameObject.GetComponent<PlayerManager>().InjectDamage(2);
						}
						
						else if(hit.collider.gameObject.layer == 14)
						{
							hit.transform.root.gameObject.GetComponent<BPHealthZpmbie>().DecreaseHealth(3f, hit.collider.transform, Vector3.zero, 200f, shotLine.forward);
						}
					}
					
					
					yield return m60FireWait;
				}
				break;
		}
		
		ExitShooting();
		StartCoroutine(LerpMoving());
		SetCharge();
	}
	
	/// <summary>
	/// Restores speed from oldSpeed and clears the current gun's animator bool; none clears both,
	/// since WeaponLost can change _gunn while firing.
	/// </summary>
	public void ExitShooting()
	{
		isFiring = false;
		speed = oldSpeed;
		
		switch(_gunn)
		{
			case curGun.pistol:
				_animator.SetBool("pistolShoot", false);
				break;
			
			case curGun.m60:
				_animator.SetBool("m60Shoot", false);
				break;
			
			case curGun.none:
				_animator.SetBool("pistolShoot", false);
				_animator.SetBool("m60Shoot", false);
				break;
				
				
		}
		
		
	}
	
	
	public void WeaponLost()
	{
		_gunn = curGun.none;
	}
	
	
	void PlayGrowl()
	{
		if(aSource.isActiveAndEnabled)
		{
			aSource.PlayOneShot(growl);
		}
	}
	
	/// <summary>
	/// Squared distance; left unchanged when there is no target Transform.
	/// </summary>
	void CalculateTDist()
	{
		if(_targetTrans != null)
		{
			targetDist = (_transform.position - _targetTrans.position).sqrMagnitude;
		}
	}
	
	/// <summary>
	/// Casts two lines to visTarget from points 0.2 to either side of the body at 1.5 height;
	/// either unblocked line within rangeOfSight counts as sight. It sets gotVisual, which the
	/// state methods read, and no visTarget means no sight.
	/// </summary>
	public bool IsVisual()
	{
		CalculateTDist();
		
		if(visTarget)
		{
		visualLeft = !Physics.Linecast(_transform.position - _transform.right * 0.2f + _transform.up * 1.5f, visTarget.position, lmask.value);
		
		visualRight = !Physics.Linecast(_transform.position + _transform.right* 0.2f + _transform.up * 1.5f, visTarget.position, lmask.value);
		
		if((visualLeft || visualRight) && targetDist < rangeOfSight)
		{
			gotVisual = true;
		}
		
		else gotVisual = false;
		
		return (visualLeft || visualRight) && targetDist < rangeOfSight;
		}
		
		gotVisual = false;
		return false;
	}

	#endregion
	#region scan
	
	/// <summary>
	/// CheckPlayer compares squared distances: 5 hunts within 5 units and lets go beyond 10.
	/// </summary>
	public float playerHuntDist = 5f;
	
	int lastWPint = 9999;
	
	/// <summary>
	/// Static, so shared by every agent; above 0, ScanTargets looks only at the first four entries
	/// of the target list.
	/// </summary>
	[HideInInspector]
	public static int destroyedFence = 0;
	
	/// <summary>
	/// Switches to the player when within playerHuntDist, or when moving faster than 3 with the
	/// player closer than the current target. While on the player and not attacking, going beyond
	/// twice playerHuntDist triggers a rescan.
	/// </summary>
	void CheckPlayer()
	{
		
		if(_targetTrans != _player && ((_transform.position - _player.position).sqrMagnitude < (playerHuntDist * playerHuntDist) ||
		                              (speed > 3f && targetDist > (_transform.position - _player.position).sqrMagnitude)))
		{
			_target = _player.gameObject;
			_targetTrans = _player;
			visTarget = _player;
			moveTarget = _player;
			
			CalculateTDist();
			IsVisual();
			return;
		}
		
		else if(_targetTrans == _player && delFunc != Attack)
		{
			if((_transform.position - _player.position).sqrMagnitude > (playerHuntDist * playerHuntDist * 4f))
			{
				targetLocked = false;
				ScanTargets();
			}
		}
	}
	
	void ChangeTargets()
	{
		// Integer Range gives 1 to 9, so 4 in 9 ticks rescan, never while attacking or charging.
		int rand = Random.Range(1, 10);
		
		if(rand < 5 && delFunc != Attack && delFunc != Charge)
		{
			targetLocked = false;
			ScanTargets();
		}
	}
	
	/// <summary>
	/// Unlocked: picks the nearest non-null entry of CivilianMngr.Instance._targets, skipping
	/// Player-tagged entries unless the list holds one item, then locks it. No candidate clears
	/// _target, which sends Walk, Charge and Attack back to Idle. Locked: refreshes targetDist, or
	/// unlocks if the target is gone.
	/// </summary>
	void ScanTargets()
	{
		
		if(!targetLocked)
		{
			GameObject cur = null;
			float closest = Mathf.Infinity;
			if(destroyedFence > 0)
			{
				for(int i = 0; i < 4; i++)
				{
					GameObject tempgame = CivilianMngr.Instance._targets[i];
					if(tempgame == null) continue;
					
					// targetDist is overwritten per candidate; CalculateTDist below sets it back
					// to the chosen one.
					targetDist = (_transform.position - tempgame.transform.position).sqrMagnitude;
					
					
						
					if(tempgame.CompareTag("Player") && CivilianMngr.Instance._targets.Count > 1) continue;
					
					if(targetDist < closest)
					{
						cur = tempgame;
						closest = targetDist;
					}
				}
			}
			else 
			{
				foreach(var game in CivilianMngr.Instance._targets)
				{
					if(game == null) continue;
					
					targetDist = (_transform.position - game.transform.position).sqrMagnitude;
					
					
						
					if(game.CompareTag("Player") && CivilianMngr.Instance._targets.Count > 1) continue;
					
					if(targetDist < closest)
					{
						cur = game;
						closest = targetDist;
					}
				}
			}
			
			if(cur != null)
			{
				
				targetLocked = true;
				
				_target = cur;
				_targetTrans = _target.transform;
				
				visTarget = _target.transform;
				moveTarget = visTarget;
				
				CalculateTDist();
				IsVisual();
				
			}
			
			else _target = null;
		}
		
		else
		{
			
			if(_target == null)
			{
				targetLocked = false;
				return;
			}
			
			targetDist = (_transform.position - _targetTrans.position).sqrMagnitude;
			
		}
		
	}
	
	void LookForHide()
	{
		if(Random.Range(0, hideProb) == 0)
		{
			LocateHide();
		}
	}
	
	/// <summary>
	/// Works only from Charge, Walk or Hide with escape points set, and goes ahead when A* returns
	/// a path or the point is already in sight. It clears the path so Escape's tracker builds a
	/// fresh one, sets a fixed speed of 2 with 180 degrees per second turning, and releases any
	/// claimed hide.
	/// </summary>
	public void SetEscape()
	{
		Debug.Log("Trying to escape");
		if(WPEscapes.Length > 0 && (delFunc == Charge || delFunc == Walk || delFunc == Hide))
			
		{
			
			Transform escWP = WPEscapes[Random.Range(0, WPEscapes.Length)].transform;
			
			_waypoints = _astar.ExecuteAstar(escWP);
			visTarget = escWP;
			
			if(_waypoints != null || IsVisual())
			{
				
				Debug.Log("Setting escape");
				escLoc = escWP;
				// CancelInvoke stops every tick. IsVisual is restarted every second, and the 0.35 s
				// tick again, so that delFunc (Escape) keeps running.
				CancelInvoke();
				InvokeRepeating("IsVisual", 0f, 1f);
				InvokeRepeating("Update2", 0f, 0.35f);
				
				StopAllCoroutines();
				coroutineRunning = false;
				
				
				if(_waypoints != null) _waypoints.Clear();
				
				delFunc = Escape;
				
				speed = 2f;
				maxRotSpeed = speed * 90f;
				_animator.SetFloat("speed", 1f);
				
				if(curHideWP != null)
				Mutilator.Instance.takenHides.Remove(curHideWP);
			}
		}
	}
	
	/// <summary>
	/// Only while charging or walking and not already heading to a hide. Picks the nearest hide
	/// point that no agent has claimed, is not the last one used, is screened from the target (the
	/// line from 0.3 above it to 0.5 above the target is blocked) and lies closer to the target
	/// than the agent does, then claims it in takenHides.
	/// </summary>
	public void LocateHide()
	{
		
		if(!goingHide)
		{
			
			if(delFunc == Charge || delFunc == Walk)
		
			{
				
				Debug.Log("Locate hide");
				
				GameObject cur = null;
				float closest = Mathf.Infinity;
				float dist;
				foreach(var game in WPHides)
				{
					
					if(game == null) continue;
					
					dist = (_transform.position - game.transform.position).sqrMagnitude;
					
					if(dist < closest && !Mutilator.Instance.takenHides.Contains(game.transform) && game.transform != lastHide && Physics.Linecast(game.transform.position + new Vector3(0f,0.3f,0f), _targetTrans.position + new Vector3(0f,0.5f,0f), lmask.value))
					{
					
						if((_targetTrans.position - game.transform.position).sqrMagnitude < (_targetTrans.position - _transform.position).sqrMagnitude)
						{
							cur = game;
							closest = dist;
						}
					}
					
				}
				
				
				if(cur != null)
				{
					
					goingHide = true;
						
					curHideWP = cur.transform;
					visTarget = cur.transform;
					moveTarget = visTarget;
					
					lastHide = curHideWP;
					Mutilator.Instance.takenHides.Add(curHideWP);
					
					
					StopAllCoroutines();
					Debug.Log("Setting hide");
					coroutineRunning = false;
					
					delFunc = Hide;
				}
				
				
				
			}
			
		}
		
		
	}
	
	/// <summary>
	/// Out of sight, follows the A* path to the hide and falls back to Charge when the path runs
	/// out. In sight, walks straight; within 1 unit it stops, saves speed and waits in WaitFor
	/// under the Hiding timer. Each tick the hide is dropped, with lastHide cleared, if the target
	/// gains a clear line to it.
	/// </summary>
	void Hide()
	{
		
		
		if(curHideWP != null)
		{
			if(!gotVisual)
			{
				if(!coroutineRunning)
				{
					StartCoroutine(UpdateTrack(curHideWP));
				}
				
				if(_waypoints != null && indx < _waypoints.Count)
				{
				
					
						// Compares a squared distance with range: 0.7 means about 0.84 units.
						if((_transform.position - _waypoints[indx].position).sqrMagnitude < range)
						{
							indx++;
							
							if(indx < _waypoints.Count)
							{
								moveTarget = _waypoints[indx];
							}
						}
				}
				
				else
				{
					StopAllCoroutines();
					coroutineRunning = false;
					Mutilator.Instance.takenHides.Remove(curHideWP);
					curHideWP = null;
					goingHide = false;
					
					SetCharge();
					return;
				}
			}
			
			else
			{
				
				if(moveTarget != curHideWP)
				{
					moveTarget = curHideWP;
				}
				
				if(coroutineRunning)
				{
					StopAllCoroutines();
					coroutineRunning = false;
				}
				
				
				if((curHideWP.position - _transform.position).sqrMagnitude < 1f)
				{
					isHiding = true;
					visTarget = _targetTrans.transform;
					IsVisual();
					delFunc = WaitFor;
					
					StartCoroutine("Hiding");
					
					oldSpeed = speed;
					speed = 0f;
					
					_animator.SetBool("Moving", false);
					_animator.SetBool("Idle", true);
					return;
				}
			}
			
			if(!Physics.Linecast(curHideWP.position + new Vector3(0f,0.3f,0f), _targetTrans.position + new Vector3(0f,0.5f,0f), lmask.value))
			{
				StopAllCoroutines();
				coroutineRunning = false;
				Mutilator.Instance.takenHides.Remove(curHideWP);
				curHideWP = null;
				goingHide = false;
				
				lastHide = null;
				
				SetCharge();
			}
			

			
		}
		
		
		
	}
	
	/// <summary>
	/// Any sight of the target during the hiding wait ends it at once.
	/// </summary>
	void WaitFor()
	{
		if(gotVisual)
		{
			StopHiding();
		}
	}
	
	[HideInInspector]
	public bool isHiding;
	
	/// <summary>
	/// Runs SetCharge, then restores the speed saved on arrival and releases the hide point. The
	/// string form of StopCoroutine matches the string StartCoroutine used in Hide.
	/// </summary>
	public void StopHiding()
	{
		StopCoroutine("Hiding");
		isHiding = false;
		_animator.SetBool("Idle", false);
		SetCharge();
		speed = oldSpeed;
		
		goingHide = false;
		Mutilator.Instance.takenHides.Remove(curHideWP);
		curHideWP = null;
	}
	
	/// <summary>
	/// Waits 5 to 9 s (integer Range) before leaving the hide.
	/// </summary>
	IEnumerator Hiding()
	{
		yield return new WaitForSeconds(Random.Range(5, 10));
		
		StopHiding();
	}
	
	#endregion

    GameObject[] nodes;
    GameObject lastWP;
    BipedIK bipedIK;
    BPHealthZpmbie bpzombie;
	#endregion
}
