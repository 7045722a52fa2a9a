// Stand-in for the Unity 4 engine: the host's driver. It does the host's part (scenes are not written: the host registers
// a builder per level name), runs frames on a virtual clock and injects the player's input and the engine's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal float resumeAt;
		internal int steppedFrame;
		internal bool done;
	}

	public static class Driver
	{
		public class Drawn
		{
			public string text;
			public Texture texture;
			public Rect rect;
		}

		internal class Invocation
		{
			internal MonoBehaviour owner;
			internal string method;
			internal float time;
		}

		public static float frameTime = 0.05f;
		public static int frame;
		public static List<Drawn> drawn = new List<Drawn>();
		public static List<string> urlsOpened = new List<string>();
		public static List<string> androidCalls = new List<string>();
		public static List<Exception> errors = new List<Exception>();
		public static event Action onReset;
		internal static List<string> levels = new List<string>();
		internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static string pendingLevel, focus;
		internal static MonoBehaviour current;
		internal static Vector2 click;
		internal static bool clickPending;
		internal static char typed;

		// a new start of the game: an empty world, the clock at 0, the preferences saved in persistentDataPath read back
		public static void Reset(string persistentDataPath)
		{
			foreach (GameObject go in GameObject.all.ToArray())
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			GameObject.all.Clear();
			coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); levels.Clear(); scenes.Clear();
			drawn.Clear(); urlsOpened.Clear(); androidCalls.Clear(); errors.Clear(); Resources.loaded.Clear();
			pendingLevel = focus = null;
			frame = 0;
			Time.time = Time.deltaTime = 0f;
			Time.timeScale = 1f;
			// The screen is fixed at 1024 by 768 here, while Unity reports the real display size.
			Screen.width = 1024;
			Screen.height = 768;
			Application.loadedLevelName = string.Empty;
			Application.loadedLevel = 0;
			Application.platform = RuntimePlatform.LinuxPlayer;
			Application.persistentDataPath = persistentDataPath;
			AudioListener.pause = false;
			GUI.skin = null;
			CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			PlayerPrefs.Load();
			ClearInput();
			onReset?.Invoke();
		}

		// the builder creates the objects that the scene would hold
		public static void Scene(string name, Action build)
		{
			scenes[name] = build;
			if (!levels.Contains(name)) levels.Add(name);
		}

		// loads a level at once, as the host does at start
		public static void Load(string name)
		{
			Application.LoadLevel(name);
			LoadPending();
		}

		public static void Frame()
		{
			frame++;
			Time.deltaTime = frameTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (MonoBehaviour b in Live())
				if (!b.started && b.enabled && Alive(b)) { b.started = true; b.Call("Start"); }
			foreach (MonoBehaviour b in Live()) if (Alive(b)) b.Call("Update");
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Alive(c.owner) && c.steppedFrame < frame && Ready(c)) Step(c);
			coroutines.RemoveAll(c => c.done);
			foreach (Invocation i in invokes.Where(i => i.time <= Time.time).ToArray())
			{
				invokes.Remove(i);
				if (i.owner != null) i.owner.Call(i.method);
			}
			foreach (MonoBehaviour b in Live()) if (Alive(b)) b.Call("LateUpdate");
			drawn.Clear();
			foreach (MonoBehaviour b in Live().OrderBy(b => b.guiDepth))
			{
				if (!Alive(b)) continue;
				current = b;
				GUI.Begin();
				// OnGUI runs once per frame here; Unity calls it several times a frame, once for
				// each GUI event, such as layout, repaint and each input event.
				b.Call("OnGUI");
				b.guiDepth = GUI.depth;
			}
			foreach (Object o in destroyQueue.ToArray())
			{
				if (o is GameObject go && !go.destroyed) go.DestroyNow();
				else if (o is Component c && !c.destroyed) { c.destroyed = true; c.gameObject.components.Remove(c); }
			}
			destroyQueue.Clear();
			LoadPending();
			ClearInput();
		}

		public static void Frames(int count) { for (int i = 0; i < count; i++) Frame(); }

		// frames until the virtual clock has moved on by that time (at most 100000 frames)
		public static void Run(float seconds)
		{
			float end = Time.time + seconds - 0.0001f;
			for (int i = 0; i < 100000 && Time.time < end; i++) Frame();
		}

		public static bool RunUntil(Func<bool> condition, int maxFrames = 2000)
		{
			for (int i = 0; i < maxFrames && !condition(); i++) Frame();
			return condition();
		}

		// a click or tap at a GUI point (origin top left), in one frame
		public static void Click(float x, float y)
		{
			click = new Vector2(x, y);
			clickPending = true;
			Input.mouse = new Vector3(x, Screen.height - y, 0);
			Input.mouseDown = Input.mouseUp = true;
			Frame();
		}

		public static void Click(Rect r) { Click(r.x + r.width / 2, r.y + r.height / 2); }

		// each character is a key press of its own frame; '\b' deletes
		public static void Type(string text)
		{
			foreach (char ch in text)
			{
				typed = ch;
				Frame();
			}
		}

		// a touch at a screen point (origin bottom left), in one frame
		public static void Touch(Vector2 position, TouchPhase phase, Vector2 delta)
		{
			Input.touchList = new[] { new Touch { position = position, phase = phase, deltaPosition = delta } };
			Frame();
		}

		public static void Key(KeyCode key)
		{
			Input.key = key;
			Frame();
		}

		public static void MouseUp(GameObject go) { Send(go, "OnMouseUp"); }
		public static void TriggerEnter(GameObject go, Collider other) { Send(go, "OnTriggerEnter", other); }
		public static void TriggerExit(GameObject go, Collider other) { Send(go, "OnTriggerExit", other); }
		public static void ApplicationPause(bool paused) { foreach (MonoBehaviour b in Live()) b.Call("OnApplicationPause", paused); }
		public static void ApplicationFocus(bool focused) { foreach (MonoBehaviour b in Live()) b.Call("OnApplicationFocus", focused); }

		// the screen of the last frame holds this text
		public static bool Shows(string text) { return drawn.Any(d => d.text == text); }

		internal static void Send(GameObject go, string message, params object[] args)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray()) if (Alive(b)) b.Call(message, args);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in coroutines.Where(c => c.owner == (object)owner)) c.done = true;
		}

		static void Step(Coroutine c)
		{
			c.steppedFrame = frame;
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e)
			{
				c.done = true;
				Error(e);
				return;
			}
			c.waitFor = c.routine.Current;
			if (c.waitFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
		}

		static bool Ready(Coroutine c)
		{
			if (c.waitFor is WaitForSeconds) return Time.time + 0.0001f >= c.resumeAt;
			if (c.waitFor is WWW www) return www.isDone;
			if (c.waitFor is Coroutine inner) return inner.done;
			// Any other yielded value resumes at the next frame's coroutine pass, after Update; in
			// Unity some yield instructions wait for other points instead, such as the end of the
			// frame.
			return true;
		}

		internal static void Error(Exception e)
		{
			errors.Add(e);
			Debug.LogError(e);
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
		}

		static bool Alive(MonoBehaviour b) { return b != null && b.enabled && b.gameObject.activeInHierarchy; }

		static void LoadPending()
		{
			string name = pendingLevel;
			if (name == null) return;
			pendingLevel = null;
			if (!levels.Contains(name)) levels.Add(name);
			Application.loadedLevelName = name;
			Application.loadedLevel = levels.IndexOf(name);
			foreach (GameObject go in GameObject.all.Where(g => g.transform.parent == null && !g.kept).ToArray()) go.DestroyNow();
			if (scenes.TryGetValue(name, out Action build)) build();
		}

		static void ClearInput()
		{
			clickPending = Input.mouseDown = Input.mouseUp = false;
			Input.touchList = new Touch[0];
			Input.key = KeyCode.None;
			typed = '\0';
		}

		// fields as a scene load leaves them: strings "", arrays empty, plain serializable objects created
		internal static void SceneDefaults(Component c)
		{
			for (System.Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					System.Type ft = f.FieldType;
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) != null) continue;
					if (ft == typeof(string)) f.SetValue(c, string.Empty);
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && ft.Namespace != "System.Collections" && ft.GetConstructor(System.Type.EmptyTypes) != null)
						f.SetValue(c, Activator.CreateInstance(ft));
				}
		}
	}
}
