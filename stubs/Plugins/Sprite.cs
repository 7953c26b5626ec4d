// Stands in for the sprite-batching library's Sprite: one quad of a SpriteManager, placed by its client GameObject and animated by swapping UV frames.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Positions are in sprite space: x to the right, y downward, in 1024x768 logical units. The client
/// transform sits at the sprite centre with y negated, and the getters read it back, so tweens and
/// code that move the client are seen at once.
/// </summary>
public class Sprite
{
	public delegate void AnimCompleteDelegate();

	private SpriteManager mManager;
	private SpriteInfo mInfos;
	private GameObject mClient;

	private float mWidth;
	private float mHeight;
	private Color mColor = new Color(0f, 0f, 0f, 1f);
	private Spriteoid mCurrentSpriteoid;
	private bool mDrawLayerAsZOrder;

	private Dictionary<string, UVAnimation> mAnimations = new Dictionary<string, UVAnimation>();
	private UVAnimation mCurrentAnim;
	private string mCurrentAnimName = "";
	private bool mPlaying;
	private bool mLooping;
	private int mLoopCount;
	private float mTimeBetweenFrames;
	private float mTimeSinceLastFrame;
	private AnimCompleteDelegate mAnimCompleteDelegate;

	public int drawLayer;

	internal Sprite(SpriteManager manager, SpriteInfo info, GameObject client)
	{
		mManager = manager;
		mInfos = info;
		mClient = client;
		CurrentSpriteoid = info.DefaultAnim.Spriteoids[0];
		mWidth = mCurrentSpriteoid.logicalSize.x;
		mHeight = mCurrentSpriteoid.logicalSize.y;
		mDrawLayerAsZOrder = manager.Infos.UseDrawLayerAsZOrder;
	}

	public string Name
	{
		get { return mInfos.name; }
	}

	public SpriteInfo Infos
	{
		get { return mInfos; }
	}

	public SpriteManager manager
	{
		get { return mManager; }
	}

	public GameObject client
	{
		get { return mClient; }
	}

	public Transform clientTransform
	{
		get { return mClient.transform; }
	}

	public GameObject GetGameObject()
	{
		return mClient;
	}

	/// <summary>
	/// Takes the sprite out of its manager and destroys the client GameObject with whatever the game
	/// hung on it. Safe inside an anim-complete or tween callback, and calls made on the sprite
	/// afterwards do nothing harmful.
	/// </summary>
	public void FreeSprite()
	{
		mPlaying = false;
		mManager.RemoveSprite(this);
		Object.Destroy(mClient);
	}

	#region geometry

	/// <summary>
	/// The logical size, not multiplied by the client's scale.
	/// </summary>
	public float width
	{
		get { return mWidth; }
	}

	public float height
	{
		get { return mHeight; }
	}

	/// <summary>
	/// The centre stays where it is.
	/// </summary>
	public void SetSizeXY(float width, float height)
	{
		mWidth = width;
		mHeight = height;
	}

	/// <summary>
	/// Top-left corner.
	/// </summary>
	public Vector2 GetPosition()
	{
		return GetCenterPosition() - new Vector2(mWidth / 2f, mHeight / 2f);
	}

	public void SetPosition(Vector2 pos)
	{
		SetCenterPosition(pos.x + mWidth / 2f, pos.y + mHeight / 2f);
	}

	public void SetPosition(float x, float y)
	{
		SetCenterPosition(x + mWidth / 2f, y + mHeight / 2f);
	}

	/// <summary>
	/// The game always passes false here; positions are never snapped to whole pixels.
	/// </summary>
	public void SetPosition(Vector2 pos, bool snap)
	{
		SetPosition(pos);
	}

	public Vector2 GetCenterPosition()
	{
		Vector3 pos = mClient.transform.position;
		return new Vector2(pos.x, -pos.y);
	}

	public void SetCenterPosition(Vector2 center)
	{
		SetCenterPosition(center.x, center.y);
	}

	public void SetCenterPosition(float x, float y)
	{
		mClient.transform.position = new Vector3(x, -y, GetZ());
	}

	/// <summary>
	/// Top-left corner relative to the client's parent.
	/// </summary>
	public void SetLocalPosition(Vector2 pos)
	{
		Transform t = mClient.transform;
		t.localPosition = new Vector3(pos.x + mWidth / 2f, -(pos.y + mHeight / 2f), t.localPosition.z);
	}

	public void SetLocalPosition(Vector2 pos, bool snap)
	{
		SetLocalPosition(pos);
	}

	/// <summary>
	/// Depth of the client transform; more negative is nearer the camera.
	/// </summary>
	public float GetZ()
	{
		return mClient.transform.position.z;
	}

	public void SetZ(float z)
	{
		Vector3 pos = mClient.transform.position;
		pos.z = z;
		mClient.transform.position = pos;
	}

	/// <summary>
	/// Rebuilds the quad from the client transform. Drawing is the renderer's part and is not
	/// rebuilt here, and the getters read the client transform directly, so there is nothing to
	/// recompute.
	/// </summary>
	public void Transform()
	{
	}

	#endregion

	#region drawing state

	/// <summary>
	/// Higher layers draw later; SpriteDrawLayerComparer orders sprites within a layer by Z.
	/// </summary>
	public void SetDrawLayer(int layer)
	{
		drawLayer = layer;
	}

	/// <summary>
	/// Overrides the manager's USE_DRAWLAYER_AS_ZORDER setting for this sprite.
	/// </summary>
	public void SetDrawLayerAsZOrder(bool value)
	{
		mDrawLayerAsZOrder = value;
	}

	public bool hidden { get; set; }

	/// <summary>
	/// Vertex tint: RGB (0,0,0) is the normal look and alpha is the opacity.
	/// </summary>
	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public void SetColor(Color color)
	{
		mColor = color;
	}

	public Vector2 lowerLeftUV { get; set; }

	public Vector2 uvDimensions { get; set; }

	/// <summary>
	/// The frame shown. Setting it also takes that frame's UV rectangle.
	/// </summary>
	public Spriteoid CurrentSpriteoid
	{
		get { return mCurrentSpriteoid; }
		set
		{
			mCurrentSpriteoid = value;
			lowerLeftUV = value.corner;
			uvDimensions = value.size;
		}
	}

	#endregion

	#region animation

	public void AddAnimation(UVAnimation anim)
	{
		mAnimations[anim.name] = anim;
	}

	/// <summary>
	/// Starts the named animation from its first frame. An unknown name does nothing.
	/// </summary>
	public void PlayAnim(string name, bool loop)
	{
		UVAnimation anim;
		if (!mAnimations.TryGetValue(name, out anim))
		{
			return;
		}
		anim.Reset();
		StartAnim(anim, loop);
	}

	/// <summary>
	/// With mustStartIfCurrentlyNotRunning false, an animation that is already the current one
	/// carries on from the frame it is on instead of starting over.
	/// </summary>
	public void PlayAnim(string name, bool loop = false, bool mustStartIfCurrentlyNotRunning = true)
	{
		if (!mustStartIfCurrentlyNotRunning && mCurrentAnim != null && mCurrentAnimName == name)
		{
			mLooping = loop;
			mPlaying = true;
			return;
		}
		PlayAnim(name, loop);
	}

	/// <summary>
	/// Loops the named animation from a random frame; its first cycle ends on the last frame.
	/// </summary>
	public void PlayAnimRandom(string name)
	{
		UVAnimation anim;
		if (!mAnimations.TryGetValue(name, out anim))
		{
			return;
		}
		anim.ResetRandom();
		StartAnim(anim, true);
	}

	private void StartAnim(UVAnimation anim, bool loop)
	{
		mCurrentAnim = anim;
		mCurrentAnimName = anim.name;
		mLooping = loop;
		mLoopCount = 0;
		mPlaying = true;
		// framerate is in frames per second.
		mTimeBetweenFrames = 1f / anim.framerate;
		mTimeSinceLastFrame = 0f;

		// The first frame shows at once.
		Spriteoid frame;
		anim.GetNextFrame(out frame);
		CurrentSpriteoid = frame;
	}

	/// <summary>
	/// Stops and rewinds the current animation; the sprite keeps showing its frame.
	/// </summary>
	public void StopAnim()
	{
		mPlaying = false;
		if (mCurrentAnim != null)
		{
			mCurrentAnim.Reset();
		}
	}

	public void PauseAnim()
	{
		mPlaying = false;
	}

	public bool IsAnimPlaying(string name)
	{
		return mPlaying && mCurrentAnimName == name;
	}

	/// <summary>
	/// The current or last animation, "" before any.
	/// </summary>
	public string CurrentAnimPlayed
	{
		get { return mCurrentAnimName; }
	}

	public bool IsLooping
	{
		get { return mLooping; }
	}

	/// <summary>
	/// The index of the frame shown plus one, from 1 to FrameCount.
	/// </summary>
	public int CurrentFrame
	{
		get { return mCurrentAnim == null ? 0 : mCurrentAnim.GetCurrentFrameID(); }
	}

	public int FrameCount
	{
		get { return mCurrentAnim == null ? 0 : mCurrentAnim.GetFrameCount(); }
	}

	/// <summary>
	/// Cycles completed since the last PlayAnim.
	/// </summary>
	public int GetLoopCount()
	{
		return mLoopCount;
	}

	/// <summary>
	/// Called at the end of every cycle, looping or not, until it is replaced or set to null.
	/// </summary>
	public void SetAnimCompleteDelegate(AnimCompleteDelegate del)
	{
		mAnimCompleteDelegate = del;
	}

	/// <summary>
	/// Advances the playing animation by deltaTime seconds; called by the manager every frame.
	/// </summary>
	internal void StepAnim(float deltaTime)
	{
		mTimeSinceLastFrame += deltaTime;
		while (mPlaying && mTimeSinceLastFrame >= mTimeBetweenFrames)
		{
			mTimeSinceLastFrame -= mTimeBetweenFrames;

			Spriteoid frame;
			if (mCurrentAnim.GetNextFrame(out frame))
			{
				CurrentSpriteoid = frame;
				continue;
			}

			// End of a cycle: a loop starts over on its first frame, anything else stays on its last
			// frame.
			mLoopCount++;
			if (mLooping)
			{
				mCurrentAnim.Reset();
				mCurrentAnim.GetNextFrame(out frame);
			}
			else
			{
				mPlaying = false;
			}
			CurrentSpriteoid = frame;

			// The callback may free this sprite or play another animation on it, so nothing of the
			// sprite is touched after it.
			if (mAnimCompleteDelegate != null)
			{
				mAnimCompleteDelegate();
			}
			return;
		}
	}

	#endregion
}
