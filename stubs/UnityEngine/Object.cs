// Stands in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int sNextId;

		private int mId;
		private string mName = "";
		private bool mDestroyed;

		public Object()
		{
			mId = ++sNextId;
		}

		internal bool destroyed { get { return mDestroyed; } set { mDestroyed = value; } }

		public string name
		{
			get { Component c = this as Component; return c != null && c.gameObject != null ? c.gameObject.name : mName; }
			set { Component c = this as Component; if (c != null && c.gameObject != null) c.gameObject.name = value; else mName = value; }
		}

		// A copy for Instantiate of an asset (a texture, a material...).
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.mId = ++sNextId;
			return copy;
		}

		internal static bool Alive(Object o)
		{
			return (object)o != null && !o.mDestroyed;
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object x, Object y)
		{
			bool xAlive = Alive(x);
			bool yAlive = Alive(y);
			if (!xAlive || !yAlive)
				return xAlive == yAlive;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return Alive(exists); }

		public override bool Equals(object other)
		{
			return ReferenceEquals(this, other) || (other == null && mDestroyed);
		}

		public override int GetHashCode() { return mId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.Root().gameObject.keepOnLoad = true;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.LiveObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && Alive(c))
						found.Add(c);
			}
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object Instantiate(Object original)
		{
			return Engine.Instantiate(original);
		}
	}

	public class Component : Object
	{
		private GameObject mGameObject;
		private bool mAwoken;

		internal void Attach(GameObject go) { mGameObject = go; }
		internal bool awoken { get { return mAwoken; } set { mAwoken = value; } }

		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public AudioSource audio { get { return mGameObject.audio; } }
		public Camera camera { get { return mGameObject.camera; } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public Renderer renderer { get { return mGameObject.renderer; } }

		public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() where T : Component { return mGameObject.GetComponents<T>(); }

		public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
		public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent)
				targets.Add(t.gameObject);
			Engine.SendMessage(targets, methodName, value, true, options);
		}

		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			transform.Collect(targets);
			Engine.SendMessage(targets, methodName, parameter, true, options);
		}
	}

	public class Behaviour : Component
	{
		private bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			// Turning a behaviour back on calls no OnEnable in this setter, while Unity calls
			// OnEnable when an awake behaviour on an active object is enabled again; only the
			// disable side sends a message here.
			set
			{
				if (mEnabled == value)
					return;
				if (!value && awoken && gameObject.activeInHierarchy && gameObject.live)
					Engine.Call(this, "OnDisable");
				mEnabled = value;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		private bool mStarted;

		internal bool started { get { return mStarted; } set { mStarted = value; } }

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		// Coroutines started from an IEnumerator are not stopped by name (as in Unity 4).
		public void StopCoroutine(string methodName) { }
	}

	public sealed class GameObject : Object
	{
		private List<Component> mComponents = new List<Component>();
		private Transform mTransform;
		private bool mActiveSelf = true;
		private int mLayer;
		private string mTag = "Untagged";
		private bool mTemplate;
		private string mPrefabPath;
		private bool mKeepOnLoad;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			mTemplate = Engine.BuildingTemplate;
			mTransform = new Transform();
			mTransform.Attach(this);
			mComponents.Add(mTransform);
			if (!mTemplate)
				Engine.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal List<Component> components { get { return mComponents; } }
		internal bool live { get { return !mTemplate && !destroyed; } }
		internal bool template { get { return mTemplate; } }
		internal string prefabPath { get { return mPrefabPath; } set { mPrefabPath = value; } }
		internal bool keepOnLoad { get { return mKeepOnLoad; } set { mKeepOnLoad = value; } }
		internal bool activeSelf { get { return mActiveSelf; } }

		internal bool activeInHierarchy
		{
			get { return !destroyed && mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
		}

		public static GameObject Find(string name) { return Engine.Find(name); }

		public bool active { set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value)
				return;
			bool was = activeInHierarchy;
			if (!value && was && live)
				Engine.SendDisable(this);
			mActiveSelf = value;
			if (value && !was && activeInHierarchy && live)
				Engine.AwakeTree(this);
		}

		public int layer { get { return mLayer; } set { mLayer = value; } }
		public string tag { get { return mTag; } set { mTag = value; } }
		public Transform transform { get { return mTransform; } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(string className)
		{
			Type t = Engine.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("Can't add component because class '" + className + "' doesn't exist!");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(rc.requiredType) == null)
					AddComponent(rc.requiredType == typeof(Collider) ? typeof(BoxCollider) : rc.requiredType);
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.Attach(this);
			mComponents.Add(c);
			if (live && activeInHierarchy)
				Engine.Awake(c);
			return c;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c))
					return c;
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents)
				if (c is T)
					list.Add((T)c);
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			List<GameObject> targets = new List<GameObject>();
			targets.Add(this);
			Engine.SendMessage(targets, methodName, value, value != null, options);
		}
	}

	public class Transform : Component, IEnumerable
	{
		private Transform mParent;
		private List<Transform> mChildren = new List<Transform>();
		private Vector3 mLocalPosition;
		private Vector3 mLocalScale = Vector3.one;
		private Quaternion mLocalRotation = Quaternion.identity;
		private Vector3 mEulerAngles;

		internal List<Transform> children { get { return mChildren; } }

		internal Transform Root()
		{
			Transform t = this;
			while (t.mParent != null)
				t = t.mParent;
			return t;
		}

		// This object and its descendants that are active.
		internal void Collect(List<GameObject> list)
		{
			if (!gameObject.activeInHierarchy)
				return;
			list.Add(gameObject);
			foreach (Transform child in mChildren.ToArray())
				child.Collect(list);
		}

		internal Vector3 lossyScale
		{
			get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
		}

		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		/// <summary>
		/// eulerAngles is stored apart from localRotation, so setting either leaves the other as it
		/// was, while in Unity both describe the one rotation.
		/// </summary>
		public Vector3 eulerAngles { get { return mEulerAngles; } set { mEulerAngles = value; } }

		// Rotation is kept but not applied to positions.
		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.position + Vector3.Scale(mLocalPosition, mParent.lossyScale); }
			set { mLocalPosition = mParent == null ? value : Divide(value - mParent.position, mParent.lossyScale); }
		}

		private static float Divide(float a, float b) { return b == 0f ? 0f : a / b; }
		private static Vector3 Divide(Vector3 a, Vector3 b) { return new Vector3(Divide(a.x, b.x), Divide(a.y, b.y), Divide(a.z, b.z)); }

		// The world position and scale are kept, as with Unity's parent setter.
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 worldPosition = position;
				Vector3 worldScale = lossyScale;
				SetParent(value);
				position = worldPosition;
				mLocalScale = mParent == null ? worldScale : Divide(worldScale, mParent.lossyScale);
			}
		}

		internal void SetParent(Transform value)
		{
			if (mParent != null)
				mParent.mChildren.Remove(this);
			mParent = value;
			if (mParent != null)
				mParent.mChildren.Add(this);
		}

		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

		public void Translate(Vector3 translation) { position = position + translation; }

		public void Translate(float x, float y, float z)
		{
			position = position + new Vector3(x, y, z);
		}

		/// <summary>
		/// Only adds to eulerAngles and leaves localRotation and all positions untouched, whereas
		/// Unity's Rotate turns the transform, which also moves its children.
		/// </summary>
		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			mEulerAngles = mEulerAngles + new Vector3(xAngle, yAngle, zAngle);
		}

		/// <summary>
		/// Adds the axis times the angle in degrees to eulerAngles, so axis (0,0,1) with an angle
		/// of π adds 180 to z; unlike Unity, nothing is actually rotated.
		/// </summary>
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			mEulerAngles = mEulerAngles + axis * (angle * 180f / Mathf.PI);
		}
	}
}
