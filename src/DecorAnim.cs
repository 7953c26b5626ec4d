/*
 * Drives one decor sprite described by a DecorAnimInfo, so SetAnimInfo must run before Update,
 * which reads the sprite and info it stores. Each frame, Update takes one of two paths. It either
 * replays the animation in place after a random wait, or, when speedVariation is set outside the
 * level editor, slides the sprite toward its destination and snaps it back to the start. Both
 * paths share mTimer and mCurrentFrequency through ResetTimer. Looping and random sounds run
 * alongside, and the loop sound stops when the object is destroyed.
 */
using UnityEngine;

public class DecorAnim : MonoBehaviour
{	
	private const float SPEED = 180;
	private Sprite mSprite;
	private DecorAnimInfo mAnimInfo;
	private Timer mTimer = new Timer();
	private int mCurrentFrequency;
	private Timer mRandomSoundTimer = new Timer();
	private int mCurrentRandomSoundFrequency;
	private AudioSource mLoopSound;
	private bool mIsAnimPlaying;
	
	public void SetAnimInfo(DecorAnimInfo animInfo)
	{
		mAnimInfo = animInfo;
	
		mSprite = SpriteSet.InstanciateAnimatedSprite(mAnimInfo.spriteName);
		mSprite.SetPosition(mAnimInfo.position);
		mSprite.SetZ(-620);
		mSprite.SetDrawLayer(mAnimInfo.layer);

		// Keeps the wait range usable by ResetTimer, whose integer Random.Range excludes the max.
		// Min 0 with max 3 becomes 1 to 3. Min 4 with max 4 becomes 4 to 5, so the wait is always
		// 4.
		if(animInfo.maxFrequency > 0 && animInfo.minFrequency == 0)
			animInfo.minFrequency = 1;
		if(animInfo.minFrequency > 0 && animInfo.maxFrequency <= animInfo.minFrequency)
			animInfo.maxFrequency = animInfo.minFrequency + 1;

		// Waves take the translate path in Update. A speedVariation of 0.125 gives 180 × 0.125 =
		// 22.5 units per second, so the 56-unit drift to the left takes about 2.5 seconds.
		if(animInfo.spriteName == "big_wave" || animInfo.spriteName == "small_wave")
		{
			animInfo.speedVariation = 0.125f;
			animInfo.destination = animInfo.position + new Vector2(-56, 0);
			mSprite.SetZ(-599);
		}
		
		
		if(mAnimInfo.loop)
		{
			mSprite.PlayAnim(mAnimInfo.animName, true);
		}
		else
		{
			// Non-looping waves start hidden and are shown only when a play begins.
			if(mAnimInfo.spriteName == "big_wave" || mAnimInfo.spriteName == "small_wave")
				mSprite.hidden = true;
			mSprite.SetAnimCompleteDelegate(AnimComplete);
		}
		
		ResetTimer();
		// The first wait is drawn between 5 and minFrequency, replacing whatever ResetTimer just
		// drew.
		mCurrentFrequency = Random.Range(5,mAnimInfo.minFrequency);
		
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor)
		{			
			if(mAnimInfo.spriteName == "fish" || mAnimInfo.spriteName == "fish_flip" || mAnimInfo.spriteName == "hippo" || mAnimInfo.spriteName == "fennec" || mAnimInfo.spriteName == "cobra")
			{
				BoxCollider boxCollider = this.gameObject.AddComponent<BoxCollider>();
				boxCollider.size = new Vector3(mSprite.width, mSprite.height, 1);
				// With the GameObject moved to the origin, the collider center alone places the
				// hit box, using the sprite center with y negated.
				this.gameObject.transform.position = Vector3.zero;
				boxCollider.center = new Vector3(mSprite.GetCenterPosition().x, -mSprite.GetCenterPosition().y, 1);
			}
		}
		
		InitRandomSound();
		if(!string.IsNullOrEmpty(mAnimInfo.loopSoundName))
		{
			mLoopSound = AudioManager.PlayLoopingSFX(mAnimInfo.loopSoundName);
		}
	}
	
	void OnDestroy()
	{
		Disable();
	}
	
	private void Disable()
	{
		if(mLoopSound != null)
		{
			AudioManager.StopLoopingSFX(mLoopSound);
		}
	}
	
	private void InitRandomSound()
	{
		// Restarts the random-sound clock after each play and at each translate run, so the wait
		// always counts from the last trigger.
		mRandomSoundTimer.resetTime();
		mRandomSoundTimer.startTime();
		if(!string.IsNullOrEmpty(mAnimInfo.randomSoundName))
		{
			mCurrentRandomSoundFrequency = Random.Range(mAnimInfo.randomSoundMinFrequency, mAnimInfo.randomSoundMaxFrequency);
		}
	}
	
	private void UpdateRandomSound()
	{
		mRandomSoundTimer.Update();
		if(!string.IsNullOrEmpty(mAnimInfo.randomSoundName) && mRandomSoundTimer.getTime() >= mCurrentRandomSoundFrequency)
		{
			AudioManager.PlaySFX(mAnimInfo.randomSoundName);
			InitRandomSound();
		}
	}
	
	public DecorAnimInfo GetAnimInfo()
	{
		return mAnimInfo;
	}
	
	public Sprite GetSprite()
	{
		return mSprite;
	}
	
	void Update()
	{
		// In the level editor the sprite is forced to z -599 and always uses the in-place path, so
		// nothing slides there.
		if(ConfigSwitcher.LevelDesign.IsLevelEditor)
			mSprite.SetZ(-599);
	
		if(mAnimInfo.speedVariation > 0 && !ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			UpdateFrequenceTranslateAnim();
		}
		else
		{
			UpdateFrequenceLoopAnim();
		}
		UpdateSound();
	}
	
	private void UpdateSound()
	{
		if(mLoopSound != null)
		{
			// The loop sound follows the pause state and is restarted whenever it has stopped
			// while unpaused.
			if(PauseManager.Instance().IsPauseActivated())
			{
				mLoopSound.audio.Pause();
			}
			else if(!mLoopSound.audio.isPlaying)
			{
				mLoopSound.audio.Play();
			}
		}
	}
	
	public void UpdateFrequenceLoopAnim()
	{
		
		// The timer ticks only while the animation is not playing, so the wait counts from the end
		// of the last play. The editor also forces a tick.
		if(!mSprite.IsAnimPlaying(mAnimInfo.animName))
		{
			mTimer.Update();
			
			if(ConfigSwitcher.LevelDesign.IsLevelEditor)
			{
				mTimer.ForceUpdate();
			}
		}
			
		if(mTimer.getTime() >= mCurrentFrequency)
		{
			if(mAnimInfo.spriteName == "big_wave" || mAnimInfo.spriteName == "small_wave")
				mSprite.hidden = false;
			mSprite.PlayAnim(mAnimInfo.animName, true);
			mSprite.SetAnimCompleteDelegate(AnimComplete);
			if(!string.IsNullOrEmpty(mAnimInfo.actionSoundName))
			{
				AudioManager.PlaySFX(mAnimInfo.actionSoundName);
			}
			ResetTimer();
		}
		UpdateRandomSound();
	}
	

	public void UpdateFrequenceTranslateAnim()
	{
		// The timer ticks only while the sprite is within 1 unit of its start, so the wait is
		// spent at rest before each run.
		if((mSprite.GetPosition() - mAnimInfo.position).sqrMagnitude <= 1.0f ) // un peu avant la position initial le poisson re attend x secondes et repart
			mTimer.Update();
		
		if(mTimer.getTime() > mCurrentFrequency)
		{
			// This flag makes the sound, the animation start and the unhide happen once per run,
			// not every frame.
			if(!mIsAnimPlaying)
			{
				if(!string.IsNullOrEmpty(mAnimInfo.actionSoundName))
				{
					AudioManager.PlaySFX(mAnimInfo.actionSoundName);
				}
				mSprite.PlayAnim(mAnimInfo.animName, true);
				
				mSprite.hidden = false;
				mIsAnimPlaying = true;
				InitRandomSound();
			}
			
			if(mAnimInfo.speedVariation > 0)
			{
				// NormalizeVector2 returns a zero vector unchanged, so a sprite already on its
				// destination does not divide by zero.
				Vector2 vect = NormalizeVector2(mSprite.GetPosition() - mAnimInfo.destination);
				mSprite.SetPosition( mSprite.GetPosition() - vect*SPEED*mAnimInfo.speedVariation*Time.smoothDeltaTime, false );
				mSprite.SetZ(-599);
				UpdateRandomSound();
			}
			
			// Coming within 6 units (36 squared) counts as arrival. The sprite is then hidden, put
			// back at its start, and given a fresh wait.
			if( (mSprite.GetPosition()-mAnimInfo.destination).sqrMagnitude <= (6*6) )
			{
				mSprite.hidden = true;
				mSprite.StopAnim();
				mIsAnimPlaying = false;
				mSprite.SetPosition(mAnimInfo.position);
				ResetTimer();
			}
		}
	}
	
	public void AnimComplete()		
	{
		if(mAnimInfo.spriteName == "big_wave" || mAnimInfo.spriteName == "small_wave")
		{
			mSprite.hidden = true;
		}
		// Stopping the animation makes IsAnimPlaying false, which lets the in-place path's timer
		// tick again.
		mSprite.StopAnim();
	}

	public void OnHitByRayCast(int nbHits)
	{
		// The sound plays only if the animation is not already running, so repeated hits do not
		// stack it. The animation still restarts and the wait is redrawn.
		if(!string.IsNullOrEmpty(mAnimInfo.actionSoundName) && !mSprite.IsAnimPlaying(mAnimInfo.animName))
		{
			AudioManager.PlaySFX(mAnimInfo.actionSoundName);
		}
		mSprite.PlayAnim(mAnimInfo.animName, true);
		mSprite.SetAnimCompleteDelegate(AnimComplete);
		ResetTimer();
	}
	
	private void ResetTimer()
	{
		// If either bound is 0, the timer is not restarted and mCurrentFrequency keeps its
		// previous value.
		if(mAnimInfo.minFrequency > 0 && mAnimInfo.maxFrequency > 0)
		{
			mCurrentFrequency = Random.Range(mAnimInfo.minFrequency,mAnimInfo.maxFrequency);
			mTimer.resetTime();
			mTimer.startTime();
		}
	}
	
	private static Vector2 NormalizeVector2(Vector2 vector)
	{
		float inLength = Mathf.Sqrt(vector.x*vector.x + vector.y*vector.y);
		if(inLength != 0)
			return new Vector2(vector.x/inLength,vector.y/inLength);
		else
			return vector;
	}
}
