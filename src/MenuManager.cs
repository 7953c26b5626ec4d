/*
 * Runs the front-end menus as a state machine on one MonoBehaviour. Each screen is a nested State
 * class; ChangeState calls LeaveState on the outgoing screen before EnterState on the incoming
 * one, and Unity's Update and OnGUI are forwarded to the current state. Screens build their
 * buttons and labels on entry through CreateButton, CreateBackButton and SetTitle, and remove them
 * on exit with DestroyButton, which unhooks the delegates that creation added. Start chooses the
 * first screen from the level parameter object or from the save data, then waits for the GUI
 * manager's intro animation to end. Save, localization and audio singletons are shared by all
 * screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Owns the title label, the profile label, the five button slots and the current state. Nested
/// states reach these private members through the MenuManager reference passed to every State
/// method, which C# allows because they are nested types.
/// </summary>
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Text colour for the name-entry text field, its cursor and its style states. The label
    /// factories below write the same channel values as literals instead of reading this field.
    /// </summary>
    private static readonly Color textColor = new Color(0.49019608f, 0.019607844f, 0f, 1f);
    /// <summary>
    /// Contract for one screen. ChangeState calls EnterState once when the screen becomes current
    /// and LeaveState once when it is replaced, and Update and OnGui run every frame in between.
    /// Whatever EnterState creates, LeaveState must destroy, because nothing else tracks it.
    /// </summary>
    private interface State
    {
        void EnterState(MenuManager eh);
        void Update(MenuManager eh);
        void OnGui(MenuManager eh);
        void LeaveState(MenuManager eh);
    }

    /// <summary>
    /// No-op screen that mCurrentState starts as, so Update and OnGUI have a target before Start
    /// installs a real screen. Entering it clears the title through SetTitle's empty-string path.
    /// </summary>
    private class StateNull : State
    {
        public void EnterState(MenuManager eh)
        {
            eh.SetTitle(string.Empty);
        }

        public void Update(MenuManager eh)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager eh)
        {
        }
    }

    /// <summary>
    /// Shown when any save data reports corruption. Entering it saves every corrupted global,
    /// profile and episode record again, then lists the affected profiles and waits for OK.
    /// </summary>
    private class CorruptedWarning : MenuManager.State
    {
        protected GameObject messageObject;

        private GameObject yesButton;

        protected MenuManager mm;

        /// <summary>
        /// World position of the message label. As with every label position in this class, y is
        /// negative, while button positions use the positive layout of ButtonPositions.
        /// </summary>
        protected readonly Vector3 messagePosition = new Vector3(737f, -184f, 0f);

        public CorruptedWarning()
        {
        }

        /// <summary>
        /// Shared by the OK button and the Enter key in Update. With no current profile, the player
        /// must first name one for the current index; otherwise the main menu opens.
        /// </summary>
        private void OnYesClicked(Button button)
        {
            if (SaveGameGlobals.Instance.CurrentProfile == null)
            {
                this.mm.ChangeState(new EnterName(SaveGameGlobals.Instance.CurrentProfileIndex));
            }
            else
            {
                this.mm.ChangeState(new MainMenu());
            }
        }

        /// <summary>
        /// Builds a centred, wrapping paragraph: the localized text for the key, a blank line, then
        /// each corrupt profile name in double quotes on its own line. For example, profiles A and
        /// B give the text, an empty line, "A" and "B". textFromLocal is false because the text has
        /// already been looked up and extended here.
        /// </summary>
        private GameObject CreateMessage(Vector3 pos, string locale, IList<string> corruptProfiles)
        {
            GameObject gameObject = new GameObject(locale);
            gameObject.transform.position = pos;
            TextLabel textLabel = gameObject.AddComponent<TextLabel>();
            StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText(locale);
            textLabel.text = localizedText.str + "\n";
            foreach (string current in corruptProfiles)
            {
                textLabel.text = textLabel.text + "\n\"" + current + "\"";
            }
            textLabel.characterSize = localizedText.fontSize;
            textLabel.textFromLocal = false;
            textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
            textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f);
            textLabel.WrapText = true;
            textLabel.MaxWidth = 300f;
            textLabel.Recreate();
            return gameObject;
        }

        /// <summary>
        /// Scans the globals, every profile and every episode of each profile, and saves each
        /// corrupted record as soon as it is found. A profile is listed once if it or any of its
        /// episodes was corrupted, even when several episodes were. Unlike IsSaveCorrupted, the
        /// scan does not stop at the first hit, because every record has to be visited to be saved
        /// and named.
        /// </summary>
        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_CORRUPT");
            bool globalsCorrupted = false;
            List<string> corruptedProfiles = new List<string>();
            if (SaveGameGlobals.Instance.IsCorrupted)
            {
                globalsCorrupted = true;
                SaveGameGlobals.Instance.Save();
            }
            foreach (SaveGameProfile profile in SaveGameGlobals.Instance.Profiles.Values)
            {
                bool profileCorrupted = false;
                if (profile.IsCorrupted)
                {
                    profileCorrupted = true;
                    profile.Save();
                }
                foreach (SaveGameProfileEpisode episode in profile.Episodes.Values)
                {
                    if (episode.IsCorrupted)
                    {
                        profileCorrupted = true;
                        episode.Save();
                    }
                }
                if (profileCorrupted)
                {
                    corruptedProfiles.Add(profile.ProfileName);
                }
            }
            // The message key grows with what was found. Globals only gives SAVE_ERROR_GLOBAL,
            // profiles only gives SAVE_ERROR_PROFILE, both give SAVE_ERROR_GLOBAL_PROFILE, and
            // neither leaves SAVE_ERROR.
            string messageKey = "SAVE_ERROR";
            if (globalsCorrupted)
            {
                messageKey += "_GLOBAL";
            }
            if (corruptedProfiles.Count > 0)
            {
                messageKey += "_PROFILE";
            }
            this.messageObject = this.CreateMessage(this.messagePosition, messageKey, corruptedProfiles);
            // OK takes the last of the five slots, index 4.
            this.yesButton = mm.CreateButton(this.mm.ButtonPositions[4], "OK", new Button.ButtonEmptyDelegate(OnYesClicked));
        }

        /// <summary>
        /// Return and keypad Enter act as the OK button. yesButton is set in EnterState, so
        /// EnterState must have run first.
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnYesClicked(yesButton.GetComponent<Button>());
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        /// <summary>
        /// The delegate built here equals the one subscribed in EnterState because it wraps the
        /// same method on the same instance, so the unsubscription takes effect.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(this.yesButton, new Button.ButtonEmptyDelegate(OnYesClicked));
            this.yesButton = null;
            UnityEngine.Object.Destroy(this.messageObject);
        }
    }

    /// <summary>
    /// Lists each language the build supports and switches the game language when one is picked.
    /// Back returns to Settings.
    /// </summary>
    private class Language : State
    {
        private GameObject enButton;

        private GameObject frButton;

        private GameObject spButton;

        private GameObject deButton;

        private GameObject itButton;

        private GameObject backButton;

        private MenuManager mm;

        /// <summary>
        /// Changes the active localization, stores the choice in the global save and saves at once,
        /// so the choice is on disk even if the player leaves the menus without going back.
        /// </summary>
        private void SetLanguage(string language)
        {
            LocalizationManager.GetInstance().SetNewLanguage(language);
            SaveGameGlobals.Instance.Language = language;
            SaveGameGlobals.Instance.Save();
        }

        /// <summary>
        /// Every language handler re-enters a fresh Language screen after switching, so the title
        /// and back button are rebuilt with text in the new language. ChangeState first runs this
        /// instance's LeaveState, which destroys the button that was clicked.
        /// </summary>
        private void OnEnClicked(Button button)
        {
            SetLanguage("English");
            mm.ChangeState(new Language());
        }

        private void OnFrClicked(Button button)
        {
            SetLanguage("French");
            mm.ChangeState(new Language());
        }

        private void OnSpClicked(Button button)
        {
            SetLanguage("Spanish");
            mm.ChangeState(new Language());
        }

        private void OnDeClicked(Button button)
        {
            SetLanguage("German");
            mm.ChangeState(new Language());
        }

        private void OnItClicked(Button button)
        {
            SetLanguage("Italian");
            mm.ChangeState(new Language());
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new Settings());
        }

        /// <summary>
        /// Buttons fill slots from 0 in a fixed order and skip unsupported languages. With French
        /// and German unsupported, English, Spanish and Italian take slots 0, 1 and 2. Five
        /// languages fit the five slots exactly. Labels use the StringSizePair overload with fixed
        /// native names at size 28, so they are not looked up in the localization table.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_LANGUAGES");
            int buttonSlot = 0;
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.English))
            {
                enButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], new StringSizePair("English", 28), new Button.ButtonEmptyDelegate(OnEnClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.French))
            {
                frButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], new StringSizePair("Français", 28), new Button.ButtonEmptyDelegate(OnFrClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.Spanish))
            {
                spButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], new StringSizePair("Español", 28), new Button.ButtonEmptyDelegate(OnSpClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.German))
            {
                deButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], new StringSizePair("Deutsch", 28), new Button.ButtonEmptyDelegate(OnDeClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.Italian))
            {
                itButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], new StringSizePair("Italiano", 28), new Button.ButtonEmptyDelegate(OnItClicked));
            }
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        /// <summary>
        /// Buttons for unsupported languages were never created and are still null here.
        /// DestroyButton returns early on null, so each field can be released without a check.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(enButton, new Button.ButtonEmptyDelegate(OnEnClicked));
            enButton = null;
            mm.DestroyButton(frButton, new Button.ButtonEmptyDelegate(OnFrClicked));
            frButton = null;
            mm.DestroyButton(spButton, new Button.ButtonEmptyDelegate(OnSpClicked));
            spButton = null;
            mm.DestroyButton(deButton, new Button.ButtonEmptyDelegate(OnDeClicked));
            deButton = null;
            mm.DestroyButton(itButton, new Button.ButtonEmptyDelegate(OnItClicked));
            itButton = null;
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
        }
    }

    /// <summary>
    /// Profile picker with four fixed slots whose index is also the profile index, so slot 2 always
    /// shows profile 2. Filled slots get a delete button beside them; empty slots show a dash
    /// placeholder and lead to name entry when clicked.
    /// </summary>
    private class Profile : State
    {
        private GameObject unlockAll;

        private GameObject backButton;

        private MenuManager mm;

        /// <summary>
        /// Indexed by profile number 0 to 3. Entries stay null for profiles that have no delete
        /// button.
        /// </summary>
        private GameObject[] profileButton = new GameObject[4];

        private GameObject[] profileDeleteButton = new GameObject[4];

        /// <summary>
        /// Maps the Button component of each select button back to its profile index, because the
        /// click delegate receives only the Button.
        /// </summary>
        private Dictionary<Button, int> profileOfSelectButton = new Dictionary<Button, int>();

        private Dictionary<Button, int> profileOfDeleteButton = new Dictionary<Button, int>();

        public Profile()
        {
        }

        /// <summary>
        /// Makes the clicked slot current before branching. An empty slot goes to EnterName, whose
        /// constructor creates a placeholder profile at that index; a filled slot refreshes the
        /// profile label and opens the main menu.
        /// </summary>
        private void OnProfileSelect(Button button)
        {
            int profile = this.profileOfSelectButton[button];
            SaveGames.SetCurrentProfile(profile);
            if (!SaveGameGlobals.Instance.Profiles.ContainsKey(profile))
            {
                mm.ChangeState(new EnterName(profile));
                return;
            }
            mm.UpdateProfileLabel();
            mm.ChangeState(new MainMenu());
        }

        /// <summary>
        /// The current profile cannot be deleted from here and gets an explanation screen instead.
        /// Any other filled slot goes to a yes/no confirmation that carries its index.
        /// </summary>
        private void OnProfileDelete(Button button)
        {
            if (SaveGames.GetCurrentProfile() == this.profileOfDeleteButton[button])
            {
                mm.ChangeState(new CannotDeleteProfile());
                return;
            }
            mm.ChangeState(new DeleteProfileConfirm(this.profileOfDeleteButton[button]));
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        /// <summary>
        /// Reachable only when cheats are enabled. The Profile screen is re-entered afterwards, so
        /// each slot label is rebuilt with its new progress percent.
        /// </summary>
        private void UnlockAll(Button button)
        {
            ProgressManager.UnlockAll();
            mm.ChangeState(new Profile());
        }

        /// <summary>
        /// Builds the slot label. A filled slot formats the CHANGE_TO_PROFILE text with {0} as the
        /// profile name and {1} as its progress percent; an empty slot shows a row of dashes at the
        /// localized font size.
        /// </summary>
        private StringSizePair GetProfileLocale(int profile)
        {
            StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText("CHANGE_TO_PROFILE");
            string str;
            if (!SaveGameGlobals.Instance.Profiles.ContainsKey(profile))
            {
                str = "----------";
            }
            else
            {
                string profileName = SaveGameGlobals.Instance.Profiles[profile].ProfileName;
                str = string.Format(localizedText.str, profileName, ProgressManager.GetProfileProgressPercent(SaveGameGlobals.Instance.Profiles[profile]));
            }
            return new StringSizePair(str, localizedText.fontSize);
        }

        /// <summary>
        /// Small delete icon built on the shared button prefab with an empty text label. Like
        /// MenuManager.CreateButton, it subscribes mm.OnButtonClick as well as the handler, so
        /// DestroyButton can later remove both.
        /// </summary>
        private GameObject CreateDeleteButton(Vector2 position, Button.ButtonEmptyDelegate buttonDelegate)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
            Button component = gameObject.GetComponent<Button>();
            component.Init("profile_delete_up", "profile_delete_down", "profile_delete_over", string.Empty, position, string.Empty, 0, true, false, false, string.Empty, string.Empty, MenuManager.CreateTextLabelForButton(new StringSizePair(string.Empty, 28)));
            component.OnButtonClicked += new Button.ButtonEmptyDelegate(mm.OnButtonClick);
            component.OnButtonClicked += buttonDelegate;
            return gameObject;
        }

        /// <summary>
        /// The select button is shifted 20 units left of its slot and the delete button is offset
        /// by (230, 6), so both fit on one row. Delete buttons and their map entries exist only for
        /// profiles already in the save.
        /// </summary>
        private void CreateProfileButton(int profile)
        {
            this.profileButton[profile] = mm.CreateButton(this.mm.ButtonPositions[profile] + new Vector2(-20f, 0f), this.GetProfileLocale(profile), new Button.ButtonEmptyDelegate(OnProfileSelect));
            this.profileOfSelectButton.Add(this.profileButton[profile].GetComponent<Button>(), profile);
            if (SaveGameGlobals.Instance.Profiles.ContainsKey(profile))
            {
                this.profileDeleteButton[profile] = this.CreateDeleteButton(this.mm.ButtonPositions[profile] + new Vector2(230f, 6f), new Button.ButtonEmptyDelegate(OnProfileDelete));
                this.profileOfDeleteButton.Add(this.profileDeleteButton[profile].GetComponent<Button>(), profile);
            }
        }

        /// <summary>
        /// profileDeleteButton entries are null for empty slots, and DestroyButton ignores null.
        /// </summary>
        private void DestroyProfileButton(int profile)
        {
            mm.DestroyButton(this.profileButton[profile], new Button.ButtonEmptyDelegate(OnProfileSelect));
            this.profileButton[profile] = null;
            mm.DestroyButton(this.profileDeleteButton[profile], new Button.ButtonEmptyDelegate(OnProfileDelete));
            this.profileDeleteButton[profile] = null;
        }

        /// <summary>
        /// Creates slots 0 to 3 in order; slot 4 is left for the cheat button.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_PROFILES");
            int i = 0;
            CreateProfileButton(i++);
            CreateProfileButton(i++);
            CreateProfileButton(i++);
            CreateProfileButton(i++);
            if (ConfigSwitcher.IsCheatEnabled)
            {
                unlockAll = mm.CreateButton(this.mm.ButtonPositions[4] + new Vector2(-20f, 0f), "UNLOCK_ALL", new Button.ButtonEmptyDelegate(UnlockAll));
            }
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        /// <summary>
        /// Mirrors EnterState: the four slots, then the cheat button under the same flag, then
        /// Back.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            int i = 0;
            DestroyProfileButton(i++);
            DestroyProfileButton(i++);
            DestroyProfileButton(i++);
            DestroyProfileButton(i++);
            if (ConfigSwitcher.IsCheatEnabled)
            {
                mm.DestroyButton(unlockAll, new Button.ButtonEmptyDelegate(UnlockAll));
                unlockAll = null;
            }
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
        }
    }

    /// <summary>
    /// Explains that the current profile cannot be deleted. OK returns to a freshly built Profile
    /// screen.
    /// </summary>
    private class CannotDeleteProfile : MenuManager.State
    {
        protected GameObject messageObject;

        private GameObject okButton;

        protected MenuManager mm;

        protected string title = string.Empty;

        protected string message = string.Empty;

        protected string param = string.Empty;

        protected Vector3 messagePosition = new Vector3(742f, -242f, 0f);

        public CannotDeleteProfile()
        {
        }

        protected void OnOkClicked(Button button)
        {
            this.mm.ChangeState(new Profile());
        }

        /// <summary>
        /// The key is passed as the label text with textFromLocal set, leaving the lookup to
        /// TextLabel, unlike CorruptedWarning, which looks the text up itself.
        /// </summary>
        private GameObject CreateMessage(Vector3 pos, string locale)
        {
            GameObject gameObject = new GameObject(locale);
            gameObject.transform.position = pos;
            TextLabel textLabel = gameObject.AddComponent<TextLabel>();
            textLabel.text = locale;
            textLabel.characterSize = 28;
            textLabel.textFromLocal = true;
            textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
            textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            textLabel.WrapText = true;
            textLabel.MaxWidth = 308f;
            textLabel.Recreate();
            return gameObject;
        }

        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_PROFILES");
            this.messageObject = this.CreateMessage(this.messagePosition, "CANNOT_DELETE_PROFILE");
            // The OK button is placed at a literal position rather than at a ButtonPositions slot.
            this.okButton = mm.CreateButton(new Vector3(617f, 414f, 0f), "OK", new Button.ButtonEmptyDelegate(OnOkClicked));
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(this.okButton, new Button.ButtonEmptyDelegate(OnOkClicked));
            this.okButton = null;
            UnityEngine.Object.Destroy(this.messageObject);
        }
    }

    /// <summary>
    /// Yes/no dialog for deleting one profile. The index is captured at construction and is the
    /// only state it adds to Question.
    /// </summary>
    private class DeleteProfileConfirm : MenuManager.Question
    {
        private int profileToDelete;

        public DeleteProfileConfirm(int profile)
        {
            profileToDelete = profile;
        }

        /// <summary>
        /// Deletes the profile's save, then goes to name entry if the deleted index is the current
        /// one, which also recreates a placeholder profile there; otherwise it returns to the
        /// Profile list.
        /// </summary>
        protected override void OnYesClicked(Button button)
        {
            SaveGames.DeleteProfile(profileToDelete);
            if (profileToDelete == SaveGameGlobals.Instance.CurrentProfileIndex)
            {
                mm.ChangeState(new EnterName(SaveGameGlobals.Instance.CurrentProfileIndex));
            }
            else
            {
                mm.ChangeState(new Profile());
            }
        }

        protected override void OnNoClicked(Button button)
        {
            mm.ChangeState(new Profile());
        }

        /// <summary>
        /// title and question must be set before base.EnterState, which reads them to build the
        /// title and the question label. The label text is then post-processed: each @@ becomes a
        /// line break and {0} is filled with the profile name. TextFromLocal is off during the
        /// edits and set back on afterwards.
        /// </summary>
        public override void EnterState(MenuManager mm)
        {
            title = "TITLE_MENU_DELETE_PROFILE";
            question = "DELETE_QUESTION";
            base.EnterState(mm);
            TextLabel textLabel = this.questionObject.GetComponent<TextLabel>();
            textLabel.TextFromLocal = false;
            textLabel.Text = textLabel.Text.Replace("@@", "\n");
            // Profiles must still contain profileToDelete here, or the dictionary indexer throws
            // KeyNotFoundException.
            textLabel.Text = string.Format(textLabel.Text, SaveGameGlobals.Instance.Profiles[profileToDelete].ProfileName);
            textLabel.TextFromLocal = true;
        }
    }

    /// <summary>
    /// Name entry for a new profile at a given index. Update cleans the typed text each frame,
    /// shows why an invalid name is rejected and enables OK only for a valid one; confirming writes
    /// the name and saves the profile.
    /// </summary>
    private class EnterName : MenuManager.State
    {
        /// <summary>
        /// Separates the text-input mechanism from the screen logic. The screen reads and writes
        /// Name, reads EnterPressed and forwards its lifecycle calls.
        /// </summary>
        private interface PlatformImplementation
        {
            string Name { get; set; }
            bool EnterPressed { get; set; }

            void EnterState(MenuManager.EnterName en);

            void Update(MenuManager.EnterName en);

            void LeaveState(MenuManager.EnterName en);

            void OnGui(MenuManager.EnterName en);
        }

        /// <summary>
        /// Takes input through an immediate-mode GUI.TextField drawn in OnGui.
        /// </summary>
        private class PC : MenuManager.EnterName.PlatformImplementation
        {
            private GUIStyle style;

            private string name = string.Empty;

            /// <summary>
            /// True until the first OnGui pass, which gives the text field keyboard focus once so
            /// the player can type straight away.
            /// </summary>
            private bool firstFrame = true;

            private int FontSize
            {
                get
                {
                    return 28;
                }
            }

            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    this.name = value;
                }
            }

            public bool EnterPressed { get; set; }

            /// <summary>
            /// Builds the GUIStyle that OnGui draws with, so EnterState must run before the first
            /// GUI pass.
            /// </summary>
            public void EnterState(MenuManager.EnterName en)
            {
                this.style = new GUIStyle();
                this.style.font = AssetLoader.Load<Font>("GUI/LithosPro-BlackGUI");
                this.style.fontSize = this.FontSize;
                this.style.name = "CustomField";
                this.style.normal.textColor = MenuManager.textColor;
                this.style.hover.textColor = MenuManager.textColor;
                this.style.active.textColor = MenuManager.textColor;
                this.style.focused.textColor = MenuManager.textColor;
                this.style.alignment = TextAnchor.UpperCenter;
            }

            public void Update(MenuManager.EnterName en)
            {
                this.style.fontSize = this.FontSize;
            }

            public void LeaveState(MenuManager.EnterName en)
            {
            }

            /// <summary>
            /// GUI.matrix from FullScreenHandler maps the fixed coordinates of the field rect to
            /// the current screen. The Enter check runs before GUI.TextField in the same event and
            /// only sets EnterPressed; the screen's Update decides whether the name is valid and
            /// clears the flag. The control name ties FocusControl to this field.
            /// </summary>
            public void OnGui(MenuManager.EnterName en)
            {
                GUI.skin.settings.selectionColor = new Color(0.2901961f, 0.14509805f, 0.047058824f, 0.69803923f);
                GUI.skin.settings.cursorFlashSpeed = 1f;
                GUI.skin.settings.cursorColor = MenuManager.textColor;
                GUI.matrix = FullScreenHandler.GuiMatrix;
                // An ArgumentOutOfRangeException anywhere in this block is swallowed, leaving name
                // at its last assigned value for this pass.
                try
                {
                    string text = this.name;
                    GUI.SetNextControlName("MyTextField");
                    if (Event.current.Equals(Event.KeyboardEvent("[enter]")) || Event.current.Equals(Event.KeyboardEvent("return")))
                    {
                        this.EnterPressed = true;
                    }
                    this.name = GUI.TextField(new Rect(570f, 320f, 342f, (float)this.FontSize), text, this.style);
                    if (this.firstFrame)
                    {
                        GUI.FocusControl("MyTextField");
                        this.firstFrame = false;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {
                }
            }
        }

        /// <summary>
        /// The screen talks to the input implementation only through the interface; PC is the one
        /// assigned here.
        /// </summary>
        private MenuManager.EnterName.PlatformImplementation impl = new MenuManager.EnterName.PC();

        private const int maxLength = 8;

        protected GameObject questionObject;

        private GameObject errorObject;

        private GameObject yesButton;

        protected MenuManager mm;

        protected readonly Vector3 questionPosition = new Vector3(737f, -272f, 0f);

        private readonly Vector3 errorPosition = new Vector3(737f, -384f, 0f);

        private Sprite mProfileLabelBackground;

        /// <summary>
        /// Last accepted name. Validate falls back to it when the cleaned input is longer than
        /// eight characters.
        /// </summary>
        private string lastName = string.Empty;

        /// <summary>
        /// Constructing this state already changes the save data. A placeholder profile built with
        /// "_" is stored at the index and made current before EnterState runs, so Profiles contains
        /// the index from then on.
        /// </summary>
        public EnterName(int index)
        {
            SaveGameProfile saveGameProfile = new SaveGameProfile("_");
            saveGameProfile.Index = index;
            SaveGameGlobals.Instance.Profiles[index] = saveGameProfile;
            SaveGameGlobals.Instance.CurrentProfile = saveGameProfile;
        }

        /// <summary>
        /// The default name comes from DEFAULT_PROFILE_NAME with {0} as the one-based slot number,
        /// so index 0 gives 1.
        /// </summary>
        private static StringSizePair GetProfileLocale(int profile)
        {
            StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText("DEFAULT_PROFILE_NAME");
            string text = string.Format(localizedText.str, profile + 1);
            return new StringSizePair(text, localizedText.fontSize);
        }

        /// <summary>
        /// Shared by the OK button and the Enter path in Update, which calls it only for a valid
        /// name. The name goes onto the placeholder profile created by the constructor, which is
        /// then saved, and the profile label is refreshed before the main menu opens.
        /// </summary>
        private void OnYesClicked(Button button)
        {
            SaveGameGlobals.Instance.CurrentProfile.ProfileName = impl.Name;
            SaveGameGlobals.Instance.CurrentProfile.Save();
            mm.UpdateProfileLabel();
            mm.ChangeState(new MainMenu());
        }

        private GameObject CreateQuestion(Vector3 pos, string locale)
        {
            GameObject gameObject = new GameObject(locale);
            gameObject.transform.position = pos;
            TextLabel textLabel = gameObject.AddComponent<TextLabel>();
            StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText(locale);
            textLabel.text = localizedText.str;
            textLabel.characterSize = localizedText.fontSize;
            textLabel.textFromLocal = false;
            textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
            textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            textLabel.WrapText = true;
            textLabel.MaxWidth = 378f;
            textLabel.Recreate();
            return gameObject;
        }

        /// <summary>
        /// The error label starts without text; SetError fills it and calls Recreate.
        /// </summary>
        private GameObject CreateError(Vector3 pos)
        {
            GameObject gameObject = new GameObject("Error");
            gameObject.transform.position = pos;
            TextLabel textLabel = gameObject.AddComponent<TextLabel>();
            textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
            textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            textLabel.WrapText = true;
            textLabel.MaxWidth = 378f;
            textLabel.textFromLocal = false;
            return gameObject;
        }

        /// <summary>
        /// Backdrop sprite behind the text field; LeaveState frees it.
        /// </summary>
        private void CreateProfileLabelBackground()
        {
            mProfileLabelBackground = SpriteSet.InstanciateSprite("profile_label_background");
            mProfileLabelBackground.hidden = false;
            mProfileLabelBackground.SetDrawLayer(0);
            mProfileLabelBackground.SetPosition(new Vector2(597f, 297f));
            mProfileLabelBackground.SetZ(-625f);
        }

        /// <summary>
        /// errorObject must exist before SetError runs, hence this order. The default name is cut
        /// to eight characters, so a nine-character localized default keeps its first eight.
        /// lastName starts equal to it, so the first over-long input has something to revert to.
        /// </summary>
        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_PROFILES");
            this.questionObject = this.CreateQuestion(this.questionPosition, "ENTER_NAME_QUESTION");
            this.errorObject = this.CreateError(this.errorPosition);
            this.SetError("ERROR_NO_ERROR");
            this.CreateProfileLabelBackground();
            this.yesButton = mm.CreateButton(this.mm.ButtonPositions[4], "OK", new Button.ButtonEmptyDelegate(OnYesClicked));
            string defaultName = MenuManager.EnterName.GetProfileLocale(SaveGameGlobals.Instance.CurrentProfile.Index).str;
            this.impl.Name = defaultName.Substring(0, Mathf.Min(8, defaultName.Length));
            this.lastName = this.impl.Name.Substring(0, Mathf.Min(8, this.impl.Name.Length));
            this.impl.EnterState(this);
        }

        /// <summary>
        /// Each frame lets the implementation update, cleans the name, stores it back and
        /// recomputes validity; each IsValid call also rewrites the error label. EnterPressed from
        /// the last GUI pass, or the Return or keypad Enter key, confirms only when the name is
        /// valid. The flag is cleared every frame either way, so an Enter on an invalid name is
        /// dropped instead of firing later.
        /// </summary>
        public void Update(MenuManager mm)
        {
            this.impl.Update(this);
            string str = this.impl.Name;
            this.Validate(ref str);
            this.lastName = str;
            this.impl.Name = str;
            this.yesButton.GetComponent<Button>().SetEnabled(this.IsValid(str));
            if (this.IsValid(str))
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter) || this.impl.EnterPressed)
                {
                    OnYesClicked(yesButton.GetComponent<Button>());
                }
            }
            this.impl.EnterPressed = false;
        }

        /// <summary>
        /// Removes everything outside ASCII letters and digits, then rejects a result longer than
        /// eight by restoring lastName. For example, "Ann-Marie" becomes "AnnMarie" and is kept at
        /// eight characters, while typing a ninth letter after "ABCDEFGH" restores "ABCDEFGH".
        /// </summary>
        private void Validate(ref string name)
        {
            name = Regex.Replace(name, "[^a-zA-Z0-9]", string.Empty);
            if (name.Length > 8)
            {
                name = this.lastName;
            }
        }

        /// <summary>
        /// Empty names and names equal to any stored profile name, ignoring case, are invalid, and
        /// each outcome sets the matching error text. Every stored profile is compared, including
        /// the placeholder created for this slot.
        /// </summary>
        private bool IsValid(string name)
        {
            if (name.Length == 0)
            {
                this.SetError("ERROR_EMPTY_NAME");
                return false;
            }
            using (Dictionary<int, SaveGameProfile>.ValueCollection.Enumerator enumerator = SaveGameGlobals.Instance.Profiles.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    if (name.ToLower() == enumerator.Current.ProfileName.ToLower())
                    {
                        this.SetError("ERROR_DUPLICATE_NAME");
                        return false;
                    }
                }
            }
            this.SetError("ERROR_NO_ERROR");
            return true;
        }

        /// <summary>
        /// Looks the key up, takes its localized font size as well as its text, then rebuilds the
        /// label. errorObject must already exist.
        /// </summary>
        private void SetError(string message)
        {
            StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText(message);
            TextLabel textLabel = this.errorObject.GetComponent<TextLabel>();
            textLabel.text = localizedText.str;
            textLabel.characterSize = localizedText.fontSize;
            textLabel.Recreate();
        }

        public void OnGui(MenuManager eh)
        {
            this.impl.OnGui(this);
        }

        /// <summary>
        /// Frees the backdrop sprite if it was created, then the input implementation, the OK
        /// button and both labels.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            if (mProfileLabelBackground != null)
            {
                mProfileLabelBackground.FreeSprite();
            }
            this.impl.LeaveState(this);
            mm.DestroyButton(this.yesButton, new Button.ButtonEmptyDelegate(OnYesClicked));
            this.yesButton = null;
            UnityEngine.Object.Destroy(this.questionObject);
            UnityEngine.Object.Destroy(this.errorObject);
        }
    }

    /// <summary>
    /// Base yes/no dialog. Subclasses set title and question before calling base.EnterState and
    /// override OnYesClicked and OnNoClicked; the base handlers do nothing.
    /// </summary>
    private class Question : MenuManager.State
    {
        protected GameObject questionObject;

        private GameObject yesButton;

        private GameObject noButton;

        protected MenuManager mm;

        protected string title = string.Empty;

        protected string question = string.Empty;

        protected string param = string.Empty;

        protected Vector3 questionPosition = new Vector3(742f, -242f, 0f);

        protected virtual void OnYesClicked(Button button)
        {
        }

        protected virtual void OnNoClicked(Button button)
        {
        }

        /// <summary>
        /// Same paragraph style as CannotDeleteProfile's message: the key is stored with
        /// textFromLocal set, at size 28, and wrapped at 308 units.
        /// </summary>
        private GameObject CreateQuestion(Vector3 pos, string locale)
        {
            GameObject gameObject = new GameObject(locale);
            gameObject.transform.position = pos;
            TextLabel textLabel = gameObject.AddComponent<TextLabel>();
            textLabel.text = locale;
            textLabel.characterSize = 28;
            textLabel.textFromLocal = true;
            textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
            textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            textLabel.WrapText = true;
            textLabel.MaxWidth = 308f;
            textLabel.Recreate();
            return gameObject;
        }

        /// <summary>
        /// Yes takes slot 3 and No takes slot 4. The delegates are bound through virtual dispatch,
        /// so a subclass override runs, and LeaveState builds equal delegates the same way to
        /// unsubscribe.
        /// </summary>
        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle(this.title);
            this.questionObject = this.CreateQuestion(this.questionPosition, this.question);
            this.yesButton = mm.CreateButton(this.mm.ButtonPositions[3], "YES", new Button.ButtonEmptyDelegate(OnYesClicked));
            this.noButton = mm.CreateButton(this.mm.ButtonPositions[4], "NO", new Button.ButtonEmptyDelegate(OnNoClicked));
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(this.yesButton, new Button.ButtonEmptyDelegate(OnYesClicked));
            this.yesButton = null;
            mm.DestroyButton(this.noButton, new Button.ButtonEmptyDelegate(OnNoClicked));
            this.noButton = null;
            UnityEngine.Object.Destroy(this.questionObject);
        }
    }

    /// <summary>
    /// Yes quits the application; No returns to the main menu.
    /// </summary>
    private class QuitConfirm : MenuManager.Question
    {
        public QuitConfirm()
        {
        }

        protected override void OnYesClicked(Button button)
        {
            Application.Quit();
        }

        protected override void OnNoClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        public override void EnterState(MenuManager mm)
        {
            title = "QUIT";
            question = "CONFIRM_QUIT";
            base.EnterState(mm);
        }
    }

    /// <summary>
    /// Offered when the current profile has a resumable save. Yes resumes it; No goes to episode or
    /// world-map selection.
    /// </summary>
    private class ContinueConfirm : MenuManager.Question
    {
        public ContinueConfirm()
        {
        }

        /// <summary>
        /// Both answers act from a coroutine on the manager, because a State is not a MonoBehaviour
        /// and cannot start one itself. The 0.05 second wait comes after the click sound that
        /// OnButtonClick has already started.
        /// </summary>
        protected override void OnYesClicked(Button button)
        {
            this.mm.StartCoroutine(WaitForSoundToPlayYES());
        }

        /// <summary>
        /// Passes the saved level number and a continue flag through the shared parameter object,
        /// then loads the LevelLoader scene with an empty list of objects to wait on.
        /// </summary>
        private IEnumerator WaitForSoundToPlayYES()
        {
            yield return new WaitForSeconds(0.05f);
            ParamsObject orCreateParamObject = LoadLevelHelper.GetOrCreateParamObject();
            orCreateParamObject.mLevelToLoad = SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad;
            orCreateParamObject.mContinueGame = true;
            LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
            WorldMapPageHandler.Instance().UpdateCinematicUnlockValue();
        }

        protected override void OnNoClicked(Button button)
        {
            this.mm.StartCoroutine(WaitForSoundToPlayNO());
        }

        /// <summary>
        /// With the new workflow switched off, No goes straight to the default world map; otherwise
        /// the Episodes screen opens.
        /// </summary>
        private IEnumerator WaitForSoundToPlayNO()
        {
            yield return new WaitForSeconds(0.05f);
            if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled)
            {
                LoadLevelHelper.LoadDefaultWorldMap();
            }
            else
            {
                mm.ChangeState(new Episodes());
            }
        }

        public override void EnterState(MenuManager mm)
        {
            title = "TITLE_MENU_CONTINUE";
            question = "CONTINUE_QUESTION";
            base.EnterState(mm);
            TextLabel textLabel = this.questionObject.GetComponent<TextLabel>();
            textLabel.TextFromLocal = false;
            textLabel.Text = textLabel.Text.Replace("%%", SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad.ToString());
            textLabel.Text = textLabel.Text.Replace("@@", "\n");
            textLabel.TextFromLocal = true;
        }
    }

    /// <summary>
    /// Holds the menu idle, with no buttons, until EndOfAnim is called, then switches to the screen
    /// chosen in Start. Start registers EndOfAnim as the GUI manager's endOfAnimation callback.
    /// </summary>
    private class WaitForEndOfAnim : MenuManager.State
    {
        private MenuManager mm;

        private MenuManager.State nextState;

        public WaitForEndOfAnim(MenuManager.State nextState)
        {
            this.nextState = nextState;
        }

        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
        }

        /// <summary>
        /// Uses the mm saved in EnterState, so the callback must not arrive before this state has
        /// been entered. Start assigns the callback just before ChangeState, in the same call.
        /// </summary>
        public void EndOfAnim()
        {
            this.mm.ChangeState(this.nextState);
        }
    }

    /// <summary>
    /// Settings screen: an optional language entry, a fullscreen toggle, music and sound volume
    /// steppers, Back, and a version line drawn with the immediate-mode GUI.
    /// </summary>
    private class Settings : MenuManager.State
    {
        private GameObject languageButton;

        private GameObject musicBox;

        private GameObject soundBox;

        private GameObject musicUp;

        private GameObject musicDown;

        private GameObject soundUp;

        private GameObject soundDown;

        private GameObject musicSubTitle;

        private GameObject soundSubTitle;

        private GUIStyle style;

        private string mVersion = string.Empty;

        private GameObject backButton;

        private GameObject fullscreenButton;

        private MenuManager mm;

        public Settings()
        {
        }

        private void OnLanguageClicked(Button button)
        {
            mm.ChangeState(new Language());
        }

        /// <summary>
        /// Only flips Screen.fullScreen; Update refreshes the label.
        /// </summary>
        private void OnFullscreenClicked(Button button)
        {
            Screen.fullScreen = !Screen.fullScreen;
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        /// <summary>
        /// Volume buttons are made without the shared click hook, so each handler plays the click
        /// sound itself after changing the volume, then rewrites the value shown in its box.
        /// </summary>
        private void OnMusicUpClicked(Button button)
        {
            AudioManager.IncreaseMusicVolume();
            AudioManager.PlaySFX("01_menu_click");
            musicBox.GetComponent<Button>().textLabel.Text = AudioManager.GetMusicVolume().ToString();
        }

        private void OnMusicDownClicked(Button button)
        {
            AudioManager.DecreaseMusicVolume();
            AudioManager.PlaySFX("01_menu_click");
            musicBox.GetComponent<Button>().textLabel.Text = AudioManager.GetMusicVolume().ToString();
        }

        private void OnSoundUpClicked(Button button)
        {
            AudioManager.IncreaseSoundVolume();
            AudioManager.PlaySFX("01_menu_click");
            soundBox.GetComponent<Button>().textLabel.Text = AudioManager.GetSoundVolume().ToString();
        }

        private void OnSoundDownClicked(Button button)
        {
            AudioManager.DecreaseSoundVolume();
            AudioManager.PlaySFX("01_menu_click");
            soundBox.GetComponent<Button>().textLabel.Text = AudioManager.GetSoundVolume().ToString();
        }

        /// <summary>
        /// Small + or - button on the shared prefab; only the given handler is subscribed.
        /// </summary>
        private GameObject CreateVolumeButton(Vector2 position, string symbol, Button.ButtonEmptyDelegate buttonDelegate)
        {
            GameObject gameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
            Button component = gameObject.GetComponent<Button>();
            component.Init("small_button_up", "small_button_down", "small_button_over", "small_button_disable", position, string.Empty, 0, true, false, false, string.Empty, string.Empty, MenuManager.CreateTextLabelForButton(new StringSizePair(symbol, 28)));
            component.OnButtonClicked += buttonDelegate;
            return gameObject;
        }

        /// <summary>
        /// Single-line, non-wrapping label for a key, resolved with textFromLocal set.
        /// </summary>
        private GameObject CreateSubtitle(Vector3 pos, string locale)
        {
            GameObject gameObject = new GameObject(locale);
            gameObject.transform.position = pos;
            TextLabel textLabel = gameObject.AddComponent<TextLabel>();
            textLabel.text = locale;
            textLabel.characterSize = 28;
            textLabel.textFromLocal = true;
            textLabel.textMeshPrefab = "Prefabs/ButtonText";
            textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            textLabel.WrapText = false;
            textLabel.MaxWidth = 0f;
            textLabel.Recreate();
            return gameObject;
        }

        /// <summary>
        /// Value display built from the button prefab with the textbox sprite for every state and
        /// hover turned off. It has no click handler, so LeaveState passes null to DestroyButton.
        /// </summary>
        private GameObject CreateBox(Vector2 pos)
        {
            Button.TextLabel textLabel = new Button.TextLabel();
            textLabel.characterSize = 28;
            textLabel.text = string.Empty;
            textLabel.color = new Color(0.49019608f, 0.019607844f, 0f);
            textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            textLabel.position = new Vector2(0f, 0f);
            textLabel.pressedPositionScale = 0.9f;
            textLabel.pressedScale = 0.9f;
            textLabel.textFromLocal = false;
            GameObject gameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
            Button component = gameObject.GetComponent<Button>();
            component.Init("textbox", "textbox", "textbox", "textbox", pos, string.Empty, 0, true, false, false, string.Empty, string.Empty, textLabel);
            component.OverEnabled = false;
            return gameObject;
        }

        /// <summary>
        /// Slots start at 3, so the language button, when allowed, takes slot 3 and fullscreen
        /// takes slot 4; otherwise fullscreen takes slot 3. The fullscreen label is a key chosen
        /// from the current mode: SetWindowed when fullscreen, SetFullScreen otherwise. The boxes
        /// sit at y 208 for sound and 302 for music, with their steppers at y 216 and 310, and both
        /// are filled from AudioManager before the screen is shown.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_SETTINGS");
            int buttonSlot = 3;
            if (ConfigSwitcher.Locale.CanChangeLanguage)
            {
                languageButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "LANGUAGES", new Button.ButtonEmptyDelegate(OnLanguageClicked));
            }
            fullscreenButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "SetFullScreen", new Button.ButtonEmptyDelegate(OnFullscreenClicked));
            fullscreenButton.GetComponent<Button>().textLabel.textFromLocal = true;
            if (Screen.fullScreen)
            {
                fullscreenButton.GetComponent<Button>().textLabel.Text = "SetWindowed";
            }
            else
            {
                fullscreenButton.GetComponent<Button>().textLabel.Text = "SetFullScreen";
            }
            soundBox = CreateBox(new Vector2(692f, 208f));
            musicBox = CreateBox(new Vector2(692f, 302f));
            musicUp = CreateVolumeButton(new Vector2(807f, 310f), "+", new Button.ButtonEmptyDelegate(OnMusicUpClicked));
            musicDown = CreateVolumeButton(new Vector2(607f, 310f), "-", new Button.ButtonEmptyDelegate(OnMusicDownClicked));
            soundUp = CreateVolumeButton(new Vector2(807f, 216f), "+", new Button.ButtonEmptyDelegate(OnSoundUpClicked));
            soundDown = CreateVolumeButton(new Vector2(607f, 216f), "-", new Button.ButtonEmptyDelegate(OnSoundDownClicked));
            musicBox.GetComponent<Button>().textLabel.Text = AudioManager.GetMusicVolume().ToString();
            soundBox.GetComponent<Button>().textLabel.Text = AudioManager.GetSoundVolume().ToString();
            musicSubTitle = CreateSubtitle(new Vector3(742f, -286f, 0f), "MUSIC");
            soundSubTitle = CreateSubtitle(new Vector3(742f, -192f, 0f), "SOUNDS");
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
            SetupFontStyle();
            LoadVersion();
        }

        /// <summary>
        /// Re-reads Screen.fullScreen every frame, so the label follows the mode whether it changed
        /// through this button or elsewhere.
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (Screen.fullScreen)
            {
                fullscreenButton.GetComponent<Button>().textLabel.Text = "SetWindowed";
                return;
            }
            fullscreenButton.GetComponent<Button>().textLabel.Text = "SetFullScreen";
        }

        /// <summary>
        /// Draws the version text with the style from SetupFontStyle, under the same GUI matrix as
        /// the name field.
        /// </summary>
        public void OnGui(MenuManager mm)
        {
            GUI.matrix = FullScreenHandler.GuiMatrix;
            GUI.Label(new Rect(650f, 750f, 200f, 20f), this.mVersion, this.style);
        }

        /// <summary>
        /// languageButton is null when language change is not allowed, and DestroyButton skips
        /// null.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(languageButton, new Button.ButtonEmptyDelegate(OnLanguageClicked));
            languageButton = null;
            mm.DestroyButton(fullscreenButton, new Button.ButtonEmptyDelegate(OnFullscreenClicked));
            fullscreenButton = null;
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
            mm.DestroyButton(musicBox, null);
            musicBox = null;
            mm.DestroyButton(soundBox, null);
            soundBox = null;
            mm.DestroyButton(musicUp, new Button.ButtonEmptyDelegate(OnMusicUpClicked));
            musicUp = null;
            mm.DestroyButton(musicDown, new Button.ButtonEmptyDelegate(OnMusicDownClicked));
            musicUp = null;
            mm.DestroyButton(soundUp, new Button.ButtonEmptyDelegate(OnSoundUpClicked));
            soundUp = null;
            mm.DestroyButton(soundDown, new Button.ButtonEmptyDelegate(OnSoundDownClicked));
            soundDown = null;
            UnityEngine.Object.Destroy(musicSubTitle);
            UnityEngine.Object.Destroy(soundSubTitle);
        }

        private void SetupFontStyle()
        {
            this.style = new GUIStyle();
            this.style.fontSize = 14;
            this.style.name = "CustomField";
            this.style.normal.textColor = GUIConstant.MY_CITY_ROCK_TEXT;
            this.style.hover.textColor = GUIConstant.MY_CITY_ROCK_TEXT;
            this.style.active.textColor = GUIConstant.MY_CITY_ROCK_TEXT;
            this.style.focused.textColor = GUIConstant.MY_CITY_ROCK_TEXT;
            this.style.alignment = TextAnchor.UpperCenter;
        }

        /// <summary>
        /// Appends values from the version config in node order. MAJOR and MINOR each add their
        /// value and a dot, and REVISION adds only its value, so nodes MAJOR 1, MINOR 4, REVISION 2
        /// give "Version: 1.4.2". A missing asset leaves "Version: ", and other node names are
        /// ignored.
        /// </summary>
        private void LoadVersion()
        {
            this.mVersion = "Version: ";
            TextAsset textAsset = AssetLoader.Load<TextAsset>("Configs/Version");
            List<Node> list = new List<Node>();
            if (textAsset != null)
            {
                list = ConfigManager.getConfig(textAsset.text);
            }
            foreach (Node current in list)
            {
                string name = current.name;
                switch (name)
                {
                case "MAJOR":
                    this.mVersion += current.value;
                    this.mVersion += ".";
                    break;
                case "MINOR":
                    this.mVersion += current.value;
                    this.mVersion += ".";
                    break;
                case "REVISION":
                    this.mVersion += current.value;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Scrolling credits. Entries from the credits config rise and fade one after another, looping
    /// over the file while a different background track plays.
    /// </summary>
    private class Credits : MenuManager.State
    {
        private GameObject backButton;

        private MenuManager mm;

        /// <summary>
        /// Track that was playing on entry; LeaveState restores it.
        /// </summary>
        private string previousBGM;

        /// <summary>
        /// Index of the next entry to show; it wraps to 0 after the last entry.
        /// </summary>
        private int creditEntriesLine;

        /// <summary>
        /// Line count of the last spawned entry. The next spawn waits 0.5 seconds per line, so
        /// taller entries are followed by longer gaps.
        /// </summary>
        private int lineCount = 1;

        /// <summary>
        /// Live credit labels, kept so LeaveState can destroy any still on screen.
        /// </summary>
        private HashSet<GameObject> mTexts = new HashSet<GameObject>();

        private string[] creditEntries;

        private float spawnDelay = 0.5f;

        /// <summary>
        /// Set by LeaveState. Pending coroutines check it and then neither spawn nor destroy
        /// anything.
        /// </summary>
        private bool quit;

        public Credits()
        {
        }

        /// <summary>
        /// Removes a label six seconds after it spawns, matching the six-second rise and the end of
        /// its fade-out (a 5.5 second delay plus 0.5 seconds).
        /// </summary>
        private IEnumerator destroyLater(GameObject obj)
        {
            yield return new WaitForSeconds(6f);
            if (!this.quit)
            {
                mTexts.Remove(obj);
                UnityEngine.Object.Destroy(obj);
            }
            yield break;
        }

        /// <summary>
        /// Each call shows one entry and schedules the next, so one chain runs from EnterState. The
        /// wait uses the previous entry's line count: after a three-line entry, the next appears
        /// 1.5 seconds later. When every entry has been shown, the index wraps to 0 and an extra
        /// six seconds pass, long enough for the last label to finish.
        /// </summary>
        private IEnumerator spawn()
        {
            yield return new WaitForSeconds(this.spawnDelay * (float)this.lineCount);
            if (this.creditEntriesLine >= this.creditEntries.Length)
            {
                this.creditEntriesLine = 0;
                yield return new WaitForSeconds(6f);
            }
            if (!this.quit)
            {
                string line = this.creditEntries[this.creditEntriesLine++];
                if (line != null)
                {
                    // An entry containing | is a title: its last |-separated part is a
                    // localization key whose text and font size are used. Other entries are shown
                    // as written at size 26, with @@ as a line break. Because the file is split on
                    // both \n and \r, a \r\n pair yields an empty entry between lines, which
                    // spawns an empty label and adds a 0.5 second pause.
                    string[] split = line.Split(new char[]
                    {
                        '|'
                    });
                    string text = string.Empty;
                    int textSize = 26;
                    bool isTitle = split.Length > 1;
                    if (!isTitle)
                    {
                        text = line.Replace("@@", "\n");
                    }
                    else
                    {
                        StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText(split[split.Length - 1]);
                        text = localizedText.str;
                        textSize = localizedText.fontSize;
                    }
                    GameObject gameObject = new GameObject("Credit");
                    TextLabel textLabel = gameObject.AddComponent<TextLabel>();
                    textLabel.text = text;
                    textLabel.characterSize = textSize;
                    textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
                    textLabel.material = (Resources.Load("GUI/RedLithosFontBlackInGame") as Material);
                    textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
                    // The colour starts fully transparent, so the first alpha tween fades the text
                    // in.
                    textLabel.color = new Color(0.47058824f, 0.30980393f, 0.1254902f, 0f);
                    textLabel.WrapText = true;
                    textLabel.MaxWidth = 300f;
                    textLabel.Recreate();
                    UnityTween mTweenComponent = gameObject.AddComponent<UnityTween>();
                    // The tween that gets configured sits on the text mesh's own object, so the
                    // alpha and position tweens act on the rendered text.
                    mTweenComponent = ((textLabel.textMesh).gameObject.AddComponent<UnityTween>());
                    // Alpha fades to 1 over 0.5 seconds at once, then to 0 over 0.5 seconds after
                    // a 5.5 second delay, so the text is gone at six seconds.
                    mTweenComponent.alphas = new TweenAlphaObject[2];
                    TweenAlphaObject tweenAlphaObject = new TweenAlphaObject();
                    tweenAlphaObject.delay = 0f;
                    tweenAlphaObject.ease = Ease.Linear;
                    tweenAlphaObject.totalTime = 0.5f;
                    tweenAlphaObject.tweenValue = 1f;
                    mTweenComponent.alphas[0] = tweenAlphaObject;
                    tweenAlphaObject = new TweenAlphaObject();
                    tweenAlphaObject.delay = 5.5f;
                    tweenAlphaObject.ease = Ease.Linear;
                    tweenAlphaObject.totalTime = 0.5f;
                    tweenAlphaObject.tweenValue = 0f;
                    mTweenComponent.alphas[1] = tweenAlphaObject;
                    // Line count of this entry, used for the next spawn's delay and the title
                    // offset; "A@@B" gives 2.
                    this.lineCount = textLabel.Text.Split(new char[]
                    {
                        '\n'
                    }).Length;
                    // Fixed start position. Titles are raised 5 units per line, so a one-line
                    // title starts 5 units higher than plain text.
                    gameObject.transform.position = new Vector3(742f, -473f, -455f);
                    if (isTitle)
                    {
                        gameObject.transform.position += new Vector3(0f, (float)(5 * this.lineCount), 0f);
                    }
                    // Rises 300 units over six seconds, in step with the alpha timing.
                    mTweenComponent.positions = new TweenPositionObject[1];
                    TweenPositionObject tweenPositionObject = new TweenPositionObject();
                    tweenPositionObject.delay = 0f;
                    tweenPositionObject.ease = Ease.Linear;
                    tweenPositionObject.totalTime = 6f;
                    tweenPositionObject.tweenValue = gameObject.transform.position + new Vector3(0f, 300f, 0f);
                    mTweenComponent.positions[0] = tweenPositionObject;
                    // The next spawn and this label's removal run on the manager, which owns the
                    // coroutines.
                    mm.StartCoroutine(this.spawn());
                    mm.StartCoroutine(this.destroyLater(gameObject));
                    mTexts.Add(gameObject);
                }
            }
            yield break;
        }

        /// <summary>
        /// Credits reached from the world map return there; when the last cinematic has just been
        /// unlocked, the game is marked finished and the MetaGoal scene loads instead. The flag is
        /// cleared first so it does not carry over. From the menu, Back returns to Extras.
        /// </summary>
        private void OnBackClicked(Button button)
        {
            ParamsObject orCreateParamObject = LoadLevelHelper.GetOrCreateParamObject();
            if (orCreateParamObject.mCameFromWorldMap)
            {
                orCreateParamObject.mCameFromWorldMap = false;
                if (WorldMapPageHandler.Instance().IsLastCinematicJustUnlocked())
                {
                    orCreateParamObject.mGameFinished = true;
                    LoadLevelHelper.LoadLevel("MetaGoal");
                }
                else
                {
                    LoadLevelHelper.LoadWorldMap();
                }
            }
            else
            {
                mm.ChangeState(new Extra());
            }
        }

        /// <summary>
        /// The back button is made before the config is read, so a missing credits asset leaves a
        /// usable screen with no credits and unchanged music. Otherwise the current track is
        /// remembered, overall volume is scaled to a quarter, and the credits track fades in before
        /// the first spawn.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_CREDITS");
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
            TextAsset textAsset = AssetLoader.Load<TextAsset>("Configs/Credits");
            if (textAsset == null)
            {
                return;
            }
            creditEntries = textAsset.text.Split(new char[]
            {
                '\n',
                '\r'
            });
            previousBGM = AudioManager.current_BGM;
            AudioManager.VolumeMultiplier = 0.25f;
            AudioManager.FadeOutBGM(1f);
            AudioManager.PlayBGM("PRchap1_Voice");
            AudioManager.FadeInBGM(AudioManager.MusicVolume, 1f);
            mm.StartCoroutine(this.spawn());
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        /// <summary>
        /// Restores the remembered track and the full volume multiplier, removes Back, destroys
        /// every label still listed, then sets quit so coroutines that are already waiting leave
        /// everything alone.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            AudioManager.FadeOutBGM(1f);
            AudioManager.PlayBGM(previousBGM);
            AudioManager.FadeInBGM(AudioManager.MusicVolume, 1f);
            AudioManager.VolumeMultiplier = 1f;
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
            mm.StopCoroutine("spawn");
            mm.StopCoroutine("destroyLater");
            foreach (GameObject current in mTexts)
            {
                UnityEngine.Object.Destroy(current);
            }
            mTexts.Clear();
            quit = true;
        }
    }

    /// <summary>
    /// Detail page for one DLC episode: title, description, live price and a purchase button from a
    /// prefab. Back returns to Episodes, or to the main menu in the lite version.
    /// </summary>
    private class EpisodeDetail : MenuManager.State
    {
        private StoreKitProduct Product;

        private DLCContent dlc;

        private GameObject playButton;

        private GameObject backButton;

        private TextLabel price;

        private TextLabel description;

        private GameObject dlcButton;

        private MenuManager mm;

        private GameObject storeKitManager;

        /// <summary>
        /// Private, so the screen is always built with its DLC content.
        /// </summary>
        private EpisodeDetail()
        {
        }

        public EpisodeDetail(DLCContent dlc)
        {
            this.dlc = dlc;
        }

        private void OnPlayClicked(Button button)
        {
        }

        private void OnBackClicked(Button button)
        {
            if (AppVersionFlag.IsLite)
            {
                mm.ChangeState(new MainMenu());
            }
            else
            {
                mm.ChangeState(new Episodes());
            }
        }

        /// <summary>
        /// The price label starts empty; Update fills it every frame.
        /// </summary>
        private void CreatePriceLabel()
        {
            GameObject gameObject = new GameObject("Price");
            gameObject.transform.position = new Vector3(675f, -486f, 0f);
            price = gameObject.AddComponent<TextLabel>();
            price.text = string.Empty;
            price.characterSize = 32;
            price.textFromLocal = false;
            price.textMeshPrefab = "Prefabs/ButtonText";
            price.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            price.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            price.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            price.WrapText = false;
            price.MaxWidth = 0f;
            price.Recreate();
        }

        private void CreateDescriptionLabel()
        {
            GameObject gameObject = new GameObject("Description");
            gameObject.transform.position = new Vector3(675f, -254f, 0f);
            description = gameObject.AddComponent<TextLabel>();
            description.text = dlc.Description;
            description.characterSize = 28;
            description.textFromLocal = false;
            description.textMeshPrefab = "Prefabs/MultiLineParagraph";
            description.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
            description.font = (Resources.Load("GUI/LithosPro-Black") as Font);
            description.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            description.WrapText = true;
            description.MaxWidth = 348f;
            description.Recreate();
        }

        /// <summary>
        /// A new GameObject carrying a StoreKitManager is created on each visit and destroyed in
        /// LeaveState. LeaveState must also remove the static productListReceived subscription, or
        /// the static event would keep calling this state. Update runs once here so the price label
        /// has text on the first frame, and the product request goes out last, after the handler is
        /// subscribed.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            this.storeKitManager = new GameObject();
            this.storeKitManager.AddComponent<StoreKitManager>();
            StoreKitManager.productListReceived += new StoreKitManager.ProductListReceivedEventHandler(productListReceived);
            CreatePriceLabel();
            CreateDescriptionLabel();
            mm.SetTitle(dlc.Title);
            int buttonSlot = 0;
            playButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "PLAY", new Button.ButtonEmptyDelegate(OnPlayClicked));
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
            Update(mm);
            dlcButton = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/DLCButton")) as GameObject;
            EpisodeButton component = dlcButton.GetComponent<EpisodeButton>();
            // The DLC button gets the back button and the product identifier, and takes slot 4.
            component.backButton = backButton.GetComponent<Button>();
            component.productIdentifier = dlc.ProductIdentifier;
            component.GetComponent<Button>().Init(component.GetComponent<Button>(), this.mm.ButtonPositions[4]);
            component.Init();
            StoreKitBinding.requestProductData(dlc.ProductIdentifier);
        }

        /// <summary>
        /// Price text by case: downloaded content shows nothing; offline shows NETWORK_UNAVAILABLE;
        /// online with no product yet shows nothing. With a product, it shows the localized PRICE
        /// word, a colon, then the currency symbol and price, such as "Price: $1.99" when PRICE
        /// reads "Price".
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (!dlc.Downloaded)
            {
                if (NetworkUtils.isNetworkAvailable())
                {
                    if (Product == null)
                    {
                        price.Text = string.Empty;
                    }
                    else
                    {
                        string text = LocalizationManager.GetInstance().GetLocalizedText("PRICE").str + ": ";
                        price.Text = text + Product.currencySymbol + Product.price;
                    }
                }
                else
                {
                    price.Text = LocalizationManager.GetInstance().GetLocalizedText("NETWORK_UNAVAILABLE").str;
                }
            }
            else
            {
                price.Text = string.Empty;
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(playButton, new Button.ButtonEmptyDelegate(OnPlayClicked));
            playButton = null;
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
            UnityEngine.Object.Destroy(price.gameObject);
            UnityEngine.Object.Destroy(description.gameObject);
            dlcButton.GetComponent<Button>().FreeButton();
            UnityEngine.Object.Destroy(dlcButton);
            StoreKitManager.productListReceived -= new StoreKitManager.ProductListReceivedEventHandler(productListReceived);
            UnityEngine.Object.Destroy(this.storeKitManager);
        }

        /// <summary>
        /// Keeps the product whose identifier matches this DLC. If several match, the last one
        /// wins; a list without a match leaves Product unchanged.
        /// </summary>
        private void productListReceived(List<StoreKitProduct> productList)
        {
            UnityEngine.Debug.Log("total productsReceived: " + productList.Count);
            foreach (StoreKitProduct current in productList)
            {
                if (current.productIdentifier == dlc.ProductIdentifier)
                {
                    Product = current;
                }
            }
        }

        /// <summary>
        /// Disables Back for the length of an action that cannot be cancelled, until
        /// EndNonCancellableAction enables it again.
        /// </summary>
        public void StartNonCancellableAction(EpisodeButton caller)
        {
            backButton.GetComponent<Button>().SetEnabled(false);
        }

        public void EndNonCancellableAction(EpisodeButton caller)
        {
            backButton.GetComponent<Button>().SetEnabled(true);
        }
    }

    /// <summary>
    /// Episode list: Play resumes or starts the game, and one button per DLC entry opens that
    /// entry's detail page.
    /// </summary>
    private class Episodes : MenuManager.State
    {
        private GameObject playButton;

        private GameObject backButton;

        private MenuManager mm;

        private List<Button> purchaseButtons = new List<Button>();

        /// <summary>
        /// Maps each DLC button to its content; the click handler looks the clicked button up here.
        /// </summary>
        private Dictionary<Button, DLCContent> buttonConfigMap = new Dictionary<Button, DLCContent>();

        public Episodes()
        {
        }

        /// <summary>
        /// Frees and destroys each DLC button directly and removes its map entry.
        /// </summary>
        private void DestroyDLCButtons()
        {
            foreach (Button current in this.purchaseButtons)
            {
                this.buttonConfigMap.Remove(current);
                current.GetComponent<Button>().FreeButton();
                UnityEngine.Object.Destroy(current.gameObject);
            }
        }

        private void OnDLCUpdated()
        {
            DestroyDLCButtons();
            CreateButtons();
        }

        /// <summary>
        /// With nothing saved ("None") or a save that is not a valid resume, play starts at the
        /// default world map; otherwise the player is asked whether to continue.
        /// </summary>
        private void OnPlayClicked(Button button)
        {
            if (SaveGameGlobals.Instance.CurrentProfile.GameSaved == "None" || !SaveGameGlobals.Instance.CurrentProfile.IsValidResume)
            {
                LoadLevelHelper.LoadDefaultWorldMap();
            }
            else
            {
                mm.ChangeState(new ContinueConfirm());
            }
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        private void OnEpisodeClicked(Button button)
        {
            mm.ChangeState(new EpisodeDetail(this.buttonConfigMap[button]));
        }

        /// <summary>
        /// DLC buttons take slots from 1, after Play in slot 0, in the dictionary's enumeration
        /// order, and each is labelled with its DLC key looked up as a localization key. Slots 1 to
        /// 4 leave room for four entries; a fifth would index past ButtonPositions and throw.
        /// </summary>
        private void CreateButtons()
        {
            int buttonSlot = 1;
            using (Dictionary<string, DLCContent>.Enumerator enumerator = DLCConfig.DLCHash.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    KeyValuePair<string, DLCContent> current = enumerator.Current;
                    Button component = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], current.Key, new Button.ButtonEmptyDelegate(OnEpisodeClicked)).GetComponent<Button>();
                    purchaseButtons.Add(component);
                    this.buttonConfigMap.Add(component, current.Value);
                }
            }
        }

        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_EPISODES");
            int buttonSlot = 0;
            playButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "PLAY", new Button.ButtonEmptyDelegate(OnPlayClicked));
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
            CreateButtons();
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            DestroyDLCButtons();
            mm.DestroyButton(playButton, new Button.ButtonEmptyDelegate(OnPlayClicked));
            playButton = null;
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
        }
    }

    /// <summary>
    /// Extras screen: credits and the city screen, with the city button disabled in the lite
    /// version.
    /// </summary>
    private class Extra : MenuManager.State
    {
        private GameObject creditsButton;

        private GameObject myCityButton;

        private GameObject backButton;

        private MenuManager mm;

        public Extra()
        {
        }

        private void OnCreditsClicked(Button button)
        {
            mm.ChangeState(new Credits());
        }

        private void OnMyCityClicked(Button button)
        {
            this.mm.StartCoroutine(startMyCity());
        }

        /// <summary>
        /// After 0.05 seconds, sets Menu as the parameter object's scene to return to and loads
        /// MetaGoal.
        /// </summary>
        private IEnumerator startMyCity()
        {
            yield return new WaitForSeconds(0.05f);
            ParamsObject orCreateParamObject = LoadLevelHelper.GetOrCreateParamObject();
            orCreateParamObject.mSceneToLoad = "Menu";
            LoadLevelHelper.LoadLevel("MetaGoal");
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_EXTRAS");
            int buttonSlot = 0;
            creditsButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "CREDITS", new Button.ButtonEmptyDelegate(OnCreditsClicked));
            myCityButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "WORLD_MAP_MY_CITY", new Button.ButtonEmptyDelegate(OnMyCityClicked));
            if (AppVersionFlag.IsLite)
            {
                myCityButton.GetComponent<Button>().SetEnabled(false);
            }
            backButton = mm.CreateBackButton(new Button.ButtonEmptyDelegate(OnBackClicked));
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(creditsButton, new Button.ButtonEmptyDelegate(OnCreditsClicked));
            creditsButton = null;
            mm.DestroyButton(myCityButton, new Button.ButtonEmptyDelegate(OnMyCityClicked));
            myCityButton = null;
            mm.DestroyButton(backButton, new Button.ButtonEmptyDelegate(OnBackClicked));
            backButton = null;
        }
    }

    /// <summary>
    /// Main menu with five buttons filling all five slots in order: Play, Change profile, Settings,
    /// Extras and Quit.
    /// </summary>
    private class MainMenu : MenuManager.State
    {
        private GameObject playButton;

        private GameObject extraButton;

        private GameObject profileButton;

        private GameObject settingsButton;

        private GameObject quitButton;

        private MenuManager mm;

        public MainMenu()
        {
        }

        private void OnPlayClicked(Button button)
        {
            this.mm.StartCoroutine(startPlay());
        }

        /// <summary>
        /// Same resume test as the Play button on Episodes. No save or an invalid resume starts
        /// fresh, through the default world map when the new workflow is off or the Episodes screen
        /// when it is on; a valid resume opens ContinueConfirm. It reads CurrentProfile, so a
        /// current profile must exist.
        /// </summary>
        private IEnumerator startPlay()
        {
            yield return new WaitForSeconds(0.05f);
            if (SaveGameGlobals.Instance.CurrentProfile.GameSaved == "None" || !SaveGameGlobals.Instance.CurrentProfile.IsValidResume)
            {
                if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled)
                {
                    LoadLevelHelper.LoadDefaultWorldMap();
                }
                else
                {
                    mm.ChangeState(new Episodes());
                }
            }
            else
            {
                mm.ChangeState(new ContinueConfirm());
            }
        }

        private void OnExtraClicked(Button button)
        {
            mm.ChangeState(new Extra());
        }

        private void OnProfileClicked(Button button)
        {
            mm.ChangeState(new Profile());
        }

        private void OnQuitClicked(Button button)
        {
            mm.ChangeState(new QuitConfirm());
        }

        private void OnSettingsClicked(Button button)
        {
            mm.ChangeState(new Settings());
        }

        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_MAIN");
            int buttonSlot = 0;
            playButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "PLAY", new Button.ButtonEmptyDelegate(OnPlayClicked));
            profileButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "CHANGE_PROFILE", new Button.ButtonEmptyDelegate(OnProfileClicked));
            settingsButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "SETTINGS", new Button.ButtonEmptyDelegate(OnSettingsClicked));
            extraButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "EXTRAS", new Button.ButtonEmptyDelegate(OnExtraClicked));
            quitButton = mm.CreateButton(this.mm.ButtonPositions[buttonSlot++], "QUIT", new Button.ButtonEmptyDelegate(OnQuitClicked));
        }

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(playButton, new Button.ButtonEmptyDelegate(OnPlayClicked));
            playButton = null;
            mm.DestroyButton(extraButton, new Button.ButtonEmptyDelegate(OnExtraClicked));
            extraButton = null;
            mm.DestroyButton(profileButton, new Button.ButtonEmptyDelegate(OnProfileClicked));
            profileButton = null;
            mm.DestroyButton(settingsButton, new Button.ButtonEmptyDelegate(OnSettingsClicked));
            profileButton = null;
            mm.DestroyButton(quitButton, new Button.ButtonEmptyDelegate(OnQuitClicked));
            quitButton = null;
        }
    }

    /// <summary>
    /// Drives the intro animation. Update ticks it after the state, and its endOfAnimation callback
    /// ends WaitForEndOfAnim.
    /// </summary>
    private MenuGUIManager mGUIManager;

    /// <summary>
    /// Starts as StateNull. Update and OnGUI call it without a null check, so ChangeState must
    /// always be given a state.
    /// </summary>
    private MenuManager.State mCurrentState = new MenuManager.StateNull();

    private TextLabel title;

    private GameObject mProfileDisplay;

    /// <summary>
    /// Five button slots, 64 units apart in y. Screens address them by index 0 to 4, and any higher
    /// index throws.
    /// </summary>
    private readonly Vector2[] ButtonPositions = new Vector2[]
    {
        new Vector2(615f, 176f),
        new Vector2(615f, 240f),
        new Vector2(615f, 304f),
        new Vector2(615f, 368f),
        new Vector2(615f, 432f)
    };

    /// <summary>
    /// True as soon as the globals, any profile or any episode of any profile reports corruption.
    /// It stops at the first hit and changes nothing, unlike CorruptedWarning, which saves the
    /// records again.
    /// </summary>
    private bool IsSaveCorrupted
    {
        get
        {
            if (SaveGameGlobals.Instance.IsCorrupted)
            {
                return true;
            }
            using (Dictionary<int, SaveGameProfile>.ValueCollection.Enumerator enumerator = SaveGameGlobals.Instance.Profiles.Values.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    SaveGameProfile current = enumerator.Current;
                    if (current.IsCorrupted)
                    {
                        return true;
                    }
                    using (Dictionary<string, SaveGameProfileEpisode>.ValueCollection.Enumerator enumerator2 = current.Episodes.Values.GetEnumerator())
                    {
                        while (enumerator2.MoveNext())
                        {
                            if (enumerator2.Current.IsCorrupted)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Order matters: the old screen's LeaveState runs before the new EnterState, so its buttons
    /// are gone before the new ones take the same slots. Calls come from inside the old state's own
    /// handlers and coroutines, so by the time ChangeState returns, the caller's buttons and labels
    /// are already destroyed.
    /// </summary>
    private void ChangeState(MenuManager.State newState)
    {
        if (mCurrentState != null)
        {
            mCurrentState.LeaveState(this);
        }
        mCurrentState = newState;
        if (mCurrentState != null)
        {
            mCurrentState.EnterState(this);
        }
    }

    /// <summary>
    /// Single title label shared by all screens; SetTitle changes its text.
    /// </summary>
    private void CreateTitle()
    {
        GameObject gameObject = new GameObject("Title");
        gameObject.transform.position = new Vector3(737f, -138f, 0f);
        title = gameObject.AddComponent<TextLabel>();
        title.text = string.Empty;
        title.characterSize = 32;
        title.textFromLocal = false;
        title.textMeshPrefab = "Prefabs/ButtonText";
        title.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
        title.font = (Resources.Load("GUI/LithosPro-Black") as Font);
        title.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
        title.WrapText = false;
        title.MaxWidth = 0f;
        title.Recreate();
    }

    /// <summary>
    /// The title and profile labels are built before any state, because states call SetTitle and
    /// UpdateProfileLabel. mMenuToLoad is read and then cleared, so a request from another scene
    /// applies once. Credits, Extra and Episodes open directly; otherwise corrupted saves come
    /// first, then name entry when no profile is current, then the main menu. Every choice is
    /// wrapped in WaitForEndOfAnim.
    /// </summary>
    private void Start()
    {
        this.mGUIManager = new MenuGUIManager();
        CreateTitle();
        this.CreateProfileLabel();
        string menuToLoad = LoadLevelHelper.GetOrCreateParamObject().mMenuToLoad;
        LoadLevelHelper.GetOrCreateParamObject().mMenuToLoad = string.Empty;
        MenuManager.State state = null;
        switch (menuToLoad)
        {
        case "Credits":
            state = new Credits();
            break;
        case "Extra":
            state = new Extra();
            break;
        case "Episodes":
            state = new Episodes();
            break;
        default:
            if (this.IsSaveCorrupted)
            {
                state = new CorruptedWarning();
            }
            else if (SaveGameGlobals.Instance.CurrentProfile == null)
            {
                state = new EnterName(SaveGameGlobals.Instance.CurrentProfileIndex);
            }
            else
            {
                state = new MainMenu();
            }
            break;
        }
        WaitForEndOfAnim state2 = new WaitForEndOfAnim(state);
        mGUIManager.endOfAnimation = new MenuGUIManager.EndOfAnimation(state2.EndOfAnim);
        ChangeState(state2);
    }

    /// <summary>
    /// The current state updates before the GUI manager on every frame.
    /// </summary>
    private void Update()
    {
        this.mCurrentState.Update(this);
        this.mGUIManager.Update();
    }

    /// <summary>
    /// Looks the key up and takes both the text and the font size from localization, then builds
    /// the button.
    /// </summary>
    private GameObject CreateButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateButton(position, LocalizationManager.GetInstance().GetLocalizedText(locale), buttonDelegate);
    }

    /// <summary>
    /// Large menu button from the shared prefab. The click-sound handler is subscribed before the
    /// screen's handler, so a multicast invoke calls it first; DestroyButton removes both.
    /// </summary>
    private GameObject CreateButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject gameObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button component = gameObject.GetComponent<Button>();
        component.Init("large_button_up", "large_button_down", "large_button_over", "large_button_disable", position, string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton(locale));
        component.OnButtonClicked += new Button.ButtonEmptyDelegate(OnButtonClick);
        component.OnButtonClicked += buttonDelegate;
        return gameObject;
    }

    /// <summary>
    /// Return button at a fixed position outside the five slots, labelled with the RETURN_TO_MENU
    /// text.
    /// </summary>
    private GameObject CreateBackButton(Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject gameObject = (Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject);
        Button component = gameObject.GetComponent<Button>();
        component.Init("world_button_up", "world_button_down", "world_button_over", string.Empty, new Vector2(651f, 497f), string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton(LocalizationManager.GetInstance().GetLocalizedText("RETURN_TO_MENU")));
        component.OnButtonClicked += new Button.ButtonEmptyDelegate(OnButtonClick);
        component.OnButtonClicked += buttonDelegate;
        return gameObject;
    }

    /// <summary>
    /// Null is allowed and ignored, so screens can release buttons they never created.
    /// Unsubscribing with a new delegate works because C# delegates compare equal when their target
    /// and method match. Removing one that was never added does nothing, which covers the volume
    /// buttons made without OnButtonClick and the null handler for the display boxes.
    /// </summary>
    private void DestroyButton(GameObject buttonObject, Button.ButtonEmptyDelegate buttonDelegate)
    {
        if (buttonObject == null)
        {
            return;
        }
        Button component = buttonObject.GetComponent<Button>();
        component.OnButtonClicked -= buttonDelegate;
        component.OnButtonClicked -= new Button.ButtonEmptyDelegate(OnButtonClick);
        component.FreeButton();
        UnityEngine.Object.Destroy(buttonObject);
    }

    /// <summary>
    /// Text settings shared by every menu button. The string passed in is already localized, so
    /// textFromLocal is false.
    /// </summary>
    private static Button.TextLabel CreateTextLabelForButton(StringSizePair locale)
    {
        Button.TextLabel textLabel = new Button.TextLabel();
        textLabel.characterSize = locale.fontSize;
        textLabel.text = locale.str;
        textLabel.color = new Color(0.49019608f, 0.019607844f, 0f);
        textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        textLabel.position = new Vector2(0f, 0f);
        textLabel.pressedPositionScale = 0.9f;
        textLabel.pressedScale = 0.9f;
        textLabel.textFromLocal = false;
        return textLabel;
    }

    /// <summary>
    /// The percent is rounded for display, but values strictly between 99 and 100 are first pinned
    /// to 99, so 99.6 shows as 99 instead of rounding up to 100. With no current profile, the name
    /// argument is empty.
    /// </summary>
    private void CreateProfileLabel()
    {
        StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText("CURRENT_PROFILE_ON_WAX");
        float progressPercent = ProgressManager.GetProfileProgressPercent(SaveGameGlobals.Instance.CurrentProfile);
        if (progressPercent < 100f && progressPercent > 99f)
        {
            progressPercent = 99f;
        }
        string text;
        if (SaveGameGlobals.Instance.CurrentProfile != null)
        {
            text = string.Format(localizedText.str, SaveGameGlobals.Instance.CurrentProfile.ProfileName, Mathf.RoundToInt(progressPercent));
        }
        else
        {
            text = string.Format(localizedText.str, string.Empty, Mathf.RoundToInt(progressPercent));
        }
        mProfileDisplay = new GameObject("ProfileLabel");
        mProfileDisplay.transform.position = new Vector3(332f, -660f, 0f);
        TextLabel textLabel = mProfileDisplay.AddComponent<TextLabel>();
        textLabel.text = text;
        textLabel.characterSize = localizedText.fontSize;
        textLabel.textFromLocal = false;
        textLabel.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
        textLabel.material = (Resources.Load("GUI/RedLithosFontBlack") as Material);
        textLabel.font = (Resources.Load("GUI/LithosPro-Black") as Font);
        textLabel.color = new Color(0.45882353f, 0f, 0f, 1f);
        textLabel.WrapText = false;
        textLabel.MaxWidth = 0f;
        textLabel.Recreate();
    }

    /// <summary>
    /// Rebuilds the label text after the current profile changes. This path passes the unrounded
    /// float percent to string.Format and needs a current profile.
    /// </summary>
    private void UpdateProfileLabel()
    {
        StringSizePair localizedText = LocalizationManager.GetInstance().GetLocalizedText("CURRENT_PROFILE_ON_WAX");
        string text = string.Format(localizedText.str, SaveGameGlobals.Instance.CurrentProfile.ProfileName, ProgressManager.GetProfileProgressPercent(SaveGameGlobals.Instance.CurrentProfile));
        mProfileDisplay.GetComponent<TextLabel>().text = text;
        mProfileDisplay.GetComponent<TextLabel>().Recreate();
    }

    /// <summary>
    /// An empty string turns off textFromLocal, so the empty title is shown as it is; any other
    /// value is treated as a localization key.
    /// </summary>
    private void SetTitle(string locale)
    {
        title.textFromLocal = (locale != string.Empty);
        title.Text = locale;
    }

    /// <summary>
    /// Shared click sound, hooked into every button made by CreateButton and CreateBackButton and
    /// into Profile's delete buttons.
    /// </summary>
    private void OnButtonClick(Button button)
    {
        AudioManager.PlaySFX("01_menu_click");
    }

    /// <summary>
    /// Forwards each GUI event to the current state; of the screens, only EnterName and Settings
    /// draw anything.
    /// </summary>
    private void OnGUI()
    {
        mCurrentState.OnGui(this);
    }
}
