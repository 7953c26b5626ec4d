/*
 * Runs a map character that is sent from one building to another, works there for a timed action,
 * then walks back and is hidden again. Each frame UpdateState advances the delay timer and hands
 * control to the current CharacterState object. That state moves the sprite along a RouteEngine
 * path, replaces itself with the next state and calls the ActionType hooks on arrival and on
 * completion. Dispatch must run before a character moves: it sets the source, destination, group
 * index and group size, which the states use to stagger a group of characters by 0.25 s each.
 * Actions and states serialize as short strings that their static Deserialize maps back to fresh
 * instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Subclasses fill mAnimationArr in InitSpecific, supply the movement prefix and speed variation,
/// and handle completion. Instances come from CreateCharacter, which adds the subclass as a
/// component on a new copy of the character prefab.
/// </summary>
public abstract class Character : MonoBehaviour
{
    /// <summary>
    /// Stagger step in seconds between characters of one group. A character with index k waits k
    /// times this before moving or working, so index 2 waits 0.5 s.
    /// </summary>
    private const float CHARACTER_DELAY = 0.25f;

    // Animation Handling
    protected Sprite mSprite;
    [SingleReference]
    protected Building mSource;
    [SingleReference]
    protected Building mDestination;

    [Simple]
    protected int mCharacterID;

    [Vector2Attribute]
    protected Vector2 mBottomRightVector;

    [Simple]
    protected int mCharacterCount;

    [Simple]
    protected float mActionTime;		// time since began
    [Simple]
    protected float mActionDuration;	// action time

    [Simple]
    protected bool mDispatchToNewDestination;

    /// <summary>
    /// Describes what a dispatched character does at its destination and what happens when it gets
    /// home. The character calls these hooks from Dispatch, from its states and on arrival.
    /// </summary>
    public abstract class ActionType
    {
        /// <summary>
        /// Numeric action codes. Serialize writes the number and Deserialize parses it back, so
        /// changing a value changes which action a saved number restores.
        /// </summary>
        public enum CharacterAction
        {
            None = 0,
            Demolish = 1014,
            Build_Home_1 = 1001,
            Build_Home_2 = 1005,
            Build_Home_3 = 1009,
            Build_Sanctuary = 1013,
            Build_Quarry = 1015,
            Build_Market = 1016,
            Build_Pyramid = 1017,
            Build_Temple= 1020,
            Build_Fountain = 1022,
            Build_Statue = 1023,
            Build_Obelisk = 1024,
            Plant_Tree = 1025,
            Incense_Offering = 1026,
            Build_Ra_Eye=1027,
            Pay_Nomad = 3001,
            Demolish_Rock = 1030,
            Upgrade = 1031,
            Dig_Treasure = 2001,
            EaterMode = 2002,
            Collect = 2003,
            Collect_Temple = 2004,
            PriestTrade_Level1 = 2005,
            PriestTrade_Level2 = 2006,
            PriestTrade_Level3 = 2007,
            WorkerTrade_Level1 = 2008,
            WorkerTrade_Level2 = 2009,
            WorkerTrade_Level3 = 2010,
            Thief_Steal = 2011,
            Repair_Bridge = 6001,
            Remove_Crocodile = 7001,
            Activate_Port = 8001,
            Exchange_Port = 8002,
        }
        /// <summary>
        /// Enum value of the concrete action as an int; it is the whole serialized form of an
        /// action.
        /// </summary>
        public abstract int Type { get; }
        protected ActionType() { }

        public string Serialize()
        {
            return Type.ToString();
        }

        /// <summary>
        /// Parses the saved number into a CharacterAction and builds a new object of the matching
        /// worker, priest or thief action class. Unknown codes are logged and restored as
        /// CharacterAction_None, so every branch returns a new instance.
        /// </summary>
        public static object Deserialize(string s)
        {
            CharacterAction t = (CharacterAction)(int)TypeConverter.ConvertType(s, typeof(CharacterAction));

            switch (t)
            {
                case CharacterAction.Thief_Steal: return new ThiefCharacter.CharacterAction_Thief_Steal();
                case CharacterAction.Demolish: return new WorkerCharacter.CharacterAction_Demolish();
                case CharacterAction.EaterMode: return new WorkerCharacter.CharacterAction_EaterMode();
                case CharacterAction.Build_Home_1: return new WorkerCharacter.CharacterAction_Build_Home_1();
                case CharacterAction.Build_Home_2: return new WorkerCharacter.CharacterAction_Build_Home_2();
                case CharacterAction.Build_Home_3: return new WorkerCharacter.CharacterAction_Build_Home_3();
                case CharacterAction.Build_Sanctuary: return new WorkerCharacter.CharacterAction_Build_Sanctuary();
                case CharacterAction.Build_Quarry: return new WorkerCharacter.CharacterAction_Build_Quarry();
                case CharacterAction.Build_Market: return new WorkerCharacter.CharacterAction_Build_Market();
                case CharacterAction.Build_Pyramid: return new WorkerCharacter.CharacterAction_Build_Pyramid();
                case CharacterAction.Build_Temple: return new WorkerCharacter.CharacterAction_Build_Temple();
                case CharacterAction.Build_Fountain: return new WorkerCharacter.CharacterAction_Build_Fountain();
                case CharacterAction.Build_Statue: return new WorkerCharacter.CharacterAction_Build_Statue();
                case CharacterAction.Build_Obelisk: return new WorkerCharacter.CharacterAction_Build_Obelisk();
                case CharacterAction.Plant_Tree: return new WorkerCharacter.CharacterAction_Plant_Tree();
                case CharacterAction.Incense_Offering: return new WorkerCharacter.CharacterAction_Incense_Offering();
                case CharacterAction.Build_Ra_Eye: return new WorkerCharacter.CharacterAction_Build_Ra_Eye();
                case CharacterAction.Pay_Nomad: return new PriestCharacter.CharacterAction_Pay_Nomad();
                case CharacterAction.Demolish_Rock: return new WorkerCharacter.CharacterAction_Demolish_Rock();
                case CharacterAction.Upgrade: return new WorkerCharacter.CharacterAction_Upgrade();
                case CharacterAction.WorkerTrade_Level1: return new WorkerCharacter.CharacterAction_WorkerTrade_Level1();
                case CharacterAction.WorkerTrade_Level2: return new WorkerCharacter.CharacterAction_WorkerTrade_Level2();
                case CharacterAction.WorkerTrade_Level3: return new WorkerCharacter.CharacterAction_WorkerTrade_Level3();
                case CharacterAction.Dig_Treasure: return new WorkerCharacter.CharacterAction_Dig_Treasure();
                case CharacterAction.Repair_Bridge: return new WorkerCharacter.CharacterAction_Repair_Bridge();
                case CharacterAction.Remove_Crocodile: return new WorkerCharacter.CharacterAction_Remove_Crocodile();


                case CharacterAction.Collect: return new PriestCharacter.CharacterAction_Collect();
                case CharacterAction.Collect_Temple: return new PriestCharacter.CharacterAction_Collect_Temple();
                case CharacterAction.PriestTrade_Level1: return new PriestCharacter.CharacterAction_PriestTrade_Level1();
                case CharacterAction.PriestTrade_Level2: return new PriestCharacter.CharacterAction_PriestTrade_Level2();
                case CharacterAction.PriestTrade_Level3: return new PriestCharacter.CharacterAction_PriestTrade_Level3();

                case CharacterAction.Activate_Port: return new PriestCharacter.CharacterAction_Priest_ActivatePort();
                case CharacterAction.Exchange_Port: return new PriestCharacter.CharacterAction_Priest_ExchangePort();

                case CharacterAction.None: return new Character.CharacterAction_None();
                default: Debug.LogError("Unknown Action Type : " + s); return new Character.CharacterAction_None();
            }
        }

        /// <summary>
        /// Offset added to the final path node for the facing of the last segment, used by
        /// CharacterStateRunning.AdjustPathPosition. The default zero leaves the node where it is.
        /// </summary>
        public virtual Vector2 GetPositionOffset(CharacterDirection dirAnim)
        {
            return Vector2.zero;
        }

        /// <summary>
        /// Runs when the character gets home. It stops and hides the character and makes it
        /// invisible, so it counts as inactive again. It then applies any carried payload and
        /// credits the payload's gold and stones to the first sanctuary before clearing it. An
        /// EmptyPayload stops right after hiding.
        /// </summary>
        public virtual void EndOfPathReached(Character sender)
        {
            sender.StopAnimation();
            sender.State = new CharacterStateInvisible();
            sender.mSprite.hidden = true;
            if (sender.Payload is EmptyPayload) return;

            sender.Payload.Apply();
            IncomePayload p = sender.Payload as IncomePayload;
            if (p == null)
            {
                Debug.LogError(sender.Payload);
            }

            // Gold goes through the overridable AddGold so an action can change how it is
            // credited, while stones always go straight to StoneChanged.
            AddGold(GetSanctuary(), p.Gold);
            GetSanctuary().StoneChanged(p.Stones);

            // Assigning null through the setter stores EmptyPayload.Instance.
            sender.Payload = null;
        }

        protected virtual void AddGold(Building sanctuary, int gold) { sanctuary.GoldChanged(gold, true); }

        public virtual void FreeCharacter(Character sender)
        {
        }

        public virtual void BeginDispatch(Character sender)
        {
            //nothing specific to do.
        }

        /// <summary>
        /// Dispatch calls this only after the destination null check, so mDestination is set when
        /// it runs.
        /// </summary>
        public virtual void UpdateActionDuration(Character sender)
        {
            sender.mActionDuration = sender.mDestination.GetPendingBuildingInfo().TimeToBuildInSeconds * CharacterManager.Instance().GetCharacterTypeSpeedup();
        }

        /// <summary>
        /// Called once when a waiting character switches to its action, right after its position
        /// has been rounded.
        /// </summary>
        public virtual void UpdateWaitingCharacter(Character sender)
        {

        }
    };

    /// <summary>
    /// Placeholder action set by InitCharacter and returned for unknown saved codes; it keeps every
    /// ActionType default.
    /// </summary>
    public class CharacterAction_None : ActionType
    {
        public override int Type { get { return (int)ActionType.CharacterAction.None; } }
    }

    /// <summary>
    /// Clock for the stagger. It is reset and started on Dispatch, on arrival at the destination
    /// and when an action finishes, and UpdateState advances it once per call.
    /// </summary>
    [ComplexAttribute]
    protected Timer mDelayTimer = new Timer();

    [SimpleAttribute]
    protected int mNextControlPoint;
    [SimpleAttribute]
    protected int mEaterID = -1;
    [SingleReferenceAttribute]
    protected RouteEngine.Location mOriginLocation;

    public int EaterID { get { return mEaterID; } }

    [SingleReferenceAttribute]
    protected RouteEngine.Location mDestinationLocation;
    /// <summary>
    /// Nodes to follow, computed through CalculatePathToDestination or built by hand for
    /// celebrations. Unlike its neighbours it has no serialization attribute; RestorePath
    /// recomputes it.
    /// </summary>
    protected List<RouteEngine.Location> mPath;
    /// <summary>
    /// Last facing. PlayMovementAnimation only changes animation when the facing changes, so
    /// resetting this to Notdefined makes the next movement pick an animation.
    /// </summary>
    [SimpleAttribute] protected CharacterDirection mCurrentDirection = CharacterDirection.Notdefined; //not set

    /// <summary>
    /// Difference between the sprite center and the path node the character stands on. Positions
    /// are compared as CenterPosition - mOffset and placed as node + mOffset.
    /// </summary>
    protected readonly Vector2 mOffset = new Vector2(-1, -20);

    /// <summary>
    /// Base movement speed in screen units per second, scaled by GetMovementSpeedVariation.
    /// </summary>
    [SimpleAttribute]
    protected float mSpeed = 180.0f;

    /// <summary>
    /// Looping work sound. It is faded out when the action ends, is cancelled or the level
    /// completes.
    /// </summary>
    protected AudioSource mLoopingBuildSFX;
    /// <summary>
    /// Extra sprite freed when CharacterDelayAction leaves its pause.
    /// </summary>
    protected Sprite mIdleAnimalSprite;
    /// <summary>
    /// Created on first use by PlaySplashSprite and reused afterwards.
    /// </summary>
    protected Sprite mSplashSprite;
    /// <summary>
    /// Faded out by CharacterStateInAction whenever the character is not splashing.
    /// </summary>
    protected AudioSource mSpitAudio;
    protected AudioSource mWalkingSound;
    protected AudioSource mRunningSound;
    /// <summary>
    /// Number of looping walk and run sounds across all characters. Both kinds share this one limit
    /// of 3, and each Stop call that releases a loop decrements it.
    /// </summary>
    public static int mWalkSoundPlaying = 0;

    [ComplexAttribute]
    protected Timer mCharacterTimer = new Timer();

    /// <summary>
    /// Maps animation names to the sprite that plays them, filled by InitSpecific; PlayAnim ignores
    /// names not in it.
    /// </summary>
    protected Hashtable mAnimationArr = new Hashtable();

    [Vector2Attribute]
    protected Vector2 mSerializeCenterPos = Vector2.zero;

    [SimpleAttribute]
    protected string mSerializeAnimPlayed = string.Empty;

    [SimpleAttribute]
    protected bool mSerializeIsAnimLooping;

    [SimpleAttribute]
    protected bool mSerializeSpriteHidden;

    [SimpleAttribute]
    protected bool mRandomAnim;

    [SingleReferenceAttribute(typeof(EmptyPayload))]
    public IPayload mPayload = EmptyPayload.Instance;

    /// <summary>
    /// The setter logs a warning when a charged, undelivered payload is replaced. It also turns
    /// null into EmptyPayload.Instance, so code that assigns through it can read Payload without
    /// null checks.
    /// </summary>
    public IPayload Payload
    {
        get { return mPayload; }
        set
        {
            if (mPayload != null && !mPayload.IsDelivered && mPayload.IsCharged)
                Debug.LogWarning("Payload was dropped while not delivered!");
            if (value == null)
                mPayload = EmptyPayload.Instance;
            else
                mPayload = value;
        }
    }

    /// <summary>
    /// Reads and writes the current sprite. PlayAnim copies this value across a sprite swap so the
    /// character does not jump.
    /// </summary>
    public Vector2 CenterPosition
    {
        get { return mSprite.GetCenterPosition(); }
        protected set { mSprite.SetCenterPosition(value); }
    }

    public Vector2 Position
    {
        get { return mSprite.GetPosition(); }
        protected set { mSprite.SetPosition(value); }
    }

    [SingleReferenceAttribute]
    protected CharacterState _State;
    /// <summary>
    /// Current behaviour object. UpdateState calls its UpdateStateSpecific every frame, and states
    /// move on by assigning a new instance.
    /// </summary>
    public CharacterState State
    {
        get { return _State; }
        protected set { _State = value; }
    }

    [SingleReferenceAttribute]
    protected CharacterState _PreviousState;
    /// <summary>
    /// State to return to. CancelEaterAction writes it instead of State while a worker is sprucing
    /// up.
    /// </summary>
    public CharacterState PreviousState
    {
        get { return _PreviousState; }
        set { _PreviousState = value; }
    }

    [SingleReferenceAttribute]
    protected ActionType Action;

    public bool CarriesStuff
    {
        get { return Payload.IsCharged; }
    }

    /// <summary>
    /// Base of the character states. The character forwards its per-frame update, dispatch, eater
    /// cancellation and level completion to the current instance, and subclasses override only the
    /// hooks they need.
    /// </summary>
    public abstract class CharacterState
    {
        protected CharacterState() { }

        /// <summary>
        /// Writes the runtime type name. Nested types print as Outer+Inner, which Deserialize
        /// splits on '+'.
        /// </summary>
        public string Serialize()
        {
            return GetType().ToString();
        }

        /// <summary>
        /// Uses the part after the first '+' to pick a new instance built with a parameterless
        /// constructor, so per-state fields start at their defaults. Unknown names are logged and
        /// become CharacterStateIdle.
        /// </summary>
        public static object Deserialize(string s)
        {
            string[] l = s.Split('+');
            switch (l[1])
            {
                case "CharacterStateUnavailable": return new CharacterStateUnavailable();
                case "CharacterStateInvisible": return new CharacterStateInvisible();
                case "CharacterStateIdle": return new CharacterStateIdle();
                case "CharacterStateCelebrate": return new CharacterStateCelebrate();
                case "CharacterStateWaitingWorker": return new CharacterStateWaitingWorker();
                case "CharacterStateInAction": return new CharacterStateInAction();
                case "CharacterStateRunning": return new CharacterStateRunning();
                case "CharacterStateRunning_Backhome": return new CharacterStateRunning_Backhome();
                case "CharacterDelayAction": return new CharacterDelayAction();

                case "CharacterStateSteal": return new ThiefCharacter.CharacterStateSteal();
                case "CharacterStateGetCaught": return new ThiefCharacter.CharacterStateGetCaught();
                case "CharacterStateStepOut": return new ThiefCharacter.CharacterStateStepOut();
                case "CharacterStateThiefIdle": return new ThiefCharacter.CharacterStateThiefIdle();
                case "CharacterStateThiefDisapear": return new ThiefCharacter.CharacterStateThiefDisapear();

                case "CharacterStateSprucing_Up": return new WorkerCharacter.CharacterStateSprucing_Up();

                default: Debug.LogError("Unknown State : " + s); return new CharacterStateIdle();
            }
        }

        public virtual void UpdateActionSound()
        {
        }

        public virtual void Restore(Character sender)
        {

        }

        /// <summary>
        /// For an eater still travelling, cancels the pending eating dispatch at the destination.
        /// CharacterStateInAction overrides this to stop eating instead.
        /// </summary>
        public virtual void CancelEater(Character sender)
        {
            sender.mDestination.CancelEatingDispatch();

        }

        /// <summary>
        /// The base update only stops the walk and run loops, so a state that calls it first never
        /// keeps a movement sound. Running states skip it and choose their sound themselves.
        /// </summary>
        public virtual void UpdateStateSpecific(Character sender) 
		{
            sender.StopWalkingSound();
            sender.StopRunningSound();
        }
        /// <summary>
        /// Used wherever a subclass does not override it, including the trip home: it frees the
        /// character, then lets the action hide it and settle the payload.
        /// </summary>
        public virtual void EndOfPathReached(Character sender)
        {
            sender.FreeCharacter();
            sender.Action.EndOfPathReached(sender);
        }

        /// <summary>
        /// Computes a path from the source building to the destination and puts the sprite on its
        /// first node. It then starts running unless CustomDispatchAction took over. Only character
        /// 0 is shown here; the others appear when their stagger passes in the running update.
        /// </summary>
        public virtual void Dispatch(Character sender, int sourceBuildingID)
        {
            if (sender.mSprite != null)
            {
                sender.mPath = sender.CalculatePathToDestination(GetBuildingLocation(sourceBuildingID), GetBuildingLocation(sender.mDestination));
                // An empty path leaves the sprite where it was.
                if (sender.mPath.Count != 0) 
				{
					sender.CenterPosition = sender.mPath [0].Position + sender.mOffset;
				}
            }
            if (!sender.CustomDispatchAction(sourceBuildingID)) 
			{
				sender.State = new CharacterStateRunning();
			}
            if (sender.mCharacterID == 0) 
			{
				sender.mSprite.hidden = false;
			}
        }

        /// <summary>
        /// Default at level completion: celebrate in place, fade out the work loop and start the
        /// dance. Returning true makes UpdateState skip the rest of this frame.
        /// </summary>
        public virtual bool LevelCompleted(Character sender)
        {
            sender.State = new CharacterStateCelebrate();
            if (sender.mLoopingBuildSFX != null)
            {
                AudioManager.FadeOutAndDestroyLoopingSFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;
            }
            sender.UpdateDance();
            return true;
        }
    }

    /// <summary>
    /// Shared by the hidden states. At level completion these characters come out of a building to
    /// celebrate instead of dancing where they are.
    /// </summary>
    public class CharacterStateInactive : CharacterState
    {
        public CharacterStateInactive()
            : base()
        {
        }

        /// <summary>
        /// Makes three passes over all buildings. In pass i a building is taken only if it has at
        /// most min(MaxCelebrate, i) characters dispatched, so characters spread one per building
        /// before any building gets a second: a building with 1 dispatched is skipped in pass 0 but
        /// can be taken in pass 1. Returns false so the new state updates in this same frame.
        /// </summary>
        public override bool LevelCompleted(Character sender)
        {
            CharacterManager.Instance().CancelSpruceUp();

            for (int i = 0; i < 3; ++i)
            {
                foreach (Building b in BuildingManager.Instance().GetBuildings())
                {
                    if (!ShouldSpawnFromBuilding(b, sender))
                        continue;
                    if( b.GetDispatchedCharacter() > System.Math.Min(b.MaxCelebrate,i))
                        continue;
                    sender.State = new CharacterStateRunning_Celebrate(sender, b);
                    return false;
                }
            }

            sender.State = new CharacterStateCelebrate();
            return false;
        }

        /// <summary>
        /// Houses and the sanctuary host any character; temples host only priests.
        /// </summary>
        private static bool ShouldSpawnFromBuilding(Building b, Character sender)
        {
            return b.GetBuildingInfo().IsHouse || 
                b.GetBuildingInfo().buildingTypeID == BuildingTypeID.Sanctuary ||
                (sender.GetCharacterType() == CharacterType.CharacterType_Priest && b.GetBuildingInfo().buildingTypeID == BuildingTypeID.Temple);
        }
    }
    public class CharacterStateUnavailable : CharacterStateInactive
    {
        public CharacterStateUnavailable()
            : base()
        {
        }
    }

    public class CharacterStateInvisible : CharacterStateInactive
    {
        public CharacterStateInvisible()
            : base()
        {
        }
    }

    public class CharacterStateIdle : CharacterState
    {
        public CharacterStateIdle()
        {
        }
    }

    public class CharacterStateCelebrate : CharacterState
    {
        public CharacterStateCelebrate()
            : base()
        {
        }

        /// <summary>
        /// Already celebrating, so the normal update keeps running every frame.
        /// </summary>
        public override bool LevelCompleted(Character sender)
        {
            return false;
        }
    }

    /// <summary>
    /// Holds an arrived character until its reversed stagger delay passes, so a group starts
    /// working one after another.
    /// </summary>
    public class CharacterStateWaitingWorker : CharacterState
    {
        public CharacterStateWaitingWorker()
            : base()
        {
        }

        public override void UpdateStateSpecific(Character sender)
        {
            base.UpdateStateSpecific(sender);
            // The timer was reset on arrival. With 3 characters, index 0 waits more than 0.5 s,
            // index 1 more than 0.25 s and index 2 more than zero.
            if (sender.mDelayTimer.getTime() > CHARACTER_DELAY * (sender.mCharacterCount - sender.mCharacterID - 1))
            {
                sender.State = new CharacterStateInAction();

                Vector2 p = sender.CenterPosition;
                // Snaps the center to whole numbers before the work animation starts.
                sender.CenterPosition = new Vector2(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));

                sender.Action.UpdateWaitingCharacter(sender);
            }
        }
    }

    /// <summary>
    /// Runs the timed action at the destination and plays work sounds in step with animation
    /// frames. On completion it hands control to the destination building's state and then to the
    /// subclass.
    /// </summary>
    public class CharacterStateInAction : CharacterState
    {
        /// <summary>
        /// Whether this character holds one of the three work-sound slots counted by
        /// WorkingCharacter.
        /// </summary>
        private bool mPlaySound = false;
        private int mNextSound = 0;

        /// <summary>
        /// Makes each sound fire once per animation cycle: it is set on the trigger frame and
        /// cleared on frame 1.
        /// </summary>
        private bool mSoundJustPlayed = false;
        /// <summary>
        /// Number of characters, across all instances, holding a work-sound slot. Completion and
        /// UpdateActionSound give a slot back.
        /// </summary>
        public static int WorkingCharacter = 0;
        public CharacterStateInAction()
            : base()
        {
        }

        private static readonly string[] mQuarrySounds = new string[] { "10_Quarry_work_V1", "11_Quarry_work_V2", "12_Quarry_work_V3" };
        private static readonly string[] mBuildSounds = new string[] { "13_Working_hammer_V1", "14_Working_hammer_V2", "15_Working_hammer_V3" };
        private static readonly string[] mDemolishSounds = new string[] { "77_working_hammer_destroy_V1", "78_working_hammer_destroy_V2", "79_working_hammer_destroy_V3" };

        public override void Restore(Character sender)
        {

        }

        /// <summary>
        /// The cancel paths call this while this is still the current state, to release a held
        /// slot.
        /// </summary>
        public override void UpdateActionSound()
        {
            if (mPlaySound) WorkingCharacter--;
        }

        public override void CancelEater(Character sender)
        {
            sender.mDestination.StopEating();
        }

        public override void UpdateStateSpecific(Character sender)
        {
            base.UpdateStateSpecific(sender);
            // Claims a slot only once the Build animation is playing and fewer than 3 slots are
            // taken.
            if (!mPlaySound && sender.mSprite.CurrentAnimPlayed == "Build" && WorkingCharacter < 3)
            {
                WorkingCharacter++;
                mPlaySound = true;
            }
            // Forward stagger: character k starts its work time k × 0.25 s after the timer's last
            // reset.
            if (sender.mDelayTimer.getTime() < CHARACTER_DELAY * sender.mCharacterID)
            {
                return;
            }

            sender.mActionTime += Time.deltaTime; 

            // Eaters never finish by time. They play Build while the destination reports an eater
            // in action, and Idle otherwise.
            if (sender.mEaterID != -1)
            {
                if (sender.mDestination.IsEaterInAction()) sender.PlayAnimRandom("Build");
                else sender.PlayAnimRandom("Idle");
            }
            else if (sender.mActionTime >= sender.mActionDuration)
            {
				// Releases the sound slot, then lets the destination's state and the subclass
				// handle completion. Afterwards it resets the path index, work loop and facing,
				// and restarts the timer so the stagger applies again to whatever state follows.
				if (mPlaySound) WorkingCharacter--;
                sender.mDestination.GetCurrentState().TimedActionFinished(sender.mDestination, sender);
                sender.TimedActionFinished();
                sender.mNextControlPoint = 0;
                AudioManager.FadeOutAndDestroyLoopingSFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;
                sender.mCurrentDirection = CharacterDirection.Notdefined;
                sender.mDelayTimer.resetTime();
                sender.mDelayTimer.startTime();
            }

            if (sender.mSprite.CurrentAnimPlayed == "Build")
            {
                if (sender.mSprite.CurrentFrame == 2 && !mSoundJustPlayed)
                {
                    // Demolish sounds play for any demolishing character, while build sounds need
                    // a held slot.
                    if (sender.Action is WorkerCharacter.CharacterAction_Demolish)
                    {
                        AudioManager.PlaySFX(mDemolishSounds[mNextSound]);
                    }
                    else if (mPlaySound)
                    AudioManager.PlaySFX(mBuildSounds[mNextSound]);

                    mNextSound++;
                    // All three sound arrays have three entries, so the shared index cycles 0, 1,
                    // 2 for every kind.
                    if (mNextSound >= mQuarrySounds.Length)
                        mNextSound = 0;
                    mSoundJustPlayed = true;
                }
                if (sender.mSprite.CurrentFrame == 1)
                {
                    mSoundJustPlayed = false;
                }
            }

            if (sender.mSprite.CurrentAnimPlayed.StartsWith("Dig"))
            {
                // Dig animations trigger their quarry sound on frame 8 and rearm on frame 1.
                if (sender.mSprite.CurrentFrame == 8 && !mSoundJustPlayed)
                {
                    AudioManager.PlaySFX(mQuarrySounds[mNextSound]);
                    mNextSound++;
                    if (mNextSound >= mQuarrySounds.Length)
                        mNextSound = 0;
                    mSoundJustPlayed = true;
                }
                if (sender.mSprite.CurrentFrame == 1)
                {
                    mSoundJustPlayed = false;
                }
            }

            // An open treasure replaces the work animation with the worker-only idle.
            if (sender.mDestination.IsTreasureOpen())
            {
                sender.PlayAnimRandom("IdleWorkerOnly");
            }

            // Spitting camels and elephants show the splash three frames before the animation
            // ends; when not splashing, any spit loop is faded out.
            if (sender.IsSplashing())
            {
                if (sender.mSprite.CurrentFrame == (sender.mSprite.FrameCount - 3))
                {
                    sender.PlaySplashSprite();
                }
            }
            else if (sender.mSpitAudio != null)
            {
                AudioManager.FadeOutAndDestroyLoopingSFX(sender.mSpitAudio, 0.1f);
            }

        }
    }

    /// <summary>
    /// Moves a character along mPath node by node. Subclasses decide when movement may start and
    /// what arrival means.
    /// </summary>
    public abstract class CharacterStateRunningGeneric : CharacterState
    {
        protected abstract bool IsUpdateNeeded(Character sender);

        protected CharacterStateRunningGeneric()
            : base()
        {
        }

        public override void UpdateStateSpecific(Character sender)
        {
            // Loaded characters use the walking loop, empty ones the running loop.
            if (sender.Payload.IsCharged)
            {
                sender.PlayWalkingSound();
            }
            else
            {
                sender.PlayRunningSound();
            }
            // Checked before the stagger gate, so a finished path ends even while IsUpdateNeeded
            // is false. WaitAtDestination can hold the character at the last node.
            if (sender.mNextControlPoint >= sender.mPath.Count && !sender.WaitAtDestination(sender.mDestination))
            {
                EndOfPathReached(sender);
                return;
            }
            if (!IsUpdateNeeded(sender)) 
				return;
            // The stagger has passed, so a character hidden at dispatch appears now.
            sender.mSprite.hidden = false;

            // Current position as a node, found by removing the sprite offset.
            RouteEngine.Location p = new RouteEngine.Location("CurPos", sender.CenterPosition - sender.mOffset);
            // Redirect after a new dispatch. The path restarts from the nearest road node, eaters
            // get their side slots again and the state becomes CharacterStateRunning, but the rest
            // of this call still runs on this state object.
            if (sender.mDispatchToNewDestination)
            {
                RouteEngine.Location closest = RouteEngine.FindClosestNodeOnRoad(p);
                sender.mPath = sender.CalculatePathToDestination(closest, GetBuildingLocation(sender.mDestination));
                sender.mNextControlPoint = 0;
                if (sender.InEaterMode())
                    sender.PositionEater();

                // chose to go home! Don't check destination anymore!
                sender.mDispatchToNewDestination = false;
                sender.State = new CharacterStateRunning();
                sender.AdjustDirection();
            }

            bool onPath = false;
            // Skips every node whose grid coordinate is within 0.1 squared distance of the current
            // one, so a character standing on several coincident nodes passes them all in one
            // frame.
            while (sender.mNextControlPoint < sender.mPath.Count && (p.GridCoord - sender.mPath[sender.mNextControlPoint].GridCoord).SqrMagnitude() < 0.1f)
            {
                onPath = true;
                ++sender.mNextControlPoint;
            }

            //we're on the last node
            if (sender.mNextControlPoint >= sender.mPath.Count)
            {
                if (!sender.WaitAtDestination(sender.mDestination))
                {
                    EndOfPathReached(sender);
                }
            }
            //we're going between current node and the next one
            else if (!onPath)
            {
                // Still between nodes: take a step toward the next one.
                sender.PlayMovementAnimation(false);
            }
            //we've passed a node
            else
            {
                // On the frame a node is passed the character does not move; AdjustPathPosition
                // may rewrite the remaining nodes.
                AdjustPathPosition(sender);
            }
            // Subclass hook that runs on every frame past the stagger gate, including the arrival
            // frame.
            sender.DoNearCharacterAction();
        }

        public virtual void AdjustPathPosition(Character sender)
        { }
    }

    /// <summary>
    /// Outbound movement: starts after the forward stagger and, on arrival, waits for the rest of
    /// the group.
    /// </summary>
    public class CharacterStateRunning : CharacterStateRunningGeneric
    {
        public CharacterStateRunning()
            : base()
        {
        }

        public override void EndOfPathReached(Character sender)
        {
            // Arrival resets the delay timer that CharacterStateWaitingWorker measures.
            sender.State = new CharacterStateWaitingWorker();
            sender.mDelayTimer.resetTime();
            sender.mDelayTimer.startTime();
        }

        protected override bool IsUpdateNeeded(Character sender)
        {
            // Character k starts moving k × 0.25 s after Dispatch reset the timer.
            return sender.mDelayTimer.getTime() >= CHARACTER_DELAY * sender.mCharacterID;
        }

        /// <summary>
        /// When the next node is the second-to-last, the final node is replaced by its position
        /// plus the action's offset for the last segment's facing, so an action can place the
        /// character beside its target.
        /// </summary>
        public override void AdjustPathPosition(Character sender)
        {
            //last control point adjustment (also for wave)
            if (sender.mNextControlPoint == sender.mPath.Count - 2)
            {
                //Adjust final position
                Vector2 finalWorkerPosition = sender.mPath[sender.mNextControlPoint + 1].Position;
                Vector2 moveDirVector;
                CharacterDirection characterMovingTowards = GetDirection(sender.mPath[sender.mNextControlPoint], sender.mPath[sender.mNextControlPoint + 1], out moveDirVector);
                sender.mPath[sender.mNextControlPoint + 1] = new RouteEngine.Location("FinalOffset", (finalWorkerPosition + sender.Action.GetPositionOffset(characterMovingTowards)));
            }
        }
    }

    /// <summary>
    /// Trip home. Arrival uses the base EndOfPathReached, which frees the character and lets the
    /// action settle the payload.
    /// </summary>
    public class CharacterStateRunning_Backhome : CharacterStateRunningGeneric
    {
        public CharacterStateRunning_Backhome()
            : base()
        {
        }

        protected override bool IsUpdateNeeded(Character sender)
        {
            // Reverse stagger, so the last character of the group starts first.
            return sender.mDelayTimer.getTime() >= CHARACTER_DELAY * (sender.mCharacterCount - sender.mCharacterID - 1);
        }

        public override void Dispatch(Character sender, int sourceBuildingID)
        {
            //Backhome CharacterStateRunning is directly instantiated by actions partial image are not on new location
            //To avoid this situation we have put this flag to update the direction
            sender.mDispatchToNewDestination = true;
        }
    }

    /// <summary>
    /// Sends a character out of a building to a spot one grid cell up and to its side, where it
    /// dances when the level is complete.
    /// </summary>
    public class CharacterStateRunning_Celebrate : CharacterStateRunningGeneric
    {
        private bool atDestination = false;

        public CharacterStateRunning_Celebrate(Character sender, Building b)
            : base()
        {
			WorkerCharacter worker = sender as WorkerCharacter;
			if (worker != null) {
				worker.InitSpecific ();
			}

            // Slots alternate around the center, based on the count read before
            // SetDispatchedCharacter. A count of 0 gives offset 0, 1 gives -1, 2 gives +1 and 3
            // gives -2 grid cells along x.
            int pos = (b.GetDispatchedCharacter() + 1) / 2;
            int dir = ((b.GetDispatchedCharacter() & 1) == 0) ? 1 : -1;

            b.SetDispatchedCharacter(sender, 1);

            RouteEngine.Location start = b.Location;
            RouteEngine.Location stop = new RouteEngine.Location(b.GetUniqueID() + "_celeb", Grid.ToScreenSpace(start.GridCoord + Vector2.up + pos * dir * Vector2.right));

            // Two-node path built by hand rather than by RouteEngine, so mOriginLocation and
            // mDestinationLocation keep their old values.
            sender.mPath = new List<RouteEngine.Location>();
            sender.mPath.Add(start);
            sender.mPath.Add(stop);
            sender.mNextControlPoint = 0;
            sender.PlayMovementAnimation(false);
            if (sender.mSprite == null)
                return;
            sender.CenterPosition = sender.mPath[0].Position + sender.mOffset;
            // As in Dispatch, only character 0 is unhidden here. The running update unhides the
            // others on their first frame, since IsUpdateNeeded is always true for this state.
            if (sender.mCharacterID == 0) 
			{
				sender.mSprite.hidden = false;
			}
        }

        /// <summary>
        /// False while walking, so movement continues. True after arrival, so UpdateState skips the
        /// frame.
        /// </summary>
        public override bool LevelCompleted(Character sender)
        {
            return atDestination;
        }

        public override void EndOfPathReached(Character sender)
        {
            atDestination = true;
            sender.State = new CharacterStateCelebrate();
            if (sender.mLoopingBuildSFX != null)
            {
                AudioManager.FadeOutAndDestroyLoopingSFX(sender.mLoopingBuildSFX, 0.5f);
                sender.mLoopingBuildSFX = null;
            }
            sender.UpdateDance();
        }

        protected override bool IsUpdateNeeded(Character sender)
        {
            return true;
        }
    }

    /// <summary>
    /// Pauses a character in idle for one second before it goes home, unless a new dispatch arrives
    /// first.
    /// </summary>
    public class CharacterDelayAction : CharacterState
    {
        private const float WAIT_DELAY = 1.0f;
        private bool isInit = false;
        private Timer delayTimer = new Timer();

        public CharacterDelayAction(Character sender)
            : base()
        {
            Init(sender);
        }

        /// <summary>
        /// Deserialize uses this form. Init then runs on the first update, when a character is
        /// known.
        /// </summary>
        public CharacterDelayAction()
            : base()
        {
        }

        private void Init(Character sender)
        {
            delayTimer.resetTime();
            delayTimer.startTime();
            // Bridge repair uses the worker-only idle animation.
            if (!(sender.Action is WorkerCharacter.CharacterAction_Repair_Bridge))
            {
                sender.PlayAnimRandom("Idle");
            }
            else
            {
                sender.PlayAnimRandom("IdleWorkerOnly");
            }
            isInit = true;
        }

        public override void UpdateStateSpecific(Character sender)
        {
            if (!isInit)
                Init(sender);

            base.UpdateStateSpecific(sender);
            delayTimer.Update();
            // A new dispatch during the pause goes straight to running. That state then reroutes,
            // because the flag is still set.
            if (sender.mDispatchToNewDestination)
            {
                if (sender.mIdleAnimalSprite != null)
                {
                    sender.mIdleAnimalSprite.FreeSprite();
                    sender.mIdleAnimalSprite = null;
                }
                sender.State = new CharacterStateRunning();
            }
            else if (delayTimer.getTime() >= WAIT_DELAY)
            {

                if (sender.mIdleAnimalSprite != null)
                {
                    sender.mIdleAnimalSprite.FreeSprite();
                    sender.mIdleAnimalSprite = null;
                }
                sender.State = new CharacterStateRunning_Backhome();
            }
        }

        public override void Dispatch(Character sender, int sourceBuildingID)
        {
            //Delay CharacterStateRunning is directly instantiated by actions partial image are not on new location
            //To avoid this situation we have put this flag to update the direction
            sender.mDispatchToNewDestination = true;
        }
    }

    /// <summary>
    /// Moves a freshly created character from unavailable to invisible. If it was not unavailable
    /// an error is logged, but the state is set anyway.
    /// </summary>
    public void Enable()
    {
        if (!(State is CharacterStateUnavailable)) Debug.LogError("Character is already enabled!");
        State = new CharacterStateInvisible();
    }

    /// <summary>
    /// True only for camel or elephant sprites, including the "2" variants, while one of the four
    /// Spit animations plays.
    /// </summary>
    public bool IsSplashing()
    {
        if (mSprite.Name == "camel" || mSprite.Name == "camel2")
        {
            if (mSprite.CurrentAnimPlayed == "SpitBottomRight" || mSprite.CurrentAnimPlayed == "SpitBottomLeft" || mSprite.CurrentAnimPlayed == "SpitTopRight" || mSprite.CurrentAnimPlayed == "SpitTopLeft")
            {
                return true;
            }
        }
        else if (mSprite.Name == "elephant" || mSprite.Name == "elephant2")
        {
            if (mSprite.CurrentAnimPlayed == "SpitBottomRight" || mSprite.CurrentAnimPlayed == "SpitBottomLeft" || mSprite.CurrentAnimPlayed == "SpitTopRight" || mSprite.CurrentAnimPlayed == "SpitTopLeft")
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Clones the character prefab under the scene object named CharacterContainer, adds the
    /// subclass component for the type and initializes it. The result starts unavailable and
    /// hidden.
    /// </summary>
    public static Character CreateCharacter(CharacterType type)
    {
        GameObject localCharContainer = GameObject.Find("CharacterContainer");
        GameObject localCharacterGameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/Character")) as GameObject;
        localCharacterGameObject.transform.parent = localCharContainer.transform;
        
        Character localChar = null;
        switch (type)
        {
            case CharacterType.CharacterType_Worker:
                localChar = localCharacterGameObject.AddComponent<WorkerCharacter>();
                break;
            case CharacterType.CharacterType_Priest:
                localChar = localCharacterGameObject.AddComponent<PriestCharacter>();
                break;
            case CharacterType.CharacterType_Thief:
                localChar = localCharacterGameObject.AddComponent<ThiefCharacter>();
                break;
            default:
                Debug.LogError("Unknown character type: " + type);
                break;
        }
        localChar.InitCharacter();
        return localChar;
    }

    /// <summary>
    /// InitSpecific must run first because it fills mAnimationArr, from which the WalkTopLeft
    /// sprite is taken as the starting sprite.
    /// </summary>
    private void InitCharacter()
    {
        var topLeft = Grid.Instance().GetScreenCenterPosition(2, 2);
        var bottomRight = Grid.Instance().GetScreenCenterPosition(3, 2);
        mBottomRightVector = topLeft - bottomRight;

        InitSpecific();
        mSprite = (Sprite)mAnimationArr["WalkTopLeft"];
        mSprite.hidden = true;
        State = new CharacterStateUnavailable();
        PreviousState = new CharacterStateUnavailable();
        Action = new CharacterAction_None();
        mOriginLocation = BuildingManager.GetSanctuaryLocation();
    }

    /// <summary>
    /// Only workers get movement loops, and only when the current spruce type is camel or elephant.
    /// Each character holds at most one walking loop, under the shared cap of 3.
    /// </summary>
    protected void PlayWalkingSound()
    {
        if (this.GetCharacterType() == CharacterType.CharacterType_Worker && mWalkingSound == null && mWalkSoundPlaying < 3)
        {
            if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
            {
                mWalkingSound = AudioManager.PlayLoopingSFX("35_Camel_walk");
                mWalkSoundPlaying++;
            }
            else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
            {
                mWalkingSound = AudioManager.PlayLoopingSFX("39_Elephant_walk");
                mWalkSoundPlaying++;
            }
        }
    }

    protected void PlayRunningSound()
    {
        if (this.GetCharacterType() == CharacterType.CharacterType_Worker && mRunningSound == null && mWalkSoundPlaying < 3)
        {
            if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
            {
                mRunningSound = AudioManager.PlayLoopingSFX("86_camel_run");
                mWalkSoundPlaying++;
            }
            else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
            {
                mRunningSound = AudioManager.PlayLoopingSFX("87_elephant_run");
                mWalkSoundPlaying++;
            }
        }
    }

    /// <summary>
    /// Does nothing when no loop is held, so the counter is decremented only for loops this
    /// character started.
    /// </summary>
    protected void StopWalkingSound()
    {
        if (mWalkingSound != null)
        {
            mWalkSoundPlaying--;
            AudioManager.StopLoopingSFX(mWalkingSound);
            mWalkingSound = null;
        }
    }

    protected void StopRunningSound()
    {
        if (mRunningSound != null)
        {
            mWalkSoundPlaying--;
            AudioManager.StopLoopingSFX(mRunningSound);
            mRunningSound = null;
        }
    }

    public int GetEaterID()
    {
        return mEaterID;
    }

    /// <summary>
    /// Needs a dispatched destination and a path. Takes the next eater slot from the destination
    /// and moves the last two path nodes to that slot.
    /// </summary>
    public void SetEater()
    {
        mEaterID = mDestination.NewEaterDispatched();
        PositionEater();
    }

    /// <summary>
    /// Slot s maps to an offset of (s / 2) × ±30 along mBottomRightVector, positive for even s:
    /// slots 0 and 1 give 0, 2 gives +30, 3 gives -30 and 4 gives +60. The second-to-last node sits
    /// EntryLength grid units up from the building and the last node on the building, both shifted
    /// by that offset.
    /// </summary>
    private void PositionEater()
    {
        int pos = mEaterID / 2;
        int dir = ((mEaterID & 1) == 0) ? 1 : -1;

        float val = pos * dir * 30;
        if (mPath.Count >= 2) mPath[mPath.Count - 2] = new RouteEngine.Location("Eater_A_" + mEaterID, mDestination.Location.Position + Grid.ScaleToScreenSpace(Vector2.up * mDestination.EntryLength) + val * mBottomRightVector.normalized);
        if (mPath.Count >= 1) mPath[mPath.Count - 1] = new RouteEngine.Location("Eater_B_" + mEaterID, mDestination.Location.Position + val * mBottomRightVector.normalized);
    }

    /// <summary>
    /// Mirror of PositionEater for leaving. The first two nodes become the slot on the building,
    /// then the entry point, so the way home starts where the eater stood; the path needs at least
    /// two nodes.
    /// </summary>
    private void PositionEaterQuit()
    {
        int pos = mEaterID / 2;
        int dir = ((mEaterID & 1) == 0) ? 1 : -1;

        float val = pos * dir * 30;
        mPath[0] = new RouteEngine.Location("Eater_B_" + mEaterID, mDestination.Location.Position + val * mBottomRightVector.normalized);
        mPath[1] = new RouteEngine.Location("Eater_A_" + mEaterID, mDestination.Location.Position + Grid.ScaleToScreenSpace(Vector2.up * mDestination.EntryLength) + val * mBottomRightVector.normalized);
    }

    public bool InEaterMode()
    {
        return mEaterID != -1;
    }

    public Building GetDestination()
    {
        return mDestination;
    }

    public RouteEngine.Location GetDestinationLocation()
    {
        return mDestinationLocation;
    }

    public Building GetOrigin()
    {
        return mSource;
    }

    public RouteEngine.Location GetOriginLocation()
    {
        return mOriginLocation;
    }

    /// <summary>
    /// Abandons the current action. It reverts the payload, routes from the last road node passed
    /// back to the sanctuary and switches to going home. UpdateActionSound runs before State is
    /// replaced so a held work-sound slot is returned.
    /// </summary>
    public void CancelAction()
    {
        CancelActionSpecific();
        Payload.Revert();
        Payload = null;

        RouteEngine.Location origin = PrevLocation;
        mPath = CalculatePathToDestination(origin, GetSanctuaryLocation());
        if (State is CharacterStateInAction)
        {
            State.UpdateActionSound();
        }
        mNextControlPoint = 0;
        State = new CharacterStateRunning_Backhome();
        AudioManager.FadeOutAndDestroyLoopingSFX(mLoopingBuildSFX, 0.5f);
        mLoopingBuildSFX = null;
        AdjustDirection();
    }

    /// <summary>
    /// Runs first in both cancel paths, before the payload is reverted.
    /// </summary>
    protected abstract void CancelActionSpecific();

    /// <summary>
    /// Walks back from the node before mNextControlPoint down to index 1 and returns the first node
    /// for which RouteEngine.Contains is true. Otherwise it returns mOriginLocation; index 0 is
    /// never checked.
    /// </summary>
    public RouteEngine.Location PrevLocation
    {
        get
        {
            for (int i = mNextControlPoint - 1; i > 0; --i)
            {
                if (RouteEngine.Contains(mPath[i])) return mPath[i];
            }
            return mOriginLocation;
        }
    }

    /// <summary>
    /// isEnRoute picks where the trip home starts: either the last road node passed, or the
    /// destination with the first two nodes moved to the eater slot. PositionEaterQuit needs the
    /// slot still in mEaterID, and State.CancelEater needs the old state, so both run before those
    /// are cleared or replaced.
    /// </summary>
    public void CancelEaterAction(bool isEnRoute)
    {
        CancelActionSpecific();
        RouteEngine.Location startingLocation = null;
        if (isEnRoute)
        {
            startingLocation = PrevLocation;
            mPath = CalculatePathToDestination(startingLocation, GetSanctuaryLocation());
        }
        else
        {
            startingLocation = mDestination.Location;
            mPath = CalculatePathToDestination(startingLocation, GetSanctuaryLocation());
            PositionEaterQuit();
        }
        State.CancelEater(this);
        mEaterID = -1;
		Payload.Revert();
        Payload = null;
        if (State is CharacterStateInAction) 
		{
			State.UpdateActionSound ();
		}
        mNextControlPoint = 0;
        // A sprucing-up worker keeps its current state; going home is stored in PreviousState
        // instead.
        if (State is WorkerCharacter.CharacterStateSprucing_Up)
        {
            PreviousState = new CharacterStateRunning_Backhome();
        }
        else
        {
            State = new CharacterStateRunning_Backhome();
        }
        AudioManager.FadeOutAndDestroyLoopingSFX(mLoopingBuildSFX, 0.5f);
        mLoopingBuildSFX = null;
        AdjustDirection();
    }

    /// <summary>
    /// After a reroute, skips nodes at exactly the current position. It then compares the direction
    /// to the next node with the direction to the first later node on another grid cell. If they
    /// differ by more than 120 degrees (dot below -0.5), the character jumps ahead to that later
    /// node instead of doubling back.
    /// </summary>
    protected void AdjustDirection()
    {
        RouteEngine.Location p = new RouteEngine.Location ("CurrentPosition", CenterPosition - mOffset);
        while (mNextControlPoint < mPath.Count)
        {
            if (p.Position == mPath [mNextControlPoint].Position)
            {
                mNextControlPoint++;
            }
            else
            {
                break;
            }
        }
        //we need to accomodate next direction to avoid superposition when 3 in a row.
        //We want AT LEAST a game object on the road!
        //we first go a proper direction normal
        int index = mNextControlPoint + 1;
        // If every node matched the current position, there is no next node to adjust toward.
        if (mNextControlPoint >= mPath.Count) return;
        RouteEngine.Location cur = mPath [mNextControlPoint];
        while (index < mPath.Count)
        {
            RouteEngine.Location next = mPath [index];
            if (cur.GridCoord == next.GridCoord)
            {
                index++;
            }
            else
            {
                Vector2 dir = cur.GridCoord - p.GridCoord;
                Vector2 next_dir = next.GridCoord - p.GridCoord;
                float angle = Vector2.Dot(dir.normalized, next_dir.normalized);
                if (angle < -0.5f)
                {
                    mNextControlPoint = index;
                }
                break;
            }
        }
    }

    /// <summary>
    /// Entry point for sending a character. It resets the per-trip fields and the stagger timer and
    /// resolves both buildings, then calls the subclass hook, the action's hooks and finally the
    /// state's Dispatch. An unknown destination is logged and returns before any action hook,
    /// leaving State unchanged, although BeginDispatch has already run.
    /// </summary>
    public void Dispatch(ActionType action, int sourceBuildingID, int destinationBuildingID, int workerID, int workerCount)
    {
        mCurrentDirection = CharacterDirection.Notdefined;
        mActionTime = 0;
        mActionDuration = 0;
        mNextControlPoint = 0;
        Action = action;
        mEaterID = -1;
        mCharacterID = workerID;
        mCharacterCount = workerCount;
        mDelayTimer.resetTime();
        mDelayTimer.startTime();
        mSource = BuildingManager.Instance().GetBuildingByID(sourceBuildingID);
        mDestination = BuildingManager.Instance().GetBuildingByID(destinationBuildingID);
        BeginDispatch();

        if (mDestination == null)
        {
            Debug.LogError("Unknown building ID (" + destinationBuildingID + ") => DispatchCharacter");
            return;
        }

        Action.BeginDispatch(this);
        Action.UpdateActionDuration(this);
        State.Dispatch(this, sourceBuildingID);
    }

    protected virtual void BeginDispatch()
    {

    }

    protected virtual bool CustomDispatchAction(int sourceBuildingID)
    {
        return false;
    }

    /// <summary>
    /// Per-frame driver. The delay timer advances here once per call, before any state reads it.
    /// When the level is complete and the state's LevelCompleted returns true, the collision and
    /// state updates are skipped for this frame.
    /// </summary>
    public void UpdateState()
    {
        mDelayTimer.Update();
        BeginUpdateState();
        if (ObjectiveManager.LevelCompleted && State.LevelCompleted(this))
            return;
        UpdateCollisionBox();
        State.UpdateStateSpecific(this);
    }

    protected virtual void BeginUpdateState()
    {

    }

    public virtual void Restore()
    {
    }

    protected virtual void UpdateCollisionBox()
    {
    }

    protected virtual void DoNearCharacterAction()
    {
    }

    /// <summary>
    /// Returning true holds a running character at the last node instead of ending its path.
    /// </summary>
    protected virtual bool WaitAtDestination(Building destination)
    {
        return false;
    }

    protected void PlayAnim(string animName, bool loop)
    {
        PlayAnim(animName, loop, false);
    }

    protected void PlayAnimRandom(string animName)
    {
        PlayAnim(animName, true, true);
    }

    /// <summary>
    /// Switches to the sprite registered under animName, carrying the center position over and
    /// hiding the old sprite. An unknown name changes nothing but the recorded random flag. Random
    /// requests call the sprite's PlayAnimRandom and ignore loop.
    /// </summary>
    protected void PlayAnim(string animName, bool loop, bool random)
    {
        mRandomAnim = random;
        if (!mAnimationArr.Contains(animName)) 
		{
			return;
		}
        Vector2 centerPos = CenterPosition;
        mSprite.hidden = true;
        if (mSprite != (Sprite)mAnimationArr[animName])
        {
            StopAnimation();
        }
        mSprite = (Sprite)mAnimationArr[animName];
        CenterPosition = centerPos;
        mSprite.hidden = false;
        if (random)
        {
            mSprite.PlayAnimRandom(animName);
        }
        else
        {
            mSprite.PlayAnim(animName, loop);
        }
    }

    protected void StopAnimation()
    {
        if (mSprite != null)
        {
            mSprite.StopAnim();
        }
    }

    /// <summary>
    /// Moves one step toward the next node and picks the walk animation for the facing.
    /// GetDirection returns a unit vector from the node back to the character, so subtracting it
    /// moves forward. The step is mSpeed × variation × smoothDeltaTime, for example 180 × 1 × 0.02
    /// = 3.6 units, and it is zero while timeScale is 0. With no next node the character stays put.
    /// </summary>
    protected void PlayMovementAnimation(bool forceUpdate)
    {
        float mSpeedVariation = GetMovementSpeedVariation ();
        //We compute a new direction
        Vector2 direction = Vector2.zero;
        CharacterDirection newDirection = CharacterDirection.Notdefined;

        if (mNextControlPoint < mPath.Count)
        {
            newDirection = GetDirection(CenterPosition - mOffset, mPath[mNextControlPoint].Position, out direction);
        }

        //We move the character plus adjust it a little to the direction
        CenterPosition = CenterPosition - direction * mSpeed * mSpeedVariation * Time.smoothDeltaTime * (Time.timeScale > 0 ? 1 : 0);

        // The animation restarts only on a change of facing or when forced, so continuous walking
        // does not restart the loop every frame.
        if (newDirection != mCurrentDirection || forceUpdate)
        {
            mCurrentDirection = newDirection;
            string prefix = GetMovementPrefix();
            switch (mCurrentDirection)
            {
                case CharacterDirection.Top_Left:
                    PlayAnim(prefix + "TopLeft", true);
                    break;
                case CharacterDirection.Top_Right:
                    PlayAnim(prefix + "TopRight", true);
                    break;
                case CharacterDirection.Bottom_Right:
                    PlayAnim(prefix + "BottomRight", true);
                    break;
                case CharacterDirection.Bottom_Left:
                    PlayAnim(prefix + "BottomLeft", true);
                    break;
            }
        }
    }

    /// <summary>
    /// Multiplier on mSpeed for each step.
    /// </summary>
    protected abstract float GetMovementSpeedVariation();

    /// <summary>
    /// Prefix joined to the direction name, so a prefix "Walk" with Top_Left plays "WalkTopLeft".
    /// </summary>
    protected abstract string GetMovementPrefix();

    protected static CharacterDirection GetDirection(RouteEngine.Location point1, RouteEngine.Location point2, out Vector2 dir) { return GetDirection(point1.Position, point2.Position, out dir); }

    /// <summary>
    /// Converts both screen points to grid space and classifies grid1 - grid2 by the signs of its
    /// axes; if either axis is exactly zero the result is Notdefined. For example, (1, 1) gives
    /// Top_Left and (-1, 1) gives Top_Right. dir is the normalized screen vector from point2 to
    /// point1.
    /// </summary>
    protected static CharacterDirection GetDirection(Vector2 point1, Vector2 point2, out Vector2 dir)
    {
        Vector2 grid1 = Grid.UnshearCoordinate(point1);
        Vector2 grid2 = Grid.UnshearCoordinate(point2);

        var diff = grid1 - grid2;

        dir = point1 - point2;
        dir.Normalize();

        if (diff.x > 0 && diff.y > 0)
            return CharacterDirection.Top_Left;

        if (diff.x > 0 && diff.y < 0)
            return CharacterDirection.Bottom_Left;

        if (diff.x < 0 && diff.y > 0)
            return CharacterDirection.Top_Right;

        if (diff.x < 0 && diff.y < 0)
            return CharacterDirection.Bottom_Right;

        return CharacterDirection.Notdefined;
    }

    /// <summary>
    /// Shows the splash on the destination, facing the way the character looks toward the
    /// destination's grid cell. Only top-left and bottom-right have separate camel and elephant
    /// clips. The splash is drawn at the destination's Z minus one and hidden again by
    /// SplashAnimComplete.
    /// </summary>
    protected void PlaySplashSprite()
    {
        if (mSplashSprite == null)
        {
            mSplashSprite = SpriteSet.InstanciateAnimatedSprite("Splash");
        }
        mSplashSprite.hidden = false;

        Vector2 moveDirVector;
        Vector2 waterCoord = Grid.Instance().GetScreenCenterPosition(mDestination.gridPosX, mDestination.gridPosY);
        CharacterDirection characterMovingTowards = GetDirection(CenterPosition - mOffset, waterCoord, out moveDirVector);

        mSplashSprite.SetCenterPosition(mDestination.GetCenterPosition());

        switch (characterMovingTowards)
        {
            case CharacterDirection.Top_Left:
                if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
                {
                    mSplashSprite.PlayAnim("CamelSplashTopLeft", true);
                }
                else
                {
                    mSplashSprite.PlayAnim("ElephantSplashTopLeft", true);
                }
                break;
            case CharacterDirection.Top_Right:
                mSplashSprite.PlayAnim("SplashTopRight", true);
                break;
            case CharacterDirection.Bottom_Right:
                if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
                {
                    mSplashSprite.PlayAnim("CamelSplashBottomRight", true);
                }
                else
                {
                    mSplashSprite.PlayAnim("ElephantSplashBottomRight", true);
                }
                break;
            case CharacterDirection.Bottom_Left:
                mSplashSprite.PlayAnim("SplashBottomLeft", true);
                break;
        }
        mSplashSprite.SetZ(mDestination.GetZ() - 1);
        mSplashSprite.SetAnimCompleteDelegate(SplashAnimComplete);
    }
    public void SplashAnimComplete()
    {
        mSplashSprite.StopAnim();
        mSplashSprite.hidden = true;
    }

    /// <summary>
    /// Recomputes mPath after loading, which also rewrites mOriginLocation and
    /// mDestinationLocation.
    /// </summary>
    public void RestorePath(RouteEngine.Location orig, RouteEngine.Location dest)
    {
        mPath = CalculatePathToDestination(orig, dest);
    }

    /// <summary>
    /// Counterpart of PrepareSerialization: puts the sprite back in place and replays the saved
    /// animation, unless it was hidden or no name was recorded.
    /// </summary>
    public void RestoreSerializedValues()
    {
        CenterPosition = mSerializeCenterPos;
        if (mSerializeAnimPlayed != string.Empty && !mSerializeSpriteHidden)
        {
            PlayAnim(mSerializeAnimPlayed, mSerializeIsAnimLooping, mRandomAnim);
        }
    }

    /// <summary>
    /// Copies the current sprite state into the serializable snapshot fields.
    /// </summary>
    public void PrepareSerialization()
    {
        mSerializeAnimPlayed = mSprite.CurrentAnimPlayed;
        mSerializeSpriteHidden = mSprite.hidden;
        mSerializeIsAnimLooping = mSprite.IsLooping;
        mSerializeCenterPos = CenterPosition;
    }

    /// <summary>
    /// First building of type Sanctuary, or null when there is none.
    /// </summary>
    private static Building GetSanctuary()
    {
        List<Building> sanctuaries = BuildingManager.Instance().GetBuildingsOfType("Sanctuary", false);
        if (sanctuaries.Count == 0) return null;
        return sanctuaries[0];
    }

    protected static RouteEngine.Location GetSanctuaryLocation()
    {
        Building sanctuary = GetSanctuary();
        if (sanctuary == null) return null;
        return GetBuildingLocation(sanctuary);
    }
    /// <summary>
    /// Every computed path records its ends in mOriginLocation and mDestinationLocation.
    /// PrevLocation falls back to the origin, and both carry serialization attributes.
    /// </summary>
    protected List<RouteEngine.Location> CalculatePathToDestination(RouteEngine.Location origin, RouteEngine.Location destination)
    {
        mOriginLocation = origin;
        mDestinationLocation = destination;
        return RouteEngine.CalculatePath(origin, destination);
    }
    protected static RouteEngine.Location GetBuildingAvailableLocation(Building building) {
        return building.GetAvailableLocation();
    }

    protected static RouteEngine.Location GetBuildingAvailableLocation(int buildingID) {
        return GetBuildingAvailableLocation(BuildingManager.Instance().GetBuildingByID(buildingID));
    }
        
    protected static RouteEngine.Location GetBuildingLocation(Building building) {
        return building.GetLocation();
    }
    protected static RouteEngine.Location GetBuildingLocation(int buildingID)
    {
        RouteEngine.Location loc = GetBuildingLocation(BuildingManager.Instance().GetBuildingByID(buildingID));
        return loc;
    }

    /// <summary>
    /// Selects the rules for celebration hosts and movement sounds.
    /// </summary>
    public abstract CharacterType GetCharacterType();

    /// <summary>
    /// Must fill mAnimationArr, including "WalkTopLeft", before InitCharacter reads it.
    /// </summary>
    protected abstract void InitSpecific();

    protected abstract void UpdateCharacterSkin();

    /// <summary>
    /// Called when a character starts celebrating, in place or after reaching its celebration spot.
    /// </summary>
    protected abstract void UpdateDance();

    /// <summary>
    /// Called by CharacterStateInAction after the destination building's state has handled
    /// completion.
    /// </summary>
    protected abstract void TimedActionFinished();

    /// <summary>
    /// Called by the base EndOfPathReached before the action's own arrival hook.
    /// </summary>
    protected abstract void FreeCharacter();
}
