/*
 * Runs the action side of a building's life: SetAction records the character action a player
 * orders, reserves the target building info and moves the building into a state that waits for a
 * character. When the character arrives, a Start method switches to a working state, restarts the
 * shared mBuildingTimer and swaps or fades sprites. CancelAction undoes a pending order and
 * restores the earlier state. Update drives the timers and CurrentState each frame.
 * mPendingAction, mPendingBuildingInfo and mConstructionPending link these calls, so SetAction
 * must come before StartConstruction or StartUpgrade, which read mPendingBuildingInfo.
 */
using UnityEngine;
using System;

using IxdaLio;


public partial class Building : MonoBehaviour
{
    /// <summary>
    /// Stores the action as mPendingAction before anything else, so even an action whose class name
    /// matches no case is kept, and CancelAction can inspect it later. The progress bar is
    /// refreshed at the end on every path.
    /// </summary>
    public void SetAction(Character.ActionType action)
    {
		int buildingTypeID = -1;
        mPendingAction = action;
		// Dispatch uses the runtime class name of the action, so each case string must match a
		// class name exactly. A name that matches no case changes no state, because there is no
		// default branch.
		switch( action.GetType().Name )
		{
			case "CharacterAction_EaterMode" :
				break ;

			case "CharacterAction_WorkerTrade_Level1" :
			case "CharacterAction_WorkerTrade_Level2" :
			case "CharacterAction_WorkerTrade_Level3" :
			case "CharacterAction_Demolish" :
			case "CharacterAction_Demolish_Rock" :
			case "CharacterAction_Remove_Crocodile" :
				CurrentState = new StateWaitingForWorker() ;
				break ;

			case "CharacterAction_PriestTrade_Level1" :
			case "CharacterAction_PriestTrade_Level2" :
			case "CharacterAction_PriestTrade_Level3" :
				// For priest trades, the effects sprite is hidden, paused and re-centred on the
				// building, and mTradeTimer stops while the priest is on the way. CancelAction
				// restarts that timer for markets that still have a trade available.
				mEffectsSprite.PauseAnim() ;
				mEffectsSprite.hidden = true ;
				mEffectsSprite.SetCenterPosition( mCurrentSprite.GetCenterPosition() ) ;	
				mTradeTimer.stopTime();
				CurrentState = new StateWaitingForPriest() ;
				break ;

			case "CharacterAction_Collect" :
			case "CharacterAction_Collect_Temple" :	
			case "CharacterAction_Pay_Nomad" :	
				CurrentState = new StateWaitingForPriest() ;
				break ;

			case "CharacterAction_Priest_ActivatePort" :
				CurrentState = new StatePortWaitingForPriest() ;
				break ;

			case "CharacterAction_Priest_ExchangePort" :
				CurrentState = new StatePortWaitingForTradingPriest() ;
				break ;
			
			case "CharacterAction_Upgrade" :
			case "CharacterAction_Build_Home_1" :
			case "CharacterAction_Build_Home_2" :
			case "CharacterAction_Build_Home_3" :
			case "CharacterAction_Build_Temple" :
			case "CharacterAction_Build_Quarry" :
			case "CharacterAction_Build_Market" :
			case "CharacterAction_Build_Pyramid" :
			case "CharacterAction_Build_Fountain" :
			case "CharacterAction_Build_Statue" :
			case "CharacterAction_Build_Obelisk" :
			case "CharacterAction_Plant_Tree" :
			case "CharacterAction_Incense_Offering" :
			case "CharacterAction_Build_Ra_Eye" :
			case "CharacterAction_Dig_Treasure" :
			case "CharacterAction_Repair_Bridge" :
				// Upgrade, treasure digging and bridge repair each derive their target type ID in
				// their own way. Every other build action takes the ID straight from action.Type.
				bool isUpgradeAction = (action is WorkerCharacter.CharacterAction_Upgrade);
				bool isDigTreasureAction = (action is WorkerCharacter.CharacterAction_Dig_Treasure);
                bool isRepairBridgeAction = (action is WorkerCharacter.CharacterAction_Repair_Bridge);
				if (isUpgradeAction)
	            {
	            	// An upgrade targets the next type ID. For example, a building of type 1005
	            	// would reserve the info for 1006.
	            	buildingTypeID = (int)mCurrentBuildingInfo.buildingTypeID + 1;
                }
                else if (isDigTreasureAction)
                {
	            	// Both ranges are inclusive. Current ID 2110 gives 1999, and 2140 gives 1998.
	            	// Any ID outside 2100–2150, including those below 2100, falls through to 1029.
	            	if ((int)mCurrentBuildingInfo.buildingTypeID >= 2100 && (int)mCurrentBuildingInfo.buildingTypeID <= 2129)
	            	{
	            		buildingTypeID = 1999; //Treasure_3
	            	}
		            else if ((int)mCurrentBuildingInfo.buildingTypeID >= 2130 && (int)mCurrentBuildingInfo.buildingTypeID <= 2150)
		            {
	            		buildingTypeID = 1998; //Treasure_2
		            }
                    else
	            	{
	            		buildingTypeID = 1029; //Treasure_1
	            	}
	            }
	            else if (isRepairBridgeAction)
	            {
	            	buildingTypeID = 1028; //Repaired Bridge
	            }
	            else
	            {
		    		buildingTypeID = action.Type;
		    	}
					
		    	// The reserved info is not applied yet. StartWorkerAction later reads its
		    	// TimeToBuildInSeconds and then clears it.
		    	mPendingBuildingInfo = BuildingsInfoLoader.GetBuildingInfo( (BuildingTypeID)buildingTypeID ) ;
                
				// Only fresh construction and embellishments swap in a pending-site sprite.
				// Upgrades, treasure digs and bridge repairs leave the current sprite in place.
				if (!isUpgradeAction && !isDigTreasureAction && !isRepairBridgeAction)
                {
		            // Display the "building in progress" sprite
		            if ( mConstructionPending == null )
		            {
						if ((action is WorkerCharacter.CharacterAction_Build_Fountain) ||
						    (action is WorkerCharacter.CharacterAction_Build_Statue) ||
			                (action is WorkerCharacter.CharacterAction_Build_Obelisk) ||
		                    (action is WorkerCharacter.CharacterAction_Plant_Tree) ||
                            (action is WorkerCharacter.CharacterAction_Incense_Offering) ||
		                    (action is WorkerCharacter.CharacterAction_Build_Ra_Eye))
		                {
            		    	mConstructionPending = SpriteSet.InstanciateSprite("Embelish_Site_Pending") ;
		                }
		                else
		                {
            		    	mConstructionPending = SpriteSet.InstanciateSprite("Construction_Pending") ;
		                }

		            }
		            mConstructionPending.SetCenterPosition( mBuildingCenterPosition ) ;		
		            mConstructionPending.SetDrawLayer( 1 ) ; 		    
		            // The current sprite is parked far off screen rather than freed, so
		            // CancelAction can move it back to mBuildingPosition and StartWorkerAction can
		            // free it when work begins.
		            mCurrentSprite.SetPosition( -2048.0f , -2048.0f ) ;
				}
				
	            // Change state
	            CurrentState = new StateWaitingForWorker() ;
				break;
		}
        
        UpdateProgressBar(true);       
    }

		/// <summary>
		/// Maps the worker trade level to its extraction state. Any other action leaves
		/// CurrentState unchanged. The timer is only reset here, with no startTime call as the
		/// other Start methods make, and the duration is kept in mExtractingTime.
		/// </summary>
		public void StartDigging( Character.ActionType action , float duration )	
		{
			// Change state
			if ( action is WorkerCharacter.CharacterAction_WorkerTrade_Level1)
			{
				CurrentState = new StateExtractingRessource_Level1() ;
			}
			else if ( action is WorkerCharacter.CharacterAction_WorkerTrade_Level2 )
			{
				CurrentState = new StateExtractingRessource_Level2() ;
			}
			 else if (action is WorkerCharacter.CharacterAction_WorkerTrade_Level3 )
			 {
				CurrentState = new StateExtractingRessource_Level3() ;
			 }
			mBuildingTimer.resetTime() ;
			mExtractingTime = duration ;	
			RemoveIcon() ;
		}
		#region Demolish		
        /// <summary>
        /// Demolition time scales the current building's build time by the character speed-up. For
        /// example, 20 s × 0.5 gives 10 s.
        /// </summary>
        public void StartDemolish()
        {
        	mDemolishingTime = mCurrentBuildingInfo.TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup() ;
        	mPendingBuildingInfo = null;
					mPendingAction = new Character.CharacterAction_None();
        	if ( mConstructionPending != null )
        	{
				// If a pending-site sprite exists, it replaces the current sprite, which is freed,
				// and it moves down to draw layer 0.
				mCurrentSprite.FreeSprite() ;
				mCurrentSprite = mConstructionPending ;
            	mCurrentSprite.SetDrawLayer( 0 ) ;					
				mConstructionPending = null ;			
			}

			// Cache in some info about what we're demolishing
			CurrentState = GetDemolishingState();

			// GetDemolishingState must run before mCurrentBuildingInfo is swapped for a site
			// below, since it tests the flags of the object being demolished. Nomads, treasures
			// and obstacles keep their icon and name as overrides, because the info about to be
			// installed is a generic site.
			if (mCurrentBuildingInfo.IsNomad || mCurrentBuildingInfo.IsTreasure || mCurrentBuildingInfo.IsObstacle)
			{
				mOverrideBuildingIcon = mCurrentBuildingInfo.IconName;
				mOverrideBuildingDisplayName = mCurrentBuildingInfo.DisplayName;
			}
			else
			{
				mOverrideBuildingIcon = string.Empty;
				mOverrideBuildingDisplayName = string.Empty;
			}
        	// mOrigBuildingInfo keeps the pre-demolition info once mCurrentBuildingInfo becomes an
        	// embellish site or a build site.
        	mOrigBuildingInfo = mCurrentBuildingInfo ;
			if( mCurrentBuildingInfo.IsEmbelish )
			{
				mCurrentBuildingInfo = BuildingsInfoLoader.GetBuildingInfo( BuildingTypeID.Embelish_Site ) ;		
			}
			else
			{
				mCurrentBuildingInfo = BuildingsInfoLoader.GetBuildingInfo( BuildingTypeID.BuildSite ) ;
			}
			
			// If there is a market trading with another human settlement, 
			// remove both the trader and the trade sign.
			if (mTraderSprite != null)
			{
				// The trader sprite is freed. The effects sprite is hidden and reset only when it
				// is showing the trade_available animation, and its Z is set one below the
				// building sprite's.
				mTraderSprite.FreeSprite();
				mTraderSprite = null;
				if (mEffectsSprite.IsAnimPlaying("trade_available"))
				{
					mEffectsSprite.hidden = true;
					mEffectsSprite.SetCenterPosition( mCurrentSprite.GetCenterPosition() ) ;
					mEffectsSprite.PauseAnim();
					mEffectsSprite.SetZ(mCurrentSprite.GetZ() - 1.0f);
				}
			}
			
        	mBuildingTimer.resetTime( ) ;
        	mBuildingTimer.startTime( ) ;

							// Nomad obstacles and crocodiles get their constructing sprite without
							// smoke. The crocodile first plays Splash, and OnCrocoSplashComplete
							// then chains Leave. The constructing sprite is built from the site
							// info installed above.
							if ( mCurrentSprite.Name == "Nomad_Obstacle" )
							{
								InstantiateConstructingSprite( false ) ;
							}
							else if ( mCurrentSprite.Name == "crocodile" )
							{
								mCurrentSprite.PlayAnim( "Splash" , false ) ;
								mCurrentSprite.SetAnimCompleteDelegate( OnCrocoSplashComplete ) ;
								InstantiateConstructingSprite( false ) ;
							}
							else
							{            
								InstantiateConstructingSprite( true ) ;
							}            

			// The temple gold total is reset, and a selected building refreshes its menu to show
			// the new state.
			mCurrentTempleGoldTotal = 0;
			RemoveIcon() ;

			if (mSelected)
			{
				UpdateMenuInfo();
			}
		}
		
		/// <summary>
		/// Checks run in a fixed order: nomad, then crocodile, then rock. So a building info with
		/// several flags set gets the first match, and any other building uses the generic
		/// StateDemolishing.
		/// </summary>
		private BuildingStateType GetDemolishingState()
		{
			if (mCurrentBuildingInfo.IsNomad)
			{
				return new StatePayingNomad();
			}
			else if (mCurrentBuildingInfo.IsCrocodile)
			{
				return new StateRemovingCrocodile();
			}
			else if (mCurrentBuildingInfo.IsRockObstacle)
			{
				return new StateDemolishingRock();
			}
			else
			{
				return new StateDemolishing();
			}
		}				
		#endregion		
				
		
		public void CancelEatingDispatch()
		{
			// Pairs with NewEaterDispatched for an eater that is sent but never starts eating.
			// Only the dispatched count drops.
			mEaterDispatchedCount--;
		}
		
		/// <summary>
		/// Called once per eater that had started. When the working count reaches exactly zero, the
		/// building goes back to waiting, and the eater timer and the looping build sound stop.
		/// </summary>
		public void StopEating()
		{
			mEaterDispatchedCount--;
			mEaterWorkingCount --;
			
			if ( mEaterWorkingCount == 0 )
			{
				CurrentState = new StateWaiting() ;
				mEaterTimer.stopTime( ) ;
				AudioManager.StopLoopingSFX(mLoopingBuildSFX);
				mLoopingBuildSFX = null;
			}				
		}	
		
		/// <summary>
		/// Chains the Splash animation into Leave and clears the delegate, so Leave finishing does
		/// not call back here.
		/// </summary>
		public void OnCrocoSplashComplete()
		{
			mCurrentSprite.PlayAnim( "Leave" , false ) ;
			mCurrentSprite.SetAnimCompleteDelegate( null ) ;			
		}		
			
		/// <summary>
		/// Counts the dispatch and hands out the smallest positive ID not already in
		/// mEaterCharactersID. An empty list gives 1, and {1, 2, 4} gives 3. The loop only ends on
		/// a free ID, so -1 is never returned. Each probe scans the whole list.
		/// </summary>
		public int NewEaterDispatched()
		{
			mEaterDispatchedCount++ ;
			
			int uniqueID = -1 ;
			int idToTest = 1 ;
			
			while ( true )
			{
				bool UsedID = false ;				
				foreach ( int usedID in mEaterCharactersID)
				{
					if ( usedID == idToTest )
					{
						UsedID = true ;
						break;
					}
				}				
				
				if ( !UsedID )
				{
					uniqueID = idToTest ;
					break ;
				}
				idToTest++ ;
			}
						
			mEaterCharactersID.Add( uniqueID ) ;
			return uniqueID ;
		}
		
		public void StartEating( BuildingTypeID buildingTypeID )
		{
			// The eater timer is reset only when the first eater starts, so later eaters join the
			// running count. startTime is called on every start.
			if ( mEaterWorkingCount == 0 )
			{
				mEaterTimer.resetTime( ) ;
			}
			
			mEaterWorkingCount ++ ;
			
			mEaterTimer.startTime( ) ;
			
			CurrentState = new StateEatingMode() ;
			
			UpdateProgressBar(true);
		}
		
		public int GetEaterCharacterCount()
		{
			return mEaterDispatchedCount ;
		}
		
		/// <summary>
		/// Returns false while the scenario pauses eaters. Otherwise it sizes the next bite as the
		/// per-character rate times the working eaters, clamped to what is left of the building's
		/// cost.
		/// </summary>
		public bool IsEaterInAction()
		{
			if ( mScenario_EaterPaused == true )
			{
				return false ;
			}
			
			int calculatedEatedStone = GetEatedStone() ;
			if( calculatedEatedStone + mTotalEatedStone > mCurrentBuildingInfo.StoneCost )
			{
				// Example: StoneCost 100, 90 already eaten, rate 5 with 3 eaters gives 15, which
				// is clamped to 10.
				calculatedEatedStone = mCurrentBuildingInfo.StoneCost - mTotalEatedStone ;
			}
						
			int calculatedEatenGold = GetEatenGold() ;
			if( calculatedEatenGold + mTotalEatenGold > mCurrentBuildingInfo.GoldCost )
			{
				calculatedEatenGold = mCurrentBuildingInfo.GoldCost - mTotalEatenGold ;
			}
				
			// Refuses if the player lacks the clamped stone or gold, if a camel is needed and the
			// current type is a worker, if an elephant is needed and the current type is a worker
			// or camel, or if no eater is dispatched.
			if ( ( ResourceManager.Instance().GetStone() < calculatedEatedStone ) ||
			     ( ResourceManager.Instance().GetGold() < calculatedEatenGold ) || 
			     ( ( mCurrentBuildingInfo.NeedCamel == true ) && ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker ) )  ||  // Only Camels or Elephants in for sure
			     ( ( mCurrentBuildingInfo.NeedElephant == true ) && ( ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker ) ||
			       ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel ) ) ) 
			     || (mEaterDispatchedCount == 0 ))  // Nobody on the way, don't make the character wait forever for nothing
			{
				return false ;
			}			
			
			return true ;
		}
		
		/// <summary>
		/// Picks the stone rate for the current spruce type, with 0 for any other type, and
		/// multiplies it by the working eaters. For example, a camel rate of 4 with 2 eaters gives
		/// 8.
		/// </summary>
		private int GetEatedStone()
		{
			int workerCost = 0 ;				
			if ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker )
			{
				workerCost = mWorkerEatedStone ;
			}
			else if ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel )
			{
				workerCost = mCamelEatedStone ;
			}
			else if ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant )
			{
				workerCost = mElephantEatedStone ;
			}			
			
			workerCost = workerCost * mEaterWorkingCount ;
			
			return workerCost ;
		}
		
		/// <summary>
		/// Same scheme as GetEatedStone, using the gold rates.
		/// </summary>
		private int GetEatenGold()
		{
			int workerCost = 0 ;				
			if ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker )
			{
				workerCost = mWorkerEatenGold ;
			}
			else if ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel )
			{
				workerCost = mCamelEatenGold ;
			}
			else if ( CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant )
			{
				workerCost = mElephantEatenGold ;
			}			
			
			workerCost = workerCost * mEaterWorkingCount ;
			
			return workerCost ;
	    }			
		
		/// <summary>
		/// The parameter's ID range selects the target. For example, 2050 gives 1029, 2120 gives
		/// 1999, 2140 gives 1998 and 6010 gives 1028. The last branch ignores the parameter and
		/// uses the current building's ID plus one.
		/// </summary>
		public void StartUpgrade( BuildingTypeID buildingTypeID )
		{
			// Change state			
            int newBuildID = 0;
            
            if ((int)buildingTypeID >= 2001 && (int)buildingTypeID <= 2099)//new treasure
            {
            	newBuildID = 1029;
            }
            else if ((int)buildingTypeID >= 2100 && (int)buildingTypeID <= 2129)//treasure 2
            {
            	newBuildID = 1999;
            }
            else if ((int)buildingTypeID >= 2130 && (int)buildingTypeID <= 2150)//treasure 3
            {
            	newBuildID = 1998;
            }
            else if ((int)buildingTypeID >= 6001 && (int)buildingTypeID <= 6035)
            {
            	newBuildID = 1028;
            }
            else
            {
            	newBuildID = (int)mCurrentBuildingInfo.buildingTypeID + 1;
            }
			// StartWorkerAction installs the target info and sprites before the state becomes
			// upgrading. The collect timer is then started.
			StartWorkerAction( (BuildingTypeID)newBuildID ) ;
			CurrentState = new StateUpgrading() ;
			
			if (mSelected)
			{
				UpdateMenuInfo();
			}

			mCollectTimer.startTime();

		}
		
		public void StartConstruction( BuildingTypeID buildingTypeID )
		{
			// Change state
			StartWorkerAction( buildingTypeID ) ;
			// Uses the given ID directly and shares the sprite and timer setup of
			// StartWorkerAction.
			CurrentState = new StateInConstruction() ;
		}	
		
		/// <summary>
		/// Reads mPendingBuildingInfo, so SetAction must have reserved it first. Build time is that
		/// info's time scaled by the character speed-up. The pending info and action are cleared
		/// afterwards.
		/// </summary>
		private void StartWorkerAction( BuildingTypeID buildingTypeID )
		{
			// Stop timer
        	mContructionTime = mPendingBuildingInfo.TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup() ;
        	mPendingBuildingInfo = null;
					mPendingAction = new Character.CharacterAction_None();
        	if ( mConstructionPending != null )
        	{
				// A pending-site sprite, if any, becomes the current sprite on draw layer 0, and
				// the parked original sprite is freed.
				mCurrentSprite.FreeSprite() ;
				mCurrentSprite = mConstructionPending ;				
            	mCurrentSprite.SetDrawLayer( 0 ) ;			
				mConstructionPending = null ;			
			}
			
			mOrigBuildingInfo = mCurrentBuildingInfo ;
			// For treasure IDs 2001–2150, the treasure's gold, stone and build time are read
			// before the info is replaced. The build time is written onto the new info, and the
			// cost-display override text is cleared.
			if (((int)mCurrentBuildingInfo.buildingTypeID >= 2001) && ((int)mCurrentBuildingInfo.buildingTypeID <= 2150))
			{
				int treasureGold = mCurrentBuildingInfo.CollectedGold;
				int treasureStone = mCurrentBuildingInfo.CollectedStone;
				float time = mCurrentBuildingInfo.TimeToBuildInSeconds;
				mCurrentBuildingInfo = BuildingsInfoLoader.GetBuildingInfo( buildingTypeID ) ;
				mTreasureGold = treasureGold;
				mTreasureStone = treasureStone;
				mCurrentBuildingInfo.TimeToBuildInSeconds = time;
				mOverrideBuildingInfoText = string.Empty; //reset the cost display!
			}
			else
			{
				mCurrentBuildingInfo = BuildingsInfoLoader.GetBuildingInfo( buildingTypeID ) ;
			}			
			mBuildingTimer.resetTime( ) ;
        	mBuildingTimer.startTime( ) ;
			
			// An uncovered treasure appears without smoke. Every other result plays the smoke
			// intro.
			if (BuildingInfo.CheckTreasureUncovered(buildingTypeID))
			{
				InstantiateConstructingSprite( false ) ;
			}
			else
			{            
				InstantiateConstructingSprite( true ) ;
			}            		
			RemoveIcon() ;			
		}
		
		/// <summary>
		/// Stores the trained type and restarts the timer. Workers and priests set an expense
		/// Payload from the sanctuary's hire cost, which CancelAction can revert. Other types leave
		/// Payload unchanged.
		/// </summary>
		public void StartTraining(CharacterType type)
		{
			mCharacterInTraining = type ;
			mBuildingTimer.resetTime( ) ;
        	mBuildingTimer.startTime( ) ;
			
			if (mCharacterInTraining == CharacterType.CharacterType_Worker)
			{
				Payload = new ExpensePayload( (mCurrentBuildingInfo as SanctuaryBuildingInfo).HireWorkerCost , 0 ) ;
			}
			else if (mCharacterInTraining == CharacterType.CharacterType_Priest)
			{
				Payload = new ExpensePayload( (mCurrentBuildingInfo as SanctuaryBuildingInfo).HirePriestCost , 0 ) ;				
			}			
			

			
			CurrentState = new StateInTraining() ;
			UpdateProgressBar(true);
		}
		
		/// <summary>
		/// Cross-fades two sprites. A new sprite at the building position starts at alpha 0 and
		/// tweens to 1, while the current sprite tweens to 0 over the same linear time. Only the
		/// incoming tween calls transitionCompleted.
		/// </summary>
		public void StartTransition(string sprite, float transitionTime)
		{
			mConstructingSprite = SpriteSet.InstanciateSprite( sprite ) ;	
			mConstructingSprite.SetPosition( GetPosition( ) ) ;			
			mConstructingSprite.SetColor( new Color( 0.0f , 0.0f , 0.0f , 0.0f ) ) ;			
			UnityTween tweenComponent = mConstructingSprite.GetGameObject().AddComponent<UnityTween>() ;
			tweenComponent.spriteAlphas = new TweenSpriteAlphaObject[ 1 ] ;
			TweenSpriteAlphaObject tweenObject = new TweenSpriteAlphaObject( mConstructingSprite ) ;
			tweenObject.delay = 0.0f ;
			tweenObject.ease = Ease.Linear ;
			tweenObject.totalTime = transitionTime ;
			tweenObject.tweenValue = 1.0f ;
			tweenObject.tweenCompleteDelegate = transitionCompleted ;
			tweenComponent.spriteAlphas[ 0 ] = tweenObject ;
			tweenComponent.loopArray = false ;

			tweenComponent = mCurrentSprite.GetGameObject().AddComponent<UnityTween>() ;
			tweenComponent.spriteAlphas = new TweenSpriteAlphaObject[ 1 ] ;
			tweenObject = new TweenSpriteAlphaObject( mCurrentSprite ) ;
			tweenObject.delay = 0.0f ;
			tweenObject.ease = Ease.Linear ;
			tweenObject.totalTime = transitionTime ;
			tweenObject.tweenValue = 0.0f ;
			tweenComponent.spriteAlphas[ 0 ] = tweenObject ;
			tweenComponent.loopArray = false ;
		}
		
		/// <summary>
		/// Frees the faded-out sprite, promotes the new one with full alpha and ends the eater
		/// transition flag that IsInEaterTransition reports.
		/// </summary>
		public void transitionCompleted()
		{
			mCurrentSprite.FreeSprite();
			mCurrentSprite = mConstructingSprite ;
			mCurrentSprite.SetColor( new Color( 0.0f , 0.0f , 0.0f , 1.0f ) ) ;
			mConstructingSprite = null ;
			mIsInEaterTransition = false ;
		}
		
		public bool IsInEaterTransition()
		{
			return mIsInEaterTransition ;
		}
		
		public void StartSpruceUp(CharacterType type)
		{
			// The pending spruce type is registered with the character manager, so CancelAction
			// can reset it to NotDefined. Camels and elephants set their Payload from the
			// sanctuary's costs.
			CharacterManager.Instance().SetPendingSpruceUpType( type ) ;
			mCharacterInTraining = type ;
			mBuildingTimer.resetTime( ) ;
        	mBuildingTimer.startTime( ) ;
			
			if (mCharacterInTraining == CharacterType.CharacterType_Camel)
			{
				Payload = new ExpensePayload( (mCurrentBuildingInfo as SanctuaryBuildingInfo).CamelCost , 0 ) ;
			}
			else if (mCharacterInTraining == CharacterType.CharacterType_Elephant)
			{
				Payload = new ExpensePayload( (mCurrentBuildingInfo as SanctuaryBuildingInfo).ElephantCost , 0 ) ;				
			}			
			

			
			CurrentState = new StateInTraining() ;
			UpdateProgressBar(true);
		}		
		
		/// <summary>
		/// Builds the constructing sprite from mCurrentBuildingInfo at alpha 0. Embellishments use
		/// an animated sprite and are shifted by per-type offsets, because their art is off-centre.
		/// </summary>
		public void InstantiateConstructingSprite( bool showSmoke )
		{			
			// Ressurect the real building
     		if (mCurrentBuildingInfo.IsEmbelish)
     		{
	            mConstructingSprite = SpriteSet.InstanciateAnimatedSprite( mCurrentBuildingInfo.buildingType);
    	    }
		    else
		    {            
		        mConstructingSprite = SpriteSet.InstanciateSprite( mCurrentBuildingInfo.buildingType ) ;
	        }
            mConstructingSprite.SetDrawLayer( 1 ) ;
            
			Vector3 position = mBuildingPosition ;

	          	if( mCurrentBuildingInfo.IsEmbelish )
            	{
            		// Embelish sprites are off-center , we need to adjust square sprite (exemple Obelisk )
            		if ( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Fountain )
            		{
            			position = new UnityEngine.Vector3( position.x + 7.0f , position.y + 26.0f , position.z ) ;
            		}
            		else if ( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Statue )
            		{
            			position = new UnityEngine.Vector3( position.x + 10.0f , position.y + 10.0f , position.z ) ;
            		}
            		else if ( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Obelisk )
					{
						position = new UnityEngine.Vector3( position.x + 7.0f , position.y + 17.0f , position.z ) ;
            		}	
					else if ( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Tree )
					{
						position = new UnityEngine.Vector3( position.x + 6.0f , position.y + 10.0f , position.z ) ;
            		}	
					else if ( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Incense_Offering )
            		{
            			position = new UnityEngine.Vector3( position.x + 6.0f , position.y + 10.0f , position.z ) ;
            		}	
            		// This is a separate if and not part of the else-if chain. Ra_Eye matches none
            		// of the earlier types, and it is also removed from the ZManager.
            		if ( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Ra_Eye )
            		{
            			position = new UnityEngine.Vector3( position.x + 6.0f , position.y - 15.0f , position.z ) ;
            			ZManager.RemoveObject(mConstructingSprite.GetGameObject());
            		}            			
            	}

            mConstructingSprite.SetPosition( position ) ;

			// Z comes from the vertical centre, so a centre y of 120 gives Z = -120.
			mConstructingSprite.SetZ( -mConstructingSprite.GetCenterPosition().y ) ;
			mConstructingSprite.SetColor( new Color( 0.0f , 0.0f , 0.0f , 0.0f ) ) ;

			if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Bridge_Repaired)
			{
				mBridgeFrontPartSprite = SpriteSet.InstanciateSprite("Bridge_Obstacle_Level2_Front");
				mBridgeFrontPartSprite.SetDrawLayer(2);
				mBridgeFrontPartSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
				// The bridge's front part is placed on layer 2, shifted up by the height
				// difference between the constructing sprite and the front part, and starts
				// transparent.
				mBridgeFrontPartSprite.SetPosition(position.x, position.y + (mConstructingSprite.height - mBridgeFrontPartSprite.height));
			}

			if ( showSmoke )
			{
				// Playing the smoke
				if ( mSmoke != null )
				{
					// A previous smoke sprite is freed first, so only one smoke sprite exists per
					// building.
					mSmoke.FreeSprite() ;
					mSmoke = null ;				
				}

				mSmoke = SpriteSet.InstanciateAnimatedSprite( "smoke" ) ;
				mSmoke.SetDrawLayer(3);


				if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Bridge_Repaired)
				{
					mSmoke.SetCenterPosition(mConstructingSprite.GetCenterPosition() + new UnityEngine.Vector2(0.0f, 33.0f));
				}
				else if (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Ra_Eye)
				{
					mSmoke.SetCenterPosition(mConstructingSprite.GetCenterPosition() + new UnityEngine.Vector2(0.0f, 25.0f));
				}
				else if (mCurrentSprite.Name == "Rock_Obstacle")
				{
					mSmoke.SetCenterPosition(mCurrentSprite.GetCenterPosition());
				}
				else
				{
					mSmoke.SetCenterPosition(mConstructingSprite.GetCenterPosition());
				}
				// The smoke's Z is one below the smaller of the current sprite's Z and the
				// constructing sprite's Z. After the intro animation, IntroFinished is called.
				mSmoke.SetZ(Mathf.Min(mCurrentSprite.GetZ(), -mConstructingSprite.GetCenterPosition().y) - 1.0f);
				mSmoke.PlayAnim("intro", false);

				mSmoke.SetAnimCompleteDelegate(IntroFinished);
			}
		}
		
		public void StartCollecting()
		{		
			// Markets start a looping trade-talk sound and the trader animation, which relies on
			// mTraderSprite being set. Other buildings refresh the progress bar, and all except
			// temples drop their icon. The pending action is cleared on every path.
			CurrentState = new StateCollecting() ;
        	mBuildingTimer.resetTime( ) ;
        	mBuildingTimer.startTime( ) ;
			
			if( mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market )
			{
				mTraderAudio = AudioManager.PlayLoopingSFX("21_Trade_talk") ; 
				mTraderSprite.PlayAnim("trader_talk", true);
			}
			else
			{
				if ( mCurrentBuildingInfo.buildingTypeID != BuildingTypeID.Temple )
				{
					RemoveIcon() ;
				}			
				UpdateProgressBar(true);
			}
			mPendingAction = new Character.CharacterAction_None();
		}
		
		#region stealing
		public void StartStealing()
		{
			CurrentState = new StateStealing();
			mBuildingTimer.resetTime();
			mBuildingTimer.startTime();
		}
		#endregion

        /// <summary>
        /// Cancels the pending action and refunds its payload. This assumes Payload is set. Once
        /// work has started, nothing is cancelled or refunded.
        /// </summary>
        public void CancelAction()
        {            
            // If the state is not waiting yet, then the cancel action was in time!            
            if( CurrentState is StateCollecting || CurrentState is StateUpgrading || CurrentState is StateInConstruction || CurrentState is StateDemolishing || CurrentState is StateDemolishingRock || CurrentState is StatePayingNomad || CurrentState is StateRemovingCrocodile )
            {
                // Do nothing
                return ;
            }
            
			// The refund happens before any state change, and Payload is cleared afterwards.
			Payload.Revert() ;
			Payload = null ;
              
            
            RemoveIcon() ;
            
			// For build actions, the original sprite returns to mBuildingPosition and the
			// pending-site sprite is parked off screen. That sprite is kept in
			// mConstructionPending, not freed, so the next SetAction can reuse it.
			if ( mPendingAction is WorkerCharacter.CharacterAction_Upgrade || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Home_1 || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Home_2 || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Home_3 || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Sanctuary || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Quarry || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Market || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Pyramid || 
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Temple ||
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Fountain ||
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Statue ||
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Obelisk ||
                 mPendingAction is WorkerCharacter.CharacterAction_Plant_Tree || 
                 mPendingAction is WorkerCharacter.CharacterAction_Incense_Offering ||
                 mPendingAction is WorkerCharacter.CharacterAction_Build_Ra_Eye
               )
            {
                // Restore to the old building
                if ( mConstructionPending != null )
                {
                    mCurrentSprite.SetPosition( mBuildingPosition ) ;
                    mConstructionPending.SetPosition( -2048.0f , -2048.0f ) ;
                }
                
				UpdateProgressBar(false);                
            }
			else if (mPendingAction is WorkerCharacter.CharacterAction_Demolish && mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple)
			{
				// Cancelling a temple demolition restores the gold icon with the temple's running
				// gold total.
				SetIconInfo("gold_add", mCurrentTempleGoldTotal.ToString(), new Vector2(10.0f, 10.0f), new Vector3(0.22f, 0.22f, 0.22f), new Color(255, 255, 255));
			}
            
            // The character assigned to this building is released.
            CharacterManager.Instance().CancelAnyAction(mUniqueID) ;

            // Nobody waiting anymore 
            if ( CurrentState is StateWaitingForPriest )
            {
                // A building that was waiting for a priest restarts its collect timer. A cancelled
                // camel or elephant training clears the pending spruce type.
                mCollectTimer.resetTime( ) ;
        	    mCollectTimer.startTime( ) ;             
            }
	        else if ( CurrentState is StateInTraining )
	        {
	        	if (( mCharacterInTraining == CharacterType.CharacterType_Camel ) || ( mCharacterInTraining == CharacterType.CharacterType_Elephant ))
	        	{
					CharacterManager.Instance().SetPendingSpruceUpType( CharacterType.CharacterType_NotDefined ) ;
		    	}
				UpdateProgressBar(false);
	        }
			// A market that still has a trade available returns to that state and resumes the
			// trade timer that SetAction stopped.
			if (mIsTradeAvailable 
			     && ((mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market && CurrentState.Type == BuildingState.WaitingForPriest)
				 || (mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market && CurrentState.Type == BuildingState.WaitingForWorker)))
			{
				CurrentState = new StateMarketTradeAvailable();
				mTradeTimer.startTime();
				UpdateProgressBar(false);
			}	
            else if ( (int)mCurrentBuildingInfo.buildingTypeID >= 8001 && (int)mCurrentBuildingInfo.buildingTypeID <= 8006 ) 
	        {
				// Restore state and timer
				if ( CurrentState.Type == BuildingState.StatePortWaitingForPriest )
				{
		        	// For type IDs 8001–8006, a building waiting for an activating priest becomes
		        	// not activated. Otherwise it returns to trade available, clearing the pending
		        	// spruce type if the current trade was a camel or elephant spruce-up.
		        	CurrentState = new StatePortNotActivated() ;		
				}
				else
				{
					if (mCurrentPortTradeInfo != null)
					{
						if ( ( mCurrentPortTradeInfo.resourceRight == PortTradeResource.SpruceCamel ) ||
							 ( mCurrentPortTradeInfo.resourceRight == PortTradeResource.SpruceElephant ) )
						{
							CharacterManager.Instance().SetPendingSpruceUpType( CharacterType.CharacterType_NotDefined ) ;
						}
					}
				
		        	CurrentState = new StatePortTradeAvailable() ;
		        	mPortTradeTimer.startTime( ) ;							
		        }
		        	
				UpdateProgressBar(false) ;
				UpdateMenuInfo() ;
	        }
	        else
	        {
	        	// Every other building falls back to StateWaiting.
	        	CurrentState = new StateWaiting() ;				
	        }
	        
			mPendingBuildingInfo = null;
			mPendingAction = new Character.CharacterAction_None();
	        
			// Must run after CurrentState is final, because it branches on that state.
			CancelProgressBarManagement() ;
			
			if (mSelected)
			{
				UpdateMenuInfo();

			}
        }	
        
		/// <summary>
		/// In the waiting state, the bar is hidden first. Houses then show it again, and temples
		/// show their gold icon. A port with a trade available shows the bar.
		/// </summary>
		private void CancelProgressBarManagement()
		{
			if ( CurrentState is StateWaiting)
			{
				UpdateProgressBar(false);
				switch ( mCurrentBuildingInfo.buildingTypeID )
				{
					case BuildingTypeID.House_1_0:
					case BuildingTypeID.House_1_1:
					case BuildingTypeID.House_1_2:
					case BuildingTypeID.House_1_3:
					case BuildingTypeID.House_2_0:
					case BuildingTypeID.House_2_1:
					case BuildingTypeID.House_2_2:
					case BuildingTypeID.House_2_3:
					case BuildingTypeID.House_3_0:
					case BuildingTypeID.House_3_1:
					case BuildingTypeID.House_3_2:
					case BuildingTypeID.House_3_3:
						UpdateProgressBar(true);
						break;
					case BuildingTypeID.Temple:
						SetIconInfo("gold_add", mCurrentTempleGoldTotal.ToString(), new Vector2(10.0f, 10.0f), new Vector3(0.22f, 0.22f, 0.22f), new Color(255, 255, 255));
						break;
					default:
						break;
				}
			}
			else if (CurrentState is StatePortTradeAvailable)
			{
				UpdateProgressBar(true);
			}
		}	
		
		public void Update()
        {
			// Once mIsObstacleDestroyed is set, the building does no per-frame work at all.
			if (!mIsObstacleDestroyed)
			{
	            // Joy scales rent. Joy 50 with a max of 100 and mRentModifier 0.5 gives 0.5 × 0.5
	            // + 1 = 1.25. The ratio is clamped, so the factor stays between 1 and 1 +
	            // mRentModifier.
	            float rentModifier = Mathf.Clamp( (float)ResourceManager.Instance().GetJoy() / (float)mRentModifierMaxJoy ,  0.0f , 1.0f ) * mRentModifier + 1.0f ;
				mCollectTimer.ChangeScaleFactor(rentModifier);

				if (mHourglass != null)
				{
					mHourglass.Transform();
				}

				if (mSelected == true)
				{
					mSelectedSprite.Transform();
				}

				// Each non-null entry of the three upgrade-level markers is transformed in turn.
				for (int i = 0 ; i < 3 ; ++i)
				{
					if (mBuildingUpgradeLevel[i] != null)
					{
						mBuildingUpgradeLevel[i].Transform();
					}
				}

	            if ( IsAccessible() )
	            {    
	                UpdateState( ) ;
	            }
	
				// The embellish animation fires once the building timer passes mEmbellishAnimTime.
				// It is skipped during structural work and when mEmbellishAnimTime is 0 or less.
				if ((mEmbellishAnimTime > 0) && (mBuildingTimer.getTime() >= mEmbellishAnimTime) && !(CurrentState is StateStructuralWork))
				{
					PlayEmbelishAnim() ;
				}
	
				// Requests are applied at most once per frame, and unselect wins if both are set.
				// Both flags are then cleared, so a request made while it does not apply is
				// dropped.
				if( mUnselectRequested && mSelected )
				{
					UnSelect();
				}
				else if ( mSelectRequested && !mSelected  )
				{
					Select();
				}
				
				mUnselectRequested = false ;
				mSelectRequested = false ;
	        }
		}	        

		/// <summary>
		/// Non-embellish buildings do nothing. Embellishments restart the building timer, so the
		/// animation repeats after the next interval.
		/// </summary>
		private void PlayEmbelishAnim()
		{
			if ( mCurrentBuildingInfo.IsEmbelish )
			{
				mCurrentSprite.PlayAnim( "building_anim" , false ) ;
				mCurrentSprite.SetAnimCompleteDelegate( EmbellishAnimFinished ) ;
	            mBuildingTimer.resetTime() ;
	            mBuildingTimer.startTime() ;
			}						
		}

        private void UpdateState( )
        {
			// While the level is completed, this runs every frame: eaters are removed, the state
			// returns to waiting, the build sound fades over 0.5 s and the smoke plays its outro.
			if (ObjectiveManager.LevelCompleted)
			{
				if (mShipSprite != null)
				{
					mShipSprite.Transform();
				}
				CharacterManager.Instance().RemoveAllEaterCharacter(mUniqueID);
				CurrentState = new StateWaiting();
				UpdateProgressBar(false);
				if (mLoopingBuildSFX)
				{
					AudioManager.FadeOutAndDestroyLoopingSFX(mLoopingBuildSFX, 0.5f);
				}
				mLoopingBuildSFX = null;

	        	if ( mSmoke != null)
	        	{
        			mSmoke.PlayAnim("outro", false);
					mSmoke.SetAnimCompleteDelegate(OutroFinished);
	            }
	            mConstructingSprite = null;
	        	
	        	// Reset building timer so we don't call the embelish anim before we're outta here
	            mBuildingTimer.resetTime() ;
			}
			else
			{
				// A thief hideout's building timer freezes while scenario input is locked. Rent
				// time advances only when the building is accessible and rent is not locked.
				if (mCurrentBuildingInfo.IsThiefHideout)
				{
					if (!mScenario_InputLocked)
					{
						mBuildingTimer.Update();
					}
				}
				else
				{
					mBuildingTimer.Update() ;
				}
				mEaterTimer.Update() ;
				mEaterTransitionTimer.Update() ;

				if (IsAccessible() && !mScenario_RentLocked)
				{
	                mCollectTimer.Update() ;
	            }

				// The state update runs last, so it sees timers already advanced this frame.
				CurrentState.Update(this) ;
	        }
        }

		/// <summary>
		/// Does nothing until the building timer reaches mRandomAnimTime. Then idle switches to the
		/// random animation, and the random animation returns to a random idle, with a new
		/// threshold of 10–29 from the integer Random.Range and a restarted timer.
		/// </summary>
		public void NomadAnimComplete()
		{
        	if ( mBuildingTimer.getTime() >= mRandomAnimTime )
        	{
        		if ( mCurrentSprite.CurrentAnimPlayed == "nomad_idle" )
        		{
					mCurrentSprite.PlayAnim("nomad_random", true);
					mCurrentSprite.SetAnimCompleteDelegate(NomadAnimComplete) ;        			
        		}
        		else if ( mCurrentSprite.CurrentAnimPlayed == "nomad_random" )
        		{
	        		mCurrentSprite.StopAnim() ;
        			mCurrentSprite.PlayAnimRandom( "nomad_idle" ) ;	                    
			        mRandomAnimTime = UnityEngine.Random.Range(10, 30);
		    	    mBuildingTimer.resetTime( ) ;
    		    	mBuildingTimer.startTime( ) ;
    	    	}
    	    }
		}
		
		/// <summary>
		/// Sends the crocodile back to a random idle and clears the delegate, so the chain stops.
		/// </summary>
		public void CrocoAnimComplete()
		{
        	mCurrentSprite.PlayAnimRandom( "Idle" ) ;	                    
			mCurrentSprite.SetAnimCompleteDelegate( null ) ;         			
		}
}
