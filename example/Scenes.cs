/*
 * Builds the two scenes in code, in the form the host's scene table calls by name. MainMenu holds
 * only a camera and a GameManager. bigTerrain adds ground, a wall with path nodes, the player,
 * three civilians, two zombies, a grenade and the sniper UI. Every object comes from Make, which
 * places it in world space. Hidden objects start inactive, so name lookups skip them. Scripts get
 * their fields only after AddComponent has already run their Awake, so the scripts see those
 * values from Start on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/*	builds the scenes MainMenu and bigTerrain as their scene files hold them */
public static class Scenes {

	/// <summary>
	/// Layer numbers. The masks below are built as 1 &lt;&lt; layer, so Obstacle gives 256 and
	/// Ground gives 1024.
	/// </summary>
	const int Obstacle = 8, PlayerLayer = 9, Ground = 10, BodyPart = 14;

	// The handler that the scene wires to each slider, on the object Zoom.
	public static readonly Dictionary<string, string> sliderHandlers = new Dictionary<string, string> {
		{ "ZoomSlider", "zoomaa" },
		{ "SensSlider", "SensChanged" }
	};

	/// <summary>
	/// Must run before any level load, because the host looks levels up in this table by name, and
	/// an unregistered name throws when the frame runs the load.
	/// </summary>
	public static void Register () {
		Host.scenes ["MainMenu"] = MainMenu;
		Host.scenes ["bigTerrain"] = BigTerrain;
	}

	/// <summary>
	/// The parent is set first, so the given position is taken as a world position and stored
	/// relative to that parent.
	/// </summary>
	static GameObject Make (string name, Vector3 position, Transform parent = null) {
		GameObject obj = new GameObject (name);
		obj.transform.parent = parent;
		obj.transform.position = position;
		return obj;
	}

	/// <summary>
	/// Starts inactive at the origin, so Find and tag searches skip it and its children until it is
	/// activated.
	/// </summary>
	static GameObject Hidden (string name, Transform parent = null) {
		GameObject obj = Make (name, Vector3.zero, parent);
		obj.SetActive (false);
		return obj;
	}

	/// <summary>
	/// Adds the collider and sets its size; Zombie also uses it for the CharacterController.
	/// </summary>
	static T Box<T> (GameObject obj, Vector3 size) where T : Collider, new() {
		T col = obj.AddComponent<T> ();
		col.size = size;
		return col;
	}

	static void MainCamera () {
		// Sits 1.7 above the player's spot at (0, 0, -6).
		GameObject cam = Make ("Main Camera", new Vector3 (0f, 1.7f, -6f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera> ();
	}

	/// <summary>
	/// Both scenes share this setup; Loading starts hidden.
	/// </summary>
	static GameManager GameManagerObject () {
		GameObject obj = Make ("GameManager", Vector3.zero);
		GameManager manager = obj.AddComponent<GameManager> ();
		obj.AddComponent<GoogleMobileAdsDemoScript> ();
		manager.loading = Hidden ("Loading");
		return manager;
	}

	static void MainMenu () {
		MainCamera ();
		GameManagerObject ();
	}

	static void BigTerrain () {
		MainCamera ();
		GameManager manager = GameManagerObject ();
		manager.pausemenu = Hidden ("PauseMenu");
		// Made as a child of the hidden PauseMenu, so it counts as inactive and Find cannot reach
		// it until PauseMenu is shown.
		manager.resumebutton = Make ("ResumeButton", Vector3.zero, manager.pausemenu.transform);
		manager.gameOver = Hidden ("GameOver");
		manager.bloodScreen = Hidden ("BloodScreen");

		Make ("Mutilator", Vector3.zero).AddComponent<Mutilator> ();
		// The terrain box spans y -1 to 0, so its top is the ground at y 0. The wall spans x -5 to
		// 5, y 0 to 3 and z 9.5 to 10.5.
		Box<BoxCollider> (Make ("Terrain", new Vector3 (0f, -0.5f, 0f)), new Vector3 (200f, 1f, 200f)).gameObject.layer = Ground;
		Box<BoxCollider> (Make ("Wall", new Vector3 (0f, 1.5f, 10f)), new Vector3 (10f, 3f, 1f)).gameObject.layer = Obstacle;
		// The nodes stand at x -7 and 7, outside the wall's x range of -5 to 5, so the path finder
		// can link them around either end of the wall.
		foreach (Vector3 p in new [] { new Vector3 (-7f, 0f, 8f), new Vector3 (7f, 0f, 8f), new Vector3 (-7f, 0f, 12f), new Vector3 (7f, 0f, 12f) })
			Make ("Node", p).tag = "node";

		GameObject player = Make ("Player", new Vector3 (0f, 0f, -6f));
		player.tag = "Player";
		player.layer = PlayerLayer;
		Box<BoxCollider> (player, new Vector3 (1f, 2f, 1f));
		player.AddComponent<PlayerManager> ().health = 20;

		CivilianMngr civilians = Make ("CivilianMngr", Vector3.zero).AddComponent<CivilianMngr> ();
		// The player is listed first, so the civilian names count from 1: Civilian1, Civilian2,
		// Civilian3.
		civilians._targets.Add (player);
		foreach (Vector3 p in new [] { new Vector3 (-3f, 0f, 8f), new Vector3 (-8f, 0f, 14f), new Vector3 (6f, 0f, 14f) }) {
			GameObject civilian = Make ("Civilian" + civilians._targets.Count, p);
			Box<BoxCollider> (civilian, new Vector3 (0.6f, 2f, 0.6f));
			// The value 3 replaces the script's default of 10.
			civilian.AddComponent<AICivilMale> ().health = 3;
			civilians._targets.Add (civilian);
		}

		// Cover points behind the wall, hidden from the player.
		GameObject[] hides = { Make ("Hide1", new Vector3 (-3f, 0f, 11f)), Make ("Hide2", new Vector3 (3f, 0f, 11f)) };
		GameObject[] escapes = { Make ("Exit", new Vector3 (-15f, 0f, 0f)) };
		Zombie ("Zombie1", new Vector3 (-2f, 0f, 3f), AIScript.curGun.none, hides, escapes);
		// Zombie sets speed 1.5 for both zombies. Only the gunman's speed is lowered afterwards,
		// to 0.5, and only the gunman gets a hunt distance of 8.
		AIScript gunman = Zombie ("Zombie2", new Vector3 (3f, 0f, -2f), AIScript.curGun.pistol, hides, escapes);
		gunman.speed = 0.5f;
		gunman.playerHuntDist = 8f;

		GrenadeExp grenade = Make ("Grenade", new Vector3 (-4f, 0f, 7f)).AddComponent<GrenadeExp> ();
		grenade.time = 5;
		grenade.explosion = Make ("Explosion", Vector3.zero);

		GameObject tpad = Make ("TPAD", Vector3.zero);
		tpad.AddComponent<touchCntrl> ().rotateSpeed = 10f;
		Make ("fps_sniper", new Vector3 (0f, 1.5f, -6f));
		Make ("Cross", Vector3.zero);
		Make ("ScopeCross1", Vector3.zero).tag = "scopeCross";
		Make ("ScopeCross2", Vector3.zero).tag = "scopeCross";
		Make ("Ztext", Vector3.zero).AddComponent<Text> ();
		Slider zoomSlider = Make ("ZoomSlider", Vector3.zero).AddComponent<Slider> ();
		// The zoom slider starts at 1; the sensitivity slider keeps its default.
		zoomSlider.value = 1f;
		Slider sensSlider = Make ("SensSlider", Vector3.zero).AddComponent<Slider> ();
		GameObject zoomObject = Make ("Zoom", Vector3.zero);
		// The AudioSource is added before the Zoom script, so it already exists when that script's
		// Awake runs. The scope model and sliders are assigned only after that Awake.
		zoomObject.AddComponent<AudioSource> ();
		Zoom zoom = zoomObject.AddComponent<Zoom> ();
		zoom.scopeModel = Hidden ("ScopeModel");
		zoom._slider = zoomSlider;
		zoom._sensSlider = sensSlider;
	}

	/// <summary>
	/// The part is named and tagged alike and placed on the BodyPart layer. It gets a fixed 0.3 x
	/// 0.4 x 0.3 box, a Rigidbody and a CharacterJoint. The offset is added to the parent's world
	/// position.
	/// </summary>
	static GameObject Part (string tag, Vector3 localPosition, Transform parent) {
		GameObject part = Make (tag, parent.position + localPosition, parent);
		part.tag = tag;
		part.layer = BodyPart;
		Box<BoxCollider> (part, new Vector3 (0.3f, 0.4f, 0.3f));
		part.AddComponent<Rigidbody> ();
		part.AddComponent<CharacterJoint> ();
		return part;
	}

	/// <summary>
	/// Each call makes a new empty Mesh, so two meshes with the same name are still separate
	/// objects.
	/// </summary>
	static SkinnedMeshRenderer Skin (GameObject obj, string name) {
		SkinnedMeshRenderer renderer = obj.AddComponent<SkinnedMeshRenderer> ();
		renderer.sharedMesh = new Mesh { name = name };
		return renderer;
	}

	/// <summary>A zombie as its prefab holds it: body parts first, since the scripts read them in Awake.</summary>
	static AIScript Zombie (string name, Vector3 position, AIScript.curGun gun, GameObject[] hides, GameObject[] escapes) {
		GameObject zombie = Make (name, position);
		// For a zombie at (-2, 0, 3), abs sits at height 1.2, neck at 1.6 and WormHead at 1.8. The
		// arms sit at 1.3 and the legs at 0.5.
		Transform abs = Part ("abs", new Vector3 (0f, 1.2f, 0f), zombie.transform).transform;
		GameObject neck = Make ("neck", abs.position + new Vector3 (0f, 0.4f, 0f), abs);
		GameObject head = Part ("WormHead", new Vector3 (0f, 0.2f, 0f), neck.transform);
		GameObject eyes = Make ("eyes", head.transform.position, head.transform);
		GameObject armR = Part ("armR", new Vector3 (0.35f, 0.1f, 0f), abs);
		Part ("armL", new Vector3 (-0.35f, 0.1f, 0f), abs);
		Part ("legL", new Vector3 (-0.15f, 0.5f, 0f), zombie.transform);
		Part ("legR", new Vector3 (0.15f, 0.5f, 0f), zombie.transform);
		// The gun is 0.3 ahead of the right arm on z, and ShotLine is 0.3 further on. Both are
		// children, so they follow the arm.
		GameObject gunObject = Make ("Gun", armR.transform.position + new Vector3 (0f, 0f, 0.3f), armR.transform);
		gunObject.AddComponent<ParticleSystem> ();
		GameObject shotLine = Make ("ShotLine", gunObject.transform.position + new Vector3 (0f, 0f, 0.3f), gunObject.transform);

		zombie.AddComponent<Animator> ();
		Box<CharacterController> (zombie, new Vector3 (0.6f, 2f, 0.6f));
		zombie.AddComponent<AudioSource> ();
		AIScript ai = zombie.AddComponent<AIScript> ();
		BPHealthZpmbie health = zombie.AddComponent<BPHealthZpmbie> ();
		ToRagdoll ragdoll = zombie.AddComponent<ToRagdoll> ();
		zombie.AddComponent<ForwardDamage> ().hit = new AudioClip ();
		// Only the Obstacle layer (mask 256) blocks paths, so in bigTerrain the wall is the one
		// blocker; the terrain, player and body-part boxes do not block.
		zombie.AddComponent<Astar_algorithm> ().obstacles = 1 << Obstacle;
		zombie.AddComponent<RootMotion.FinalIK.BipedIK> ();
		zombie.AddComponent<AnimationEvents> ();

		ai.speed = 1.5f;
		ai.lmask = 1 << Obstacle;
		// Mask 1024 matches only the Terrain object.
		ai.groundMask = 1 << Ground;
		ai.WPHides = hides;
		ai.WPEscapes = escapes;
		ai.escapeProb = 4;
		ai.hitHideProb = 2;
		ai.hideProb = 20;
		ai._gunn = gun;
		ai._gun = gunObject.transform;
		ai.shotLine = shotLine.transform;
		ai.muzzleFireM60 = gunObject.GetComponent<ParticleSystem> ();
		GameObject trail = Make ("BulletTrail", Vector3.zero);
		trail.AddComponent<LineRenderer> ();
		ai.bulTrail = trail;
		// One clip object is shared by all three fields.
		ai.pistolFire = ai.m60Fire = ai.growl = new AudioClip ();

		health.sniperForce = 10f;
		// Both fields hold the same one-clip array.
		health.goreSplat = health.dieGrowl = new [] { new AudioClip () };
		health.headGore = Make ("HeadGore", Vector3.zero);
		health.bloodHead = Make ("BloodHead", Vector3.zero);
		// This is the BoxCollider that Part added to WormHead.
		health.headCollider = head.GetComponent<Collider> ();
		health.GUN = gunObject.transform;

		// swapMesh sits on the zombie root, while the original and headless meshes sit on child
		// objects.
		ragdoll.swapMesh = Skin (zombie, "body");
		ragdoll.origMesh = Skin (Make ("OrigMesh", Vector3.zero, zombie.transform), "body");
		ragdoll.headless = Skin (Make ("HeadlessMesh", Vector3.zero, zombie.transform), "headless");
		ragdoll.eyes = eyes;
		return ai;
	}
}
