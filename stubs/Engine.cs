// Stand-in for the Unity engine's object model and player loop (UnityEngine), written for this
// project so that its scripts build and run without Unity. It is not the real engine: it keeps
// objects in one scene, runs frames of 0.02 s and calls the scripts' messages by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// Components are copied field by field, so a reference a script holds to an object
			// inside the original still points there in the copy. Unity instead redirects such
			// references to the copy.
			GameObject copy = ((GameObject)original).Copy(null);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		/// <summary>
		/// Only a GameObject can be destroyed here, and the cast throws for a component. Unity
		/// instead removes just that component.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f) { Host.destroys.Add(Tuple.Create((GameObject)obj, Time.now + t)); }

		public static Object FindObjectOfType(Type type)
		{
			return Host.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).FirstOrDefault(type.IsInstanceOfType);
		}

		internal object CloneFields() { return MemberwiseClone(); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform;
		public int layer;
		public string tag = "Untagged";
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			Host.objects.Add(this);
			transform = AddComponent<Transform>();
		}

		public bool activeSelf { get { return active; } }
		internal bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			// Only deactivation sends OnDisable here, and it reaches every enabled script below,
			// even under a child that was already inactive. SetActive(true) sends no OnEnable,
			// unlike Unity.
			if (active && !value)
				foreach (MonoBehaviour m in GetComponentsInChildren<MonoBehaviour>())
					if (m.enabled) m.Call("OnDisable");
			active = value;
		}

		public bool CompareTag(string tag) { return this.tag == tag; }
		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>()
		{
			return components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Attach(new T());
		}

		Component Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			(c as MonoBehaviour)?.Call("Awake");
			return c;
		}

		/// <summary>Calls the method on every script of this object, with the value if it takes one.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// A message that no script takes is dropped silently, unlike Unity, which by default
			// logs an error.
			foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToList()) m.Call(methodName, value);
		}

		public static GameObject Find(string name) { return Host.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Host.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		internal GameObject Copy(Transform parent)
		{
			GameObject copy = new GameObject(name) { layer = layer, tag = tag, active = active };
			copy.transform.parent = parent;
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			foreach (Component c in components.Where(c => !(c is Transform))) copy.Attach((Component)c.CloneFields());
			foreach (Transform child in transform.children.ToList()) child.gameObject.Copy(copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		bool on = true;

		public bool enabled
		{
			get { return on; }
			set
			{
				// Setting enabled back to true sends no OnEnable here, unlike Unity.
				if (on && !value && gameObject.activeInHierarchy) (this as MonoBehaviour)?.Call("OnDisable");
				on = value;
			}
		}

		public bool isActiveAndEnabled { get { return on && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Host.tasks.Add(new Host.Task { owner = this, name = methodName, due = Time.now + time, rate = repeatRate });
		}

		public void CancelInvoke() { Stop(t => t.routine == null); }

		public void StartCoroutine(string methodName) { Host.Begin(this, (IEnumerator)Call(methodName), methodName); }
		public void StartCoroutine(IEnumerator routine) { Host.Begin(this, routine, null); }
		public void StopCoroutine(string methodName) { Stop(t => t.routine != null && t.name == methodName); }
		public void StopAllCoroutines() { Stop(t => t.routine != null); }

		void Stop(Func<Host.Task, bool> which)
		{
			foreach (Host.Task t in Host.tasks) if (ReferenceEquals(t.owner, this) && which(t)) t.stopped = true;
		}

		public static void print(object message) { Debug.Log(message); }

		/// <summary>Calls a method of the script by name, private ones too; null when it has none.</summary>
		internal object Call(string methodName, object value = null)
		{
			Tuple<Type, string> key = Tuple.Create(GetType(), methodName);
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
				methods[key] = method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method == null) return null;
			return method.Invoke(this, method.GetParameters().Length == 0 ? null : new[] { value });
		}
	}

	public class Transform : Component
	{
		Vector3 localPosition;
		Quaternion localRotation = Quaternion.identity;
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 position
		{
			// No scale is kept, so a child's position is its parent's position plus the rotated
			// offset; Unity also applies localScale.
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * localPosition; }
			set { localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		/// <summary>Setting the parent keeps the world position and rotation.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 p = position;
				Quaternion r = rotation;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }
	}

	/// <summary>
	/// The player loop, the host's part: it runs frames (the due destroys, Start, Update, invokes and
	/// coroutines, then a pending level load). Scenes are registered by name by the program that hosts the scripts.
	/// </summary>
	public static class Host
	{
		public const float FrameTime = 0.02f;
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Task> tasks = new List<Task>();
		internal static readonly List<Tuple<GameObject, double>> destroys = new List<Tuple<GameObject, double>>();
		internal static List<Action> nextFrame = new List<Action>();
		internal static string pendingLevel;
		static int frame;

		internal class Task
		{
			public MonoBehaviour owner;
			public string name;
			public IEnumerator routine;
			public double due;
			public float rate;
			public bool stopped;
			public int frame;
		}

		internal static void Begin(MonoBehaviour owner, IEnumerator routine, string name)
		{
			Task task = new Task { owner = owner, routine = routine, name = name };
			tasks.Add(task);
			Step(task);
		}

		static void Step(Task task)
		{
			task.frame = frame;
			if (!task.routine.MoveNext())
			{
				task.stopped = true;
				return;
			}
			WaitForSeconds wait = task.routine.Current as WaitForSeconds;
			task.due = Time.now + (wait != null ? wait.seconds : 0f);
		}

		public static void Run(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Frame();
		}

		public static void Frame()
		{
			frame++;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.now += Time.deltaTime;
			foreach (var d in destroys.Where(d => d.Item2 <= Time.now).ToList())
			{
				destroys.Remove(d);
				Kill(d.Item1);
			}
			List<Action> actions = nextFrame;
			nextFrame = new List<Action>();
			actions.ForEach(a => a());

			List<MonoBehaviour> scripts = objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour m in scripts)
				if (!m.started && m.isActiveAndEnabled && !m.destroyed)
				{
					m.started = true;
					m.Call("Start");
				}
			foreach (MonoBehaviour m in scripts)
				if (m.started && m.isActiveAndEnabled && !m.destroyed) m.Call("Update");

			foreach (Task t in tasks.ToList())
			{
				// Coroutines keep running while their object is inactive, whereas Unity stops them
				// when the object is deactivated.
				if (t.stopped || t.owner.destroyed || t.due > Time.now || t.frame == frame) continue;
				if (t.routine != null) Step(t);
				else
				{
					t.frame = frame;
					if (t.rate < 0f) t.stopped = true;
					else t.due += t.rate;
					t.owner.Call(t.name);
				}
			}
			tasks.RemoveAll(t => t.stopped || t.owner.destroyed);

			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				objects.ToList().ForEach(Kill);
				Application.loadedLevelName = level;
				scenes[level]();
			}
		}

		static void Kill(GameObject go)
		{
			if (go.destroyed) return;
			go.transform.children.ToList().ForEach(c => Kill(c.gameObject));
			if (go.activeInHierarchy)
				foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>())
					if (m.enabled) m.Call("OnDisable");
			// OnDestroy is never called here, unlike Unity.
			go.destroyed = true;
			go.components.ForEach(c => c.destroyed = true);
			objects.Remove(go);
		}

		/// <summary>Empties the scene and the clock, for tests.</summary>
		public static void Reset()
		{
			objects.ForEach(g => { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); });
			objects.Clear();
			tasks.Clear();
			destroys.Clear();
			nextFrame.Clear();
			pendingLevel = null;
			Time.now = 0;
			Time.timeScale = 1f;
			PlayerPrefs.values.Clear();
		}
	}
}
