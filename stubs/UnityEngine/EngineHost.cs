// Stands in for the engine's host side (not Unity API): starts the first scene, runs frames, feeds input, lists the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class EngineHost
	{
		// scenes: the game's scene class. Scene "X" is built by its public method `void Scene_X()`,
		// prefab "A/B" by `GameObject Prefab_A_B()` ('/' and other non-identifier characters -> '_').
		// sceneNames: the build order (index 0 = first scene) for LoadLevel(int) and loadedLevel.
		public static void Start(object scenes, string[] sceneNames)
		{
			Engine.Reset(scenes, sceneNames);
			Engine.LoadLevelNow(sceneNames[0], false, null, false);
		}

		public static void Frame()
		{
			Engine.Frame();
			Input.EndFrame();
		}

		// Frames, not scaled time: ceil(seconds * 30).
		public static void Wait(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds * 30f - 0.0001f);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		// Mouse down, then up, over the centre of the named active object's collider, seen through
		// the top-most camera whose culling mask has the object's layer.
		public static bool Click(string objectName)
		{
			Vector3 point;
			if (!ScreenPoint(objectName, out point))
				return false;
			Click(point.x, point.y);
			return true;
		}

		// A click at a screen point (pixels, origin bottom-left): pressed one frame, held the next, as a
		// player's finger or mouse button is, and released on a third.
		public static void Click(float x, float y)
		{
			Input.SetMouse(x, y, true);
			GUI.Queue(MouseEvent(EventType.MouseDown, x, y));
			Frame();
			Frame();
			Input.SetMouse(x, y, false);
			GUI.Queue(MouseEvent(EventType.MouseUp, x, y));
			Frame();
		}

		// The pointer moves to a screen point with no button pressed, for one frame.
		public static void Move(float x, float y)
		{
			Input.SetMouse(x, y, false);
			Frame();
		}

		// A drag through screen points xy = x1 y1 ... xn yn: the mouse goes down at the first point, is
		// held one frame at each point in turn, and is released at the last point on one more frame.
		public static void Drag(float[] xy)
		{
			int n = xy.Length / 2;
			Input.SetMouse(xy[0], xy[1], true);
			GUI.Queue(MouseEvent(EventType.MouseDown, xy[0], xy[1]));
			Frame();
			for (int i = 1; i < n; i++)
			{
				Input.SetMouse(xy[2 * i], xy[2 * i + 1], true);
				Frame();
			}
			Input.SetMouse(xy[2 * n - 2], xy[2 * n - 1], false);
			GUI.Queue(MouseEvent(EventType.MouseUp, xy[2 * n - 2], xy[2 * n - 1]));
			Frame();
		}

		// One frame with the key down (also a KeyDown event for OnGUI), then one with it up.
		public static void Key(KeyCode key)
		{
			Input.SetKey(key, true);
			Event e = new Event();
			e.type = EventType.KeyDown;
			e.keyCode = key;
			e.character = key == KeyCode.Return || key == KeyCode.KeypadEnter ? '\n' : (key == KeyCode.Backspace ? '\b' : '\0');
			GUI.Queue(e);
			Frame();
			Input.SetKey(key, false);
			Frame();
		}

		// One KeyDown event per character for OnGUI text fields, over the next frame.
		public static void Type(string text)
		{
			foreach (char ch in text)
			{
				Event e = new Event();
				e.type = EventType.KeyDown;
				e.character = ch;
				e.keyCode = ch == '\b' ? KeyCode.Backspace : KeyCode.None;
				GUI.Queue(e);
			}
			Frame();
		}

		public static bool QuitRequested { get { return Application.quitRequested; } }

		// What is on screen, top to bottom: `text  NAME  "the text"` for shown text, `click NAME "label"  X Y`
		// for clickable objects (X Y: their screen point; the label when a child shows text).
		public static string Screen()
		{
			List<KeyValuePair<Vector3, string>> lines = new List<KeyValuePair<Vector3, string>>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				TextMesh mesh = go.GetComponent<TextMesh>();
				Renderer renderer = go.renderer;
				Vector3 point;
				// As a renderer, a fully transparent text is not seen.
				if (mesh != null && !string.IsNullOrEmpty(mesh.text) && (renderer == null || renderer.enabled && (renderer.sharedMaterial == null || renderer.sharedMaterial.color.a > 0f))
					&& OnScreen(go, go.transform.position, out point))
					lines.Add(new KeyValuePair<Vector3, string>(point, "text  " + go.name + "  \"" + mesh.text + "\""));
				GUIText guiText = go.GetComponent<GUIText>();
				if (guiText != null && guiText.enabled && !string.IsNullOrEmpty(guiText.text))
				{
					Vector3 p = go.transform.position;
					lines.Add(new KeyValuePair<Vector3, string>(new Vector3(p.x * UnityEngine.Screen.width, p.y * UnityEngine.Screen.height, 0f), "text  " + go.name + "  \"" + guiText.text + "\""));
				}
				BoxCollider box = go.GetComponent<BoxCollider>();
				if (box != null && box.enabled && OnScreen(go, box.worldCenter, out point))
					lines.Add(new KeyValuePair<Vector3, string>(point, "click " + go.name + Label(go.transform) + "  " + Math.Round(point.x) + " " + Math.Round(point.y)));
			}
			foreach (GUI.Drawn label in GUI.labels)
			{
				string owner = label.owner != null ? label.owner.name : "GUI";
				lines.Add(new KeyValuePair<Vector3, string>(new Vector3(label.x, UnityEngine.Screen.height - label.y, 0f), "text  " + owner + "  \"" + label.text + "\""));
			}
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<Vector3, string> line in lines.OrderByDescending(l => Math.Round(l.Key.y)).ThenBy(l => Math.Round(l.Key.x)))
				sb.Append(line.Value).Append('\n');
			return sb.ToString();
		}

		// The text a clickable object shows on itself (a button's label is its child), in quotes.
		private static string Label(Transform t)
		{
			foreach (Transform child in t)
			{
				TextMesh mesh = child.gameObject.GetComponent<TextMesh>();
				if (child.gameObject.activeInHierarchy && mesh != null && !string.IsNullOrEmpty(mesh.text))
					return " \"" + mesh.text + "\"";
			}
			return "";
		}

		// The top-most enabled camera that sees the object's layer.
		private static Camera CameraFor(GameObject go)
		{
			Camera best = null;
			foreach (Camera cam in Camera.allCameras)
				if (cam.Sees(go.layer) && (best == null || cam.depth > best.depth))
					best = cam;
			return best;
		}

		private static bool OnScreen(GameObject go, Vector3 world, out Vector3 point)
		{
			point = Vector3.zero;
			Camera cam = CameraFor(go);
			if (cam == null)
				return false;
			point = cam.WorldToScreenPoint(world);
			Rect p = cam.pixelRect;
			return p.Contains(point.x, point.y);
		}

		private static bool ScreenPoint(string objectName, out Vector3 point)
		{
			point = Vector3.zero;
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (go.name != objectName || !go.activeInHierarchy)
					continue;
				BoxCollider box = go.GetComponent<BoxCollider>();
				Camera cam = CameraFor(go);
				if (box == null || !box.enabled || cam == null)
					continue;
				point = cam.WorldToScreenPoint(box.worldCenter);
				return true;
			}
			return false;
		}

		private static Event MouseEvent(EventType type, float x, float y)
		{
			Event e = new Event();
			e.type = type;
			e.mousePosition = new Vector2(x, UnityEngine.Screen.height - y);
			return e;
		}
	}
}
