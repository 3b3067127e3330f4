/*
 * Drives Zombie1, and Zombie2 as a gunman, on bigTerrain. Load always removes the grenade plus any
 * named objects, then the tests run frames through Host and Play.RunUntil and read targets,
 * waypoints, animator flags, speeds and the name of the current decision function. RunUntil
 * returns whether its condition held, so a timeout fails the assert. The path test builds a wall,
 * nodes and an Astar_algorithm on an empty reset scene.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ZombieTests
{
	AIScript ai;
	Animator anim;

	void Load(params string[] removed)
	{
		Play.Load("bigTerrain", removed.Concat(new[] { "Grenade" }).ToArray());
		ai = Play.Find<AIScript>("Zombie1");
		anim = ai.GetComponent<Animator>();
	}

	bool Attacking() { return anim.GetBool("Hit") || anim.GetBool("hitHand"); }

	[Fact]
	public void TheZombieHuntsTheNearestCivilianAndAttacks()
	{
		Load();
		Host.Frame();
		Assert.Equal("Civilian1", ai._target.name);
		// The player is nearer the gunman than any civilian, but is skipped while civilians are listed.
		Assert.Equal("Civilian1", Play.Find<AIScript>("Zombie2")._target.name);
		Assert.True(Play.RunUntil(Attacking, 5f));
		Assert.Equal("Attack", Play.State(ai));
	}

	[Fact]
	public void TheZombieTurnsOnANearPlayerAndLetsHimGoBeyondTwiceTheDistance()
	{
		Load("Zombie2");
		Host.Frame();
		Transform player = GameObject.Find("Player").transform;
		player.position = ai.transform.position + new Vector3(0f, 0f, -2f);
		// Each step waits 0.6 s, longer than the 0.35 s tick. The player is taken at 2 units, kept
		// at 8, and given up for a civilian at 12.
		Host.Run(0.6f);
		Assert.Equal("Player", ai._target.name);
		player.position = ai.transform.position + new Vector3(0f, 0f, -8f);
		Host.Run(0.6f);
		Assert.Equal("Player", ai._target.name);
		player.position = ai.transform.position + new Vector3(0f, 0f, -12f);
		Host.Run(0.6f);
		Assert.StartsWith("Civilian", ai._target.name);
	}

	[Fact]
	public void TheZombieTakesANewTargetWhenItsTargetDies()
	{
		Load("Zombie2");
		Host.Frame();
		GameObject.Find("Civilian1").GetComponent<AICivilMale>().Damage(3);
		Assert.True(Play.RunUntil(() => ai._target != null && ai._target.name != "Civilian1", 10f));
	}

	[Fact]
	public void WithoutSightTheZombieWandersBetweenNodes()
	{
		Load("Zombie2", "Civilian2", "Civilian3");
		Play.Put("Civilian1", 0f, 14f);
		Play.Put("Zombie1", 0f, 3f);
		Host.Run(0.1f);
		Assert.Equal("GoingtoWP", Play.State(ai));
		Transform node = (Transform)Play.Field(ai, "moveTarget");
		Assert.Equal("node", node.gameObject.tag);

		// Nodes behind the wall are reached along the A* path, by the one node in sight.
		GameObject[] nodes = GameObject.FindGameObjectsWithTag("node");
		nodes[0].transform.position = new Vector3(-7f, 0f, 9f);
		// For i from 1 the x is i - 2, so the other nodes stand at x -1, 0, 1 and onward along z
		// 16.
		for (int i = 1; i < nodes.Length; i++) nodes[i].transform.position = new Vector3(i - 2f, 0f, 16f);
		ai.SetIdle();
		Assert.True(Play.RunUntil(() => Play.State(ai) == "Walk", 5f));
		// Every waypoint but the last is node 0, and the last is a node on the z 16 row.
		Assert.Equal(new[] { nodes[0].transform }, ai._waypoints.Take(ai._waypoints.Count - 1));
		Assert.Equal("node", ai._waypoints.Last().gameObject.tag);
		Assert.Equal(16f, ai._waypoints.Last().position.z);
	}

	[Fact]
	public void AnAttackGoesOnUntilTheTargetIsHalfAUnitBeyondReach()
	{
		Load("Zombie2");
		GameObject.Find("Civilian1").GetComponent<AICivilMale>().health = 100;
		Assert.True(Play.RunUntil(Attacking, 5f));
		Transform civilian = ai._targetTrans;
		// At 1.5 units ahead the attack goes on, while at 1.7 it ends and the speed of 1.5 comes
		// back.
		civilian.position = ai.transform.position + ai.transform.forward * 1.5f;
		Host.Run(0.5f);
		Assert.Equal("Attack", Play.State(ai));
		civilian.position = ai.transform.position + ai.transform.forward * 1.7f;
		Host.Run(0.5f);
		Assert.False(Attacking());
		Assert.Equal(1.5f, ai.speed);
	}

	[Fact]
	public void PathsGoAroundTheWallOrAreNull()
	{
		Host.Reset();
		// The wall is on layer 8, which the obstacle mask 1 << 8 selects. Its box spans x -2 to 2
		// and z 4.5 to 5.5, with nodes at x -3 and 6 on either side.
		GameObject wall = new GameObject("Wall") { layer = 8 };
		wall.AddComponent<BoxCollider>().size = new Vector3(4f, 3f, 1f);
		wall.transform.position = new Vector3(0f, 1.5f, 5f);
		foreach (float x in new[] { -3f, 6f })
			new GameObject("Node") { tag = "node" }.transform.position = new Vector3(x, 0f, 5f);
		Astar_algorithm astar = new GameObject("Zombie").AddComponent<Astar_algorithm>();
		astar.obstacles = 1 << 8;
		Transform target = new GameObject("Target").transform;

		target.position = new Vector3(0f, 0f, 10f);
		List<Transform> path = astar.ExecuteAstar(target);
		// Behind the wall the path is the node at x -3 and then the target, while a target at (-1,
		// 3) in front of the wall is reached directly.
		Assert.Equal(new[] { -3f, 0f }, path.Select(p => p.position.x));
		Assert.Equal(target, path[1]);

		target.position = new Vector3(-1f, 0f, 3f);
		Assert.Equal(new[] { target }, astar.ExecuteAstar(target));

		// Widened to 40 units, the box contains both nodes and ExecuteAstar returns null.
		wall.GetComponent<BoxCollider>().size = new Vector3(40f, 3f, 1f);
		target.position = new Vector3(0f, 0f, 10f);
		Assert.Null(astar.ExecuteAstar(target));
	}

	[Fact]
	public void MeleeHurtsCiviliansAndANearPlayerOnceASecond()
	{
		Load("Zombie2");
		Host.Frame();
		// OnDestroy2 stops the zombie so only the direct SendDamage calls act. Two sends 0.5 s
		// apart must leave the civilian at 2.
		ai.OnDestroy2();
		ForwardDamage melee = ai.GetComponent<ForwardDamage>();
		AICivilMale civilian = GameObject.Find("Civilian1").GetComponent<AICivilMale>();
		melee.SendDamage(1);
		Host.Run(0.5f);
		melee.SendDamage(1);
		Assert.Equal(2, civilian.health);

		PlayerManager player = GameObject.Find("Player").GetComponent<PlayerManager>();
		ai._target = player.gameObject;
		// The player as target but not near takes nothing. Moved to (-2, 5) with 1 health, he
		// drops to 0, the blood screen shows and PlayerDied is raised once.
		Host.Run(1.02f);
		melee.SendDamage(1);
		Assert.Equal(20, player.health);
		Host.Run(1.02f);
		Play.Put("Player", -2f, 5f);
		player.health = 1;
		melee.SendDamage(1);
		Assert.Equal(0, player.health);
		Assert.True(GameManager.Instance.bloodScreen.activeSelf);
		Assert.Equal(new[] { RelayEvents.CurrentEvent.PlayerDied }, Play.Events);
	}

	/// <summary>
	/// Leaves only the gunman and waits up to 12 s for his first shot, which costs 2 of the
	/// player's 20.
	/// </summary>
	PlayerManager FirstShot()
	{
		Load("Zombie1");
		PlayerManager player = GameObject.Find("Player").GetComponent<PlayerManager>();
		Assert.True(Play.RunUntil(() => player.health < 20, 12f));
		Assert.Equal(18, player.health);
		return player;
	}

	[Fact]
	public void TheGunmanFiresAtThePlayerUntilHisWeaponIsLost()
	{
		PlayerManager player = FirstShot();
		Assert.Contains(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name == "BulletTrail" && g.GetComponent<LineRenderer>().GetPosition(1).z > 0f);
		// After WeaponLost, 2.5 s pass without another shot.
		Play.Find<AIScript>("Zombie2").WeaponLost();
		Host.Run(2.5f);
		Assert.Equal(18, player.health);
	}

	[Fact]
	public void AShotThatFindsThePlayerHurtsHimWhoeverTheTargetIs()
	{
		PlayerManager player = FirstShot();
		AIScript gunman = Play.Find<AIScript>("Zombie2");
		// With hunt distance 0 and a civilian as target, a shot that reaches the player still
		// costs him 2.
		gunman.playerHuntDist = 0f;
		gunman._targetTrans = GameObject.Find("Civilian1").transform;
		Assert.True(Play.RunUntil(() => player.health < 18, 2.5f));
		Assert.Equal(16, player.health);
	}

	[Fact]
	public void TheZombieHidesBehindCoverThenCharges()
	{
		Load("Zombie2", "Civilian2", "Civilian3");
		ai.hideProb = 1;
		// Just before the first roll for hiding, which comes 2 s after Start.
		Host.Run(1.98f);
		// Moved beside the cover and charging, the zombie takes Hide1 and reserves it in
		// takenHides. It stops there, then leaves within 10 s, releasing the point and charging
		// again.
		Play.Put("Zombie1", -2f, 13f);
		ai.SetCharge();
		Host.Run(0.1f);
		Assert.Equal("Hide1", ai.curHideWP.name);
		Assert.Contains(ai.curHideWP, Mutilator.Instance.takenHides);
		Assert.True(Play.RunUntil(() => ai.isHiding, 6f));
		Assert.Equal(0f, ai.speed);
		Assert.True(Play.RunUntil(() => !ai.isHiding, 10f));
		Assert.Empty(Mutilator.Instance.takenHides);
		Assert.Equal("Charge", Play.State(ai));
	}

	[Fact]
	public void TakenAndUncoveredPointsArePassedOver()
	{
		Load("Zombie2", "Civilian2", "Civilian3");
		Play.Put("Zombie1", -2f, 16f);
		Host.Frame();
		ai.SetCharge();
		// With Hide1 reserved, Hide2 is chosen. With a civilian at (0, 12) instead, no point is
		// chosen.
		Mutilator.Instance.takenHides.Add(GameObject.Find("Hide1").transform);
		ai.LocateHide();
		Assert.Equal("Hide2", ai.curHideWP.name);

		Load("Zombie2", "Civilian2", "Civilian3");
		Play.Put("Zombie1", -2f, 16f);
		Play.Put("Civilian1", 0f, 12f);
		Host.Frame();
		ai.SetCharge();
		ai.LocateHide();
		Assert.Null(ai.curHideWP);
	}

	[Fact]
	public void TheZombieEscapesThroughTheExit()
	{
		Load("Zombie2");
		Host.Run(0.1f);
		ai.SetEscape();
		Assert.Equal("Exit", ai.escLoc.name);
		// The object test turns false once the zombie leaves through the exit within 15 s, raising
		// EnemyEscaped once.
		Assert.True(Play.RunUntil(() => !ai, 15f));
		Assert.Equal(new[] { RelayEvents.CurrentEvent.EnemyEscaped }, Play.Events);
	}

	[Fact]
	public void AnExitThatCannotBeReachedOrSeenIsNotTaken()
	{
		Load("Zombie2");
		// A 3-unit box on layer 8 around the exit leaves escLoc null, and the zombie charges
		// instead.
		GameObject cage = new GameObject("Cage") { layer = 8 };
		cage.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);
		cage.transform.position = GameObject.Find("Exit").transform.position;
		Host.Run(0.1f);
		ai.SetEscape();
		Assert.Null(ai.escLoc);
		Assert.Equal("Charge", Play.State(ai));
	}

	[Fact]
	public void TheZombieCrawlsBitesAndCrawlsOn()
	{
		Load("Zombie2");
		GameObject.Find("Civilian1").GetComponent<AICivilMale>().health = 100;
		Host.Frame();
		// The zombie starts tilted, and biting must bring the x and z tilt within 1 degree of
		// zero. That reads as under 1 or over 359, since Euler angles run from 0 to 360.
		ai.transform.rotation = Quaternion.Euler(20f, 30f, 10f);
		ai.SetCrawl();
		Assert.Equal(0.75f, ai.speed);
		Assert.True(anim.GetBool("Crawl"));
		Assert.True(Play.RunUntil(() => anim.GetBool("Hit"), 8f));
		Assert.True(anim.GetBool("crawling"));
		Vector3 angles = ai.transform.rotation.eulerAngles;
		Assert.True((angles.x < 1f || angles.x > 359f) && (angles.z < 1f || angles.z > 359f));

		ai._targetTrans.position = ai.transform.position + ai.transform.forward * 3f;
		Host.Run(0.5f);
		Assert.False(anim.GetBool("Hit"));
		Assert.Equal("Crawl", Play.State(ai));
	}

	[Fact]
	public void SpawnSetupPanicAndRemoval()
	{
		Load("Zombie2");
		Host.Frame();
		BPHealthZpmbie health = ai.GetComponent<BPHealthZpmbie>();
		ai.FollowPlayer(false);
		// These arguments give speed 2, turn speed 240 and health 6. Panic raises speed once
		// however often it is set, and two resets bring it back to 2.
		ai.OnCreate(1f, 2f, 0f, 1, 30);
		Assert.Equal(2f, ai.speed);
		Assert.Equal(240f, ai.maxRotSpeed);
		Assert.Equal(6f, health.health);

		ai.SetPanicSpeed(true);
		float panic = ai.speed;
		ai.SetPanicSpeed(true);
		Assert.Equal(panic, ai.speed);
		Assert.True(panic > 2f);
		ai.SetPanicSpeed(false);
		ai.SetPanicSpeed(false);
		Assert.Equal(2f, ai.speed);

		ai.FollowPlayer(true);
		Assert.Equal(panic, ai.speed);
		// Following the player sets sight to 999999, and AdjustRangeOfSight then brings it to
		// 50000.
		Assert.Equal(999999f, ai.rangeOfSight);
		ai.AdjustRangeOfSight();
		Assert.Equal(50000f, ai.rangeOfSight);

		ai.curHideWP = GameObject.Find("Hide1").transform;
		Mutilator.Instance.takenHides.Add(ai.curHideWP);
		// OnDestroy2 stops the zombie, disables it and frees its reserved cover point.
		ai.OnDestroy2();
		Assert.Equal(0f, ai.speed);
		Assert.False(ai.enabled);
		Assert.Empty(Mutilator.Instance.takenHides);
	}

	[Fact]
	public void HealthRisesWithTheKillBands()
	{
		Load("Zombie2");
		BPHealthZpmbie health = ai.GetComponent<BPHealthZpmbie>();
		// Each call adds on top of the current health: nothing at 25, 3 from 26 to 44, 7 from 45
		// to 79, and 12 at 80.
		foreach (var band in new[] { (25, 0f), (26, 3f), (44, 3f), (45, 7f), (79, 7f), (80, 12f) })
		{
			float before = health.health;
			health.AdjustHealth(band.Item1);
			Assert.Equal(band.Item2, health.health - before);
		}
	}
}
