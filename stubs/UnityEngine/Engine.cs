// Stands in for the engine's core loop: object registry, messages, coroutines, destroy, instantiate, level loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal Type requiredType;

		public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
	}

	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// The menu name is dropped in this stub; in Unity the attribute lists the script under
		/// that name in the editor's Add Component menu.
		/// </summary>
		public AddComponentMenu(string menuName) { }
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal float resumeAt;
		internal int stepFrame = -1;
		internal int endOfFrameStep = -1;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool isDone;

		/// <summary>
		/// In this stub, progress is only ever 0 or 1. In Unity it rises between 0 and 1 while the
		/// load runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
	}

	internal static class Engine
	{
		private struct PendingDestroy
		{
			public Object target;
			public float time;
		}

		private struct PendingLoad
		{
			public string name;
			public bool additive;
			public AsyncOperation operation;
		}

		private static List<GameObject> sObjects = new List<GameObject>();
		private static List<PendingDestroy> sDestroys = new List<PendingDestroy>();
		private static List<PendingLoad> sLoads = new List<PendingLoad>();
		private static List<Coroutine> sCoroutines = new List<Coroutine>();
		private static Dictionary<string, Type> sComponentTypes = new Dictionary<string, Type>();
		private static Dictionary<Type, Dictionary<string, MethodInfo[]>> sMethods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		private static bool sRemoved;
		private static int sTemplateDepth;
		private static object sScenes;
		private static string[] sSceneNames = new string[0];

		// Game time is a sum of float steps; a wait of n steps ends on the n-th frame despite rounding.
		internal const float Epsilon = 0.0001f;

		internal static string loadedLevelName = "";
		internal static int loadedLevel;
		internal static float time;

		internal static bool BuildingTemplate { get { return sTemplateDepth > 0; } }
		internal static string[] sceneNames { get { return sSceneNames; } }

		internal static void Reset(object scenes, string[] sceneNames)
		{
			sObjects.Clear();
			sDestroys.Clear();
			sLoads.Clear();
			sCoroutines.Clear();
			sTemplateDepth = 0;
			sScenes = scenes;
			sSceneNames = sceneNames;
			loadedLevelName = "";
			loadedLevel = 0;
			time = 0f;
			Time.Reset();
			Input.Reset();
			Random.Reset();
			GUI.Reset();
			Resources.Reset();
			Application.Reset();
		}

		internal static void Register(GameObject go) { sObjects.Add(go); }

		// A snapshot of the live objects in creation order.
		internal static GameObject[] LiveObjects()
		{
			if (sRemoved)
			{
				sObjects.RemoveAll(go => go.destroyed);
				sRemoved = false;
			}
			return sObjects.ToArray();
		}

		internal static GameObject Find(string name)
		{
			foreach (GameObject go in sObjects)
				if (go.name == name && go.activeInHierarchy)
					return go;
			if (name.IndexOf('/') < 0)
				return null;
			// A hierarchy path: "a/b/c", or "/a/b/c" from a root object (sprite sheet objects are named
			// after their Resources path, so an exact name is tried first).
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in sObjects)
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
					continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				while (i >= 0 && t.parent != null && t.parent.gameObject.name == parts[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0 && (!fromRoot || t.parent == null))
					return go;
			}
			return null;
		}

		internal static Type FindComponentType(string className)
		{
			Type found;
			if (sComponentTypes.TryGetValue(className, out found))
				return found;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = assembly.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && t.Name == className && typeof(Component).IsAssignableFrom(t))
					{
						found = t;
						break;
					}
				}
				if (found != null)
					break;
			}
			sComponentTypes[className] = found;
			return found;
		}

		// ---- calls by name ----

		private static MethodInfo[] Methods(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!sMethods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo[]>();
				sMethods[type] = byName;
			}
			MethodInfo[] found;
			if (byName.TryGetValue(name, out found))
				return found;
			// The most derived class that declares the name wins, private and inherited methods included.
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && list.Count == 0; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
						list.Add(m);
			}
			found = list.ToArray();
			byName[name] = found;
			return found;
		}

		// The method to call: with one parameter when a value is given, with none otherwise, or else the other one.
		private static MethodInfo Pick(Type type, string name, bool withValue)
		{
			MethodInfo[] methods = Methods(type, name);
			foreach (MethodInfo m in methods)
				if ((m.GetParameters().Length == 1) == withValue)
					return m;
			return methods.Length > 0 ? methods[0] : null;
		}

		internal static void Invoke(Object target, MethodInfo method, object value)
		{
			try
			{
				method.Invoke(target, method.GetParameters().Length == 1 ? new object[] { value } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		internal static bool Call(Component c, string name) { return Call(c, name, null, false); }

		internal static bool Call(Component c, string name, object value, bool withValue)
		{
			MethodInfo m = Pick(c.GetType(), name, withValue);
			if (m == null)
				return false;
			Invoke(c, m, value);
			return true;
		}

		internal static void SendMessage(List<GameObject> targets, string name, object value, bool withValue, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets)
			{
				if (!go.live || !go.activeInHierarchy)
					continue;
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour && Object.Alive(c))
						received |= Call(c, name, value, withValue);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// An animation event: the parameter that fits the receiving method.
		internal static void SendAnimationEvent(GameObject go, AnimationEvent e)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour) || !Object.Alive(c))
					continue;
				MethodInfo[] methods = Methods(c.GetType(), e.functionName);
				if (methods.Length == 0)
					continue;
				received = true;
				MethodInfo m = methods[0];
				object value = null;
				if (m.GetParameters().Length == 1)
				{
					Type p = m.GetParameters()[0].ParameterType;
					// A parameter of any type other than float, int or string gets the event
					// itself. A receiver that takes an Object reference is therefore not handed
					// the event's object reference parameter, as it would be in Unity.
					if (p == typeof(float)) value = e.floatParameter;
					else if (p == typeof(int)) value = e.intParameter;
					else if (p == typeof(string)) value = e.stringParameter;
					else value = e;
				}
				Invoke(c, m, value);
			}
			if (!received)
				Debug.LogError("AnimationEvent '" + e.functionName + "' has no receiver! Are you missing a component?");
		}

		// Every enabled script of the active live objects.
		private static IEnumerable<MonoBehaviour> Scripts()
		{
			foreach (GameObject go in LiveObjects())
				foreach (Component c in go.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && Object.Alive(mb) && mb.awoken && mb.enabled && go.live && go.activeInHierarchy)
						yield return mb;
				}
		}

		internal static IEnumerable<MonoBehaviour> GuiScripts()
		{
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started && Methods(mb.GetType(), "OnGUI").Length > 0)
					yield return mb;
		}

		internal static void SendToAll(string name, object value, bool withValue)
		{
			foreach (MonoBehaviour mb in Scripts())
				Call(mb, name, value, withValue);
		}

		// ---- life cycle ----

		internal static void Awake(Component c)
		{
			if (c.awoken)
				return;
			c.awoken = true;
			if (c is MonoBehaviour)
				Call(c, "Awake");
			else if (c is Animation)
				((Animation)c).AutoPlay();
		}

		internal static void AwakeTree(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			go.transform.Collect(list);
			foreach (GameObject g in list)
				foreach (Component c in g.components.ToArray())
					if (g.activeInHierarchy && Object.Alive(c))
						Awake(c);
		}

		internal static void SendDisable(GameObject go)
		{
			List<GameObject> list = new List<GameObject>();
			go.transform.Collect(list);
			foreach (GameObject g in list)
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.awoken && mb.enabled && Object.Alive(mb))
						Call(mb, "OnDisable");
				}
		}

		internal static void Destroy(Object obj, float delay)
		{
			if ((object)obj == null)
				return;
			PendingDestroy d = new PendingDestroy();
			d.target = obj;
			d.time = time + delay;
			sDestroys.Add(d);
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			GameObject go = obj as GameObject;
			Component c = obj as Component;
			if (go != null)
			{
				if (go.live && go.activeInHierarchy)
					SendDisable(go);
				go.transform.SetParent(null);
				MarkDestroyed(go);
			}
			else if (c != null)
			{
				// Destroying a Transform is silently ignored in this stub. Unity instead logs an
				// error and keeps the component.
				if (c is Transform)
					return;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken && mb.enabled && c.gameObject.live && c.gameObject.activeInHierarchy)
					Call(mb, "OnDisable");
				if (mb != null && mb.awoken)
					Call(mb, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void MarkDestroyed(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
				MarkDestroyed(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.awoken)
					Call(mb, "OnDestroy");
				c.destroyed = true;
			}
			go.destroyed = true;
			sRemoved = true;
		}

		// ---- instantiate ----

		internal static Object Instantiate(Object original)
		{
			if ((object)original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component component = original as Component;
			if (go != null && go.template && go.prefabPath != null)
			{
				// A prefab: built afresh from the scene class.
				GameObject built = BuildPrefab(go.prefabPath, BuildingTemplate);
				if (built != null)
					built.name = built.name + "(Clone)";
				return built;
			}
			if (go == null && component == null)
				return original.CloneAsset();

			GameObject source = go != null ? go : component.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone = CloneObject(source, null, map);
			clone.transform.localPosition = source.transform.position;
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			clone.name = source.name + "(Clone)";
			// Awake runs once the whole copy is built.
			if (clone.live && clone.activeInHierarchy)
				AwakeTree(clone);
			return go != null ? (Object)clone : map[component];
		}

		private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.layer = source.layer;
			go.tag = source.tag;
			go.SetActive(source.activeSelf);
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.SetParent(parent);
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localScale = source.transform.localScale;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.eulerAngles = source.transform.eulerAngles;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneObject(child.gameObject, go.transform, map);
			return go;
		}

		// Copies the component's fields; references inside the cloned hierarchy point to the clones.
		private static void CopyFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != typeof(Component); t = t.BaseType)
			{
				if (t == typeof(MonoBehaviour))
					continue;
				// Every instance field is copied, including private and non-serialized ones. Unity
				// copies only serialized fields and leaves the others as the new instance's
				// initializers set them. Lists here are copied one level deep, and other reference
				// values, such as dictionaries, are shared with the original.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(source);
					Object o = value as Object;
					Object mapped;
					if (o != null && map.TryGetValue(o, out mapped))
						value = mapped;
					else if (value is Array)
					{
						Array array = (Array)((Array)value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							Object element = array.GetValue(i) as Object;
							if (element != null && map.TryGetValue(element, out mapped))
								array.SetValue(mapped, i);
						}
						value = array;
					}
					else if (value != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
						value = Activator.CreateInstance(value.GetType(), value);
					f.SetValue(target, value);
				}
			}
		}

		// ---- scenes and prefabs ----

		private static string MethodName(string prefix, string name)
		{
			StringBuilder sb = new StringBuilder(prefix);
			foreach (char ch in name)
				sb.Append(char.IsLetterOrDigit(ch) || ch == '_' ? ch : '_');
			return sb.ToString();
		}

		private static MethodInfo SceneMethod(string prefix, string name)
		{
			if (sScenes == null)
				return null;
			return sScenes.GetType().GetMethod(MethodName(prefix, name), BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
		}

		internal static GameObject BuildPrefab(string path, bool template)
		{
			MethodInfo m = SceneMethod("Prefab_", path);
			if (m == null)
				return null;
			if (template)
				sTemplateDepth++;
			try
			{
				GameObject go = (GameObject)m.Invoke(sScenes, null);
				if (template && go != null)
					go.prefabPath = path;
				return go;
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			finally
			{
				if (template)
					sTemplateDepth--;
			}
		}

		internal static void LoadLevel(string name, bool additive, AsyncOperation operation)
		{
			PendingLoad load = new PendingLoad();
			load.name = name;
			load.additive = additive;
			load.operation = operation;
			sLoads.Add(load);
		}

		// The first scene gets no OnLevelWasLoaded, as in Unity.
		internal static void LoadLevelNow(string name, bool additive, AsyncOperation operation, bool notify)
		{
			MethodInfo m = SceneMethod("Scene_", name);
			int index = Array.IndexOf(sSceneNames, name);
			if (m == null)
			{
				Debug.LogError("Level '" + name + "' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			if (!additive)
			{
				foreach (GameObject go in LiveObjects())
					if (go.live && go.transform.parent == null && !go.keepOnLoad)
						DestroyNow(go);
				loadedLevelName = name;
				loadedLevel = index;
			}
			try
			{
				m.Invoke(m.IsStatic ? null : sScenes, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			if (operation != null)
				operation.isDone = true;
			if (!additive && notify)
				SendToAll("OnLevelWasLoaded", index, true);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			sCoroutines.Add(c);
			Step(c, false);
			return c;
		}

		private static void Step(Coroutine c, bool endOfFrame)
		{
			c.stepFrame = Time.frameCount;
			if (endOfFrame)
				c.endOfFrameStep = Time.frameCount;
			try
			{
				if (!c.routine.MoveNext())
				{
					Finish(c, endOfFrame);
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				Finish(c, endOfFrame);
				return;
			}
			c.wait = c.routine.Current;
			WaitForSeconds w = c.wait as WaitForSeconds;
			if (w != null)
				c.resumeAt = time + w.seconds;
		}

		// The coroutines that wait for this one go on at once.
		private static void Finish(Coroutine c, bool endOfFrame)
		{
			c.done = true;
			foreach (Coroutine waiting in sCoroutines.ToArray())
				if (waiting.wait == c && !waiting.done && Object.Alive(waiting.owner) && waiting.owner.gameObject.activeInHierarchy)
					Step(waiting, endOfFrame);
		}

		private static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (!Object.Alive(c.owner) || !c.owner.gameObject.activeInHierarchy)
				c.done = true;
			if (c.done)
				return false;
			object w = c.wait;
			if (w is WaitForEndOfFrame)
				return endOfFrame && c.endOfFrameStep != Time.frameCount;
			if (endOfFrame || c.stepFrame == Time.frameCount)
				return false;
			if (w is WaitForSeconds)
				return time >= c.resumeAt - Epsilon;
			if (w is WWW)
				return ((WWW)w).isDone;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is Coroutine)
				return ((Coroutine)w).done;
			return true;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (Ready(c, endOfFrame))
					Step(c, endOfFrame);
			sCoroutines.RemoveAll(c => c.done);
		}

		// ---- the frame ----

		internal static void Frame()
		{
			Time.Advance();
			time += Time.deltaTime;

			RunStarts();
			// FixedUpdate runs exactly once per frame here. Unity calls it on a fixed time step,
			// which can mean zero, one or several calls in a frame.
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started)
					Call(mb, "FixedUpdate");
			foreach (MonoBehaviour mb in Scripts())
				if (mb.started)
					Call(mb, "Update");
			// Animations and audio sources tick here, before coroutines resume. In Unity the
			// internal animation update comes after the coroutines that resume following Update.
			foreach (GameObject go in LiveObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
					{
						if (c is Animation) ((Animation)c).Tick();
						else if (c is AudioSource) ((AudioSource)c).Tick();
					}
			RunCoroutines(false);
			GUI.RunPasses();
			RunCoroutines(true);

			List<PendingDestroy> due = sDestroys.FindAll(d => d.time <= time + Epsilon);
			sDestroys.RemoveAll(d => d.time <= time + Epsilon);
			foreach (PendingDestroy d in due)
				DestroyNow(d.target);
			while (sLoads.Count > 0)
			{
				PendingLoad load = sLoads[0];
				sLoads.RemoveAt(0);
				LoadLevelNow(load.name, load.additive, load.operation, true);
			}
		}

		// Start runs once before the first Update, also for scripts created by another Start.
		private static void RunStarts()
		{
			bool more = true;
			while (more)
			{
				more = false;
				foreach (MonoBehaviour mb in Scripts())
				{
					if (mb.started)
						continue;
					mb.started = true;
					more = true;
					Call(mb, "Start");
				}
			}
		}
	}
}
