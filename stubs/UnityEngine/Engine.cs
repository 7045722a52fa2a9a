// Stand-in for the Unity 4 engine (UnityEngine): application, screen, time, saved preferences, resources, log, and the
// components that only render, sound or simulate, kept as plain state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum ThreadPriority { Low, BelowNormal, Normal, High }
	public enum TextureFormat { Alpha8, RGB24, RGBA32, ARGB32 }

	public class ExecuteInEditMode : Attribute { }
	public class SerializeField : Attribute { }

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone = true;
		public float progress = 1f;
		public bool allowSceneActivation = true;
	}

	public static class Application
	{
		public static string loadedLevelName = string.Empty;
		public static int loadedLevel;
		public static string persistentDataPath = Path.GetTempPath();
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
		public static bool isEditor;
		public static ThreadPriority backgroundLoadingPriority = ThreadPriority.Normal;

		// the level loads at the end of the frame
		public static void LoadLevel(string name) { Driver.pendingLevel = name; }
		public static void LoadLevel(int index) { LoadLevel(index < Driver.levels.Count ? Driver.levels[index] : index.ToString()); }
		/// <summary>
		/// Unlike Unity, whose operation reports progress over later frames, this stub returns one
		/// already done with progress 1, while the level still waits for the end of the frame.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(string name) { LoadLevel(name); return new AsyncOperation(); }
		/// <summary>
		/// The URL is only recorded in Driver.urlsOpened; no browser opens as it would in Unity.
		/// </summary>
		public static void OpenURL(string url) { Driver.urlsOpened.Add(url); }
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool fullScreen;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
	}

	public static class Time
	{
		public static float time, deltaTime, timeScale = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> prefs = new Dictionary<string, object>();
		static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		public static int GetInt(string key, int defaultValue = 0) { return prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetString(string key, string value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }

		/// <summary>
		/// Unlike Unity, which keeps preferences in the platform's own store, this stub writes them
		/// as JSON to playerprefs.json under persistentDataPath, each value with its type name so
		/// Load can restore ints and floats.
		/// </summary>
		public static void Save()
		{
			var saved = new Dictionary<string, string[]>();
			foreach (var p in prefs) saved[p.Key] = new[] { p.Value.GetType().Name, Convert.ToString(p.Value, CultureInfo.InvariantCulture) };
			System.IO.File.WriteAllText(File, JsonSerializer.Serialize(saved));
		}

		internal static void Load()
		{
			prefs.Clear();
			if (!System.IO.File.Exists(File)) return;
			foreach (var p in JsonSerializer.Deserialize<Dictionary<string, string[]>>(System.IO.File.ReadAllText(File)))
				prefs[p.Key] = p.Value[0] == "Int32" ? int.Parse(p.Value[1]) : p.Value[0] == "Single" ? float.Parse(p.Value[1], CultureInfo.InvariantCulture) : (object)p.Value[1];
		}
	}

	public static class Resources
	{
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
		internal static Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		// name.png of the game's Resources folder as a Texture2D, else null
		public static Object Load(string path)
		{
			if (!loaded.TryGetValue(path, out Object asset))
			{
				string file = Path.Combine(folder, path + ".png");
				Texture2D texture = new Texture2D(2, 2) { name = path };
				loaded[path] = asset = File.Exists(file) && texture.LoadImage(File.ReadAllBytes(file)) ? texture : null;
			}
			return asset;
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool playOnAwake = true;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		/// <summary>
		/// An empty body: nothing plays, while Unity plays the clip at that point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public class AudioListener : Behaviour
	{
		public static bool pause;
	}

	public class AnimationState
	{
		public float speed = 1f;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public string playing;
		/// <summary>
		/// A name with no clip gets a new state here, where Unity gives null.
		/// </summary>
		public AnimationState this[string name] { get { if (!states.ContainsKey(name)) states[name] = new AnimationState(); return states[name]; } }
		public void Play(string name) { playing = name; }
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public bool IsPlaying(string name) { return playing == name; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
		public Color GetColor(string propertyName) { return colors.TryGetValue(propertyName, out Color c) ? c : Color.white; }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color fogColor;
		public static float fogDensity;
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Collider : Component { }

	public struct RaycastHit
	{
		public Vector3 point;
	}

	public static class Physics
	{
		// no colliders here: nothing is hit
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public class Camera : Behaviour
	{
		public static Camera main { get { GameObject go = GameObject.FindGameObjectWithTag("MainCamera"); return go != null ? go.GetComponent<Camera>() : null; } }
		public static Camera mainCamera { get { return main; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Rect pixelInset;
		public bool HitTest(Vector3 screenPosition) { return pixelInset.Contains(screenPosition); }
	}

	// no device here: the calls are logged and answer empty objects
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args) { Driver.androidCalls.Add(className + "." + methodName); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName); }
		public void Dispose() { }
		public override string ToString() { return className; }

		T Answer<T>(string member)
		{
			Driver.androidCalls.Add(className + "." + member);
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + member) : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
