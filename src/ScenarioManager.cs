/*
 * Runs a scripted tutorial or story sequence for each loaded level: it reads a text asset of
 * one-line event descriptions into a queue of ScenarioEvent objects, then steps through them from
 * the per-frame Update. Each event waits for its entry trigger, then shows its message and fires
 * the begin, command and unlock callbacks. It ends when its exit trigger arrives through
 * SendTrigger, is satisfied by polling, or comes from Sequence or Wait inside Update. State lives
 * in static fields, so ResetScenario and Load must run on each level load before Update, and
 * listeners have to re-register afterwards. Serialize and Deserialize save the queue position and
 * rewind to the start of the current section.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Static-only holder: the private constructor blocks instances, and every piece of runtime state
/// below is a static field shared by the whole game.
/// </summary>
public class ScenarioManager
{
    private ScenarioManager() { }

    /// <summary>
    /// Conditions that start an event (TriggerIn) or end it (TriggerOut). Game code sends a trigger
    /// instance describing what just happened, and the scripted trigger decides whether it matches
    /// through Validate.
    /// </summary>
    public abstract class ScenarioTrigger
    {
        protected ScenarioTrigger() { }

        /// <summary>
        /// Entry trigger used when a line has no "trigin", so the event starts as soon as the
        /// previous one ends.
        /// </summary>
        public static readonly ScenarioTrigger DefaultIn = new Sequence();
        /// <summary>
        /// Exit trigger used when a line has no "trigout"; ParseAndCreateEvent swaps it for
        /// Sequence when the event has no message.
        /// </summary>
        public static readonly ScenarioTrigger Default = new NextButtonClicked();

        /// <summary>
        /// Base match is by exact runtime type only, so any two instances of a parameterless
        /// trigger match. Subclasses with data call this first, which lets them cast the other
        /// trigger without a null check.
        /// </summary>
        public virtual bool Validate(ScenarioTrigger other)
        {
            if (other == null)
            {
                return false;
            }

            return this.GetType() == other.GetType();
        }

        /// <summary>
        /// Polled check for conditions that can already hold without a trigger being sent; Update
        /// checks it for entry and SendTrigger checks it for exit. The base says no.
        /// </summary>
        public virtual bool IsSatisfied
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Marker for "advance immediately": as an exit it makes Update move on in the first frame
        /// after the event begins, and as an entry it lets SkipScenario run through several events
        /// in one call.
        /// </summary>
        public class Sequence : ScenarioTrigger
        {
            public Sequence() { }
        }

        public class NextButtonClicked : ScenarioTrigger
        {
            public NextButtonClicked() { }
        }

        public class TooltipAppeared : ScenarioTrigger
        {
            public TooltipAppeared() { }
        }

        public class RentClicked : ScenarioTrigger
        {
            public RentClicked() { }
        }

        public class PlayClicked : ScenarioTrigger
        {
            public PlayClicked() { }
        }

        public class MenuClicked : ScenarioTrigger
        {
            public MenuClicked(Button button)
            {
                ButtonID = button.UID;
            }

            public MenuClicked(int id)
            {
                ButtonID = id;
            }

            public int ButtonID { get; private set; }

            /// <summary>
            /// Matches only a MenuClicked with the same ButtonID; after the base type check the
            /// cast cannot yield null.
            /// </summary>
            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                MenuClicked o = other as MenuClicked;
                return ButtonID == o.ButtonID;
            }
        }

        /// <summary>
        /// Matches a MenuClicked that was sent, not another MenuRangeClicked, so it skips the base
        /// type check. Min and Max are inclusive: a range of 3..7 accepts button 3 and button 7.
        /// </summary>
        public class MenuRangeClicked : ScenarioTrigger
        {
            public MenuRangeClicked(Button button)
            {
                ButtonID = button.UID;
            }

            public MenuRangeClicked(int min, int max)
            {
                Min = min;
                Max = max;
            }

            public int ButtonID { get; private set; }
            public int Min { get; private set; }
            public int Max { get; private set; }

            public override bool Validate(ScenarioTrigger other)
            {
                MenuClicked o = other as MenuClicked;
                if (o == null)
                {
                    return false;
                }

                return o.ButtonID >= Min && o.ButtonID <= Max;
            }
        }

        /// <summary>
        /// Compares the generic building type string with ordinary case-sensitive string equality.
        /// The scripted version keeps the token's case from the scenario file.
        /// </summary>
        public class BuildingClicked : ScenarioTrigger
        {
            public BuildingClicked(Building building)
            {
                this.StringType = building.GetBuildingInfo().GenericBuildingType;
            }

            public BuildingClicked(string type)
            {
                this.StringType = type;
            }

            private string StringType;

            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                BuildingClicked o = other as BuildingClicked;
                return StringType == o.StringType;
            }
        }

        public class CharacterActionDone : ScenarioTrigger
        {
            public CharacterActionDone(Character character)
            {
                this.Character = character.GetCharacterType();
            }

            /// <summary>
            /// The id is lowercased before the switch, so "Worker" and "WORKER" both work. An
            /// unknown id is only logged, and Character keeps the enum's default value.
            /// </summary>
            public CharacterActionDone(string id)
            {
                switch (id.ToLower())
                {
                    case "worker": this.Character = CharacterType.CharacterType_Worker; break;
                    case "priest": this.Character = CharacterType.CharacterType_Priest; break;
                    case "thief": this.Character = CharacterType.CharacterType_Thief; break;
                    default: Debug.LogError("Unknown character: " + id); break;
                }
            }

            public CharacterType Character { get; private set; }

            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                CharacterActionDone o = other as CharacterActionDone;
                return this.Character == o.Character;
            }
        }

        /// <summary>
        /// Only the building's generic type is matched; the state argument of the first constructor
        /// is not stored.
        /// </summary>
        public class BuildingActionDone : ScenarioTrigger
        {
            public BuildingActionDone(Building building, Building.BuildingStateType state)
            {
                this.StringType = building.GetBuildingInfo().GenericBuildingType;
            }

            public BuildingActionDone(string type)
            {
                this.StringType = type;
            }

            private string StringType;

            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                BuildingActionDone o = other as BuildingActionDone;
                return StringType == o.StringType;
            }
        }

        public class BuildingExists : ScenarioTrigger
        {
            public BuildingExists(Building building)
            {
                this.StringType = building.GetBuildingInfo().GenericBuildingType;
            }

            public BuildingExists(string type)
            {
                this.StringType = type;
            }

            private string StringType;

            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                BuildingExists o = other as BuildingExists;
                return StringType == o.StringType;
            }

            /// <summary>
            /// Counts buildings of this type through BuildingManager. When one exists it also stops
            /// the level timer, so each poll that succeeds has that side effect, not just the
            /// first.
            /// </summary>
            public override bool IsSatisfied
            {
                get
                {
                    if (BuildingManager.Instance().GetBuildingsOfType(StringType, false).Count > 0)
                    {
                        ResourceManager.Instance().StopLevelTimer();
                        return true;
                    }
                    return false;
                }
            }
        }

        public class ObstacleRemoved : ScenarioTrigger
        {
            public ObstacleRemoved(string type)
            {
                ObstacleType = type;
            }

            public string ObstacleType { get; private set; }

            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                ObstacleRemoved o = other as ObstacleRemoved;
                return ObstacleType == o.ObstacleType;
            }
        }

        /// <summary>
        /// Exit trigger timed by Update with the shared waitTimer; Seconds is compared against the
        /// timer's elapsed value. Nothing is matched against it through Validate beyond the base
        /// type check.
        /// </summary>
        public class Wait : ScenarioTrigger
        {
            public Wait(float seconds)
            {
                Seconds = seconds;
            }

            public float Seconds { get; private set; }
        }

        public class LevelClicked : ScenarioTrigger
        {
            public LevelClicked(int id)
            {
                LevelId = id;
            }

            public float LevelId { get; private set; }

            public override bool Validate(ScenarioTrigger other)
            {
                if (!base.Validate(other))
                {
                    return false;
                }

                LevelClicked o = other as LevelClicked;
                return LevelId == o.LevelId;
            }
        }
    }

    /// <summary>
    /// What an event unlocks. It is passed as-is to every listener registered through RegisterLock,
    /// both when the event begins and, as UnlockAll, when the queue runs out.
    /// </summary>
    public abstract class ScenarioUnlocked
    {
        protected ScenarioUnlocked() { }

        /// <summary>
        /// Used when a line has no "lock" or "animlock", so the event unlocks nothing.
        /// </summary>
        public static readonly ScenarioUnlocked Default = new None();
        /// <summary>
        /// Shared instance broadcast by Update once every event has been consumed.
        /// </summary>
        public static readonly ScenarioUnlocked UnlockAll = new Everything();

        public class None : ScenarioUnlocked
        {
            public None() { }
        }

        public class Everything : ScenarioUnlocked
        {
            public Everything() { }
        }

        public class Menu : ScenarioUnlocked
        {
            public Menu(int uid)
            {
                UID = uid;
            }

            public int UID { get; private set; }
        }

        public class MenuRange : ScenarioUnlocked
        {
            public MenuRange(int min, int max)
            {
                Min = min;
                Max = max;
            }

            public int Min { get; private set; }
            public int Max { get; private set; }
        }

        public class Building : ScenarioUnlocked
        {
            public Building(string typeName)
            {
                TypeName = typeName;
            }

            public string TypeName { get; private set; }
        }

        public class Other : ScenarioUnlocked
        {
            public Other(string param)
            {
                Param = param;
            }

            public string Param { get; private set; }
        }

        public class Level : ScenarioUnlocked
        {
            public Level(int id)
            {
                LevelId = id;
            }

            public int LevelId { get; private set; }
        }
    }

    /// <summary>
    /// Action an event hands to the command listeners when it begins. OnCommand reads the Simple
    /// actions "startsection" and "endsection" itself; the meaning of other actions depends on
    /// whoever subscribes.
    /// </summary>
    public abstract class ScenarioCommand
    {
        protected ScenarioCommand() { }

        public static readonly ScenarioCommand Default = new None();

        public class None : ScenarioCommand
        {
            public None() { }
        }

        public class Simple : ScenarioCommand
        {
            public Simple(string action)
            {
                Action = action;
            }

            public string Action { get; private set; }
        }

        public class DisplayTooltip : ScenarioCommand
        {
            public DisplayTooltip(int id, int submenu)
            {
                ID = id;
                SubMenu = submenu;
            }

            /// <summary>
            /// SubMenu -1 marks that no submenu was given; ParseTooltip always uses this overload.
            /// </summary>
            public DisplayTooltip(int id)
            {
                ID = id;
                SubMenu = -1;
            }

            public int ID { get; private set; }
            public int SubMenu { get; private set; }
        }

        public class HideTooltip : ScenarioCommand
        {
            public HideTooltip() { }
        }
    }

    /// <summary>
    /// What the tutorial animation points at. The subtypes carry only identifiers, and the display
    /// code decides how to find the matching object.
    /// </summary>
    public abstract class ScenarioAnimationTarget
    {
        protected ScenarioAnimationTarget() { }

        public static readonly ScenarioAnimationTarget Default = new None();

        public class None : ScenarioAnimationTarget
        {
            public None() { }
        }

        public class Button : ScenarioAnimationTarget
        {
            public Button(int id, int submenu)
            {
                ID = id;
                SubMenu = submenu;
            }

            /// <summary>
            /// SubMenu -1 means no submenu; CreateAnimTarget always uses this overload.
            /// </summary>
            public Button(int id)
            {
                ID = id;
                SubMenu = -1;
            }

            public int ID { get; private set; }
            public int SubMenu { get; private set; }
        }

        public class ButtonRange : ScenarioAnimationTarget
        {
            public ButtonRange(int min, int max)
            {
                Min = min;
                Max = max;
            }

            public int Min { get; private set; }
            public int Max { get; private set; }
        }

        public class Building : ScenarioAnimationTarget
        {
            public Building(BuildingInfo type)
            {
                this.StringType = type.GenericBuildingType;
            }

            public Building(string type)
            {
                this.StringType = type;
            }

            /// <summary>
            /// "all" is a wildcard that matches every building; any other value must equal the
            /// generic type exactly, including case.
            /// </summary>
            public bool Match(BuildingInfo other)
            {
                if(StringType == "all")
                {
                    return true;
                }
                
                return StringType == other.GenericBuildingType;
            }

            private string StringType;
        }

        public class HUD : ScenarioAnimationTarget
        {
            /// <summary>
            /// Lowercased here, so consumers can compare against lowercase names whatever case the
            /// scenario file used.
            /// </summary>
            public HUD(string target)
            {
                Target = target.ToLower();
            }

            public string Target { get; private set; }
        }

        public class Level : ScenarioAnimationTarget
        {
            public Level(string target)
            {
                Target = target.ToLower();
            }

            public string Target { get; private set; }
        }

        public class Misc : ScenarioAnimationTarget
        {
            public Misc(string target)
            {
                Target = target.ToLower();
            }

            public string Target { get; private set; }
        }
    }

    /// <summary>
    /// One parsed scenario line, immutable after construction. The Update loop reads TriggerIn
    /// before the event begins and TriggerOut while it runs.
    /// </summary>
    public class ScenarioEvent
    {
        public ScenarioEvent(ScenarioCommand command, TutorialAnimationType animType, ScenarioAnimationTarget target, 
            DialogCharacter character, string message, ScenarioTrigger triggerIn, ScenarioTrigger triggerOut, ScenarioUnlocked unlocked)
        {
            Command = command;
            AnimType = animType;
            Target = target;
            Character = character;
            Message = message;
            TriggerIn = triggerIn;
            TriggerOut = triggerOut;
            Unlocked = unlocked;
        }

        public ScenarioCommand Command { get; private set; }
        public TutorialAnimationType AnimType { get; private set; }
        public ScenarioAnimationTarget Target { get; private set; }
        public DialogCharacter Character { get; private set; }
        public string Message { get; private set; }

        public ScenarioTrigger TriggerIn { get; private set; }
        public ScenarioTrigger TriggerOut { get; private set; }
        public ScenarioUnlocked Unlocked { get; private set; }
    }

    #region Startup
    /// <summary>
    /// Maps keywords that follow the message token to their parsers. Keys are lowercase because
    /// ParseAndCreateEvent lowercases each keyword before the lookup.
    /// </summary>
    private static readonly Dictionary<string, ParseCommandDelegate> parseCommands = new Dictionary<string, ParseCommandDelegate> {
        { "command", ParseCommand },
        { "animlock", ParseAnimLock },
        { "trigout", ParseTrigOut },
        { "anim", ParseAnim },
        { "tooltip", ParseTooltip },
        { "character", ParseCharacter },
        { "lock", ParseLock },
        { "trigin", ParseTrigIn }
    };

    /// <summary>
    /// Events still ahead. The head is the current event; it leaves the queue only when it
    /// finishes, through SetNextEvent or SkipScenario.
    /// </summary>
    private static Queue<ScenarioEvent> scenarioEvents = new Queue<ScenarioEvent>();

    public static bool ScenarioActivated { get; private set; }
    /// <summary>
    /// Set between "startsection" and "endsection" commands; while it is set, each finished event
    /// raises sectionLength.
    /// </summary>
    private static bool inSection = false;
    /// <summary>
    /// Number of events finished since the current section started. Serialize saves it so
    /// Deserialize can rewind to the section start.
    /// </summary>
    private static int sectionLength = 0;

    private static ScenarioDisplay display = null;
    /// <summary>
    /// True when the head event has not begun yet. Update then tests TriggerIn instead of
    /// TriggerOut, and the begin callbacks fire once when it flips to false.
    /// </summary>
    private static bool newEvent = false;
    private static Timer waitTimer;
    /// <summary>
    /// Most recent trigger sent through SendTrigger. It survives one Update so that the trigger
    /// ending one event can also open the next. Update clears it while an event runs or when an
    /// entry check fails.
    /// </summary>
    private static ScenarioTrigger lastTrigger = null;
    private static bool isSkipping = false;

    public static bool IsSkipping
    {
        get
        {
            return isSkipping;
        }
    }

    /// <summary>
    /// Found by GameObject name on first use and cached; the cache is not cleared here on level
    /// load.
    /// </summary>
    private static ScenarioDisplay DisplayBox
    {
        get
        {
            if (display == null)
            {
                display = GameObject.Find("ScenarioDisplay").GetComponent<ScenarioDisplay>();
            }
            return display;
        }
    }

    /// <summary>
    /// Reads the cached field rather than DisplayBox, so it reports false without searching the
    /// scene if the display was never used.
    /// </summary>
    public static bool ScenarioDisplayed
    {
        get
        {
            return display != null && display.IsVisible();
        }
    }

    public static bool ScenarioCanContinue
    {
        get
        {
            return display != null && display.CanClickToContinue();
        }
    }
    #endregion

    /// <summary>
    /// Resets before loading so that callbacks and section state from the previous level never
    /// reach the new one. When scenarios are disabled the queue is left untouched, but
    /// ScenarioActivated stays false, so Update does nothing.
    /// </summary>
    public static void OnLevelWasLoaded(int level)
    {
        ResetScenario();

        if (!ConfigSwitcher.IsScenarioDisabled)
        {
            Load(level);
        }
    }

    /// <summary>
    /// Loads "Scenarios/&lt;level&gt;" and turns each non-blank line into one event. If the asset
    /// is missing, the queue is left empty and the scenario is not activated.
    /// </summary>
    public static void Load(int level)
    {
        scenarioEvents.Clear();
        isSkipping = false;
        newEvent = true;

        TextAsset scenario = AssetLoader.Load<TextAsset>("Scenarios/" + level);
        if (scenario == null)
        {
            return;
        }

        StringReader reader = new StringReader(scenario.text);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            line = line.Trim();
            if (string.IsNullOrEmpty(line)) { continue; }
            // A line that throws while parsing (bad number, unknown character or keyword, too few
            // tokens) is logged and dropped. The remaining lines still load, so one bad line
            // shortens the script instead of aborting it.
            try
            {
                scenarioEvents.Enqueue(ParseAndCreateEvent(line));
            }
            catch (System.Exception ex)
            {
                Debug.LogError(line + "\n" + ex);
            }
        }

        ActivateScenario();
    }

    #region Event Handlers
    private static ScenarioEventDelegate beginEventCallback = null;
    public delegate void ScenarioEventDelegate(ScenarioEvent message);
    private static ScenarioEventDelegate endEventCallback = null;
    public delegate void ScenarioCommandDelegate(ScenarioCommand command);
    private static ScenarioCommandDelegate commandCallback = null;
    public delegate void ScenarioUnlockDelegate(ScenarioUnlocked unlock);
    private static ScenarioUnlockDelegate unlockCallback = null;

    /// <summary>
    /// Drops every subscriber, including those of other systems, so listeners must register again
    /// after each call. OnCommand is re-added so that section tracking always keeps working.
    /// </summary>
    public static void ResetScenario()
    {
        beginEventCallback = null;
        endEventCallback = null;
        commandCallback = null;
        unlockCallback = null;
        commandCallback += OnCommand;
        lastTrigger = null;
        ScenarioActivated = false;
        inSection = false;
        sectionLength = 0;
    }

    /// <summary>
    /// Keeps section bookkeeping. Example: events A (startsection), B, C (endsection). A begins,
    /// inSection is set, and A's end makes sectionLength 1. B's end makes it 2, then C's begin
    /// clears it to 0.
    /// </summary>
    public static void OnCommand(ScenarioCommand command)
    {
        if (command is ScenarioCommand.Simple)
        {
            string s = (command as ScenarioCommand.Simple).Action;
            if (s == "startsection")
            {
                inSection = true;
            }
            else if (s == "endsection")
            {
                inSection = false;
                sectionLength = 0;
            }
        }
    }

    /// <summary>
    /// Finishes the current event and every following event whose TriggerIn is Sequence, firing the
    /// same callbacks Update would but showing no dialog. It stops at the first event that needs a
    /// real entry trigger.
    /// </summary>
    public static void SkipScenario()
    {
        isSkipping = true;
        while (scenarioEvents.Count > 0)
        {
            ScenarioEvent scenarioEvent = scenarioEvents.Peek();
            if (inSection)
            {
                sectionLength++;
            }

            // Begin callbacks fire only if Update has not already begun this event, so no listener
            // sees a begin twice.
            if (newEvent)
            {
                if (beginEventCallback != null)
                {
                    beginEventCallback(scenarioEvent);
                }

                if (commandCallback != null)
                {
                    commandCallback(scenarioEvent.Command);
                }

                if (unlockCallback != null)
                {
                    unlockCallback(scenarioEvent.Unlocked);
                }
            }

            scenarioEvents.Dequeue();
            if (endEventCallback != null)
            {
                endEventCallback(scenarioEvent);
            }
            newEvent = true;

            if (scenarioEvents.Count == 0)
            {
                break;
            }

            ScenarioEvent peek = scenarioEvents.Peek();
            if (!(peek.TriggerIn is ScenarioTrigger.Sequence))
            {
                break;
            }
        }
    }

    #endregion

    /// <summary>
    /// Scenario config is checked again here, and the wait timer is replaced so no elapsed time
    /// carries over from an earlier level.
    /// </summary>
    public static void ActivateScenario()
    {
        ScenarioActivated = !ConfigSwitcher.IsScenarioDisabled;
        waitTimer = new Timer();
    }

    public static void RegisterBeginEvent(ScenarioEventDelegate callback)
    {
        beginEventCallback += callback;
    }

    public static void UnregisterBeginEvent(ScenarioEventDelegate callback)
    {
        beginEventCallback -= callback;
    }

    public static void RegisterEndEvent(ScenarioEventDelegate callback)
    {
        endEventCallback += callback;
    }

    public static void UnregisterEndEvent(ScenarioEventDelegate callback)
    {
        endEventCallback -= callback;
    }

    public static void RegisterCommand(ScenarioCommandDelegate callback)
    {
        commandCallback += callback;
    }

    public static void UnregisterCommand(ScenarioCommandDelegate callback)
    {
        commandCallback -= callback;
    }

    public static void RegisterLock(ScenarioUnlockDelegate callback)
    {
        unlockCallback += callback;
    }

    public static void UnregisterLock(ScenarioUnlockDelegate callback)
    {
        unlockCallback -= callback;
    }

    /// <summary>
    /// Called once per frame. Nothing happens until a level or the world map reports loaded. It
    /// then either tries to begin the head event or watches its time- and sequence-based exit.
    /// </summary>
    public static void Update()
    {
        if (!ScenarioActivated)
        {
            return;
        }
        
        if (!LevelLoader.IsLoaded && !WorldMapGUI.IsLoaded)
        {
            return;
        }

        // Queue exhausted: unlock everything once and deactivate, so later frames return early.
        if (scenarioEvents.Count == 0)
        {
            if (unlockCallback != null)
            {
                unlockCallback(ScenarioUnlocked.UnlockAll);
            }
            ScenarioActivated = false;
            DisplayBox.CloseDialog();
            return;
        }

        ScenarioEvent scenarioEvent = scenarioEvents.Peek();

        if (newEvent)
        {
            // The event starts when TriggerIn is Sequence, when it matches the trigger sent since
            // the last frame, or when its polled condition holds. Otherwise the stored trigger is
            // discarded, the dialog closes, and the check runs again next frame.
            if (!(scenarioEvent.TriggerIn is ScenarioTrigger.Sequence) &&
                !scenarioEvent.TriggerIn.Validate(lastTrigger) &&
                !scenarioEvent.TriggerIn.IsSatisfied)
            {
                lastTrigger = null;
                DisplayBox.CloseDialog();
                return;
            }

            newEvent = false;

            if (beginEventCallback != null)
            {
                beginEventCallback(scenarioEvent);
            }

            if (commandCallback != null)
            {
                commandCallback(scenarioEvent.Command);
            }

            if (unlockCallback != null)
            {
                unlockCallback(scenarioEvent.Unlocked);
            }

            if (!string.IsNullOrEmpty(scenarioEvent.Message))
            {
                // Only a NextButtonClicked exit lets the player click the dialog away; the
                // character portrait is never shown in this path.
                bool autoClose = scenarioEvent.TriggerOut is ScenarioTrigger.NextButtonClicked;
                bool displayCharacter = false;

                DisplayBox.SetText(scenarioEvent.Character, scenarioEvent.Message, autoClose, displayCharacter);
            }
            else
            {
                DisplayBox.CloseDialog();
            }

            if (scenarioEvent.TriggerOut is ScenarioTrigger.Wait)
            {
                // Restarted only when a Wait event begins, so the countdown measures time from the
                // start of this event.
                waitTimer.resetTime();
                waitTimer.startTime();
            }
        }
        else
        {
            // Triggers sent while this event runs only matter in the same SendTrigger call, so the
            // stored one is cleared each frame.
            lastTrigger = null;

            if (scenarioEvent.TriggerOut is ScenarioTrigger.Sequence)
            {
                SetNextEvent();
            }

            if (scenarioEvent.TriggerOut is ScenarioTrigger.Wait)
            {
                waitTimer.Update();
                ScenarioTrigger.Wait wait = scenarioEvent.TriggerOut as ScenarioTrigger.Wait;
                // Strict comparison: a Wait of 2 seconds advances on the first frame where more
                // than 2 seconds have passed.
                if (waitTimer.getTime() > wait.Seconds)
                {
                    SetNextEvent();
                }
            }
        }
    }

    /// <summary>
    /// Entry point for game code to report what the player did. The trigger is stored for the next
    /// event's entry check in Update, and it ends the head event at once if TriggerOut matches it
    /// or its polled condition holds.
    /// </summary>
    public static void SendTrigger(ScenarioTrigger trigger)
    {
        if (scenarioEvents.Count == 0 || !ScenarioActivated)
        {
            return;
        }

        lastTrigger = trigger;

        ScenarioEvent scenarioEvent = scenarioEvents.Peek();
        if (scenarioEvent.TriggerOut.Validate(trigger) || scenarioEvent.TriggerOut.IsSatisfied)
        {
            SetNextEvent();
        }
    }

    /// <summary>
    /// Saves the text "&lt;events left&gt;:::&lt;activated&gt;:::&lt;sectionLength&gt;", for
    /// example "5:::True:::2". Only the position is saved; the events themselves are rebuilt by
    /// Load.
    /// </summary>
    public static void Serialize()
    {
        string serialString = string.Empty;

        serialString += scenarioEvents.Count.ToString() + ":::";
        serialString += ScenarioActivated.ToString() + ":::";
        serialString += sectionLength.ToString();

        SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateScenarios = serialString;

        Debug.Log("Scenario Saved");
    }

    /// <summary>
    /// Must run after Load has refilled the queue. It drops events from the front until queue
    /// length plus section length remain, so play resumes at the start of the section that was in
    /// progress. Example: events A, B, C with A starting a section; a save during B holds 2 left
    /// and length 1, so 3 are kept and A replays. The activated flag is not read back, and the
    /// local sectionLength hides the static field, which is not restored.
    /// </summary>
    public static void Deserialize()
    {
        string serialString = SaveGameGlobals.Instance.CurrentProfile.Gameplay.GameStateScenarios;
        string[] tokens = serialString.Split(new string[] { ":::" }, System.StringSplitOptions.None);

        int queueLength = (int)TypeConverter.ConvertType(tokens[0], typeof(int));
        int sectionLength = (int)TypeConverter.ConvertType(tokens[2], typeof(int));

        while (scenarioEvents.Count != queueLength + sectionLength)
        {
            scenarioEvents.Dequeue();
        }
    }

    /// <summary>
    /// Ends the head event: it leaves the queue, counts toward the open section, and the end
    /// callbacks get it. Setting newEvent makes the next Update test the following event's entry
    /// trigger.
    /// </summary>
    private static void SetNextEvent()
    {
        ScenarioEvent scenarioEvent = scenarioEvents.Dequeue();
        if (inSection)
        {
            sectionLength++;
        }

        if (endEventCallback != null)
        {
            endEventCallback(scenarioEvent);
        }

        newEvent = true;
    }

    /// <summary>
    /// Shared signature for every keyword parser. Each reads its own arguments by advancing
    /// curToken and overwrites only the event fields it handles; the other ref parameters exist so
    /// one dictionary can hold all of them.
    /// </summary>
    private delegate void ParseCommandDelegate(string[] tokens, ref int curToken, ref ScenarioCommand command,
        ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character,
        ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked);

    /// <summary>
    /// Line format: a single message token (whitespace splits, so the message itself cannot contain
    /// spaces), then keyword groups in any order. Example: "intro_text trigout button 12 lock
    /// building house" gives message "intro_text", a MenuClicked(12) exit and a Building("house")
    /// unlock. A repeated keyword overwrites the earlier value.
    /// </summary>
    private static ScenarioEvent ParseAndCreateEvent(string line)
    {
        string[] tokens = line.Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
        int curToken = 0;

        ScenarioCommand command = ScenarioCommand.Default;
        TutorialAnimationType animType = TutorialAnimationType.none;
        ScenarioAnimationTarget target = ScenarioAnimationTarget.Default;
        DialogCharacter character = DialogCharacter.Character1;
        ScenarioTrigger triggerIn = ScenarioTrigger.DefaultIn;
        ScenarioTrigger triggerOut = ScenarioTrigger.Default;
        ScenarioUnlocked unlocked = ScenarioUnlocked.Default;

        string message = ParseMessage(tokens, ref curToken, ref character);

        while(curToken < tokens.Length)
        {
            string token = tokens[curToken++].ToLower();
            // An unknown keyword is logged, and the dictionary lookup that follows then throws, so
            // Load drops the whole line.
            if(!parseCommands.ContainsKey(token))
            {
                Debug.LogError("Unrecognized token: " + token);
            }
            parseCommands[token](tokens, ref curToken, ref command, ref animType, ref target, ref character, ref triggerIn, ref triggerOut, ref unlocked);
        }

        // An event with no message has no Next button to click, so it advances on its own instead
        // of waiting forever.
        if(message.Length == 0 && triggerOut is ScenarioTrigger.NextButtonClicked)
        {
            triggerOut = new ScenarioTrigger.Sequence();
        }

        ScenarioEvent scenarioEvent = new ScenarioEvent(command, animType, target, character, message, triggerIn, triggerOut, unlocked);
        return scenarioEvent;
    }

    #region Parse Methods
    /// <summary>
    /// "nil" as the first token means no dialog: empty message and no character. The check is
    /// case-sensitive, unlike the keywords.
    /// </summary>
    private static string ParseMessage(string[] tokens, ref int curToken, ref DialogCharacter character)
    {
        string message = tokens[curToken++];
        if(message == "nil")
        {
            character = DialogCharacter.None;
            return string.Empty;
        }

        return message;
    }

    private static void ParseCommand(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        command = new ScenarioCommand.Simple(tokens[curToken++].ToLower());
    }

    /// <summary>
    /// Sets animation target, exit trigger and unlock from one category and value, for example
    /// "animlock arrow button 5". For "buttonrange" each of the three creators reads the second
    /// bound itself, so curToken is stepped back after the first two. "animlock arrow buttonrange 3
    /// 7" then uses all three creators on 3..7 and leaves curToken after "7".
    /// </summary>
    private static void ParseAnimLock(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        animType = ParseAnimType(tokens[curToken++].ToLower());

        string category = tokens[curToken++].ToLower();
        string param = tokens[curToken++];
        target = CreateAnimTarget(category, param, tokens, ref curToken);
        if(category == "buttonrange")
        {
            curToken--;
        }

        triggerOut = CreateTrigger(category, param, tokens, ref curToken);
        if(category == "buttonrange")
        {
            curToken--;
        }

        unlocked = CreateUnlock(category, param, tokens, ref curToken);
    }

    private static void ParseTrigIn(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        triggerIn = ParseTrigger(tokens, ref curToken);
    }

    private static void ParseTrigOut(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        triggerOut = ParseTrigger(tokens, ref curToken);
    }

    private static void ParseAnim(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        animType = ParseAnimType(tokens[curToken++].ToLower());
        target = ParseAnimTarget(tokens, ref curToken);
    }

    /// <summary>
    /// Format "tooltip &lt;word&gt; &lt;id&gt;": the word only matters when it is "nil", which
    /// hides the tooltip and reads no id. Any other word is skipped and the next token is parsed as
    /// the tooltip id.
    /// </summary>
    private static void ParseTooltip(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        string param = tokens[curToken++].ToLower();
        if(param == "nil")
        {
            command = new ScenarioCommand.HideTooltip();
            return;
        }
        string id = tokens[curToken++];

        command = new ScenarioCommand.DisplayTooltip(int.Parse(id));
    }

    /// <summary>
    /// Enum.Parse is case-sensitive and throws on unknown names, which drops the line in Load.
    /// </summary>
    private static void ParseCharacter(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        character = (DialogCharacter)System.Enum.Parse(typeof(DialogCharacter), tokens[curToken++]);
    }

    /// <summary>
    /// Passes an empty param so that CreateUnlock reads its value from the tokens itself, for
    /// example "lock button 4".
    /// </summary>
    private static void ParseLock(string[] tokens, ref int curToken, ref ScenarioCommand command, ref TutorialAnimationType animType, ref ScenarioAnimationTarget target, ref DialogCharacter character, ref ScenarioTrigger triggerIn, ref ScenarioTrigger triggerOut, ref ScenarioUnlocked unlocked)
    {
        string category = tokens[curToken++].ToLower();
        unlocked = CreateUnlock(category, string.Empty, tokens, ref curToken);
    }

    /// <summary>
    /// Category case does not matter here, because CreateTrigger lowercases it.
    /// </summary>
    private static ScenarioTrigger ParseTrigger(string[] tokens, ref int curToken)
    {
        string category = tokens[curToken++];
        return CreateTrigger(category, string.Empty, tokens, ref curToken);
    }
    #endregion

    #region Create Methods
    /// <summary>
    /// When param is empty the value is read from the tokens, which is how "trigin"/"trigout" work;
    /// ParseAnimLock passes it in instead. Building-type values keep their case, while the rest are
    /// lowercased. An unknown category or "other" value is logged and yields null.
    /// </summary>
    private static ScenarioTrigger CreateTrigger(string trigger, string param, string[] tokens, ref int curToken)
    {
        switch (trigger.ToLower())
        {
            case "sequence": return new ScenarioTrigger.Sequence();
            case "nextbuttonclicked": return new ScenarioTrigger.NextButtonClicked();
            case "tooltipappeared": return new ScenarioTrigger.TooltipAppeared();
            case "other": 
                if (param.Length == 0)
                {
                    param = tokens[curToken++].ToLower();
                }
                if (param == "rent") return new ScenarioTrigger.RentClicked();
                if (param == "play") return new ScenarioTrigger.PlayClicked();
                Debug.LogError("Unknown other trigger: " + param);
                return null;
            case "button": 
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioTrigger.MenuClicked(int.Parse(param));
            case "buttonrange":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                string param2 = tokens[curToken++].ToLower();
                return new ScenarioTrigger.MenuRangeClicked(int.Parse(param), int.Parse(param2));
            case "building": 
                if (param.Length == 0) { param = tokens[curToken++]; }
                return new ScenarioTrigger.BuildingClicked(param);
            case "character":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioTrigger.CharacterActionDone(param);
            case "buildingactiondone":
                if (param.Length == 0) { param = tokens[curToken++]; }
                return new ScenarioTrigger.BuildingActionDone(param);
            case "buildingexists":
                if (param.Length == 0) { param = tokens[curToken++]; }
                return new ScenarioTrigger.BuildingExists(param);
            case "obstacleremoved":
                if (param.Length == 0) { param = tokens[curToken++]; }
                return new ScenarioTrigger.ObstacleRemoved(param);
            case "wait":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                // The invariant culture makes "1.5" parse as one and a half seconds under any
                // system locale.
                return new ScenarioTrigger.Wait(float.Parse(param, System.Globalization.CultureInfo.InvariantCulture));
            case "level":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioTrigger.LevelClicked(int.Parse(param));
            default:
                Debug.LogError("Unknown Trigger: " + trigger);
                return null;
        }
    }

    /// <summary>
    /// Maps scenario-file names to animation types; several names differ from the enum member they
    /// choose. An unknown name is logged and falls back to none, so the line still loads.
    /// </summary>
    private static TutorialAnimationType ParseAnimType(string type)
    {
        switch (type)
        {
            case "camel": return TutorialAnimationType.camel;
            case "elephant": return TutorialAnimationType.elephant;
            case "arrow_click": return TutorialAnimationType.arrow_down_click;
            case "arrow": return TutorialAnimationType.arrow_on_top_down;
            case "arrow_under_gui": return TutorialAnimationType.arrow_down;
            case "arrow_right": return TutorialAnimationType.arrow_on_top_right;
            case "destroy": return TutorialAnimationType.destroy;
            case "joy": return TutorialAnimationType.joy;
            case "gold": return TutorialAnimationType.gold;
            case "finger": return TutorialAnimationType.click_and_hold;
            case "thief": return TutorialAnimationType.thief;
            case "thief_freeze": return TutorialAnimationType.thief_freeze;
            case "thief_shake": return TutorialAnimationType.thief_shake;
            default:
                Debug.LogError("Unknown AnimType: " + type);
                return TutorialAnimationType.none;
        }
    }

    /// <summary>
    /// Used by "anim": reads category and first value, for example "anim arrow hud gold"; a
    /// "buttonrange" target reads its second bound inside CreateAnimTarget.
    /// </summary>
    private static ScenarioAnimationTarget ParseAnimTarget(string[] tokens, ref int curToken)
    {
        string category = tokens[curToken++].ToLower();
        string param = tokens[curToken++];

        return CreateAnimTarget(category, param, tokens, ref curToken);
    }

    /// <summary>
    /// The category is expected lowercase; callers lowercase it. Unknown categories are logged and
    /// give a null target rather than an exception.
    /// </summary>
    private static ScenarioAnimationTarget CreateAnimTarget(string category, string param, string[] tokens, ref int curToken)
    {
        switch (category)
        {
            case "button": return new ScenarioAnimationTarget.Button(int.Parse(param));
            case "buttonrange":
                string param2 = tokens[curToken++].ToLower();
                return new ScenarioAnimationTarget.ButtonRange(int.Parse(param), int.Parse(param2));
            case "building": return new ScenarioAnimationTarget.Building(param);
            case "hud": return new ScenarioAnimationTarget.HUD(param);
            case "level": return new ScenarioAnimationTarget.Level(param);
            case "other": return new ScenarioAnimationTarget.Misc(param);
            default:
                Debug.LogError("Unknown AnimTarget: " + category);
                return null;
        }
    }

    /// <summary>
    /// Like CreateTrigger, it reads the value from the tokens when param is empty. Unlike it, it
    /// lowercases every value, including building type names, and expects the category already
    /// lowercased.
    /// </summary>
    private static ScenarioUnlocked CreateUnlock(string category, string param, string[] tokens, ref int curToken)
    {
        switch (category)
        {
            case "button":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioUnlocked.Menu(int.Parse(param));
            case "buttonrange":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                string param2 = tokens[curToken++].ToLower();
                return new ScenarioUnlocked.MenuRange(int.Parse(param), int.Parse(param2));
            case "building":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioUnlocked.Building(param);
            case "level":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioUnlocked.Level(int.Parse(param));
            case "other":
                if (param.Length == 0) { param = tokens[curToken++].ToLower(); }
                return new ScenarioUnlocked.Other(param);
            case "unlocked":
                return new ScenarioUnlocked.Everything();
            case "everything":
                return new ScenarioUnlocked.None();
            default:
                Debug.LogError("Unknown Unlock: " + category + " : " + param);
                return null;
        }
    }
    #endregion
}
