/*
 * Holds the building state enum, the port-offer data and the per-frame state objects that a
 * Building switches between for training, renting, collecting, extracting, market trading,
 * stealing and port trading. Each state's Update is called with the owning Building as sender and
 * changes state by assigning a new object to sender.CurrentState, often after applying and
 * clearing sender.Payload. The states share the building's timers (mBuildingTimer, mCollectTimer,
 * mTradeTimer, mPortTradeTimer), so a transition usually resets and restarts them to give the next
 * state a fresh count. StateWaiting picks the building's idle behaviour from its building info.
 * Finishing an exchange in StatePortWaitingAndTrading returns the port to
 * StatePortWaitingForTrade.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Building : MonoBehaviour
{
	/// <summary>
	/// Members take implicit int values from 0 in declaration order, so inserting or reordering a
	/// member shifts every later value for any code that stores or compares the int.
	/// </summary>
	public enum BuildingState : int
	{
		Idle,
		InConstruction,
		Upgrading,
		EatingMode,
		EaterTransition,
		Demolishing,
		PayingNomad,
		RemoveCrocodile,
		DemolishingRock,
		InTraining,
		SpruceUpTransition,

		RentAvailable,
		WaitingForWorker,
		WaitingForPriest,
		Waiting,
		Collecting,
		ExtractingRessource_Level1,
		ExtractingRessource_Level2,
		ExtractingRessource_Level3,
		MarketTradeAvailable,
		StatePortNotActivated,
		StatePortWaitingForTrade,
		StatePortTradeAvailable,
		StatePortWaitingForPriest,
		StatePortWaitingAndTrading,
		StatePortActivating,
		StatePortWaitingForTradingPriest,
		Stealing,
	}

	/// <summary>
	/// None is value 0, so a new PortTradeInfo holds None on both sides until it is assigned.
	/// </summary>
	public enum PortTradeResource
	{
		None,
		Worker,
		Priest,
		Gold,
		Stone,
		SpruceCamel,
		SpruceElephant
	}

	/// <summary>
	/// One port offer: an overlay sprite, an amount and a resource for each side. Amounts start at
	/// -1 until set. GiveCharacterOrSpruceUp grants resourceRight when an exchange completes.
	/// </summary>
	public class PortTradeInfo
	{
		public string leftOverlaySpriteName = string.Empty;
		public string rightOverlaySpriteName = string.Empty;

		public int amountLeft = -1;
		public int amountRight = -1;

		public PortTradeResource resourceLeft;
		public PortTradeResource resourceRight;

		public PortTradeInfo() { }

		/// <summary>
		/// Joins the six fields with '|' in fixed order, with enums written by name, e.g.
		/// "a|b|2|1|Gold|Priest". Sprite names must not contain '|', or Deserialize would read
		/// shifted fields.
		/// </summary>
		public string Serialize()
		{
			return leftOverlaySpriteName + '|' + rightOverlaySpriteName + '|' + amountLeft.ToString() + '|' + amountRight.ToString() + '|' + resourceLeft.ToString() + '|' + resourceRight.ToString();
		}

		/// <summary>
		/// Reads the fields back by position in Serialize's order. Input with fewer than six parts
		/// throws on indexing, and int.Parse or Enum.Parse throws on text they cannot parse.
		/// </summary>
		public void Deserialize(string s)
		{
			string[] split = s.Split('|');
			leftOverlaySpriteName = split[0];
			rightOverlaySpriteName = split[1];
			amountLeft = int.Parse(split[2]);
			amountRight = int.Parse(split[3]);
			resourceLeft = (PortTradeResource)System.Enum.Parse(typeof(PortTradeResource), split[4]);
			resourceRight = (PortTradeResource)System.Enum.Parse(typeof(PortTradeResource), split[5]);
		}
	}

	public partial class StateInTraining : Building.BuildingStateType
	{
		/// <summary>
		/// Checks the building timer against the sanctuary's duration for the character being
		/// trained. When that duration is reached it applies and clears the payload, returns the
		/// building to StateWaiting and raises the reward effects. The cast requires the building
		/// info to be a SanctuaryBuildingInfo, or it throws InvalidCastException. Because the state
		/// is replaced, each completion branch runs only once.
		/// </summary>
		public override void Update(Building sender)
		{
			if (sender.mCharacterInTraining == CharacterType.CharacterType_Worker)
			{
				if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).HireWorkerTimeInSecond)
				{
					// The payload is applied before it is cleared, because after the null
					// assignment there is nothing left to apply. A second pass would dereference
					// null.
					sender.Payload.Apply();
					sender.Payload = null;
					sender.CurrentState = new Building.StateWaiting();

					ResourceManager.Instance().ChangeTrainedBuilder(1);

					sender.UpdateProgressBar(false);
					
					ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(sender, this));

					// The icon follows the current spruce type rather than the trained type. A
					// worker trained after sprucing shows a camel or elephant icon, and any other
					// spruce type shows none.
					if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker)
					{
						ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "worker_add", "  + 1");
					}
					else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
					{
						ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "camel_add", "  + 1");
					}
					else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
					{
						ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "elephant_add", "  + 1");
					}

					AudioManager.PlaySFX("08_worker_training_completed");

					AchievementManager.Instance().EventOnWorkerOrPriestIncrease();
				}
			}
			else if (sender.mCharacterInTraining == CharacterType.CharacterType_Priest)
			{
				if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).HirePriestTimeInSecond)
				{
					sender.Payload.Apply();
					sender.Payload = null;
					sender.CurrentState = new Building.StateWaiting();

					ResourceManager.Instance().ChangeTotalPriest(1);
					
					sender.UpdateProgressBar(false);

					ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "priest_add", "  + 1");

					AudioManager.PlaySFX("09_priest_training_complete");

					AchievementManager.Instance().EventOnWorkerOrPriestIncrease();
				}
			}
			else if (sender.mCharacterInTraining == CharacterType.CharacterType_Camel)
			{
				if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).TimeToSpruceToCamel)
				{
					// All existing workers are converted before the payload is applied and before
					// the state returns to waiting.
					CharacterManager.Instance().SpruceUpAllWorkers(CharacterType.CharacterType_Camel);

					sender.Payload.Apply();
					sender.Payload = null;
					
					sender.UpdateProgressBar(false);
					
					sender.CurrentState = new Building.StateWaiting();
					// The transition is started after the state is set, so the building is already
					// in StateWaiting while the transition plays.
					sender.StartTransition("Sanctuary_Camel", 0.5f);

					ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(sender, this));

					AudioManager.PlaySFX("37_Camel_Cry1");

					ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition,
						"resource_spruce_camel",
						string.Empty);

					AchievementManager.Instance().EventUpgradeToCamelOrElephant();
				}
			}
			else
			{
				// Any training type other than worker, priest or camel reaches this branch and is
				// handled as the elephant spruce.
				if (sender.mBuildingTimer.getTime() >= ((SanctuaryBuildingInfo)sender.mCurrentBuildingInfo).TimeToSpruceToElephant)
				{
					CharacterManager.Instance().SpruceUpAllWorkers(CharacterType.CharacterType_Elephant);

					sender.Payload.Apply();
					sender.Payload = null;
				
					sender.UpdateProgressBar(false);
					
					sender.CurrentState = new Building.StateWaiting();
					sender.StartTransition("Sanctuary_Elephant", 0.5f);

					ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(sender, this));

					AudioManager.PlaySFX("41_Elephant_cry1");

					ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition,
						"resource_spruce_elephant",
						string.Empty);

					AchievementManager.Instance().EventUpgradeToCamelOrElephant();
				}
			}
		}
	}

	/// <summary>
	/// Rent waits here for pickup. BuildingIconClicked dispatches a priest only while
	/// IsRentAvailable holds.
	/// </summary>
	public class StateRentAvailable : Building.BuildingStateType
	{
        public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.RentAvailable; 
			}
		}

		public override void Update(Building sender)
		{
			// The collect timer is stopped every frame, so the next rent cycle does not start
			// counting while this rent is uncollected.
			sender.mCollectTimer.stopTime();
		}
	}
	
	/// <summary>
	/// Shared base for states that wait for a character to arrive; they report no progress while
	/// waiting.
	/// </summary>
	public abstract class StateWaitingForSomeone : Building.BuildingStateType
	{
		public override float GetProgress(Building sender)
		{
			return 0.0f;
		}
	}
	
	/// <summary>
	/// Overrides only Type; its Update is the one inherited from BuildingStateType.
	/// </summary>
	public class StateWaitingForWorker : Building.StateWaitingForSomeone
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.WaitingForWorker; 
			}
		}
	}
	
	public class StateWaitingForPriest : Building.StateWaitingForSomeone
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.WaitingForPriest; 
			}
		}
		
		public override void Update(Building sender)
		{
			// Keeps the collect timer frozen while the priest is on the way.
			sender.mCollectTimer.stopTime();
		}
	}
	
	public class StateWaiting : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.Waiting; 
			}
		}

		/// <summary>
		/// Idle behaviour for every building type. Exactly one branch runs per frame, chosen by the
		/// current building info.
		/// </summary>
		public override void Update(Building sender)
		{
			// Non-special buildings reset their dispatched-character count to 0 on each idle
			// frame.
			if (sender.mCurrentBuildingInfo.IsSpecial == false)
			{
				sender.mDispatchedCharacter = 0;
			}

			// The first match wins: a positive collection interval goes to rent collection even
			// for a market. After that come Market, then type ids 7001 to 7010 inclusive, then
			// 4001 to 4050 inclusive. Any other building does nothing further here.
			if (sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds > 0.0f)
			{
				sender.UpdateCollect();
			}
			else if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market)
			{
				UpdateMarket(sender);
			}
			else if ((int)sender.mCurrentBuildingInfo.buildingTypeID >= 7001 && 
			         (int)sender.mCurrentBuildingInfo.buildingTypeID <= 7010)
			{
				UpdateCrocodile(sender);
			}
			else if ((int)sender.mCurrentBuildingInfo.buildingTypeID >= 4001 &&
			         (int)sender.mCurrentBuildingInfo.buildingTypeID <= 4050)
			{
				TryThiefDispatch(sender);
			}
		}
		
		/// <summary>
		/// Plays the attack once any character is near the sprite, using the distance value passed
		/// to IsPositionNearAnyCharacter. The check on the current animation stops the clap and its
		/// sound from restarting on every frame while it plays. CrocoAnimComplete is registered to
		/// run when the clap ends.
		/// </summary>
		private static void UpdateCrocodile(Building sender)
		{
			if (!CharacterManager.Instance().IsPositionNearAnyCharacter(sender.mCurrentSprite.GetPosition(), 5625f))
			{
				return;
			}
			
			if (sender.mCurrentSprite.CurrentAnimPlayed == "Clap")
			{
				return;
			}
			
			AudioManager.PlaySFX("34_crocodile_attack");
			sender.mCurrentSprite.PlayAnim("Clap", false);
			sender.mCurrentSprite.SetAnimCompleteDelegate(sender.CrocoAnimComplete);
		}

		/// <summary>
		/// The trade timer is advanced by hand here. Once it reaches TimeBeforeDeal, a
		/// MarketTradeInfo is created if none exists, so an existing or loaded deal is kept, and
		/// the trade is flagged available.
		/// </summary>
		private static void UpdateMarket(Building sender)
		{
			sender.mTradeTimer.Update();
			
			if (sender.mTradeTimer.getTime() >= ((MarketBuildingInfo)sender.mCurrentBuildingInfo).TimeBeforeDeal)
			{
                if (sender.mMarketTradeInfo == null)
                {
                    sender.mMarketTradeInfo = new MarketTradeInfo();
                }
				
				sender.TradeAvailable(true);
				// Clearing the just-built flag stops the 90% head start from applying again.
				sender.SetJustBuilt(false);
			}
			else if (sender.IsJustBuilt())
			{
				// A freshly built market has its trade timer set to 90% of TimeBeforeDeal, e.g. 60
				// becomes 54.
				sender.mTradeTimer.forceTime(((MarketBuildingInfo)sender.mCurrentBuildingInfo).TimeBeforeDeal * 0.9f);
				sender.mTradeTimer.startTime();
			}	
		}
		
		/// <summary>
		/// Sends one thief when the random wait has passed. A zero wait, a wait not yet reached, a
		/// displayed scenario or a level not yet started all skip the dispatch.
		/// </summary>
		private static void TryThiefDispatch(Building sender)
		{
			if (ConfigSwitcher.IsCheatEnabled)
			{
				if (Input.GetKeyDown(KeyCode.Alpha8) || Input.GetKeyDown(KeyCode.Keypad8))
				{
					// Cheat key 8 sets the timer to the threshold so the dispatch checks below
					// pass on this frame.
					sender.mBuildingTimer.forceTime(sender.mThiefRandomTimeInSeconds);
				}
			}
			
			if (sender.mThiefRandomTimeInSeconds == 0.0f || 
			    sender.mBuildingTimer.getTime() < sender.mThiefRandomTimeInSeconds ||
			    ScenarioManager.ScenarioDisplayed)
			{
				return;
			}
			
			if (!ResourceManager.Instance().IsLevelStarted())
			{
				return;
			}
			
			// The timer restarts before the search, so a failed hideout search still waits a full
			// interval. UpdateThiefWaitingTime is not reached in that case, so the same interval
			// is used again.
			sender.mBuildingTimer.resetTime();
			sender.mBuildingTimer.startTime();
			
			int hideOutId = FindHideOut(sender);
			int targetId = FindTarget();
			
			if (hideOutId < 0 || targetId < 0)
			{
				return;
			}
			
			// The target must receive its stealing time before the thief is sent. StateStealing
			// compares the building timer against that value.
			BuildingManager.Instance().GetBuildingByID(targetId).SetStealingTime(((ThiefBuildingInfo)sender.mCurrentBuildingInfo).TimeToStealInSeconds);
			CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Thief, new ThiefCharacter.CharacterAction_Thief_Steal(), 1, hideOutId, targetId);
				
			sender.UpdateThiefWaitingTime();
		}
		
		/// <summary>
		/// Shuffles the buildings of this building's type and tests only the first one. It returns
		/// that building's id unless a thief already has it as origin or destination, in which case
		/// it returns -1, even if another candidate is free. The sender parameter is reused as the
		/// candidate.
		/// </summary>
		private static int FindHideOut(Building sender)
		{
			List<ThiefCharacter> thiefSprites = CharacterManager.Instance().GetCharacters<ThiefCharacter>(true);
			List<Building> buildings = BuildingManager.Instance().GetBuildingsOfType(sender.GetBuildingInfo().buildingType, true);
			Shuffle(ref buildings);
			
			bool foundIt = false;
			sender = buildings[0];
			
			foreach (ThiefCharacter thief in thiefSprites)
			{
				if (thief.GetDestination() == sender
					|| thief.GetOrigin() == sender)
				{
					foundIt = true;
					break;
				}
			}
			
			if (!foundIt)
			{
				return sender.GetUniqueID();
			}
			return -1;
		}
		
		/// <summary>
		/// Candidates are the sanctuary plus every temple that is not being demolished or built.
		/// The sanctuary entry is always added, so the list is never empty when buildings[0] is
		/// read.
		/// </summary>
		private static int FindTarget()
		{
			List<Building> buildings = new List<Building>();
			
			buildings.Add(BuildingManager.GetSanctuary());

			foreach (Building building in BuildingManager.Instance().GetBuildingsOfType("Temple", true))
			{
				if (building.CurrentState.Type == BuildingState.Demolishing ||
				    building.CurrentState.Type == BuildingState.InConstruction)
				{
					continue;
				}
			
				buildings.Add(building);
			}
			
			Shuffle(ref buildings);
			return buildings[0].GetUniqueID();
		}
		
		/// <summary>
		/// Swaps each index with a random index. Unity's int Random.Range excludes its maximum, so
		/// the result stays in 0..Count-1. Empty and one-element lists are left as they are.
		/// </summary>
		private static void Shuffle(ref List<Building> buildings)
		{
			for (int i = 0; i < buildings.Count; ++i)
			{
				int randomIndex = Random.Range(0, buildings.Count);
				
				Building temp = buildings[i];
				buildings[i] = buildings[randomIndex];
				buildings[randomIndex] = temp;
			}
		}

		/// <summary>
		/// While stone is being eaten, progress counts stone five times as heavily as gold.
		/// Example: final cost 100 stone and 500 gold gives a denominator of 1000; 40 stone and 100
		/// gold eaten gives (200+100)/1000 = 0.3.
		/// </summary>
		protected override float GetNonTempleProgress(Building sender)
		{
			if (sender.mTotalEatedStone > 0)
			{
				BuildingInfo finalInfo = sender.mCurrentBuildingInfo.FinalSpecialBuildingUpgrade;
				// The fraction of the current eating tick is used to interpolate the amounts eaten
				// within the tick. Each partial amount is capped so the running total never
				// exceeds the current info's cost.
				float currentFrameRatio = (sender.mEaterTimer.getTime() / sender.mTickTime);
				float currentStoneEated = sender.GetEatedStone() * currentFrameRatio;
				float currentGoldEated = sender.GetEatenGold() * currentFrameRatio;
				
				if (sender.mCurrentBuildingInfo.StoneCost <= sender.mTotalEatedStone + currentStoneEated)
				{
					currentStoneEated = sender.mCurrentBuildingInfo.StoneCost - sender.mTotalEatedStone;
				}

				if (sender.mCurrentBuildingInfo.GoldCost <= sender.mTotalEatenGold + currentGoldEated)
				{
					currentGoldEated = sender.mCurrentBuildingInfo.GoldCost - sender.mTotalEatenGold;
				}

				return (((sender.mTotalEatedStone + currentStoneEated) * 5f) + 
				        sender.mTotalEatenGold + currentGoldEated) / 
					((finalInfo.StoneCost * 5f) + finalInfo.GoldCost);
				
			}
			else if (sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds > 0.0f)
			{
				// Rent progress is the elapsed time over the interval, e.g. 17 of 20 seconds gives
				// 0.85. When the scenario lock is set, progress is held at 0.85 and the timer is
				// stopped there.
				float progress = sender.mCollectTimer.getTime() / sender.mCurrentBuildingInfo.TimeBetweenCollectionInSeconds;
				
				if (sender.mScenario_RentLockedAt85 && progress >= 0.85f)
				{
					progress = 0.85f;
					sender.mCollectTimer.stopTime();
				}
				
				return progress;
			}

			return 0.0f;
		}
	}

	/// <summary>
	/// One instance is created per collection, so the trade-done sound flag starts false each time.
	/// </summary>
	public class StateCollecting : Building.BuildingStateType
	{
		bool mTradeDonPlayed;

		public StateCollecting() 
		{
			mTradeDonPlayed = false;
		}

		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.Collecting; 
			}
		}
		
		public override float GetProgress(Building sender)
		{
			// Clamped to 1 once the collect time is reached.
			if (sender.mBuildingTimer.getTime() >= sender.mCurrentBuildingInfo.TimeToCollectInSeconds)
			{
				return 1.0f;
			}
			
			return (sender.mBuildingTimer.getTime() / sender.mCurrentBuildingInfo.TimeToCollectInSeconds);
		}
		
		public override void Update(Building sender)
		{
			// The rent timer stays stopped for the whole collection.
			sender.mCollectTimer.stopTime();
			
			if (sender.mBuildingTimer.getTime() >= sender.mCurrentBuildingInfo.TimeToCollectInSeconds)
			{
				if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market)
				{	
					if (!mTradeDonPlayed)
					{
						AudioManager.FadeOutAndDestroyLoopingSFX(sender.mTraderAudio, 0.1f);
						AudioManager.PlaySFX("28_Trade_Done");

						mTradeDonPlayed = true;
					}

					// The market trader fades for 0.5 seconds after collection ends. Example: a
					// collect time of 10 at t = 10.25 gives alpha 0.5, so the sprite's alpha is
					// 0.5. After that the sprite is freed and every timer restarts.
					if (sender.mBuildingTimer.getTime() - sender.mCurrentBuildingInfo.TimeToCollectInSeconds > 0.5f)
					{
						sender.mTraderSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 0.0f));
						sender.mTraderSprite.FreeSprite();

						sender.mTraderSprite = null;
						
						sender.mIsTradeAvailable = false;
						sender.CurrentState = new Building.StateWaiting();

						sender.mBuildingTimer.resetTime();
						sender.mBuildingTimer.startTime();
						
						sender.mTradeTimer.resetTime();
						sender.mTradeTimer.startTime();

						sender.mCollectTimer.resetTime();
						sender.mCollectTimer.startTime();
						
						if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple || sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Market)
						{
							sender.UpdateProgressBar(false);
						}
						else
						{
							sender.UpdateProgressBar(true);
						}
					}
					else
					{
						float alpha = (sender.mBuildingTimer.getTime() - sender.mCurrentBuildingInfo.TimeToCollectInSeconds) / 0.5f;
						sender.mTraderSprite.SetColor(new Color(0.0f, 0.0f, 0.0f, 1.0f - alpha));
					}
				}
				else
				{
					// Other buildings apply and clear the payload, return to waiting and restart
					// the building and collect timers. A temple hides its bar and fires a
					// withdrawal achievement and a sound; every other building shows its bar.
					sender.Payload.Apply();
					sender.Payload = null;
					sender.CurrentState = new Building.StateWaiting();
					
					sender.mBuildingTimer.resetTime();
					sender.mBuildingTimer.startTime();
					
					sender.mCollectTimer.resetTime();
					sender.mCollectTimer.startTime();
					
					if (sender.mCurrentBuildingInfo.buildingTypeID == BuildingTypeID.Temple)
					{
						sender.UpdateProgressBar(false);
						AchievementManager.Instance().EventOnBankWithdrawal();

						AudioManager.PlaySFX("22_Work_quarry_done");
					}
					else
					{
						sender.UpdateProgressBar(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Progress and completion both compare the building timer with mExtractingTime. On completion
	/// the payload is applied, the state returns to waiting with a restarted timer, the bar is
	/// hidden and a scenario trigger is sent.
	/// </summary>
	public abstract class StateExtractingResources : Building.BuildingStateType
	{
			
		protected override float GetNonTempleProgress(Building sender)
		{
			return sender.mBuildingTimer.getTime() / sender.mExtractingTime;
		}
		
		public override void Update(Building sender)
		{
			if (sender.mBuildingTimer.getTime() >= sender.mExtractingTime)
			{
				sender.Payload.Apply();
				sender.Payload = null;
				sender.CurrentState = new Building.StateWaiting();
				
				sender.mBuildingTimer.resetTime();
				sender.mBuildingTimer.startTime();

				AudioManager.PlaySFX("22_Work_quarry_done");
				sender.UpdateProgressBar(false);
				ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.BuildingActionDone(sender, this));             
			}
		}
	}
	
	/// <summary>
	/// The three level subclasses differ only in the Type they report.
	/// </summary>
	public class StateExtractingRessource_Level1 : Building.StateExtractingResources
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.ExtractingRessource_Level1; 
			}
		}
	}
	
	public class StateExtractingRessource_Level2 : Building.StateExtractingResources
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.ExtractingRessource_Level2; 
			}
		}
	}
	
	public class StateExtractingRessource_Level3 : Building.StateExtractingResources
	{
		public override Building.BuildingState Type
		{
			get 
			{
				return Building.BuildingState.ExtractingRessource_Level3; 
			}
		}
	}
	
	public class StateMarketTradeAvailable : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.MarketTradeAvailable; 
			}
		}
		
		/// <summary>
		/// Dereferences mTraderSprite, so a trader sprite must exist in this state.
		/// </summary>
		public override void Update(Building sender)
		{
            sender.mTraderSprite.Transform();

			sender.mTradeTimer.Update();
			
			// Once the trade timer passes TimeBeforeDeal, TradeAvailable(true) is called again on
			// every later frame.
			if (sender.mTradeTimer.getTime() >= ((MarketBuildingInfo)sender.mCurrentBuildingInfo).TimeBeforeDeal)
			{
				sender.TradeAvailable(true);
			}

			sender.mCollectTimer.stopTime();
		}
	}
	
	/// <summary>
	/// Lasts until the building timer reaches mStealingTimeInSeconds, the value TryThiefDispatch
	/// sets on the target. The bar shows while stealing and hides when the building returns to
	/// waiting.
	/// </summary>
	public class StateStealing : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.Stealing; 
			}
		}
		
		public override void Update(Building sender)
		{
			if (sender.mBuildingTimer.getTime() >= sender.mStealingTimeInSeconds)
			{
				sender.CurrentState = new Building.StateWaiting();
				
				sender.UpdateProgressBar(false);
			}
			else
			{
				sender.UpdateProgressBar(true);
			}
		}
		
		public override float GetProgress(Building sender)
		{
			if (sender.mBuildingTimer.getTime() >= sender.mStealingTimeInSeconds)
			{
				return 1.0f;
			}
			
			return sender.mBuildingTimer.getTime() / sender.mStealingTimeInSeconds;
		}
	}
	
	public class StatePortNotActivated : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortNotActivated; 
			}
		}
		
		/// <summary>
		/// Reports -1 instead of a ratio, as StatePortWaitingForPriest and StatePortActivating also
		/// do.
		/// </summary>
		public override float GetTradePortProgress(Building sender)
		{
			return -1.0f;
		}
		
		/// <summary>
		/// Nothing advances here; the port stays in this state until other code assigns a new one.
		/// </summary>
		public override void Update(Building sender)
		{
			
		}
	}
	
	public class StatePortWaitingForTrade : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortWaitingForTrade; 
			}
		}
		
		/// <summary>
		/// Example with 120 seconds between offers and a ship arrival time of 10: the ship is
		/// started at 110 and the offer appears at 120. The shipStarted flag gates StartShip and is
		/// cleared for each new offer.
		/// </summary>
		public override void Update(Building sender)
		{
			if (sender.mShipSprite != null)
			{
				sender.mShipSprite.Transform();
			}
			
			sender.mPortTradeTimer.Update();
			
			if (sender.mPortTradeTimer.getTime() >= ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds)
			{
				// The state switches to trade available, the offer is renewed and the timer
				// restarts at zero for the next cycle.
				sender.CurrentState = new Building.StatePortTradeAvailable();
				
				sender.RenewPortTrade();
				sender.mPortTradeTimer.resetTime();
				sender.mPortTradeTimer.startTime();
				
				sender.PortTradeAvailable();

				sender.shipStarted = false;
			}
			
			else if ( sender.mPortTradeTimer.getTime() >= (((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds) - Building.TIME_FOR_SHIP_TO_ARRIVE
				&& !(sender.shipStarted))
			{
				sender.StartShip();
			}
		}
		
		public override float GetProgress(Building sender)
		{
			return (sender.mPortTradeTimer.getTime() / ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds);
		}
	}
	
	public class StatePortTradeAvailable : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortTradeAvailable; 
			}
		}
		
		/// <summary>
		/// Uses the same timing as the waiting state but stays in this state, replacing an untaken
		/// offer at each interval.
		/// </summary>
		public override void Update(Building sender)
		{
			if (sender.mShipSprite != null)
			{
				sender.mShipSprite.Transform();
			}
			
			sender.mPortTradeTimer.Update();
			
			if (sender.mPortTradeTimer.getTime() >= ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds)
			{
				sender.RenewPortTrade();
				// The timer is stopped, reset and restarted so the next offer interval counts from
				// zero.
				sender.mPortTradeTimer.stopTime();
				sender.mPortTradeTimer.resetTime();
				sender.mPortTradeTimer.startTime();

				sender.shipStarted = false;
				
				sender.PortTradeAvailable();
			}
			
			else if ( sender.mPortTradeTimer.getTime() >= (((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds) - Building.TIME_FOR_SHIP_TO_ARRIVE 
				&& !(sender.shipStarted))
			{
				sender.StartShip();
			}
		}
		
		public override float GetProgress(Building sender)
		{
			return (sender.mPortTradeTimer.getTime() / ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds);
		}
	}
	
	public class StatePortWaitingForPriest : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortWaitingForPriest; 
			}
		}
		
		public override float GetTradePortProgress(Building sender)
		{
			return -1.0f;
		}
		
		/// <summary>
		/// Only moves the ship sprite; this state does not call mPortTradeTimer.Update.
		/// </summary>
		public override void Update(Building sender)
		{
			if (sender.mShipSprite != null)
			{
				sender.mShipSprite.Transform();
			}
		}
	}
	
	public class StatePortWaitingForTradingPriest : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortWaitingForTradingPriest; 
			}
		}
		
		public override void Update(Building sender)
		{		
			if (sender.mShipSprite != null)
			{
				sender.mShipSprite.Transform();
			}
		}
	}
	
	public class StatePortActivating : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortActivating; 
			}
		}
		
		public override float GetTradePortProgress(Building sender)
		{
			return -1.0f;
		}
		
		/// <summary>
		/// When activation ends, the port timer is preset to the offer interval minus the ship
		/// arrival time, e.g. 120 - 10 = 110. The first waiting update then starts the ship, and
		/// the first offer follows after the arrival time.
		/// </summary>
		public override void Update(Building sender)
		{
			if (sender.mBuildingTimer.getTime() >= ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeToActivateInSeconds)
			{
				sender.mPortTradeTimer.resetTime();
				sender.mPortTradeTimer.forceTime(((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeBetweenOffersInSeconds - Building.TIME_FOR_SHIP_TO_ARRIVE);
				sender.mPortTradeTimer.startTime();
				
				AudioManager.PlaySFX("29_Harbor");
				
				sender.CurrentState = new Building.StatePortWaitingForTrade();
				sender.UpdateProgressBar(false);
			}
		}
		
		/// <summary>
		/// Elapsed activation time over TimeToActivateInSeconds, with no clamp to 1.
		/// </summary>
		public override float GetProgress(Building sender)
		{
			float part1 = sender.mBuildingTimer.getTime();
			float part2 = ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeToActivateInSeconds;
			return (part1 / part2);
		}
	}
	
	public class StatePortWaitingAndTrading : Building.BuildingStateType
	{
		public override Building.BuildingState Type
		{ 
			get 
			{
				return Building.BuildingState.StatePortWaitingAndTrading; 
			}
		}
		
		public override void Update(Building sender)
		{
			// When the exchange time is reached, the state returns to waiting and the right-hand
			// resource is granted. The trader fades to alpha 0 over 0.5 with a linear tween, the
			// port timer restarts, the pending action is cleared and the bar is hidden.
			if (sender.mBuildingTimer.getTime() >= ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeToExchangeInSeconds)
			{
				AudioManager.FadeOutAndDestroyLoopingSFX(sender.mTraderAudio, 0.1f);
				AudioManager.PlaySFX("28_Trade_Done");

				sender.CurrentState = new Building.StatePortWaitingForTrade();
				
				Building.StatePortWaitingAndTrading.GiveCharacterOrSpruceUp(sender);
				
				UnityTween tween = sender.mTraderSprite.GetGameObject().AddComponent<UnityTween>();	
				tween.spriteAlphas = new TweenSpriteAlphaObject[1];
				tween.spriteAlphas[0] = new TweenSpriteAlphaObject(sender.mTraderSprite);
				tween.spriteAlphas[0].delay = 0.0f;
				tween.spriteAlphas[0].ease = Ease.Linear;
				tween.spriteAlphas[0].totalTime = 0.5f;
				tween.spriteAlphas[0].tweenValue = 0.0f;
				tween.loopArray = false;
				
				sender.mPortTradeTimer.resetTime();
				sender.mPortTradeTimer.startTime();
				
				sender.shipStarted = false;
				
				AchievementManager.Instance().EventOnDealWithPort();
				
				sender.mPendingAction = new Character.CharacterAction_None();

				sender.UpdateProgressBar(false);
			}
			
			// The ship is moved every frame, including the frame on which the exchange completes.
			if (sender.mShipSprite != null)
			{
				sender.mShipSprite.Transform();
			}
		}
		
		/// <summary>
		/// Grants the offer's right-hand resource. Priest and Worker add one character; the spruce
		/// cases convert every worker. Each of these cases frees one priest. Gold, Stone and None
		/// do nothing here.
		/// </summary>
		private static void GiveCharacterOrSpruceUp(Building sender)
		{
			switch (sender.mCurrentPortTradeInfo.resourceRight)
			{
			case Building.PortTradeResource.Priest:
				ResourceManager.Instance().ChangeTotalPriest(1);

				ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "priest_add", "  + 1");

				// We release the priest that are on the port to do the trade
				ResourceManager.Instance().FreePriests(1);
				break;
			case Building.PortTradeResource.Worker:
				ResourceManager.Instance().ChangeTrainedBuilder(1);
			
				// We release the priest that are on the port to do the trade
				ResourceManager.Instance().FreePriests(1);

				if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Worker)
				{
					ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "worker_add", "  + 1");
				}
				else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
				{
					ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "camel_add", "  + 1");
				}

				else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
				{
					ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition, "elephant_add", "  + 1");
				}
				break;
			case Building.PortTradeResource.SpruceCamel:
				AudioManager.PlaySFX("37_Camel_Cry1");

				ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition,
					"resource_spruce_camel",
					string.Empty);

				CharacterManager.Instance().SpruceUpAllWorkers(CharacterType.CharacterType_Camel);
				ResourceManager.Instance().FreePriests(1);
				break;
			case Building.PortTradeResource.SpruceElephant:
				AudioManager.PlaySFX("41_Elephant_cry1");

				ResourceAddedFeedback.CreateFeedback(sender.mBuildingCenterPosition,
					"resource_spruce_elephant",
					string.Empty);

				CharacterManager.Instance().SpruceUpAllWorkers(CharacterType.CharacterType_Elephant);
				ResourceManager.Instance().FreePriests(1);
				break;
			}
		}
		
		public override float GetProgress(Building sender)
		{
			// Elapsed exchange time over TimeToExchangeInSeconds, with no clamp to 1.
			return (sender.mBuildingTimer.getTime() / ((PortBuildingInfo)sender.mCurrentBuildingInfo).TimeToExchangeInSeconds);
		}
	}
}
