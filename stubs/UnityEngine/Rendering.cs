// Stands in for the engine's rendering, camera, animation and audio components: they keep their state and draw or play nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
	}

	public class Texture : Object
	{
		private int mWidth = 1024;
		private int mHeight = 1024;
		private int mAnisoLevel = 1;
		private FilterMode mFilterMode = FilterMode.Bilinear;

		internal Texture() { }

		internal void SetSize(int width, int height) { mWidth = width; mHeight = height; }

		public virtual int width { get { return mWidth; } }
		public virtual int height { get { return mHeight; } }
		public int anisoLevel { get { return mAnisoLevel; } set { mAnisoLevel = value; } }
		public FilterMode filterMode { get { return mFilterMode; } set { mFilterMode = value; } }
	}

	public class Texture2D : Texture
	{
		private TextureFormat mFormat = TextureFormat.RGBA32;
		private Color[] mPixels;

		internal Texture2D() { }

		/// <summary>
		/// mipmap is not read and no mip levels exist here, unlike Unity, which builds a mip chain
		/// when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			SetSize(width, height);
			mFormat = format;
		}

		public TextureFormat format { get { return mFormat; } }

		public Color[] GetPixels()
		{
			if (mPixels == null)
				mPixels = new Color[width * height];
			return (Color[])mPixels.Clone();
		}

		public void SetPixels(Color[] colors) { mPixels = (Color[])colors.Clone(); }
		/// <summary>
		/// Copies nothing, so the texture's pixels stay as they were, whereas Unity reads the given
		/// area of the active render target into the texture at destX, destY.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		private static RenderTexture sActive;

		internal RenderTexture() { }

		public RenderTexture(int width, int height, int depth) { SetSize(width, height); }

		public static RenderTexture active { get { return sActive; } set { sActive = value; } }
		public RenderTextureFormat format { get { return RenderTextureFormat.ARGB32; } }
	}

	// A blank movie: it "plays" for one second of game time.
	public class MovieTexture : Texture
	{
		private float mStarted = -1f;

		internal MovieTexture() { }

		public bool isPlaying { get { return mStarted >= 0f && Engine.time - mStarted < 1f - Engine.Epsilon; } }

		public void Play() { mStarted = Engine.time; }
	}

	public class Font : Object
	{
	}

	public class AudioClip : Object
	{
		internal AudioClip() { }

		// Placeholder clips last one second.
		public float length { get { return 1f; } }
	}

	public class Material : Object
	{
		private Color mColor = Color.white;
		private Dictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> mScales = new Dictionary<string, Vector2>();
		private int mRenderQueue = 2000;

		internal Material() { }

		public Material(Material source)
		{
			name = source.name;
			mColor = source.mColor;
			mTextures = new Dictionary<string, Texture>(source.mTextures);
			mScales = new Dictionary<string, Vector2>(source.mScales);
			mRenderQueue = source.mRenderQueue;
		}

		internal override Object CloneAsset()
		{
			Material copy = new Material(this);
			copy.name = name + "(Clone)";
			return copy;
		}

		public Color color { get { return mColor; } set { mColor = value; } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public int renderQueue { get { return mRenderQueue; } set { mRenderQueue = value; } }

		public bool HasProperty(string propertyName)
		{
			// _Color and _MainTex count as present on every material here, while Unity answers
			// from the properties of the material's shader.
			return propertyName == "_Color" || propertyName == "_MainTex" || mTextures.ContainsKey(propertyName);
		}

		public void SetColor(string propertyName, Color color)
		{
			// Only _Color is kept, and a colour set under any other name is dropped, where Unity
			// sets any colour property that the shader has.
			if (propertyName == "_Color")
				mColor = color;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return mTextures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTexture(string propertyName, Texture texture) { mTextures[propertyName] = texture; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 s;
			return mScales.TryGetValue(propertyName, out s) ? s : Vector2.one;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { mScales[propertyName] = scale; }
	}

	public class Mesh : Object
	{
		private Vector3[] mVertices = new Vector3[0];
		private Vector2[] mUv = new Vector2[0];
		private int[] mTriangles = new int[0];
		private Color[] mColors = new Color[0];

		public Vector3[] vertices { get { return mVertices; } set { mVertices = value; } }
		public Vector2[] uv { get { return mUv; } set { mUv = value; } }
		public int[] triangles { get { return mTriangles; } set { mTriangles = value; } }
		public Color[] colors { get { return mColors; } set { mColors = value; } }

		public void RecalculateBounds() { }
	}

	public class MeshFilter : Component
	{
		private Mesh mMesh;

		public Mesh mesh { get { if (mMesh == null) mMesh = new Mesh(); return mMesh; } }
	}

	public class Renderer : Component
	{
		private bool mEnabled = true;
		private Material mMaterial;
		private bool mOwnMaterial;
		private bool mCastShadows = true;
		private bool mReceiveShadows = true;

		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
		public bool castShadows { get { return mCastShadows; } set { mCastShadows = value; } }
		public bool receiveShadows { get { return mReceiveShadows; } set { mReceiveShadows = value; } }

		// The first read gives the renderer its own copy of the shared material, as in Unity; a
		// material set here (often a loaded asset that other renderers use too) is copied the same way.
		public Material material
		{
			get
			{
				if (!mOwnMaterial)
				{
					mMaterial = mMaterial != null ? new Material(mMaterial) : new Material();
					mMaterial.name = mMaterial.name + " (Instance)";
					mOwnMaterial = true;
				}
				return mMaterial;
			}
			set
			{
				mMaterial = value;
				mOwnMaterial = false;
			}
		}

		public Material[] materials { get { return new Material[] { material }; } }

		public Material sharedMaterial
		{
			get { return mMaterial; }
			set
			{
				mMaterial = value;
				mOwnMaterial = false;
			}
		}

		// A unit quad under the transform; for a text mesh, half a unit per character and one per line.
		public Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one;
				TextMesh text = GetComponent<TextMesh>();
				if (text != null)
				{
					string[] lines = text.text.Split('\n');
					int longest = 0;
					foreach (string line in lines)
						longest = Math.Max(longest, line.Length);
					size = new Vector3(longest * 0.5f, lines.Length, 0f);
				}
				Vector3 scale = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), Math.Abs(size.z * scale.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		private Vector3[] mPositions = new Vector3[0];

		public void SetVertexCount(int count) { Array.Resize(ref mPositions, count); }

		public void SetPosition(int index, Vector3 position) { mPositions[index] = position; }
	}

	public class TextMesh : Component
	{
		private string mText = "";
		private Font mFont;

		public string text { get { return mText; } set { mText = value; } }
		public Font font { get { return mFont; } set { mFont = value; } }
	}

	public class GUIElement : Behaviour
	{
	}

	public class GUIText : GUIElement
	{
		private string mText = "";
		private Material mMaterial;

		public string text { get { return mText; } set { mText = value; } }
		public Material material { get { if (mMaterial == null) mMaterial = new Material(); return mMaterial; } set { mMaterial = value; } }
	}

	public class GUITexture : GUIElement
	{
		private Rect mPixelInset;

		public Rect pixelInset { get { return mPixelInset; } set { mPixelInset = value; } }
	}

	public class ParticleEmitter : Component
	{
		private bool mEmit = true;
		private bool mEnabled = true;

		public bool emit { get { return mEmit; } set { mEmit = value; } }
		public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
	}

	// Orthographic cameras looking along +z; rotation is ignored.
	public class Camera : Behaviour
	{
		private float mOrthographicSize = 5f;
		private bool mOrthographic = true;
		private Rect mRect = new Rect(0f, 0f, 1f, 1f);
		private int mCullingMask = -1;
		private float mDepth;
		private float mFieldOfView = 60f;
		private float mNearClipPlane = 0.3f;
		private RenderTexture mTargetTexture;

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (GameObject go in Engine.LiveObjects())
					foreach (Component c in go.components)
						if (c is Camera && ((Camera)c).enabled && go.activeInHierarchy)
							list.Add((Camera)c);
				return list.ToArray();
			}
		}

		public float orthographicSize { get { return mOrthographicSize; } set { mOrthographicSize = value; } }
		public bool orthographic { get { return mOrthographic; } set { mOrthographic = value; } }
		public int cullingMask { get { return mCullingMask; } set { mCullingMask = value; } }
		public float depth { get { return mDepth; } set { mDepth = value; } }
		public float fieldOfView { get { return mFieldOfView; } set { mFieldOfView = value; } }
		public float nearClipPlane { get { return mNearClipPlane; } set { mNearClipPlane = value; } }
		public RenderTexture targetTexture { get { return mTargetTexture; } set { mTargetTexture = value; } }
		public Rect rect { get { return mRect; } set { mRect = value; } }

		public Rect pixelRect
		{
			get { return new Rect(mRect.x * Screen.width, mRect.y * Screen.height, mRect.width * Screen.width, mRect.height * Screen.height); }
			set { mRect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public float aspect { get { Rect p = pixelRect; return p.height == 0f ? 1f : p.width / p.height; } }

		public void Render() { }
		public void RenderDontRestore() { }

		/// <summary>
		/// Always worked out as orthographic, even when orthographic is false, and fieldOfView is
		/// never read, while Unity projects through the perspective frustum for a perspective
		/// camera.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect p = pixelRect;
			Vector3 c = transform.position;
			float h = 2f * mOrthographicSize;
			float w = h * aspect;
			return new Vector3(c.x + ((position.x - p.x) / p.width - 0.5f) * w, c.y + ((position.y - p.y) / p.height - 0.5f) * h, c.z + position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			Vector3 c = transform.position;
			float h = 2f * mOrthographicSize;
			float w = h * aspect;
			return new Vector3(p.x + ((position.x - c.x) / w + 0.5f) * p.width, p.y + ((position.y - c.y) / h + 0.5f) * p.height, position.z - c.z);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, mNearClipPlane)), new Vector3(0f, 0f, 1f));
		}

		internal bool Sees(int layer) { return (mCullingMask & (1 << layer)) != 0; }
	}

	public class AnimationEvent
	{
		private string mFunctionName = "";
		private string mStringParameter = "";
		private float mFloatParameter;
		private int mIntParameter;
		private float mTime;

		public string functionName { get { return mFunctionName; } set { mFunctionName = value; } }
		public string stringParameter { get { return mStringParameter; } set { mStringParameter = value; } }
		public float floatParameter { get { return mFloatParameter; } set { mFloatParameter = value; } }
		public int intParameter { get { return mIntParameter; } set { mIntParameter = value; } }
		public float time { get { return mTime; } set { mTime = value; } }
	}

	public class AnimationClip : Object
	{
		private List<AnimationEvent> mEvents = new List<AnimationEvent>();

		internal List<AnimationEvent> events { get { return mEvents; } }

		// The latest event time, or one second.
		public float length
		{
			get
			{
				float latest = 0f;
				foreach (AnimationEvent e in mEvents)
					latest = Math.Max(latest, e.time);
				return mEvents.Count > 0 ? latest : 1f;
			}
		}

		public void AddEvent(AnimationEvent evt) { mEvents.Add(evt); }
	}

	public class AnimationState
	{
		private AnimationClip mClip;
		private string mName;
		internal float time;

		internal AnimationState(AnimationClip clip, string name)
		{
			mClip = clip;
			mName = name;
		}

		internal AnimationClip clip { get { return mClip; } }
		public string name { get { return mName; } }
		public float length { get { return mClip.length; } }
	}

	// Plays its clips by time and fires their events; the default clip starts by itself.
	public class Animation : Behaviour
	{
		private AnimationClip mClip;
		private Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
		private AnimationState mPlaying;
		private bool mAutoPlayed;

		public AnimationClip clip
		{
			get { return mClip; }
			set
			{
				mClip = value;
				if (value != null && !mStates.ContainsKey(value.name))
					mStates[value.name] = new AnimationState(value, value.name);
				if (awoken)
					AutoPlay();
			}
		}

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return mStates.TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { mStates[newName] = new AnimationState(clip, newName); }

		public bool isPlaying { get { return mPlaying != null; } }

		public bool IsPlaying(string name) { return mPlaying != null && mPlaying.name == name; }

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			s.time = 0f;
			mPlaying = s;
			FireEvents(-1f, 0f);
			return true;
		}

		internal void AutoPlay()
		{
			if (mAutoPlayed || mClip == null || !gameObject.live)
				return;
			mAutoPlayed = true;
			Play(mClip.name);
		}

		internal void Tick()
		{
			if (mPlaying == null || !enabled)
				return;
			float from = mPlaying.time;
			mPlaying.time += Time.deltaTime;
			float length = mPlaying.length;
			FireEvents(from, Math.Min(mPlaying.time, length));
			// Every clip stops at its end: there is no wrap mode here, so no clip loops the way a
			// Unity clip set to loop would.
			if (mPlaying != null && mPlaying.time >= length)
				mPlaying = null;
		}

		private void FireEvents(float from, float to)
		{
			AnimationState playing = mPlaying;
			List<AnimationEvent> due = new List<AnimationEvent>();
			foreach (AnimationEvent e in playing.clip.events)
				if (e.time > from && e.time <= to)
					due.Add(e);
			due.Sort((a, b) => a.time.CompareTo(b.time));
			foreach (AnimationEvent e in due)
			{
				if (mPlaying != playing || !Alive(this))
					return;
				Engine.SendAnimationEvent(gameObject, e);
			}
		}
	}

	// Keeps the play state; makes no sound.
	public class AudioSource : Behaviour
	{
		private AudioClip mClip;
		private float mVolume = 1f;
		private bool mLoop;
		private bool mPlayOnAwake = true;
		private float mTime;
		private bool mPlaying;

		public AudioClip clip { get { return mClip; } set { mClip = value; } }
		public float volume { get { return mVolume; } set { mVolume = value; } }
		public bool loop { get { return mLoop; } set { mLoop = value; } }
		public bool playOnAwake { get { return mPlayOnAwake; } set { mPlayOnAwake = value; } }
		public float time { get { return mTime; } set { mTime = value; } }
		public bool isPlaying { get { return mPlaying; } }

		public void Play() { mPlaying = mClip != null; }
		public void Pause() { mPlaying = false; }

		public void Stop()
		{
			mPlaying = false;
			mTime = 0f;
		}

		/// <summary>
		/// Changes no state, so isPlaying and time are left as they were.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		// Audio runs in real time, whatever the time scale.
		internal void Tick()
		{
			if (!mPlaying)
				return;
			mTime += Time.fixedDeltaTime;
			if (mTime < mClip.length)
				return;
			if (mLoop)
				mTime -= mClip.length;
			else
				Stop();
		}
	}
}
