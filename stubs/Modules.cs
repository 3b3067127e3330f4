// Stand-in for the rest of the Unity engine that the scripts touch (UnityEngine: animation, audio,
// rendering, camera, application, time, preferences, yield instructions, attributes), written for
// this project. It is not the real engine: nothing animates, sounds or renders; values are kept.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return values.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void SetBool(string name, bool value) { values[name] = value; }
		public bool GetBool(string name) { return values.TryGetValue(name, out object v) && (bool)v; }
		public void SetLayerWeight(int layerIndex, float weight) { values["layer " + layerIndex] = weight; }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip) { }
		public void Stop() { }
	}

	public class ParticleSystem : Component
	{
		public void Play() { }
	}

	public class LineRenderer : Component
	{
		readonly Vector3[] positions = new Vector3[2];
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class Mesh : Object { }

	public class SkinnedMeshRenderer : Component
	{
		public Mesh sharedMesh;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>The camera on the active object tagged MainCamera.</summary>
		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
		}
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		/// <summary>The level loads at the end of the frame, as in Unity.</summary>
		public static void LoadLevel(string name) { Host.pendingLevel = name; }
		public static void OpenURL(string url) { Console.WriteLine("Application.OpenURL " + url); }
		public static void Quit() { Console.WriteLine("Application.Quit"); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static float GetFloat(string key) { return values.TryGetValue(key, out float v) ? v : 0f; }
		public static void SetFloat(string key, float value) { values[key] = value; }
	}

	public static class Time
	{
		internal static double now;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
	}

	public static class Screen
	{
		public static int sleepTimeout;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class YieldInstruction { }

	/// <summary>Waits in scaled time.</summary>
	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForFixedUpdate : YieldInstruction { }

	public class HideInInspector : Attribute { }

	public class RequireComponent : Attribute
	{
		public RequireComponent(Type type) { }
	}
}
