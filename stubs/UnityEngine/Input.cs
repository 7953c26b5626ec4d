// Stands in for the engine's Time, Screen, Input and Event, fed by EngineHost one frame at a time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Time steps a fixed 1/30 s per host frame, and Input holds the mouse and key states
	/// EngineHost sets, clearing the down and up flags after each frame.
	/// </summary>
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Space = 32,
		Alpha1 = 49,
		Alpha2 = 50,
		Alpha3 = 51,
		Alpha4 = 52,
		Alpha5 = 53,
		Alpha6 = 54,
		Alpha7 = 55,
		Alpha8 = 56,
		Alpha9 = 57,
		B = 98,
		D = 100,
		E = 101,
		P = 112,
		Q = 113,
		W = 119,
		Keypad1 = 257,
		Keypad2 = 258,
		Keypad3 = 259,
		Keypad4 = 260,
		Keypad5 = 261,
		Keypad6 = 262,
		Keypad7 = 263,
		Keypad8 = 264,
		Keypad9 = 265,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		LeftAlt = 308,
	}

	public sealed class Time
	{
		private const float Step = 1f / 30f;

		private static float sTimeScale = 1f;
		private static float sDeltaTime;
		private static int sFrameCount;

		internal static void Reset()
		{
			sTimeScale = 1f;
			sDeltaTime = 0f;
			sFrameCount = 0;
		}

		internal static void Advance()
		{
			sFrameCount++;
			sDeltaTime = Step * sTimeScale;
		}

		public static float deltaTime { get { return sDeltaTime; } }
		public static float smoothDeltaTime { get { return sDeltaTime; } }
		/// <summary>
		/// Fixed at 1/30 with no setter, unlike Unity, whose default is 0.02 and can be set.
		/// </summary>
		public static float fixedDeltaTime { get { return Step; } }
		public static int frameCount { get { return sFrameCount; } }
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value; } }
	}

	public sealed class Screen
	{
		private static int sWidth = 1024;
		private static int sHeight = 768;
		private static bool sFullScreen;

		public static int width { get { return sWidth; } }
		public static int height { get { return sHeight; } }
		public static bool fullScreen { get { return sFullScreen; } set { sFullScreen = value; } }
		/// <summary>
		/// Always 1024 by 768 here, even after SetResolution.
		/// </summary>
		public static Resolution currentResolution { get { return new Resolution(1024, 768); } }
		public static Resolution[] resolutions { get { return new Resolution[] { new Resolution(1024, 768) }; } }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			sWidth = width;
			sHeight = height;
			sFullScreen = fullscreen;
		}
	}

	public sealed class Input
	{
		private static Vector3 sMousePosition;
		private static bool sMouseHeld;
		private static bool sMouseDown;
		private static bool sMouseUp;
		private static HashSet<KeyCode> sKeysHeld = new HashSet<KeyCode>();
		private static HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> sKeysUp = new HashSet<KeyCode>();

		internal static void Reset()
		{
			sMousePosition = Vector3.zero;
			sMouseHeld = sMouseDown = sMouseUp = false;
			sKeysHeld.Clear();
			sKeysDown.Clear();
			sKeysUp.Clear();
		}

		// Set by the host before a frame.
		internal static void SetMouse(float x, float y, bool held)
		{
			sMousePosition = new Vector3(x, y, 0f);
			sMouseDown = held && !sMouseHeld;
			sMouseUp = !held && sMouseHeld;
			sMouseHeld = held;
		}

		internal static void SetKey(KeyCode key, bool held)
		{
			if (held && !sKeysHeld.Contains(key)) sKeysDown.Add(key);
			if (!held && sKeysHeld.Contains(key)) sKeysUp.Add(key);
			if (held) sKeysHeld.Add(key); else sKeysHeld.Remove(key);
		}

		// After a frame: the down and up states last one frame.
		internal static void EndFrame()
		{
			sMouseDown = sMouseUp = false;
			sKeysDown.Clear();
			sKeysUp.Clear();
		}

		public static Vector3 mousePosition { get { return sMousePosition; } }
		/// <summary>
		/// Always zero here.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static bool anyKeyDown { get { return sKeysDown.Count > 0 || sMouseDown; } }

		/// <summary>
		/// Only button 0 is ever reported; other buttons are always false.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && sMouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && sMouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && sMouseUp; }
		public static bool GetKey(KeyCode key) { return sKeysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return sKeysUp.Contains(key); }
	}

	internal enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
		Used = 12,
	}

	public sealed class Event
	{
		private static Event sCurrent;

		internal EventType type;
		internal KeyCode keyCode;
		internal char character;
		internal Vector2 mousePosition;

		public static Event current { get { return sCurrent; } internal set { sCurrent = value; } }

		// "[enter]" is the keypad Enter, "return" the Return key, a single character its key.
		public static Event KeyboardEvent(string key)
		{
			Event e = new Event();
			e.type = EventType.KeyDown;
			switch (key.ToLowerInvariant())
			{
				case "[enter]": e.keyCode = KeyCode.KeypadEnter; break;
				case "return": e.keyCode = KeyCode.Return; break;
				case "backspace": e.keyCode = KeyCode.Backspace; break;
				case "space": e.keyCode = KeyCode.Space; break;
				default:
					if (key.Length == 1)
						e.keyCode = (KeyCode)char.ToLowerInvariant(key[0]);
					break;
			}
			return e;
		}

		// Unity compares keyboard events by type and key.
		public override bool Equals(object obj)
		{
			Event other = obj as Event;
			if (other == null)
				return false;
			if (type != other.type)
				return false;
			if (type == EventType.KeyDown || type == EventType.KeyUp)
				return keyCode == other.keyCode;
			return mousePosition == other.mousePosition;
		}

		public override int GetHashCode() { return (int)type * 1000 + (int)keyCode; }

		public override string ToString() { return "Event:" + type + " " + keyCode; }
	}
}
