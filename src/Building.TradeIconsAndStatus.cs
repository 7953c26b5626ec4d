using UnityEngine;
using System.Collections.Generic;

public partial class Building : MonoBehaviour
{
	// Trade available offer.
	public void TradeAvailable(bool updatetrades)
	{
		// The trader sprite is created lazily and fully transparent, so later calls only need to
		// change its alpha.
		if(mTraderSprite==null)
		{	
			mTraderSprite=SpriteSet.InstanciateAnimatedSprite("trader");
			mTraderSprite.PlayAnimRandom("trader_idle");
			mTraderSprite.SetColor(new Color(0.0f,0.0f,0.0f,0.0f));
			mTraderSprite.SetPosition(GetPosition().x+15,GetPosition().y+50);
		}

		// The offer fires once the trade timer is more than 0.5 s past TimeBeforeDeal, or at once
		// if the building is already in the trade-available state; before that the trader only
		// fades in.
		if ((this.mTradeTimer.getTime() - ((MarketBuildingInfo)this.mCurrentBuildingInfo).TimeBeforeDeal > 0.5f) || (CurrentState is StateMarketTradeAvailable))
		{
			// With updatetrades false the offer reappears with its existing values and the timer
			// keeps running.
			if (updatetrades)
			{
				this.UpdateTradeValue();
				this.mMarketTradeInfo.SetUpdatedFlag(true);
			}

			this.mIsTradeAvailable = true;
			this.CurrentState = new StateMarketTradeAvailable();

			AudioManager.PlaySFX("27_New_offert_HQ");

			if (updatetrades)
			{
				// Restart the deal timer only when new values were rolled, so the next offer is
				// timed from this one.
				this.mTradeTimer.resetTime();
				this.mTradeTimer.startTime();
			}

			// Capture the resting position before the tween starts moving the sprite; every bounce
			// is relative to it.
			Vector2 endposition=mTraderSprite.GetCenterPosition();
			mTraderSprite.PlayAnim("trade_available",true);
			mTraderSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));
			mTraderSprite.SetAnimCompleteDelegate(this.TradeAvailableAnimComplete);
			mTraderSprite.SetZ(-620.0f);

			// Eight 0.23 s steps alternate between a 1.5x scale raised 16 units and the normal
			// scale at rest, giving four bounces over about 1.84 s. The sprite's y is negated for
			// tween space.
			UnityTween tween = mTraderSprite.GetGameObject().AddComponent<UnityTween>();

			tween.scales = new TweenScaleObject[8];
			tween.positions =new TweenPositionObject[8];
			// Each step is delayed by its index so the steps run one after another instead of all
			// at once.
			for(int i=0;i<8;i++)
			{
				TweenScaleObject sc = new TweenScaleObject();
				sc.delay = (0.23f*i);
				sc.totalTime = 0.23f;
				sc.ease = Ease.Linear;

				TweenPositionObject po = new TweenPositionObject();
				po.delay = (0.23f*i);
				po.totalTime = 0.23f;
				po.ease = Ease.Linear;


				if (i%2 == 0)
				{
				sc.tweenValue = new Vector3(1.5f,1.5f,1.0f);
				po.tweenValue = new Vector3(endposition.x,-endposition.y+16,-620.0f);
				}
				else
				{
				sc.tweenValue = new Vector3(1.0f,1.0f,1.0f);
				po.tweenValue = new Vector3(endposition.x,-endposition.y,-620.0f);
				}

				tween.scales[i] = sc;
				tween.positions[i] = po;
			}

			tween.loopArray = false;
		}
		else
		{
			// Fade-in alpha over the 0.5 s window before the offer; e.g. timer 9.75 with
			// TimeBeforeDeal 9.5 gives (0.25 / 0.5) = 0.5. Before the deal time the value is
			// negative.
			float alpha=((this.mTradeTimer.getTime() - ((MarketBuildingInfo)this.mCurrentBuildingInfo).TimeBeforeDeal) / 0.5f);
			mTraderSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
		}

	}

	private void PortTradeAvailable()
	{
		InstanciateTradeSprite(0.0f);

		// Only fade in when the sprite is currently invisible, so a trader already showing does
		// not flicker.
		if(mTraderSprite.color.a<=0.0f)
		{
			// Start tween to fade it in.
			UnityTween tween = mTraderSprite.GetGameObject().AddComponent<UnityTween>();
			
			// TweenSpriteAlphaObject alpha variable
			tween.spriteAlphas = new TweenSpriteAlphaObject[1];
			TweenSpriteAlphaObject scaleVariable = new TweenSpriteAlphaObject(mTraderSprite);
			scaleVariable.delay = 0.0f;
			scaleVariable.ease = Ease.Linear;
			scaleVariable.totalTime = 0.5f;
			scaleVariable.tweenValue = 1.0f;
			tween.spriteAlphas[0] = scaleVariable;			
			tween.loopArray=false;
		}

		AudioManager.PlaySFX("27_New_offert_HQ");

		mTraderSprite.PlayAnim("trade_available",true);
		mTraderSprite.SetAnimCompleteDelegate(this.TradeAvailableAnimComplete);
		mTraderSprite.SetZ(-620.0f);
	}

	/// <summary>
	/// Alpha applies only when the sprite is first created; an existing sprite keeps its current
	/// color.
	/// </summary>
	private void InstanciateTradeSprite(float alpha)
	{
		if(mTraderSprite==null)
		{	
			mTraderSprite=SpriteSet.InstanciateAnimatedSprite("trader");
			mTraderSprite.PlayAnimRandom("trader_idle");
			mTraderSprite.hidden = false;
			Debug.Log("change color"+alpha);
			mTraderSprite.SetColor(new Color(0.0f,0.0f,0.0f,alpha));
			mTraderSprite.SetPosition(GetPosition().x+15,GetPosition().y+50);
		}
	}


	// Updates the trade values for this building (this is only available for the market).
	public void UpdateTradeValue()
	{
		((MarketBuildingInfo) this.mCurrentBuildingInfo).ShuffleDeals();
		// Integer division rounds stone down to a multiple of 100, e.g. 1234 becomes 1200, before
		// clamping to at least 100 and at most StoneCap.
		float currentStoneAmount = ResourceManager.Instance().GetStone()/100*100;
		currentStoneAmount = Mathf.Clamp(currentStoneAmount, 100.0f, ((MarketBuildingInfo)this.mCurrentBuildingInfo).StoneCap);
		// Each offer picks one of three stone percentages and, independently, one of three gold
		// multipliers for its tier; gold is computed from the already rounded stone cost.
		this.mMarketTradeInfo.Trade_1_StoneCost = Mathf.RoundToInt(currentStoneAmount*GetStonePercentage(0)[Random.Range(0,3)]);
		this.mMarketTradeInfo.Trade_1_Gold = Mathf.RoundToInt(this.mMarketTradeInfo.Trade_1_StoneCost * GetGoldMultiplier(0)[Random.Range(0,3)]);
		
		this.mMarketTradeInfo.Trade_2_StoneCost = Mathf.RoundToInt(currentStoneAmount*GetStonePercentage(1)[Random.Range(0,3)]);
		this.mMarketTradeInfo.Trade_2_Gold = Mathf.RoundToInt(this.mMarketTradeInfo.Trade_2_StoneCost * GetGoldMultiplier(1)[Random.Range(0,3)]);
		
		this.mMarketTradeInfo.Trade_3_StoneCost = Mathf.RoundToInt(currentStoneAmount*GetStonePercentage(2)[Random.Range(0,3)]);
		this.mMarketTradeInfo.Trade_3_Gold = Mathf.RoundToInt(this.mMarketTradeInfo.Trade_3_StoneCost * GetGoldMultiplier(2)[Random.Range(0,3)]);
	}

	//utility functions to get the values
	private List<float> GetStonePercentage(int level)
	{
		MarketBuildingInfo mbf = this.mCurrentBuildingInfo as MarketBuildingInfo;
		List<List<float>> percentages = new List<List<float>>()
		{new List<float>(){mbf.TradeBadStonePercentage1,mbf.TradeBadStonePercentage2,mbf.TradeBadStonePercentage3},
		 new List<float>(){mbf.TradeBestStonePercentage1,mbf.TradeBestStonePercentage2,mbf.TradeBestStonePercentage3},
		 new List<float>(){mbf.TradeMaxStonePercentage1,mbf.TradeMaxStonePercentage2,mbf.TradeMaxStonePercentage3}};
		// DealsOrder maps each offer slot to a tier: 0 uses the Bad values, 1 Best, 2 Max.
		// ShuffleDeals runs first so the slots are reordered before lookup.
		return percentages[mbf.DealsOrder[level]];
	}
	
	private List<float> GetGoldMultiplier(int level)
	{
		MarketBuildingInfo mbf = this.mCurrentBuildingInfo as MarketBuildingInfo;
		List<List<float>> percentages = new List<List<float>>()
		{new List<float>(){mbf.TradeBadGoldMultiplier1,mbf.TradeBadGoldMultiplier2,mbf.TradeBadGoldMultiplier3},
		 new List<float>(){mbf.TradeBestGoldMultiplier1,mbf.TradeBestGoldMultiplier2,mbf.TradeBestGoldMultiplier3},
		 new List<float>(){mbf.TradeMaxGoldMultiplier1,mbf.TradeMaxGoldMultiplier2,mbf.TradeMaxGoldMultiplier3}};
		return percentages[mbf.DealsOrder[level]];
	}

	// Sets up the trade available ending loop to only loop twice.
	public void TradeAvailableAnimComplete()
	{
		// After two loops of the offer animation, the sprite is replaced by a fresh opaque idle
		// trader at the same spot.
		if(mTraderSprite.GetLoopCount()>=2)
		{
			mTraderSprite.FreeSprite();
			mTraderSprite=SpriteSet.InstanciateAnimatedSprite("trader");
			mTraderSprite.PlayAnimRandom("trader_idle");
			mTraderSprite.SetPosition(GetPosition().x+15,GetPosition().y+50);
			mTraderSprite.SetColor(new Color(0.0f,0.0f,0.0f,1.0f));

		}
	}

	//The intro effect finished the smoke can now be played.
	public void IntroFinished()
	{
		mSmoke.PlayAnim("smoking",true);
		// Clear the callback so the looping smoke does not call IntroFinished again.
		mSmoke.SetAnimCompleteDelegate(null);
	}

	// What do we do when the outro effect is finished.
	public void OutroFinished()
	{
		// Stop the smoke.
		if(mSmoke!=null)
		{
			mSmoke.FreeSprite();
			mSmoke=null;
		}

		// Start the ground breaking effect.
		if(!string.IsNullOrEmpty(mEffectsSpriteAnimName))
		{
			mEffectsSprite.hidden = false;
			// The effect is drawn one unit in front of the building sprite and nudged by (-5, 5)
			// from its center.
			mEffectsSprite.SetCenterPosition(mCurrentSprite.GetCenterPosition()+new Vector2(-5,5));
			mEffectsSprite.SetZ(mCurrentSprite.GetZ()-1);
			mEffectsSprite.PlayAnim(mEffectsSpriteAnimName,false);
			mEffectsSprite.SetAnimCompleteDelegate(EffectsFinished);
		}
	}

	// When the effect sprite is finished. Make it hidden. 
	public void EffectsFinished()
	{
		mEffectsSprite.hidden = true;
		// Reset position and depth so the next play starts from the building's center.
		mEffectsSprite.SetCenterPosition(mCurrentSprite.GetCenterPosition());
		mEffectsSprite.SetZ(mCurrentSprite.GetZ()-1);
		mEffectsSprite.StopAnim();
	}

	// A Callback function that's called when the Emabellish Animation is finished to set the Timer for Next Animation.
	public void EmbellishAnimFinished()
	{
		// The next embellish animation waits a random 5 to 9 (integer Random.Range excludes the
		// upper bound).
		mEmbellishAnimTime=Random.Range(5,10);
	}

	/*
	 * Utility gui functions.
	 */
	
	// Sets the building icon.
	private void SetIcon( string name, string text, Vector2 textOffset)
	{
		// Any existing icon, its text and hourglass are removed first so only one icon exists per
		// building.
		RemoveIcon();

		// In the level editor no icon is created at all, and the text setters below do nothing.
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			mIconSprite=SpriteSet.InstanciateSprite(name);
			
			BuildingIconClicked buildingIconClicked = mIconSprite.GetGameObject().AddComponent<BuildingIconClicked>();
			buildingIconClicked.SetBuilding(this);

			if (name == "collect_icon")
			{
				// Only the collect icon gets a collider matching its size, so it can be hit by
				// clicks.
				BoxCollider mBoxCollider = mIconSprite.GetGameObject().AddComponent<BoxCollider>();
				mBoxCollider.size = new Vector3(mIconSprite.width,mIconSprite.height,1.0f);
			}

			Vector3 iconPosiition=GetCenterPosition()+new Vector3(mCurrentBuildingInfo.IconOffsetX,mCurrentBuildingInfo.IconOffsetY,0.0f);
			// Icon position is kept inside the iPhone's usable screen area before placing it.
			iconPosiition = CalculatetIPhonePosition(new Vector2(iconPosiition.x, iconPosiition.y), mIconSprite.height, mIconSprite.width);
			mIconSprite.SetCenterPosition(iconPosiition);
			mIconSprite.SetZ(-618.0f);
			mIconSprite.hidden=false;
			
			// Render text on it.
			if(!string.IsNullOrEmpty(text))
			{
				mIconTextObject=Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlackCentered")) as GameObject;
				mIconTextObject.name="ResourceText";
				mIconTextObject.tag = "InGameText";
				mIconTextMesh = mIconTextObject.GetComponent<TextMesh>();
				mIconTextMesh.text=text;
				mIconTextMesh.renderer.material=AssetLoader.Load<Material>("GUI/RedLithosFontBlackInGame");
				mIconTextMesh.renderer.material.color=new Color(1,1,1);
				mIconTextMesh.transform.parent=mIconSprite.GetGameObject().transform;
				mIconTextMesh.transform.localPosition=new Vector3(textOffset.x,textOffset.y,0.0f);
				mIconTextMesh.transform.localScale=new Vector3(0.28f,0.28f,1.0f);
				
				EclipseHandler.Instance().RegisterMaterial(mIconTextMesh.renderer.sharedMaterial);
			}
		}
	}

	public void ForceIPhonePosition()
	{
		if(mIconSprite != null)
		{
			Vector3 iconPosiition=GetCenterPosition()+new Vector3(mCurrentBuildingInfo.IconOffsetX,mCurrentBuildingInfo.IconOffsetY,0.0f);
			iconPosiition = CalculatetIPhonePosition(new Vector2(iconPosiition.x, iconPosiition.y), mIconSprite.height, mIconSprite.width);
			mIconSprite.SetCenterPosition(iconPosiition);
			mIconSprite.SetZ(-618.0f);
		}
	}

	/// <summary>
	/// On iPhone, or when simulating it, the icon is pushed so its bottom edge is at least 120, its
	/// left edge at least 95 and its right edge at most 990. Each check uses the original position.
	/// </summary>
	private static Vector2 CalculatetIPhonePosition(Vector2 orig, float height, float width)
	{
		Vector2 res = orig;
		if(Application.platform == RuntimePlatform.IPhonePlayer || ConfigSwitcher.simulate_iPhoneScreenSpace)
		{			
			if((orig.y - height/2) < 120)
			{
				res = new Vector2(res.x, 120 + height/2);
			}
			
			if((orig.x - width/2) < 95)
			{
				res = new Vector2(95 + width/2, res.y);
			}
			
			if((orig.x + width/2) > 990)
			{
				res = new Vector2(990 - width/2, res.y);
			}
		}
		
		return res;
	}

	// Sets the icon info at a given time. (This only sets the text if it was already initialized)
	private void SetIconText(string text)
	{
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor && mIconTextMesh!=null)
		{
			mIconTextMesh.text=text;
		}
	}

	// Sets the icon's text scale.
	private void SetIconTextScale(Vector3 textScale)
	{
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor && mIconTextMesh!=null)
		{
			mIconTextMesh.transform.localScale=textScale;
		}
	}

	// Sets the icon's text color.
	private void SetIconTextColor(Color textColor)
	{
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor && mIconTextMesh!=null)
		{
			mIconTextMesh.renderer.material.color=textColor;
		}
	}
	
	// Adds or removes a building icon. (You can choose to update all icon related values or individually update the icon texture, text, text scale and text color.)
	public void SetIconInfo(string name, string text, Vector2 textOffset, Vector3 textScale, Color textColor)
	{
		if(!ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			SetIcon(name, text, textOffset);
			SetIconTextScale(textScale);
			SetIconTextColor(textColor);
		}

	}

	// Removes the building icon.
	public void RemoveIcon()
	{
		if(mIconSprite!=null) 
		{
			mIconSprite.FreeSprite();
			mIconSprite=null; 
		}

		if(mIconTextMesh!=null)
		{
			// The text material was registered with the eclipse handler when the text was made, so
			// it is unregistered before the object is destroyed.
			EclipseHandler.Instance().UnregisterMaterial(mIconTextMesh.renderer.sharedMaterial);
		}
		
		// Destroy is called even if no text object exists; Unity treats a null argument as a
		// no-op.
		Destroy(mIconTextObject);
		
		RemoveRotatingHourglass();
	}

	/*
	 * Public functions for accessing, modifying the current building settings.
	 */
	
	// Returns the description of this building.
	public string GetDescription()
	{
		// A pending upgrade's info takes precedence over the current info for description and
		// icon.
		if (mPendingBuildingInfo != null)
		{
			return mPendingBuildingInfo.Description;
		}
		
		return mCurrentBuildingInfo.Description;
	}
	
	// Returns the current state of this building.
	public BuildingStateType GetCurrentState()
	{
		return CurrentState;
	}
	
	// Returns the current icon of the building.
	public string GetIconName()
	{
		// An override icon name wins over both pending and current building info.
		if(!string.IsNullOrEmpty(mOverrideBuildingIcon))
		{
			return mOverrideBuildingIcon;
		}

		if(mPendingBuildingInfo!=null)
		{
			return mPendingBuildingInfo.IconName; 
		}
		
		return mCurrentBuildingInfo.IconName;
	}
	
	// Returns the progress for a resource building.
	public float GetRentProgress()
	{
		return CurrentState.GetRentProgress(this);
	}
	
	// Returns the progress for a trade building.
	public float GetTradeProgress()
	{
		return CurrentState.GetTradeProgress(this);
	}

	// Returns the progress for a trade port building.
	public float GetTradePortProgress()
	{
		return CurrentState.GetTradePortProgress(this);
	}
	
	// Returns the progress for the temple.
	public float GetTempleProgress()
	{
		return CurrentState.GetTempleProgress(this);
	}

	// Returns the progress of the current building.
	public float GetProgress()
	{
		return CurrentState.GetProgress(this);
	}
	
	// Gets the temple's total gold.
	public int GetTempleGoldTotal()
	{
		return this.mCurrentTempleGoldTotal;
	}
	
	// Adds to the temple's total gold.
	public void AddGoldToTemple(int goldToAdd)
	{
		CurrentState.AddGoldToTemple(this, goldToAdd);
	}

	// Collects all the gold from the temple.
	public int CollectAllGoldFromTemple()
	{
		int currentTempleGoldTotal = this.mCurrentTempleGoldTotal;
		this.mCurrentTempleGoldTotal = 0;

		return currentTempleGoldTotal;
	}

	// Collects the specified amount of gold from the temple.
	public int CollectGoldFromTemple()
	{
		// Get the total gold collectable from the temple.
		int goldToCollect = ((TempleBuildingInfo)GetBuildingInfo()).MaximumGoldPerCollect;
		// Collects at most MaximumGoldPerCollect, never more than the temple holds; e.g. 300
		// stored with a 250 cap leaves 50.
		if(this.mCurrentTempleGoldTotal<goldToCollect)
			goldToCollect = this.mCurrentTempleGoldTotal;

		// Update the temple's own internal gold value.
		mCurrentTempleGoldTotal-=goldToCollect;
		
		// Update the temple's public text gold value.
		UpdateTempleContentText();
		
		return goldToCollect;
	}
	
	// Updates the temple's public text gold value.
	public void UpdateTempleContentText()
	{
		SetIconText(mCurrentTempleGoldTotal.ToString());
	}
	
	// To check and see if this building is dirty and needs to be updated.
	public bool BuildingIsDirty()
	{
		return mIsDirty;
	}
	
	// Returns the route location of this building.
	public RouteEngine.Location GetLocation()
	{
		// The route location is computed once and cached; an obstacle with no Obstacle data stays
		// null and is retried on the next call.
		if(mLocation == null)
		{
			if(mCurrentBuildingInfo.IsObstacle)
			{
				if(Obstacle != null)
				{
					mLocation = GetAvailableLocation();
				}
			}
			else
			{
				mLocation = RouteEngine.FindClosestNode(GetCenterPosition(), RouteEngine.Direction.Bottom);
			}
		}

		return mLocation;
	}

	//get location which open to travel
	public RouteEngine.Location GetAvailableLocation()
	{
		if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Sanctuary)
			return RouteEngine.FindClosestNode(GetCenterPosition(), RouteEngine.Direction.Bottom);
		else
			return RouteEngine.FindClosestAvailableNode(Obstacle.Pairs[0].A.Position, BuildingManager.GetSanctuaryLocation(), 1f);
	}
	
	
	// Returns whether this building is accessible or not by the path generator.
	public bool IsAccessible()
	{
		return mIsAccessible;
	}
	
	// Sets whether this building is accessible or not.
	public void SetAccessible(bool isAccessible)
	{
		bool lbTimerUpdated = false;
		// Becoming accessible restarts the collect timer, so time spent unreachable is not
		// counted.
		if(!mIsAccessible && isAccessible == true)
		{
			lbTimerUpdated = true;
			mCollectTimer.resetTime();
		}
			
		mIsAccessible = isAccessible;
		
		if(mSelected == true) // Make sure to update the menu if necessary. Minor state change hack.
		{
			UpdateMenuInfo();
		}
		
		// When this is the only accessible building of its thief type, the thief waiting time is
		// recalculated.
		if (mCurrentBuildingInfo is ThiefBuildingInfo && BuildingManager.Instance().GetAccessibleBuildingCount(mCurrentBuildingInfo.buildingTypeID) == 1)
		{
			BuildingManager.Instance().UpdateThiefWaitingTime(mCurrentBuildingInfo.buildingType);
		}
		
		if(mIsAccessible == false && mShowIcon) // Building path is inaccessible, display inaccessible icon over top of the building.
		{
			SetIcon("inaccessible_icon", string.Empty, new Vector2(-25f,45f));

			// Hide the progress bar in either case as this gets reset when this is accessible.
			if(mProgressBar != null)
			{
				mProgressBar.SetVisible(false);
			}
			if(mCollectProgressBar != null)
			{
				mCollectProgressBar.SetVisible(false);
			}
			
			if(mProgressBarChip != null)
			{
				mProgressBarChip.hidden = true;
			}
			// end progress bar code.
		}
		else
		{   //show text on collect panel for temple
			// Only the inaccessible icon is removed here; other icons stay.
			if(mIconSprite!=null && mIconSprite.Name == "inaccessible_icon")
			{
				RemoveIcon();
			}
			if(mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple)
			{
				SetIcon("gold_add",mCurrentTempleGoldTotal.ToString(),new Vector2(10,10));
				// Color components above 1 are clamped by the renderer, so this is plain white.
				SetIconTextColor(new Color(255.0f,255.0f,255.0f));
				SetIconTextScale(new Vector3(0.22f,0.22f,0.22f));
			}
		}
		
		// The progress bar is refreshed only after regaining access and only for type IDs from
		// MainPort to Treasure, which relies on that enum ordering.
		if (lbTimerUpdated && (int)mCurrentBuildingInfo.buildingTypeID >= (int)BuildingTypeID.MainPort && (int)mCurrentBuildingInfo.buildingTypeID <= (int)BuildingTypeID.Treasure)
		{
			UpdateProgressBar(lbTimerUpdated);
		}
	}
	
	// Sets the current building animation.
	public void SetBuildingAnimation(string animation, bool loop)
	{
		mCurrentSprite.PlayAnim(animation, loop);
	}
	
	// Sets the current stealing time. Note that this only applies for the thief's stealing received time.
	public void SetStealingTime(float stealingTimeInSeconds)
	{
		mStealingTimeInSeconds = stealingTimeInSeconds;
	}
	
	/*
	 * Public functions.
	 */
	
	// Returns the size of the building.
	public Vector2 GetSize()
	{
		return new Vector2(mCurrentSprite.width, mCurrentSprite.height);
	}
	
	// Is this the first time that this building was just built?
	public bool IsJustBuilt()
	{
		// Returns true only once per set; reading the flag clears it.
		if(mIsJustBuilt == true)
		{
			mIsJustBuilt = false;
			return true;
		}
		return false;
	}
	
	//need to set this at startup of game when loading transitions
	public void SetJustBuilt(bool b)
	{
		mIsJustBuilt = b;
	}
	
	// Returns true or false depending on whether the treasure is open or not.
	public bool IsTreasureOpen()
	{
		return mIsTreasureOpen;
	}
	
	// Returns whether this building is currently training a particular character type.
	public bool IsTraining(CharacterType type)
	{
		if(this.CurrentState is StateInTraining && (this.mCharacterInTraining == type))
		{
				return true;
		}
		return false;
	}

	public void PlayNomadAnim(CharacterDirection direction)
	{
		// The nomad talk animation names do not match the direction names one to one; the mapping
		// is intentional as written.
		switch(direction)
		{
		case CharacterDirection.Bottom_Left:
			this.mCurrentSprite.PlayAnim("nomad_talk_up", true);
			break;
		case CharacterDirection.Bottom_Right:
			this.mCurrentSprite.PlayAnim("nomad_talk_left", true);
			break;
		case CharacterDirection.Top_Left:
			this.mCurrentSprite.PlayAnim("nomad_talk_right", true);
			break;
		case CharacterDirection.Top_Right:
			this.mCurrentSprite.PlayAnim("nomad_talk", true);
			break;
		}
	}

	private void StartShip()
	{
		if (mShipSprite == null)
		{
			mShipSprite = SpriteSet.InstanciateAnimatedSprite("ship");
		}
		
		// The ship starts at the dock offset, sails left by WIDTH_FOR_SHIP_TO_TRAVEL, waits, then
		// returns to its start point.
		Vector2 startPos = new Vector2(GetPosition().x, GetPosition().y) + mShipOffsetFromDock;
		this.mShipSprite.SetPosition(startPos);
		this.mShipSprite.SetZ(-598.0f);
		this.mShipSprite.PlayAnim("ship_left", true);
		shipStarted = true;
		
		// An existing tween component is reused so repeated departures do not stack components.
		UnityTween tween = mShipSprite.GetGameObject().GetComponent<UnityTween>();
		if (tween == null)
		{
			tween = mShipSprite.GetGameObject().AddComponent<UnityTween>();
		}
		
		tween.positions = new TweenPositionObject[3];
		
		// PHASE 1
		TweenPositionObject dst1 = new TweenPositionObject();
		dst1.delay = 0.0f;
		dst1.ease = Ease.EaseOutSine;
		dst1.totalTime = TIME_FOR_SHIP_TO_ARRIVE;
		dst1.tweenValue = new Vector3(mShipSprite.GetCenterPosition().x - WIDTH_FOR_SHIP_TO_TRAVEL, -mShipSprite.GetCenterPosition().y, -598.0f);
		dst1.SetTweenCompleteDelegate(this.StopShip);
		tween.positions[0] = dst1;
		
		// PHASE 2
		TweenPositionObject dst2 = new TweenPositionObject();
		// Phase 2 keeps the ship in place; its end triggers FlipShip to face right for the trip
		// back.
		dst2.delay = 5.0f;
		dst2.ease = Ease.Linear;
		dst2.totalTime = TIME_SHIP_IS_STAYING_AT_DOCKS;
		dst2.tweenValue = new Vector3(mShipSprite.GetCenterPosition().x - WIDTH_FOR_SHIP_TO_TRAVEL, -mShipSprite.GetCenterPosition().y, -598.0f);
		dst2.SetTweenCompleteDelegate(this.FlipShip);
		tween.positions[1] = dst2;
		
		// PHASE 3
		TweenPositionObject dst3 = new TweenPositionObject();
		dst3.delay = 7.0f;
		dst3.ease = Ease.EaseInSine;
		dst3.totalTime = TIME_FOR_SHIP_TO_ARRIVE;
		dst3.tweenValue = new Vector3(mShipSprite.GetCenterPosition().x, -mShipSprite.GetCenterPosition().y, -598.0f);
		dst3.SetTweenCompleteDelegate(this.StopShip);
		tween.positions[2] = dst3;
		tween.loopArray = false;
		
		tween.Start();
		
		// The oar sound loops until StopShip fades it out at the end of phase 1 or 3.
		mBoatSound=AudioManager.PlayLoopingSFX("31_Boat2_rame");
	}
	
	public void FlipShip()
	{
		// This overwrites the handle, so StopShip can only fade out the most recently started
		// loop.
		mBoatSound= AudioManager.PlayLoopingSFX("31_Boat2_rame");
		this.mShipSprite.PlayAnim("ship_right", true);
	}
	
	public void StopShip()
	{
		AudioManager.FadeOutAndDestroyLoopingSFX(mBoatSound, 0.3f);
		this.mShipSprite.StopAnim();
	}
}
