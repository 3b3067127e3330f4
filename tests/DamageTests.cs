/*
 * Drives damage on Zombie1 in bigTerrain. Load resets the level without Zombie2 and the grenade,
 * then fills ai and health, which Part, Hit and Count read, so every test but the grenade one
 * calls Load first. Each hit goes to a tagged body part, and the tests read total and per-limb
 * health, animator flags, spawned gore or explosions, and Play.Deaths, which the enemy-death event
 * fills.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DamageTests
{
	AIScript ai;
	BPHealthZpmbie health;

	void Load()
	{
		Play.Load("bigTerrain", "Zombie2", "Grenade");
		ai = Play.Find<AIScript>("Zombie1");
		health = ai.GetComponent<BPHealthZpmbie>();
		Host.Frame();
		// These are set after the first frame so the test starts at 20 health. The large
		// probabilities, against the 1 used in the hiding and escape test, keep a hit from
		// starting escape or hiding.
		ai.escapeProb = ai.hitHideProb = 1000;
		health.health = 20f;
	}

	/// <summary>
	/// First throws when no child has the tag, so a missing part fails the test here.
	/// </summary>
	Transform Part(string tag) { return ai.GetComponentsInChildren<Transform>().First(t => t.CompareTag(tag)); }

	void Hit(string tag, float damage) { health.DecreaseHealth(damage, Part(tag), Vector3.zero, 200f, Vector3.forward); }

	int Count(string name) { return GameObject.FindGameObjectsWithTag("Untagged").Count(g => g.name == name); }

	[Fact]
	public void EachPartTakesItsShareAndTheZombieDiesAtZero()
	{
		Load();
		// Shares traced from 20: abs costs the full 1 (19) and WormHead triples it (16). armL 2
		// costs 1 and leaves that arm at -1, and legR 4 costs 2 and leaves that leg at -3.
		Hit("abs", 1f);
		Assert.Equal(19f, health.health);
		Hit("WormHead", 1f);
		Assert.Equal(16f, health.health);
		Hit("armL", 2f);
		Assert.Equal(15f, health.health);
		Assert.Equal(-1f, health.armLHP);
		Hit("legR", 4f);
		Assert.Equal(13f, health.health);
		Assert.Equal(-3f, health.legRHP);
		Assert.True(ai.GetComponent<Animator>().GetBool("enemyHit"));
		Assert.Empty(Play.Deaths);

		int gore = Count("HeadGore");
		// 13 on abs takes health from 13 to 0, which is a kill without head gore.
		Hit("abs", 13f);
		Assert.Equal(new[] { ai.transform }, Play.Deaths);
		Assert.False(ai.enabled);
		Assert.False(ai.GetComponent<CharacterController>().enabled);
		Assert.Equal(gore, Count("HeadGore"));
		// The dead zombie is removed between 3.9 and 4.1 s after the kill.
		Host.Run(3.9f);
		Assert.True(ai);
		Host.Run(0.2f);
		Assert.False(ai);
	}

	[Fact]
	public void AHeadshotKillLeavesGoreAndAPooledZombieComesBack()
	{
		Load();
		int gore = Count("HeadGore");
		// Tripled, 7 on the head is 21, which kills from 20.
		Hit("WormHead", 7f);
		Assert.Single(Play.Deaths);
		Assert.Equal(gore + 1, Count("HeadGore"));
		Assert.Equal(Part("abs"), ai.GetComponentsInChildren<Transform>().Last(t => t.name == "BloodHead").parent);
		Assert.False(health.headCollider.enabled);

		// Recycling restores the head collider and sets health to 18, not the 20 that Load set.
		GameObjectPool.Recycle(ai.gameObject);
		Assert.Equal(18f, health.health);
		Assert.True(health.headCollider.enabled);
	}

	[Fact]
	public void AHitEndsHidingAndMayStartEscapeOrHiding()
	{
		Load();
		ai.SetCharge();
		ai.escapeProb = 1;
		Hit("armR", 1f);
		Assert.Equal("Exit", ai.escLoc.name);
		Assert.Equal("Escape", Play.State(ai));

		Load();
		Play.Put("Zombie1", -2f, 13f);
		ai.SetCharge();
		ai.hitHideProb = 1;
		Hit("abs", 1f);
		Assert.Equal("Hide", Play.State(ai));
		ai.isHiding = true;
		Hit("legL", 1f);
		Assert.False(ai.isHiding);
		Assert.Empty(Mutilator.Instance.takenHides);
	}

	[Fact]
	public void TheRagdollTakesOverAndIsUndoneOnDisable()
	{
		Load();
		ToRagdoll ragdoll = ai.GetComponent<ToRagdoll>();
		Rigidbody[] bodies = ai.GetComponentsInChildren<Rigidbody>();
		Assert.All(bodies, b => Assert.True(b.isKinematic));
		// The ragdoll swaps in the headless mesh and hides the eyes, and disabling the object
		// undoes all of it.
		ragdoll.InitiateRagdoll(true);
		Assert.False(ai.GetComponent<CharacterController>().enabled);
		Assert.False(ai.GetComponent<Animator>().enabled);
		Assert.All(bodies, b => Assert.False(b.isKinematic));
		Assert.Equal(ragdoll.headless.sharedMesh, ragdoll.swapMesh.sharedMesh);
		Assert.False(ragdoll.eyes.activeSelf);

		ai.gameObject.SetActive(false);
		Assert.All(bodies, b => Assert.True(b.isKinematic));
		Assert.Equal(ragdoll.origMesh.sharedMesh, ragdoll.swapMesh.sharedMesh);
		Assert.True(ragdoll.eyes.activeSelf);
		Assert.True(ai.GetComponent<CharacterController>().enabled && ai.GetComponent<Animator>().enabled && ai.enabled);
	}

	[Fact]
	public void TheGrenadePushesAndDamagesWhatIsNear()
	{
		// Zombie1 is held at (-3, 5) by OnDestroy2. The grenade, kept this time, goes off between
		// 4.9 and 5.1 s, pushing the crate at z 9 forward and up while the one at z 20 stays
		// still.
		Play.Load("bigTerrain", "Zombie2");
		BPHealthZpmbie zombie = Play.Find<BPHealthZpmbie>("Zombie1");
		GameObject crate = new GameObject("Crate");
		crate.AddComponent<BoxCollider>();
		Rigidbody body = crate.AddComponent<Rigidbody>();
		crate.transform.position = new Vector3(-4f, 0.5f, 9f);
		GameObject far = new GameObject("FarCrate");
		far.AddComponent<BoxCollider>();
		far.AddComponent<Rigidbody>();
		far.transform.position = new Vector3(-4f, 0.5f, 20f);
		Play.Put("Zombie1", -3f, 5f);
		Play.Find<AIScript>("Zombie1").OnDestroy2();

		Host.Run(4.9f);
		Assert.NotNull(GameObject.Find("Grenade"));
		Host.Run(0.2f);
		Assert.Null(GameObject.Find("Grenade"));
		Assert.Equal(2, Count("Explosion"));
		Assert.True(body.velocity.z > 0f && body.velocity.y > 0f);
		Assert.Equal(0f, far.GetComponent<Rigidbody>().velocity.magnitude);
		Assert.Equal(new[] { zombie.transform }, Play.Deaths);
	}
}
