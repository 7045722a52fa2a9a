// Stand-in for the Unity 4 engine (UnityEngine): immediate-mode GUI and input. Nothing is rendered: the controls answer
// the input that the host's driver injects and record what they draw, so that the host can read the screen.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	/// <summary>
	/// Only these five keys exist here; Unity's KeyCode has a member for each key.
	/// </summary>
	public enum KeyCode { None, Escape, Return, Space, M }

	[Serializable]
	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	[Serializable]
	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public int fontSize;
	}

	public class GUISkin : Object { }

	public class GUI
	{
		public static int depth;
		public static GUISkin skin;
		public static Color color = Color.white;
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static readonly Stack<Rect> clips = new Stack<Rect>();
		static int control;

		internal static void Begin()
		{
			offsets.Clear();
			clips.Clear();
			depth = 0;
			control = 0;
		}

		static Rect OnScreen(Rect r)
		{
			Vector2 o = offsets.Count > 0 ? offsets.Peek() : Vector2.zero;
			return new Rect(r.x + o.x, r.y + o.y, r.width, r.height);
		}

		static void Push(Rect area, Vector2 offset)
		{
			Rect clip = clips.Count > 0 ? clips.Peek() : area;
			float x = Math.Max(area.x, clip.x), y = Math.Max(area.y, clip.y);
			clips.Push(new Rect(x, y, Math.Min(area.x + area.width, clip.x + clip.width) - x, Math.Min(area.y + area.height, clip.y + clip.height) - y));
			offsets.Push(offset);
		}

		static void Pop()
		{
			if (offsets.Count == 0) return;
			offsets.Pop();
			clips.Pop();
		}

		static bool Visible(Rect screenRect) { return clips.Count == 0 || clips.Peek().Overlaps(screenRect); }

		// the injected click, used once, by the first control under it
		static bool Hit(Rect r)
		{
			Rect s = OnScreen(r);
			if (!Driver.clickPending || !s.Contains(Driver.click) || (clips.Count > 0 && !clips.Peek().Contains(Driver.click))) return false;
			Driver.clickPending = false;
			return true;
		}

		static void Record(string text, Texture texture, Rect r)
		{
			Rect s = OnScreen(r);
			if (Visible(s)) Driver.drawn.Add(new Driver.Drawn { text = text, texture = texture, rect = s });
		}

		public static void BeginGroup(Rect position)
		{
			Rect s = OnScreen(position);
			Push(s, new Vector2(s.x, s.y));
		}

		public static void EndGroup() { Pop(); }

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Rect s = OnScreen(position);
			Push(s, new Vector2(s.x - scrollPosition.x, s.y - scrollPosition.y));
			// The scroll position comes back unchanged: drags and the wheel never move it here, as
			// they do in Unity.
			return scrollPosition;
		}

		public static void EndScrollView() { Pop(); }
		public static void EndScrollView(bool handleScrollWheel) { Pop(); }

		public static void Label(Rect position, string text) { Record(text, null, position); }
		/// <summary>
		/// The style is ignored here, as in the other overloads that take one; Unity draws the
		/// label with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Record(text, null, position); }
		public static void Box(Rect position, string text) { Record(text, null, position); }
		public static void DrawTexture(Rect position, Texture image) { Record(null, image, position); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Record(null, image, position); }

		public static bool Button(Rect position, string text) { Record(text, null, position); return Hit(position); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, text); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { Record(null, image, position); return Hit(position); }

		/// <summary>
		/// Toggle adds nothing to the drawn list, so Shows never finds its text; Unity draws the
		/// box and the label.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Hit(position) ? !value : value; }

		public static string TextField(Rect position, string text) { return TextField(position, text, -1, null); }
		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text, -1, style); }

		public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
		{
			text = Edit(position, text, maxLength);
			Record(text, null, position);
			return text;
		}

		public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style)
		{
			password = Edit(position, password, maxLength);
			Record(new string(maskChar, password.Length), null, position);
			return password;
		}

		// a clicked text field takes the keyboard, then each typed character (backspace: '\b')
		static string Edit(Rect position, string text, int maxLength)
		{
			string id = Driver.current.GetHashCode() + "/" + (++control);
			if (Hit(position)) Driver.focus = id;
			if (Driver.focus != id || Driver.typed == '\0') return text;
			text = Driver.typed == '\b' ? text.Substring(0, Math.Max(0, text.Length - 1)) : text + Driver.typed;
			Driver.typed = '\0';
			return maxLength >= 0 && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public static class Input
	{
		internal static Vector3 mouse;
		internal static bool mouseDown, mouseUp;
		internal static Touch[] touchList = new Touch[0];
		internal static KeyCode key = KeyCode.None;

		public static Vector3 mousePosition { get { return mouse; } }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static Touch[] touches { get { return touchList; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		public static bool GetKeyDown(KeyCode k) { return k != KeyCode.None && k == key; }
	}
}
