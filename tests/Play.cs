using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads a scene of the example through the engine stand-in and reads what came out.</summary>
public static class Play
{
	public static StringWriter Log;
	public static readonly List<RelayEvents.CurrentEvent> Events = new List<RelayEvents.CurrentEvent>();
	public static readonly List<Transform> Deaths = new List<Transform>();

	static Play()
	{
		RelayEvents.OnEvent += (e, value) => Events.Add(e);
		RelayEvents.OnEnemyDeath += enemy => Deaths.Add(enemy);
	}

	/// <summary>Loads the level as the example does, with the named objects removed first.</summary>
	public static void Load(string level, params string[] removed)
	{
		Host.Reset();
		UnityEngine.Random.InitState(7);
		Events.Clear();
		Deaths.Clear();
		Log = new StringWriter();
		Console.SetOut(Log);
		Scenes.Register();
		Application.LoadLevel(level);
		Host.Frame();
		foreach (string name in removed) UnityEngine.Object.Destroy(GameObject.Find(name));
	}

	public static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

	public static bool RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0f; t < seconds && !done(); t += Host.FrameTime) Host.Frame();
		return done();
	}

	public static object Field(object obj, string name)
	{
		return obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
	}

	/// <summary>The AI's current decision function, run by its 0.35 s tick.</summary>
	public static string State(AIScript ai) { return ((Delegate)Field(ai, "delFunc"))?.Method.Name; }

	public static void Put(string name, float x, float z) { GameObject.Find(name).transform.position = new Vector3(x, 0f, z); }
}
