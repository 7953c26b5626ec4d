// Stands in for the engine's immediate-mode GUI: nothing is drawn; labels are recorded, buttons and text fields take the host's input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Nothing is drawn: the host queues events, and RunPasses calls each GUI script's OnGUI once
	/// per queued event and then once for a repaint, whose label and field texts are kept for the
	/// screen listing. Buttons answer MouseUp events inside their rect, and text fields take
	/// KeyDown characters when focused.
	/// </summary>
	public enum TextAnchor
	{
		UpperCenter = 1,
	}

	public sealed class GUILayoutOption
	{
	}

	public class GUIContent
	{
		internal string text;

		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		private Color mTextColor = Color.black;

		public Color textColor { get { return mTextColor; } set { mTextColor = value; } }
	}

	public class GUIStyle
	{
		private GUIStyleState mNormal = new GUIStyleState();
		private GUIStyleState mHover = new GUIStyleState();
		private GUIStyleState mActive = new GUIStyleState();
		private GUIStyleState mFocused = new GUIStyleState();
		private TextAnchor mAlignment;
		private Font mFont;
		private int mFontSize;
		private string mName = "";

		public GUIStyleState normal { get { return mNormal; } }
		public GUIStyleState hover { get { return mHover; } }
		public GUIStyleState active { get { return mActive; } }
		public GUIStyleState focused { get { return mFocused; } }
		public TextAnchor alignment { get { return mAlignment; } set { mAlignment = value; } }
		public Font font { get { return mFont; } set { mFont = value; } }
		public int fontSize { get { return mFontSize; } set { mFontSize = value; } }
		public string name { get { return mName; } set { mName = value; } }
	}

	public sealed class GUISettings
	{
		private Color mCursorColor = Color.white;
		private float mCursorFlashSpeed = -1f;
		private Color mSelectionColor = new Color(0.5f, 0.5f, 1f);

		public Color cursorColor { get { return mCursorColor; } set { mCursorColor = value; } }
		public float cursorFlashSpeed { get { return mCursorFlashSpeed; } set { mCursorFlashSpeed = value; } }
		public Color selectionColor { get { return mSelectionColor; } set { mSelectionColor = value; } }
	}

	public sealed class GUISkin : Object
	{
		private GUISettings mSettings = new GUISettings();

		public GUISettings settings { get { return mSettings; } }
	}

	public class GUI
	{
		internal struct Drawn
		{
			public GameObject owner;
			public float y;
			public float x;
			public string text;
		}

		private static GUISkin sSkin = new GUISkin();
		private static Color sColor = Color.white;
		private static Matrix4x4 sMatrix;
		private static List<Event> sEvents = new List<Event>();
		private static List<Drawn> sLabels = new List<Drawn>();
		private static GameObject sOwner;
		private static string sFocus;
		private static string sNextName;
		private static bool sSelected;
		private static int sTextFields;
		private static int sLastTextFields;

		internal static List<Drawn> labels { get { return sLabels; } }

		internal static void Reset()
		{
			sSkin = new GUISkin();
			sColor = Color.white;
			sEvents.Clear();
			sLabels.Clear();
			sFocus = null;
			sNextName = null;
			sLastTextFields = 0;
		}

		// Queued by the host for the next frame's OnGUI passes.
		internal static void Queue(Event e) { sEvents.Add(e); }

		// One pass per queued event, then a repaint pass whose labels are kept for the screen listing.
		internal static void RunPasses()
		{
			List<Event> events = new List<Event>(sEvents);
			sEvents.Clear();
			Event repaint = new Event();
			repaint.type = EventType.Repaint;
			events.Add(repaint);
			foreach (Event e in events)
			{
				Event.current = e;
				sTextFields = 0;
				if (e.type == EventType.Repaint)
					sLabels.Clear();
				foreach (MonoBehaviour mb in Engine.GuiScripts())
				{
					sOwner = mb.gameObject;
					sNextName = null;
					Engine.Call(mb, "OnGUI");
				}
				sLastTextFields = sTextFields;
			}
			sOwner = null;
			Event.current = null;
		}

		private static void Record(Rect position, string text)
		{
			if (Event.current == null || Event.current.type != EventType.Repaint || string.IsNullOrEmpty(text))
				return;
			Drawn l = new Drawn();
			l.owner = sOwner;
			l.x = position.x;
			l.y = position.y;
			l.text = text;
			sLabels.Add(l);
		}

		private static bool Clicked(Rect position)
		{
			Event e = Event.current;
			if (e == null || e.type != EventType.MouseUp || !position.Contains(e.mousePosition.x, e.mousePosition.y))
				return false;
			e.type = EventType.Used;
			return true;
		}

		// The focused field, or else the only one, takes the typed characters.
		internal static string Typing(Rect position, string text)
		{
			string controlName = sNextName;
			sNextName = null;
			int index = sTextFields++;
			Record(position, text);
			Event e = Event.current;
			if (e == null || e.type != EventType.KeyDown)
				return text;
			bool focused = sFocus != null ? controlName == sFocus : index == 0 && sLastTextFields <= 1;
			if (!focused)
				return text;
			// A field that has just got the focus has all its text selected: the first key replaces it.
			if (sSelected && (e.keyCode == KeyCode.Backspace || e.character == '\b' || e.character >= ' '))
			{
				sSelected = false;
				text = "";
				if (e.character < ' ')
				{
					e.type = EventType.Used;
					return text;
				}
			}
			if (e.keyCode == KeyCode.Backspace || e.character == '\b')
			{
				if (text.Length > 0)
					text = text.Substring(0, text.Length - 1);
			}
			else if (e.character >= ' ')
				text = text + e.character;
			else
				return text;
			e.type = EventType.Used;
			return text;
		}

		public static GUISkin skin { get { return sSkin; } set { sSkin = value; } }
		public static Color color { get { return sColor; } set { sColor = value; } }
		/// <summary>
		/// The matrix and color are only stored; unlike Unity, they change neither recorded
		/// positions nor click hits.
		/// </summary>
		public static Matrix4x4 matrix { get { return sMatrix; } set { sMatrix = value; } }

		public static void SetNextControlName(string name) { sNextName = name; }
		// Each call (the game focuses its name field once each time it shows it) selects the field's text.
		public static void FocusControl(string name)
		{
			sSelected = true;
			sFocus = name;
		}

		public static void Label(Rect position, string text) { Record(position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record(position, text); }
		public static void Box(Rect position, string text) { Record(position, text); }

		/// <summary>
		/// Any MouseUp inside the rect counts as a click here, with no earlier press on the button
		/// needed as in Unity.
		/// </summary>
		public static bool Button(Rect position, string text) { return Clicked(position); }
		public static bool Button(Rect position, GUIContent content) { return Clicked(position); }

		public static string TextField(Rect position, string text) { return Typing(position, text); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Typing(position, text); }

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			if (!Clicked(position) || texts.Length == 0)
				return selected;
			int rows = (texts.Length + xCount - 1) / xCount;
			Vector2 p = Event.current.mousePosition;
			int column = (int)((p.x - position.x) / (position.width / xCount));
			int row = (int)((p.y - position.y) / (position.height / rows));
			int cell = row * xCount + column;
			return cell < texts.Length ? cell : selected;
		}
	}

	// Layout has no positions here: buttons are never hit, labels and fields are recorded at the top.
	public class GUILayout
	{
		private static readonly Rect NoRect = new Rect(0f, 0f, 0f, 0f);

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		/// <summary>
		/// The scroll position comes back unchanged in this stub, so nothing scrolls.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }

		/// <summary>
		/// Always false in this stub, so layout buttons can never be clicked, unlike Unity.
		/// </summary>
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(NoRect, text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typing(NoRect, text); }

		/// <summary>
		/// These options carry no size in this stub and nothing reads them.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
	}
}
