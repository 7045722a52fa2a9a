// Stand-in for the Unity 4 engine (UnityEngine): objects, components and their life cycle as the game's scripts see them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = string.Empty;
		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static void Destroy(Object obj) { if ((object)obj != null) Driver.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.kept = true;
		}

		// fake null: a destroyed object equals null and is false
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && this == null; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true, kept;
		public string tag = "Untagged";
		public readonly Transform transform;

		public GameObject(string name)
		{
			this.name = name;
			all.Add(this);
			transform = new Transform();
			Attach(transform);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only a whole name matches here; in Unity a name containing '/' is followed as a path
		/// down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) { return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
		/// <summary>
		/// Any tag string is accepted here, and one that matches nothing gives null; Unity throws
		/// for a tag not defined in its tag manager.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return all.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Activation(value);
		}

		void Activation(bool on)
		{
			foreach (AudioSource a in components.OfType<AudioSource>())
				if (on && a.playOnAwake && a.clip != null) a.Play();
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
			{
				if (on) b.Wake(); else b.Sleep();
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.active) child.gameObject.Activation(on);
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		// Awake then OnEnable at once on an active object; deferred to SetActive(true) on an inactive one, as in Unity
		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Driver.SceneDefaults(c);
			Attach(c);
			if (activeInHierarchy && c is MonoBehaviour b) b.Wake();
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)components.FirstOrDefault(c => c is T && !c.destroyed); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type && !c.destroyed); }

		public T GetComponentInChildren<T>() where T : Component
		{
			T found = activeInHierarchy ? GetComponent<T>() : null;
			foreach (Transform child in transform.children)
				if (found == null) found = child.gameObject.GetComponentInChildren<T>();
			return found;
		}

		/// <summary>
		/// A message that no script answers is ignored here; Unity's default SendMessage logs an
		/// error when no receiver has the method.
		/// </summary>
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToArray())
				b.Call(methodName);
		}

		internal void DestroyNow()
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
			if (activeInHierarchy)
				foreach (MonoBehaviour b in components.OfType<MonoBehaviour>()) b.Sleep();
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour>()) if (b.awoken) b.Call("OnDestroy");
			foreach (Component c in components) c.destroyed = true;
			destroyed = true;
			transform.parent = null;
			all.Remove(this);
		}

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : Component { return gameObject.GetComponentInChildren<T>(); }
		public void SendMessage(string methodName) { gameObject.SendMessage(methodName); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b != null && b.awoken && gameObject.activeInHierarchy) b.Call(value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal bool awoken, started;
		internal int guiDepth;

		public Coroutine StartCoroutine(IEnumerator routine) { return Driver.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Method(methodName).Invoke(this, null)); }
		public void StopAllCoroutines() { Driver.StopCoroutines(this); }
		public void Invoke(string methodName, float time) { Driver.invokes.Add(new Driver.Invocation { owner = this, method = methodName, time = Time.time + time }); }
		public static void print(object message) { Debug.Log(message); }

		internal void Wake()
		{
			if (!awoken) { awoken = true; Call("Awake"); }
			if (enabled && gameObject.activeInHierarchy) Call("OnEnable");
		}

		internal void Sleep()
		{
			if (awoken && enabled) Call("OnDisable");
			Driver.StopCoroutines(this);
		}

		MethodInfo Method(string name)
		{
			string key = GetType().FullName + "." + name;
			if (!methods.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = GetType(); m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name);
				methods[key] = m;
			}
			return m;
		}

		// calls a message method of the script, as the engine does: exceptions are logged and the game goes on
		internal void Call(string name, params object[] args)
		{
			MethodInfo m = Method(name);
			if (m == null || m.GetParameters().Length != args.Length) return;
			// The return value is dropped, so a Start or other message written as an IEnumerator
			// never runs its body here; Unity runs such a Start as a coroutine.
			try { m.Invoke(this, args); }
			catch (TargetInvocationException e) { Driver.Error(e.InnerException); }
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}

		/// <summary>
		/// Only direct children match, by whole name; Unity's Transform.Find also takes a path with
		/// '/'.
		/// </summary>
		public Transform Find(string childName) { return children.FirstOrDefault(c => c.gameObject.name == childName); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}
	}
}
