/*
 * Plays a fixed splash sequence and then loads a level, using a state machine whose steps are the
 * nested State classes held in mStateFlow. Start enters the first step. Each frame, Update
 * forwards to the current step, which calls NextState when its timer runs out or its movie stops;
 * ChangeState pairs the old step's LeaveState with the new step's EnterState. Background steps
 * find their scene object by name with GameObject.Find, so those objects must exist until the
 * fade-out that destroys them. A left click jumps forward through every step whose CanSkip is true
 * and stops at the first one that returns false.
 */
using UnityEngine;
using System.Collections;

public class LoadLevelAtEndOfFrame : MonoBehaviour
{
	#region State

	#region Interface

	/// <summary>
	/// Contract for one step. EnterState runs once when the step becomes current, Update runs each
	/// frame while it is current, and LeaveState runs when it is replaced. CanSkip tells the click
	/// handler whether it may jump past the step. Each hook gets the owning component so it can
	/// call NextState or StartCoroutine.
	/// </summary>
	interface State
	{
		void EnterState( LoadLevelAtEndOfFrame eh );
		void Update( LoadLevelAtEndOfFrame eh );
		void LeaveState( LoadLevelAtEndOfFrame eh );
		bool CanSkip( LoadLevelAtEndOfFrame eh );
	}

	#endregion

	#region Abstract

	/// <summary>
	/// Base for steps that act on one named scene object; every hook does nothing and CanSkip
	/// returns true unless a subclass overrides it.
	/// </summary>
	abstract class StateBackground : State
	{
		#region Constructor

		public StateBackground( string backgroundName )
		{
			this.backgroundName = backgroundName;
		}

		#endregion

		#region State
		/// <summary>
		/// Passed to GameObject.Find in each hook that needs the object, so the object is looked up
		/// again rather than cached.
		/// </summary>
		public string backgroundName
		{
			get;
			protected set;
		}

		public virtual void EnterState( LoadLevelAtEndOfFrame eh )
		{
		}

		public virtual void Update( LoadLevelAtEndOfFrame eh )
		{
		}

		public virtual void LeaveState( LoadLevelAtEndOfFrame eh )
		{
		}
		public virtual bool CanSkip( LoadLevelAtEndOfFrame eh )
		{
			return true;
		}
		#endregion
	}

	#endregion

	#region Implementation

	/// <summary>
	/// Stands in as the current step until Start runs, so Update and ChangeState always have a
	/// non-null step to call.
	/// </summary>
	class StateNull : State
	{
		#region Constructor

		public StateNull()
		{
		}

		#endregion

		#region State

		public void EnterState( LoadLevelAtEndOfFrame eh )
		{
		}

		public void Update( LoadLevelAtEndOfFrame eh )
		{
		}

		public void LeaveState( LoadLevelAtEndOfFrame eh )
		{
		}
		public bool CanSkip( LoadLevelAtEndOfFrame eh )
		{
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Brightens the named object's tint from black to white over fadeTime seconds, then advances.
	/// </summary>
	class StateFadeIn : StateBackground
	{
		#region Field

		Timer splashScreenTimer = new Timer();
		float fadeTime;

		#endregion

		#region Constructor

		public StateFadeIn( string backgroundName, float fadeTime ) : base ( backgroundName )
		{
			this.fadeTime = fadeTime;
		}

		#endregion

		#region State
		public override void EnterState( LoadLevelAtEndOfFrame eh )
		{
			GameObject obj = GameObject.Find( backgroundName );

			Vector3 pos = obj.transform.position;
			pos.z = -101;
			obj.transform.position = pos;

			// manage black screen
			obj.renderer.material.color = new Color( 0.0f, 0.0f, 0.0f, 1.0f );

			// start showing
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
		}

		public override void Update( LoadLevelAtEndOfFrame eh )
		{
			splashScreenTimer.Update();

			// Brightness is elapsed time divided by fadeTime, capped at 1. With fadeTime 0.5, 0.25
			// s elapsed gives 0.5 grey, and anything past 0.5 s gives full white. Alpha stays at
			// 1, so only the tint changes.
			float visibility = Mathf.Min( splashScreenTimer.getTime() / fadeTime, 1.0f );
			GameObject obj = GameObject.Find( backgroundName );
			obj.renderer.material.color = new Color( visibility, visibility, visibility, 1.0f );

			// Advances only once the time strictly exceeds fadeTime, so the frame before that
			// already draws at full brightness.
			if( splashScreenTimer.getTime() > fadeTime)
			{
				eh.NextState();
			}
		}

		#endregion
	}

	/// <summary>
	/// Wraps another background step. On entry it swaps in the named material and starts that
	/// material's movie texture. After that, every hook, including CanSkip, is forwarded to the
	/// wrapped step.
	/// </summary>
	class StatePlayMovie : State
	{
		#region Fields

		StateBackground content;

		string materialName;

		#endregion

		#region Constructor

		public StatePlayMovie( StateBackground content, string materialName)
		{
			this.content = content;
			this.materialName = materialName;
		}

		#endregion

		#region State
		public void EnterState( LoadLevelAtEndOfFrame eh )
		{
			GameObject obj = GameObject.Find( content.backgroundName );
		var renderer = obj.GetComponent<MeshRenderer>();

		renderer.material = AssetLoader.Load<Material>(materialName);

		Material mat = renderer.material;
		
		// The as-cast yields null when the main texture is not a MovieTexture, so the loaded
		// material must carry a movie texture for Play to work.
		MovieTexture movieTex = mat.mainTexture as MovieTexture;
			movieTex.Play();

			// The material was replaced before this call, so the wrapped step's colour changes
			// apply to the new material, not the old one.
			content.EnterState( eh );
		}

		public void Update( LoadLevelAtEndOfFrame eh )
		{
			content.Update( eh );
		}

		public void LeaveState( LoadLevelAtEndOfFrame eh )
		{
			content.LeaveState( eh );
		}

		public bool CanSkip( LoadLevelAtEndOfFrame eh )
		{
			return content.CanSkip( eh );
		}
		#endregion
	}

	/// <summary>
	/// Shows the named object at full white and advances after a fixed time, optionally longer in
	/// fullscreen.
	/// </summary>
	class StateDisplay : StateBackground
	{
		#region Fields

		Timer splashScreenTimer = new Timer();
		float displayDuration;
		float waitLongerDurationOnFullscreen;

		#endregion

		#region Constructor

		/// <summary>
		/// With this constructor the fullscreen extra keeps its default of 0.
		/// </summary>
		public StateDisplay( string backgroundName, float displayDuration ) : base ( backgroundName )
		{
			this.displayDuration = displayDuration;
		}

		// Shows the splash in fullscreen for an additional duration
		public StateDisplay( string backgroundName, float displayDuration, float waitLongerDurationOnFullscreen ) : base ( backgroundName )
		{
			this.displayDuration = displayDuration;
			this.waitLongerDurationOnFullscreen = waitLongerDurationOnFullscreen;
		}

		#endregion

		public override void EnterState( LoadLevelAtEndOfFrame eh )
		{
			GameObject obj = GameObject.Find( backgroundName );

			Vector3 pos = obj.transform.position;
			pos.z = -101;
			obj.transform.position = pos;

			obj.renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

			// start showing
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
		}

		public override void Update( LoadLevelAtEndOfFrame eh )
		{
			splashScreenTimer.Update();
			// The threshold is recomputed each frame, so toggling fullscreen mid-display changes
			// it. In the flow, 2.0 and 3.0 give 5 s in fullscreen and 2 s windowed.
			if( splashScreenTimer.getTime() > displayDuration + (Screen.fullScreen ? waitLongerDurationOnFullscreen : 0.0f) )
			{
				eh.NextState();
			}
		}
	}

	/// <summary>
	/// Hides the object's renderer and advances at once.
	/// </summary>
	class StateHide : StateBackground
	{
		#region Constructor

		public StateHide( string backgroundName ) : base ( backgroundName )
		{
		}

		#endregion

		#region State
		/// <summary>
		/// Calling NextState from inside EnterState works because ChangeState has already stored
		/// the new step. The following step therefore becomes current in the same frame.
		/// </summary>
		public override void EnterState( LoadLevelAtEndOfFrame eh )
		{
			// hide
			GameObject obj = GameObject.Find( backgroundName );
			obj.renderer.enabled = false;

			// switch to the next state
			eh.NextState();
		}

		#endregion
	}

	/// <summary>
	/// Waits for the movie started by StatePlayMovie on the same object to stop.
	/// </summary>
	class StateWaitMovieEnd : StateBackground
	{
		#region Constructor

		public StateWaitMovieEnd( string backgroundName ) : base ( backgroundName )
		{
		}

		#endregion

		#region State
		/// <summary>
		/// Filled from the material's main texture on entry. Update then polls isPlaying each frame
		/// and advances on the first frame it is false.
		/// </summary>
		MovieTexture mTex;
		public override void EnterState( LoadLevelAtEndOfFrame eh )
		{
			GameObject obj = GameObject.Find( backgroundName );

			Vector3 pos = obj.transform.position;
			pos.z = -101;
			obj.transform.position = pos;

			obj.renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

		var renderer = obj.GetComponent<MeshRenderer>();
		Material mat = renderer.material;
		mTex = mat.mainTexture as MovieTexture;
		}

		public override void Update( LoadLevelAtEndOfFrame eh )
		{
			if(mTex.isPlaying == false)
				eh.NextState();
		}

		#endregion
	}

	/// <summary>
	/// Darkens the tint from white to black over fadeTime, then destroys the object when the step
	/// is left.
	/// </summary>
	class StateFadeOut : StateBackground
	{
		#region Fields

		Timer splashScreenTimer = new Timer();
		float fadeTime;

		#endregion

		#region Constructor

		public StateFadeOut( string backgroundName, float fadeTime ) : base ( backgroundName )
		{
			this.fadeTime = fadeTime;
		}

		#endregion

		#region State
		public override void EnterState( LoadLevelAtEndOfFrame eh )
		{
			GameObject obj = GameObject.Find( backgroundName );

			Vector3 pos = obj.transform.position;
			pos.z = -101;
			obj.transform.position = pos;

			obj.renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );

			// start showing
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
		}

		public override void Update( LoadLevelAtEndOfFrame eh )
		{
			splashScreenTimer.Update();

			// Mirror of the fade-in: with fadeTime 0.5, 0.125 s elapsed gives 1 - 0.25 = 0.75.
			float visibility = 1.0f - Mathf.Min( splashScreenTimer.getTime() / fadeTime, 1.0f );
			GameObject obj = GameObject.Find( backgroundName );
			obj.renderer.material.color = new Color( visibility, visibility, visibility, 1.0f );

			if( splashScreenTimer.getTime() > fadeTime)
			{
				eh.NextState();
			}
		}

		public override void LeaveState( LoadLevelAtEndOfFrame eh )
		{
			GameObject obj = GameObject.Find( backgroundName );
			// After this, GameObject.Find returns null for that name, so each name's fade-out must
			// be its last step in the flow.
			Destroy( obj );
		}

		#endregion
	}

	/// <summary>
	/// Final step: loads levelToLoad at the end of the frame it is entered in, and never allows
	/// skipping.
	/// </summary>
	class StateLoadEndOfFrame : State
	{
		#region Field

		string levelToLoad;

		#endregion

		#region Constructor

		public StateLoadEndOfFrame()
		{
		}

		#endregion

		#region Coroutine

		IEnumerator loadEndOfFrame()
		{
			yield return new WaitForEndOfFrame();

			// call it on end of frame, so levels should be loaded sooner
			LoadLevelHelper.LoadLevel( levelToLoad );
		}

		#endregion

		#region State
		public void EnterState( LoadLevelAtEndOfFrame eh )
		{
			// The name is read at entry, so changing levelToLoad afterwards does not affect this
			// load.
			levelToLoad = eh.levelToLoad;

			eh.StartCoroutine( loadEndOfFrame() );
		}

		public void Update( LoadLevelAtEndOfFrame eh )
		{
		}

		public void LeaveState( LoadLevelAtEndOfFrame eh )
		{
		}
		/// <summary>
		/// Returning false is what ends the click-skip loop in Update.
		/// </summary>
		public bool CanSkip( LoadLevelAtEndOfFrame eh )
		{
			return false;
		}
		#endregion
	}

	/// <summary>
	/// Waits duration seconds, plus 2 more in fullscreen, with no visuals.
	/// </summary>
	class StateWait : State
	{
		#region Fields

		Timer splashScreenTimer = new Timer();
		float duration;

		#endregion

		#region Constructor

		public StateWait( float duration )
		{
			this.duration = duration;
		}

		#endregion

		#region State
		public void EnterState( LoadLevelAtEndOfFrame eh )
		{
			// start
			splashScreenTimer.resetTime();
			splashScreenTimer.startTime();
		}

		public void Update( LoadLevelAtEndOfFrame eh )
		{
			splashScreenTimer.Update();
			// The flow passes 0, so this lasts 2 s in fullscreen. When windowed, it ends on the
			// first frame the timer exceeds 0.
			if( splashScreenTimer.getTime() > duration + (Screen.fullScreen ? 2.0f : 0.0f) )
			{
				eh.NextState();
			}
		}

		public void LeaveState( LoadLevelAtEndOfFrame eh )
		{
		}
		/// <summary>
		/// Not skippable either, so a click during the first splash jumps only as far as this step.
		/// </summary>
		public bool CanSkip( LoadLevelAtEndOfFrame eh )
		{
			return false;
		}

		#endregion
	}

	#endregion

	#endregion

	#region Field

	State mCurrentState = new StateNull();
	/// <summary>
	/// The array order is the playback order. NextState walks it once from index 0.
	/// </summary>
	State[] mStateFlow = {
		new StateDisplay("BackgroundSplashScreenLORVOZA", 2.0f, 3.0f),

		new StateFadeOut("BackgroundSplashScreenLORVOZA", 0.5f),

		// Delay
		new StateWait(0.0f),

		new StatePlayMovie( 
		                   new StateFadeIn("BackgroundSplashScreenWS", 0.5f),
		                   "Materials/MovieIntro"
		                   ), 

		new StateWaitMovieEnd( "BackgroundSplashScreenWS" ),

		new StateFadeOut("BackgroundSplashScreenWS", 0.5f),

		// Load next scene
		new StateLoadEndOfFrame()
	};

	/// <summary>
	/// Index of the next step to enter, not of the current one; NextState post-increments it.
	/// </summary>
	int CurrentIndex;

	public string levelToLoad = string.Empty;
	bool endOnClick = true;

	#endregion

	#region Interface

	/// <summary>
	/// Leave runs before enter, so a fade-out's Destroy happens before the next step looks anything
	/// up.
	/// </summary>
	private void ChangeState( State newState )
	{
		if( mCurrentState != null )
		{
			mCurrentState.LeaveState( this );
		}
		mCurrentState = newState;
		if( mCurrentState != null )
		{
			mCurrentState.EnterState( this );
		}
	}

	/// <summary>
	/// Does nothing once every step has been entered, so the last step stays current.
	/// </summary>
	private void NextState()
	{
		if( CurrentIndex < mStateFlow.Length )
		{
			ChangeState( mStateFlow[ CurrentIndex++ ] );
		}
	}

	void Start()
	{
		// Enters mStateFlow[0] and moves CurrentIndex to 1.
		NextState();
	}

	#endregion

	#region Update

	void Update()
	{
		// While the flag is set, each frame leaves the current step and enters a fresh loading
		// step in its place, bypassing mStateFlow.
		if(ConfigSwitcher.IsSplashScreenDisabled)
		{
			ChangeState( new StateLoadEndOfFrame() );
		}
		mCurrentState.Update( this );

		// The skip check runs after Update, so it sees any step that advanced itself this frame.
		// The loop runs each skippable step's EnterState, never its Update, until a step refuses.
		// From the start this stops at StateWait; during the movie it passes through the movie
		// wait and the fade-out to the load step.
		if( endOnClick && Input.GetMouseButtonDown( 0 ) && mCurrentState.CanSkip( this ) )
		{
			while( mCurrentState.CanSkip( this ) )
			{
				NextState();
			}
		}
	}

	#endregion

}
