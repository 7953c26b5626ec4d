/*
 * Shows a bottom menu bar for the selected building: background sprites, the building's icon, name
 * and description, and a set of buttons, progress bars and text labels built from menu definitions
 * parsed out of the Configs/Menu text asset into MenuInfoTable. SetCurrentMenu(Building) records
 * the selection and rebuilds the info area. Update then calls UpdateInteractionSection every
 * frame, which switches mCurrentMenu between the building's own menu, a progress-bar menu and an
 * inaccessible notice as the building's state changes. Each switch frees the elements held in
 * mMenuElements before new ones are created. Scenario callbacks registered in Start keep a set of
 * unlocked menu UIDs and place tutorial arrows over matching buttons, and the camera type stored
 * by PositionGUI decides every screen offset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Besides the display, the component keeps mCurrentBuilding (null when nothing is selected),
/// mCurrentMenu (0 when no menu is shown) and MenuInfoTable, which maps each integer menu ID to its
/// parsed MenuInfo.
/// </summary>
public class BottomMenuGUI : MonoBehaviour, IDisposable
{
    // List Menu UID
    public enum MenuUniqueID
    {
        /// <summary>
        /// The enum values are menu IDs compared against mCurrentMenu and against the IDs returned
        /// by Building.GetMenuID, so changing a value changes which configured menu it refers to.
        /// </summary>
        MenuHouse1      = 1001,
        MenuHouse2      = 1005,
        MenuHouse3      = 1009,
        MenuSanctuary   = 1013,
        /// <summary>
        /// SetCurrentMenu(Building) tests for this build site value as the literal 1014, not
        /// through this enum member.
        /// </summary>
        MenuBuildSite   = 1014,
        MenuQuarry      = 1015,
        MenuQuarryOption_100 = 2015,
        MenuMarket      = 1016,
        MenuPyramid1    = 1017,
        MenuTemple      = 1020,
        MenuEmbellishSite = 1021,
        MenuFountain    = 1022,
        MenuStatue      = 1023,
        MenuObelisk     = 1024,
        MenuTree        = 1025,
        MenuIncenseOffering = 1026,
        MenuRaeEye          = 1027,
        MenuNomad       = 3001,
        MenuRockObstacle = 1030,
        MenuTreasure    = 2001,
        SubmenuHouse    = 2101,
        SubmenuSpecial  = 2102,
        ProgressBar     = 2103,
        InnaccessibleText = 2106,
        HireWorkerMenu    = 2011,
    };

    private bool mScenario_IsTutoTooltip = false;
    /// <summary>
    /// When true, a scenario has taken over the menu. OnScenarioLock sets it on
    /// ScenarioUnlocked.None and clears it on ScenarioUnlocked.Everything.
    /// </summary>
    private bool mScenario_IsMenuControlled = false;
    /// <summary>
    /// Each key is a menu UID stored with itself as the value. Only key membership is ever tested,
    /// by IsMenuItemLocked and IsItemLocked.
    /// </summary>
    private System.Collections.Hashtable mScenario_UnlockedMenu = new System.Collections.Hashtable();

    public readonly string DEV_LOADING_PATH = "http://dev.gamehost.example/pyramid/";
    /// <summary>
    /// Request whose text getConfig parses once it completes. Only the explicit Dispose() releases
    /// it.
    /// </summary>
    private WWW www;

    // Sprite
    private Sprite mBgSpriteLeftPart;
    private Sprite mBgSpriteRightPart;
    private Sprite mBgSpriteSeparator;
    
    // Building Linked to this menu
    private Building mCurrentBuilding;

    // Current Menu
    private int mCurrentMenu;

    // Elements
    private Sprite mCurrentSelectionIcon;
    private TextMesh mSelectionName;
    private TextMesh mSelectionDescription;
    private TextMesh mLevelID;

    /// <summary>
    /// Written only by PositionGUI and read by every Create method, so PositionGUI has to run
    /// before any menu element is built.
    /// </summary>
    private AutoAdjustingCamera.CameraType mCurrentCameraType;

    // Info for Menus
    private Hashtable MenuInfoTable = new Hashtable();
    
    // Current Menu elements
    private IList<UnityEngine.Object> mMenuElements = new List<UnityEngine.Object>();

    // Popup
    public ResourcePopup mResourcePopup;
    public TextPopup    mTextPopup;

    /// <summary>
    /// Replaces the parsed menus with an empty table. GetMenuInfo then returns null for every ID
    /// until ParseConfig fills the table again.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        MenuInfoTable = new Hashtable();
    }

    // Local functions...
    public void PositionGUI()
    {
        // Uses the platform camera type of the most recent AutoAdjustingCamera instance.
        AutoAdjustingCamera camera = AutoAdjustingCamera.LastInstance;
        PositionGUI(camera.PlatformCamera);
    }

    /// <summary>
    /// Lays out the bar in a 1024x768 space. SD mode insets the background 32 units from each side
    /// and raises it 64 from the bottom edge. For a left part 100 high, SD gives y = 768 - 100 - 64
    /// = 604, and the other mode gives 668.
    /// </summary>
    public void PositionGUI(AutoAdjustingCamera.CameraType type)
    {
        mCurrentCameraType = type;

        if(mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
        {
            // The separator at 321 in SD is the 289 of the other mode shifted by the same 32
            // inset. The text offsets differ by the same amounts: x by +32, and y by +64 on the
            // negated axis the text meshes use.
            mBgSpriteLeftPart.SetPosition(32, 768 - mBgSpriteLeftPart.height - 64);
            mBgSpriteRightPart.SetPosition(1024 - mBgSpriteRightPart.width - 32, 768 - mBgSpriteRightPart.height - 64);
            mBgSpriteSeparator.SetPosition(321, 768 - mBgSpriteSeparator.height - 64);

            mSelectionDescription.transform.position = new Vector3(152, -645, -630);
            mSelectionName.transform.position = new Vector3(57, -610, -630);
            mLevelID.transform.position = new Vector3(187, -638, -630);
        }
        else
        {
            mBgSpriteLeftPart.SetPosition(0, 768 - mBgSpriteLeftPart.height);
            mBgSpriteRightPart.SetPosition(1024 - mBgSpriteRightPart.width, 768 - mBgSpriteRightPart.height);
            mBgSpriteSeparator.SetPosition(289, 768 - mBgSpriteSeparator.height);

            mSelectionDescription.transform.position = new Vector3(120, -709, -630);
            mSelectionName.transform.position = new Vector3(25, -674, -630);
            mLevelID.transform.position = new Vector3(155, -702, -630);
        }

        // The background sprites sit at depth -620 and the text meshes at -630.
        // mCurrentSelectionIcon uses -620 as well.
        mBgSpriteLeftPart.SetZ(-620);
        mBgSpriteRightPart.SetZ(-620);
        mBgSpriteSeparator.SetZ(-620);
    }

    /// <summary>
    /// The order matters: the sprites and text meshes must exist before PositionGUI moves them, and
    /// the menu table is parsed before any menu can be shown.
    /// </summary>
    void Start()
    {
        // Asset init
        mBgSpriteLeftPart = SpriteSet.InstanciateSprite("bottom_bg_left_part");
        mBgSpriteRightPart = SpriteSet.InstanciateSprite("bottom_bg_right_part");
        mBgSpriteSeparator = SpriteSet.InstanciateSprite("bottom_bg_separator");
        
        mBgSpriteLeftPart.SetDrawLayer(1);
        mBgSpriteRightPart.SetDrawLayer(0);
        mBgSpriteSeparator.SetDrawLayer(2);
    
        // The HOUSE_TAX locale text holds a %% placeholder. It is filled with the collected gold
        // only when a house building up to House5 is already selected. Otherwise the text is
        // cleared.
        GameObject obj = LocalizationManager.GetInstance().CreateTextMeshFromLocale("HOUSE_TAX", "TextLithosBlack");
        mSelectionDescription = obj.GetComponent<TextMesh>();
        if (mCurrentBuilding && mCurrentBuilding.GetBuildingInfo().buildingTypeID <= BuildingTypeID.House5)
        {
            mSelectionDescription.text = mSelectionDescription.text.Replace("%%", mCurrentBuilding.GetBuildingInfo().CollectedGold.ToString());
        }
        else
        {
            mSelectionDescription.text = string.Empty;
        }

        obj = LocalizationManager.GetInstance().CreateTextMeshFromLocale("ITEM_NAME", "TextLithosBlack");
        mSelectionName = obj.GetComponent<TextMesh>();
        mSelectionName.text = string.Empty;

        // The LEVEL_ID text shows the number of the level being played. Its %% placeholder is
        // replaced with mLevelToLoad.
        obj = LocalizationManager.GetInstance().CreateTextMeshFromLocale("LEVEL_ID", "TextLithosBlackCentered");
        mLevelID = obj.GetComponent<TextMesh>();
        mLevelID.text = mLevelID.text.Replace("%%", LoadLevelHelper.GetOrCreateParamObject().mLevelToLoad.ToString());

        // Must come after the three text meshes above are created, because PositionGUI moves them.
        PositionGUI();

        // Load Menus from config file
        LoadMenuFromConfig();

        // Text Label for all buttons
        CreateTextLabelForButton();

        // Popup
        GameObject objPopup = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/ResourcePopup")) as GameObject;
        // Both popups are created once here. HidePopup checks them for null because it can run
        // before Start.
        mResourcePopup = objPopup.GetComponent<ResourcePopup>();
        mResourcePopup.Init();

        GameObject objPopup2 = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/TextPopup")) as GameObject;
        mTextPopup = objPopup2.GetComponent<TextPopup>();
        mTextPopup.Init();

        // From here on, scenario locks and scenario begin events reach OnScenarioLock and
        // OnScenarioEvent.
        ScenarioManager.RegisterLock(OnScenarioLock);
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
    }
    
    /// <summary>
    /// Places tutorial animations over the buttons of the current menu that match the event's
    /// target, and for a "hammer" misc target at a fixed point on screen. Events whose target is
    /// not a Button, ButtonRange or Misc are ignored.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {

        // At most one of these casts succeeds, so at most one of the three targets is non-null.
        ScenarioManager.ScenarioAnimationTarget.Misc            miscTarget  = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
        ScenarioManager.ScenarioAnimationTarget.Button          buttonTarget        = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Button;
        ScenarioManager.ScenarioAnimationTarget.ButtonRange     buttonRangeTarget   = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.ButtonRange;
        if (buttonTarget == null && buttonRangeTarget == null && miscTarget == null)
        {
            return;
        }

        // Looked up by name on each event that passes the target check, before any match is known.
        TutorialAnimation animation = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();

        // Vertical offset from a button's centre to the animation anchor. Animation types between
        // arrow_up and arrow_down in enum order use -94, and all others use -80.
        Vector2 offsetPos = new Vector2(0, -80);
        if (scenarioEvent.AnimType >= TutorialAnimationType.arrow_up && scenarioEvent.AnimType <= TutorialAnimationType.arrow_down)
        {
            offsetPos = new Vector2(0, -94);
        }

        // Only Button entries of mMenuElements can be targets. Progress bars and text labels are
        // skipped.
        foreach (UnityEngine.Object go in mMenuElements)
        {
            Button bt = go as Button;
            if (bt == null)
            {
                continue;
            }

			bool match = false;
			// A Button target with a negative SubMenu matches by button UID. Otherwise it matches
			// on the button's submenu ID. For example, SubMenu 2101 matches every button whose
			// mSubMenuID is 2101, whatever its UID.
			match |= buttonTarget != null && (buttonTarget.SubMenu < 0 && bt.UID == buttonTarget.ID || buttonTarget.SubMenu >= 0 && bt.mSubMenuID == buttonTarget.SubMenu);
			// Range bounds are inclusive. Min 1001 and Max 1005 match UIDs 1001 through 1005.
			match |= buttonRangeTarget != null && buttonRangeTarget.Min <= bt.UID && buttonRangeTarget.Max >= bt.UID;
			
			if (match)
			{
				// The last argument tells the animation whether it belongs to a range target.
				animation.DisplayTutorialAnimation(bt.GetCenterPosition() + offsetPos, scenarioEvent.AnimType, buttonRangeTarget != null);
				
				// A single Button target stops at the first matching button. A range keeps looping
				// so that every matching button gets an animation.
				if (buttonRangeTarget == null)
				{
					break;
				}
			}
        }

        if (miscTarget != null)
        {
            switch (miscTarget.Target)
            {
                // Only "hammer" is handled. Any other misc target string shows nothing.
                case "hammer":
                    animation.DisplayTutorialAnimation(new Vector2(680, 663), TutorialAnimationType.arrow_on_top_down);
                    break;

            }
        }
    }

    // -- Tuto stuff :

    public bool IsMenuControlled()
    {
        return mScenario_IsMenuControlled;
    }

    /// <summary>
    /// Returns true for any UID not added since the last clear, whatever the value of
    /// mScenario_IsMenuControlled.
    /// </summary>
    public bool IsMenuItemLocked(int UID)
    {
        return mScenario_UnlockedMenu.Contains(UID) == false;
    }

    /// <summary>
    /// Applies one scenario unlock message. Everything and None both clear the unlocked set; Menu
    /// adds one UID and MenuRange adds a range. The type checks are independent, so the effects of
    /// several matching types would all apply.
    /// </summary>
    public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
    {
        // Unlocking everything releases scenario control and empties the set.
        if (unlock is ScenarioManager.ScenarioUnlocked.Everything)
        {
            mScenario_IsMenuControlled = false;
            mScenario_UnlockedMenu.Clear();
        }

        // None takes control of the menu and empties the set, so IsMenuItemLocked then reports
        // every UID as locked.
        if (unlock is ScenarioManager.ScenarioUnlocked.None)
        {
            mScenario_IsMenuControlled = true;
            mScenario_UnlockedMenu.Clear();
        }

        ScenarioManager.ScenarioUnlocked.Menu menuUnlocked = unlock as ScenarioManager.ScenarioUnlocked.Menu;
        if (menuUnlocked != null)
        {
            // Adding a UID that is already present overwrites the entry, so duplicates do no harm.
            mScenario_UnlockedMenu[menuUnlocked.UID] = menuUnlocked.UID;
        }

        ScenarioManager.ScenarioUnlocked.MenuRange range = unlock as ScenarioManager.ScenarioUnlocked.MenuRange;
        if (range != null)
        {
            // Inclusive loop. Min 1013 and Max 1016 add 1013, 1014, 1015 and 1016, and Min greater
            // than Max adds nothing.
            for (int i = range.Min; i <= range.Max; i++)
            {
                mScenario_UnlockedMenu[i] = i;
            }
        }
    }
	
    public bool IsTutoTooltip()
    {
        return mScenario_IsTutoTooltip;
    }

    /// <summary>
    /// Gives the same answer as IsMenuItemLocked: true unless menuID was unlocked since the last
    /// clear.
    /// </summary>
    public bool IsItemLocked(int menuID)
    {
        if (mScenario_UnlockedMenu.Contains(menuID)) 
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds one element per item of the menu whose ID is mCurrentMenu, in config order, and adds
    /// each to mMenuElements. If no menu has that ID, for example 0, nothing is created.
    /// </summary>
    private void CreateMenuElements()
    {
        MenuInfo item = GetMenuInfo(mCurrentMenu);

        if (item != null)
        {
            foreach (MenuItemInfo menuItem in item.menuItems)
            {
                // Item types are compared as exact, case-sensitive strings taken from the config
                // TYPE key.
                if (menuItem.type == "button")
                {
                    mMenuElements.Add(CreateButton(menuItem, item.script));
                }
                else if (menuItem.type == "progress_bar")
                {
                    mMenuElements.Add(CreateProgressBar(menuItem, item.script));
                }
                else if (menuItem.type == "split_progress_bar")
                {
                    mMenuElements.Add(CreateSplitProgressBar(menuItem, item.script));
                }
                else if (menuItem.type == "text")
                {
                    mMenuElements.Add(CreateText(menuItem, item.script));
                }
                else
                {
                    // Unknown types are logged and skipped, so the rest of the menu is still
                    // built.
                    Debug.LogError("BottomMenuGUI.cs -> UNKNOWN MENU TYPE");
                }
            }
        }
    }

    public void FreeMenuElements()
    {
        // Sprites are freed before each GameObject is destroyed. Objects of any other kind are
        // only dropped from the list. Each element is deactivated first: the Destroy only takes
        // effect at the end of the frame, and its scripts must get no more Update with freed sprites.
        foreach (UnityEngine.Object obj in mMenuElements)
        {
            ((Component)obj).gameObject.SetActive(false);
            if (obj is Button)
            {
                ((Button)obj).FreeButton();
                Destroy(((Button)obj).gameObject);
            }
            else if (obj is ProgressBar)
            {
                ((ProgressBar)obj).FreeSprite();
                Destroy(((ProgressBar)obj).gameObject);
            }
            else if (obj is SplitProgressBar)
            {
                ((SplitProgressBar)obj).FreeSprite();
                Destroy(((SplitProgressBar)obj).gameObject);
            }
            else if (obj is TextMesh)
            {
                Destroy(((TextMesh)obj).gameObject);
            }
        }

        // Emptying the list keeps the next FreeMenuElements call from touching destroyed objects.
        mMenuElements.Clear();
    }

    /// <summary>
    /// Creates a Button from its prefab and places it. A button whose unlock level is above the
    /// current level shows only the key-hole image, with no action, no submenu and no popups.
    /// </summary>
    private Button CreateButton(MenuItemInfo menuItem, string script)
    {
        GameObject buttonObj = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObj.GetComponent<Button>();

        Vector2 buttonPosition;

        if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
        {
            // The term 1024 - (1024 - positionX) equals positionX. With positionX 500 and
            // positionY 700, SD gives (468, 636) and the other camera type gives (500, 700).
            buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX) - 32, (menuItem.positionY - 64));
        }
        else
        {
            buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY);   
        }

        // The script component named by the menu is added only to unlocked buttons, so locked
        // buttons never get the menu's behaviour.
        if(menuItem.unlockedLevel > LevelLoader.Instance.GetCurrentLevel())
        {
            button.Init("key_hole_button", "key_hole_button", "key_hole_button", "key_hole_button", buttonPosition, string.Empty, 0, false, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
        }
        else
        {
            // Adds the component by type name, taken from the menu's SCRIPT key.
            buttonObj.AddComponent(script);

            bool resourcePopupEnabled = true;
            // The two exchange buttons use the big hover image. All other buttons use the normal
            // one. Pressed and disabled images are found by appending "_down" and "_disable" to
            // the item name.
            if (menuItem.itemName == "custom_exchange_button" || menuItem.itemName == "exchange_button")
            {
                button.Init(menuItem.itemName, 
                            menuItem.itemName + "_down", 
                            "big_button_mouse_over", 
                            menuItem.itemName + "_disable",
                            buttonPosition, 
                            menuItem.action, 
                            menuItem.submenuID, 
                            resourcePopupEnabled, 
                            menuItem.hasResourcePopup,
                            menuItem.hasTextPopup,
                            menuItem.tooltipTextID, 
                            menuItem.tooltipTitleID,
                            CreateTextLabelForButton());
            }
            else
            {
                button.Init(menuItem.itemName, 
                            menuItem.itemName + "_down", 
                            "button_mouse_over", 
                            menuItem.itemName + "_disable",
                            buttonPosition, 
                            menuItem.action, 
                            menuItem.submenuID, 
                            resourcePopupEnabled, 
                            menuItem.hasResourcePopup,
                            menuItem.hasTextPopup,
                            menuItem.tooltipTextID, 
                            menuItem.tooltipTitleID,
                            CreateTextLabelForButton());                
            }
        }

        // Set for locked and unlocked buttons alike, so OnScenarioEvent can match even a key-hole
        // button by UID.
        button.UID = menuItem.buttonUID;

        return button;
    }

    /// <summary>
    /// Returns a new label on each call, so every button gets its own TextLabel. The label text is
    /// not looked up in the locale (textFromLocal is false).
    /// </summary>
    private static Button.TextLabel CreateTextLabelForButton()
    {
        Button.TextLabel label = new Button.TextLabel();
        label.characterSize = 28;
        label.color = new Color(0.5686275f, 0.0627451f, 0.0627451f);
        label.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        label.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        label.position = new Vector2(0.0f, 22.0f);
        label.pressedPositionScale = 0.9f;
        label.pressedScale = 0.9f;
        label.textFromLocal = false;

        return label;
    }

    /// <summary>
    /// Creates a ProgressBar whose fill value comes from a method of mCurrentBuilding. A menu
    /// holding a progress bar can therefore only be built while a building is selected.
    /// </summary>
    private ProgressBar CreateProgressBar(MenuItemInfo menuItem, string script)
    {
        GameObject buttonObj = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/ProgressBar")) as GameObject;
        ProgressBar bar = buttonObj.GetComponent<ProgressBar>();

        Vector2 buttonPosition;

        string prefix = menuItem.itemName;
        // For "rent_progress" the value source depends on the building: markets use trade
        // progress, ports use port trade progress, special buildings use generic progress, and
        // every other building uses rent progress.
        if(menuItem.itemName == "rent_progress")
        {   
            if (mCurrentBuilding.GetBuildingInfo().buildingTypeID == BuildingTypeID.Market)
            {
                bar.SetDelegate(mCurrentBuilding.GetTradeProgress);
            }
            else if(mCurrentBuilding.GetBuildingInfo().IsPort)
            {
                bar.SetDelegate(mCurrentBuilding.GetTradePortProgress);
            }
            else if(mCurrentBuilding.GetBuildingInfo().IsSpecial)
            {
                bar.SetDelegate(mCurrentBuilding.GetProgress);
            }
            else
            {
                bar.SetDelegate(mCurrentBuilding.GetRentProgress);
            }

            // This bar is shifted +32 in SD while the others below are shifted -32. With positionX
            // 100, SD places this bar at x 132 and the other bars at x 68.
            if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
            {
                buttonPosition = new Vector2(menuItem.positionX + 32, menuItem.positionY - 64);
            }
            else
            {
                buttonPosition = new Vector2(menuItem.positionX, menuItem.positionY);   
            }
        }
        else if(menuItem.itemName == "temple_progress")
        {
            bar.SetDelegate(mCurrentBuilding.GetTempleProgress);

            // The temple bar reuses the "action_progress" sprite set instead of sprites named
            // after its item.
            prefix = "action_progress";

            if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
            {
                buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX) - 32, (menuItem.positionY - 64));
            }
            else
            {
                buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY);   
            }
        }
        else
        {
            bar.SetDelegate(mCurrentBuilding.GetProgress);

            if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
            {
                buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX) - 32, (menuItem.positionY - 64));
            }
            else
            {
                buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY);   
            }
        }

        // The sprite names come from the prefix: "_background", "_bar" and "_ornement".
        bar.Init(prefix + "_background", prefix + "_bar", prefix + "_ornement" , buttonPosition, new Vector2(5, 3), ProgressBar.Orientation.Horizontal, ProgressBar.Direction.Fill);
        // Runs one update straight after Init so the bar shows the building's current value before
        // its first frame.
        bar.Update();

        return bar;
    }

    /// <summary>
    /// Creates a segmented bar with one segment per worker in the building's WorkersCost. The
    /// segments are filled from the building's eater character count.
    /// </summary>
    private SplitProgressBar CreateSplitProgressBar(MenuItemInfo menuItem, string script)
    {
        GameObject buttonObj = GameObject.Instantiate(AssetLoader.Load<GameObject>("GUI/SplitProgressBar")) as GameObject;
        SplitProgressBar bar = buttonObj.GetComponent<SplitProgressBar>();

        bar.SetDelegate(mCurrentBuilding.GetEaterCharacterCount);

        Vector2 buttonPosition;

        if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
        {
            buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX) - 32, (menuItem.positionY - 64));
        }
        else
        {
            buttonPosition = new Vector2(1024 - (1024 - menuItem.positionX), menuItem.positionY);   
        }

        // Sprite names are the item name for a filled segment and the item name plus "_empty" for
        // an empty one.
        bar.Init(menuItem.itemName, menuItem.itemName + "_empty" , buttonPosition, SplitProgressBar.Orientation.Horizontal, SplitProgressBar.Direction.Fill, mCurrentBuilding.GetBuildingInfo().WorkersCost);
        bar.Update();

        return bar;
    }

    /// <summary>
    /// Creates a localized text mesh using the item's TEXTID and FONT keys. The script argument is
    /// not used.
    /// </summary>
    private TextMesh CreateText(MenuItemInfo menuItem, string script)
    {
        GameObject obj = LocalizationManager.GetInstance().CreateTextMeshFromLocale(menuItem.textID, menuItem.font);
        TextMesh text = obj.GetComponent<TextMesh>();

        Vector2 position;
        if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
        {
            // Text meshes use a negated y axis. positionY 700 becomes y -636 in SD and y -700
            // otherwise, matching the negative y values PositionGUI gives the fixed texts.
            position = new Vector2(1024 - (1024 - menuItem.positionX), -menuItem.positionY + 64);
        }
        else
        {
            position = new Vector2(1024 - (1024 - menuItem.positionX), -menuItem.positionY);   
        }

        text.transform.position = position;

        return text;
    }

    /// <summary>
    /// Coroutine that waits for the www request to finish, then parses its text the same way
    /// LoadMenuFromConfig parses the local asset.
    /// </summary>
    private IEnumerator getConfig()
    {
        yield return www;

        string configstring = this.www.text; 
        List<Node> config_array = new List<Node>();
        config_array = ConfigManager.getConfig(configstring);
        ParseConfig(config_array);
    }
    
    /// <summary>
    /// Turns a flat node list into MenuInfo entries. A MENU_ITEM section end builds one item from
    /// the keys collected since that section began. A MENU section end attaches all items collected
    /// since the previous MENU end and stores the menu under MENUID.
    /// </summary>
    private void ParseConfig(List<Node> config_array)
    {
            // The key tables are replaced, not cleared, when a section of the same name starts, so
            // a missing key reads as null rather than an earlier value.
            Hashtable MenuTable = new Hashtable();
            Hashtable MenuItemTable = new Hashtable();
            List<MenuItemInfo> MenuItemList = new List<MenuItemInfo>();
            string currentSection = string.Empty;
            
            foreach(Node node in config_array)
            {    
                    // Any other section name also becomes currentSection, but its key nodes are
                    // then stored nowhere.
                    if(node.type == NodeType.Section)
                    {
                            if(node.name == "MENU")
                            {
                                MenuTable = new Hashtable();
                            }
                            else if(node.name == "MENU_ITEM")
                            {
                                MenuItemTable = new Hashtable();
                            }
                            currentSection = node.name;
                    }
                    else if(node.type == NodeType.Section_end && node.name == "MENU")
                    {
                            // Convert.ToInt32 and Convert.ToBoolean turn a missing key (null) into
                            // 0 or false. Missing string keys stay null.
                            MenuInfo menu = new MenuInfo();
                            menu.menuID = Convert.ToInt32(MenuTable["MENUID"]);
                            menu.script = (string)MenuTable["SCRIPT"];
                            menu.menuItems = new List<MenuItemInfo>();
                            // Each item is copied into a new MenuItemInfo because MenuItemList is
                            // cleared and reused for the next menu.
                            foreach(MenuItemInfo item in MenuItemList)
                            {    
                                    MenuItemInfo MenuItem =  new MenuItemInfo();
                                    MenuItem.itemName = item.itemName;
                                    MenuItem.textID = item.textID;
                                    MenuItem.buttonUID = item.buttonUID;
                                    MenuItem.type = item.type;
                                    MenuItem.unlockedLevel = item.unlockedLevel;
                                    MenuItem.submenuID = item.submenuID;
                                    MenuItem.action = item.action;
                                    MenuItem.positionX = item.positionX;
                                    MenuItem.positionY = item.positionY;
                                    MenuItem.hasResourcePopup = item.hasResourcePopup;
                                    MenuItem.hasTextPopup = item.hasTextPopup;
                                    MenuItem.tooltipTitleID = item.tooltipTitleID;
                                    MenuItem.tooltipTextID = item.tooltipTextID;
                                    MenuItem.font = item.font;
                                    menu.menuItems.Add(MenuItem);
                            }
                            // Hashtable.Add throws an ArgumentException if two MENU sections share
                            // a MENUID, or if the table already holds that ID from an earlier
                            // parse.
                            MenuInfoTable.Add(Convert.ToInt32(MenuTable["MENUID"]), menu);
                            // Clearing here means items always belong to the next MENU section
                            // that closes after them.
                            MenuItemList.Clear();
                    }
                    else if(node.type == NodeType.Section_end && node.name == "MENU_ITEM")
                    {
                            MenuItemInfo MenuItem =  new MenuItemInfo();
                            MenuItem.buttonUID = Convert.ToInt32(MenuItemTable["BUTTONUID"]);
                            MenuItem.itemName = (string)MenuItemTable["ITEMNAME"];
                            MenuItem.textID = (string)MenuItemTable["TEXTID"];
                            MenuItem.type = (string)MenuItemTable["TYPE"];
                            MenuItem.submenuID =  Convert.ToInt32(MenuItemTable["SUBMENUID"]);
                            MenuItem.unlockedLevel = Convert.ToInt32(MenuItemTable["UNLOCKEDLEVEL"]);
                            MenuItem.action =(string)MenuItemTable["ACTION"];
                            MenuItem.positionX = Convert.ToInt32(MenuItemTable["POSITIONX"]);
                            MenuItem.positionY = Convert.ToInt32(MenuItemTable["POSITIONY"]);
                            MenuItem.hasResourcePopup = Convert.ToBoolean((MenuItemTable["HASRESOURCEPOPUP"]));
                            MenuItem.hasTextPopup = Convert.ToBoolean(MenuItemTable["HASTEXTPOPUP"]);
                            MenuItem.tooltipTitleID = (string)MenuItemTable["TOOLTIP_TITLE_ID"];
                            MenuItem.tooltipTextID = (string)MenuItemTable["TOOLTIP_TEXT_ID"];
                            MenuItem.font = (string)MenuItemTable["FONT"];
                            // Items wait in this list until the enclosing MENU section closes.
                            MenuItemList.Add(MenuItem);
                    }
                    else
                    {
                            // Key nodes go to the table of the most recently opened section. Keys
                            // that follow a MENU_ITEM end but come before the MENU end still go to
                            // MenuItemTable.
                            if(currentSection == "MENU")
                            {
                                MenuTable[node.name] = node.value; 
                            }
                            else if(currentSection == "MENU_ITEM")
                            {
                                MenuItemTable[node.name] = node.value; 
                            }
                    }
            }

    }
    private void LoadMenuFromConfig()
    {
            Debug.Log("Loading MENUS From LOCAL");
            // If the asset is missing, an empty list is parsed, so MenuInfoTable gains no entries
            // and every menu lookup returns null.
            TextAsset config = AssetLoader.Load<TextAsset>("Configs/Menu");
            List<Node> config_array = new List<Node>();
            if(config != null)
                config_array = ConfigManager.getConfig(config.text);
            ParseConfig(config_array);
    }
    
    public MenuInfo GetMenuInfo(int menuID)
    {
        try
        {
            // The Hashtable indexer returns null for a missing key, so an unknown ID gives null
            // without the catch. The catch only fires when the stored value cannot be cast to
            // MenuInfo.
            return (MenuInfo)MenuInfoTable[menuID];
        }
        catch
        {
            Debug.Log("Unknown Menu");
            return null;
        }
    }

    void Update()
    {
        // The interaction section is re-checked each frame, so state changes of the selected
        // building switch menus without any explicit call.
        UpdateInteractionSection();
    }

    public int GetCurrentBuildingID()
    {
        // 0 stands for "no building selected".
        if(mCurrentBuilding == null)
        {
            Debug.Log("Crash vit? GetCurrentBuildingID");
            return 0;
        }
        return mCurrentBuilding.GetUniqueID();
    }

    public void CloseMenu()
    {
        // SetCurrentMenu hides the level ID, so the renderer is enabled again afterwards to show
        // it while nothing is selected.
        SetCurrentMenu(null);
        mLevelID.renderer.enabled = true;
    }

    /// <summary>
    /// Selects a building (or null to deselect) and rebuilds the bar for it. Popups are hidden only
    /// when the selection is cleared or the menu ID changes.
    /// </summary>
    public void SetCurrentMenu(Building building)
    {
        if(building == null || mCurrentMenu != building.GetMenuID())
        {
            HidePopup();
        }

        // While a building is selected, the level ID text gives way to the selection info.
        mLevelID.renderer.enabled = false;

        // The previous building is kept to tell a reselection of the same build site from a new
        // one.
        Building oldBuilding = mCurrentBuilding;
        mCurrentBuilding = building;
        FreeMenuElements();
        if(mCurrentBuilding)
        {
            // A build site keeps its house or special submenu when the same site is selected
            // again. For example, mCurrentMenu 2101 with the same site stays 2101, while a
            // different site resets it to 1014.
            if(mCurrentBuilding.GetMenuID() == 1014) //Build site
            {
                if((mCurrentMenu != (int)MenuUniqueID.SubmenuHouse) && 
                    (mCurrentMenu != (int)MenuUniqueID.SubmenuSpecial) ||
                    oldBuilding != mCurrentBuilding)
                {
                    mCurrentMenu = mCurrentBuilding.GetMenuID();
                }
            }
            else
            { 
                mCurrentMenu = mCurrentBuilding.GetMenuID();
            }
        }
        // The info section rebuilds the elements of the chosen menu. The interaction section may
        // then replace that menu with a progress bar or the inaccessible notice, depending on the
        // building's state.
        UpdateInfoSection();
        UpdateInteractionSection();
    }
    
    /// <summary>
    /// Switches to the given menu ID without touching the icon, name or description. Elements are
    /// always rebuilt, even when the ID is unchanged.
    /// </summary>
    public void SetCurrentMenu(int menuID)
    {

        if(mCurrentMenu != menuID)
        {
            HidePopup();
        }

        // Set before UpdateInteractionSection runs, so its comparisons with mCurrentMenu see the
        // new value. This stops it from calling back into this method again for the same ID.
        mCurrentMenu = menuID;
        FreeMenuElements();
        CreateMenuElements();
        UpdateInteractionSection();
    }

    /// <summary>
    /// Refreshes the icon, texts and elements for the current building, then re-applies the
    /// state-based menu choice.
    /// </summary>
    public void UpdateMenu()
    {
        UpdateInfoSection();
        UpdateInteractionSection();
    }

    /// <summary>
    /// Rebuilds the icon, name, description and menu elements for mCurrentBuilding. The old icon
    /// sprite is freed first, so each call creates exactly one new icon.
    /// </summary>
    private void UpdateInfoSection()
    {
        if(mCurrentSelectionIcon != null)
        {
            mCurrentSelectionIcon.FreeSprite();
            mCurrentSelectionIcon = null;
        }

        if(mCurrentBuilding == null)
        {
            mSelectionDescription.text = string.Empty;
            mSelectionName.text = string.Empty;
            mCurrentSelectionIcon = null;
            // Resetting the menu to 0 is what stops UpdateInteractionSection from calling
            // SetCurrentMenu(null) again on every frame once nothing is selected.
            mCurrentMenu = 0;
        }
        else
        {
            // The icon sprite is created anew on each call and freed at the start of the next one.
            mCurrentSelectionIcon = SpriteSet.InstanciateSprite(mCurrentBuilding.GetIconName());
            mCurrentSelectionIcon.SetDrawLayer(2);
            mCurrentSelectionIcon.hidden = false;
            mSelectionDescription.text = mCurrentBuilding.InfoText;
            mSelectionName.text = mCurrentBuilding.DisplayName;

            // Icon position follows the same SD inset as the background: (52, 628) in SD against
            // (20, 692) otherwise.
            if (mCurrentCameraType == AutoAdjustingCamera.CameraType.SD)
            {
                mCurrentSelectionIcon.SetPosition(52, 628);
            }
            else
            {
                mCurrentSelectionIcon.SetPosition(20, 680 + 12);    
            }

            mCurrentSelectionIcon.SetZ(-620);
        }

        FreeMenuElements();
        CreateMenuElements();
    }

    /// <summary>
    /// Chooses which menu to show from the selected building's accessibility and state. Each branch
    /// compares mCurrentMenu with its target first, so SetCurrentMenu, which rebuilds every
    /// element, runs only on a change rather than every frame.
    /// </summary>
    private void UpdateInteractionSection()
    {
        if(mCurrentBuilding)
        {
            // An inaccessible building always shows the inaccessible-text menu, whatever its
            // state.
            if( mCurrentBuilding.IsAccessible() == false)
            {
                if(mCurrentMenu != (int)MenuUniqueID.InnaccessibleText)
                {
                    SetCurrentMenu((int)MenuUniqueID.InnaccessibleText);
                }
            }
            else
            {
                // The description is refreshed every frame so that it follows changes to the
                // building's InfoText.
                mSelectionDescription.text = mCurrentBuilding.InfoText;

                BuildingInfo info;
                // A pending building info, if present, decides which branch below is used, instead
                // of the current info.
                if (mCurrentBuilding.GetPendingBuildingInfo() != null)
                {
                    info = mCurrentBuilding.GetPendingBuildingInfo();
                }
                else
                {
                    info = mCurrentBuilding.GetBuildingInfo();
                }

                // Build sites, embellish sites, sanctuaries and temples use the second switch.
                // Every other building type uses the first.
                if (info.buildingTypeID != BuildingTypeID.BuildSite &&
                    info.buildingTypeID != BuildingTypeID.Embelish_Site &&
                    info.buildingTypeID != BuildingTypeID.Sanctuary &&
                    info.buildingTypeID != BuildingTypeID.Temple)
                {
                    switch(mCurrentBuilding.GetCurrentState().Type)
                    {
                        case Building.BuildingState.InConstruction:
                        case Building.BuildingState.Upgrading:
                        case Building.BuildingState.WaitingForWorker:
                        case Building.BuildingState.Collecting:
                        case Building.BuildingState.ExtractingRessource_Level1:
                        case Building.BuildingState.ExtractingRessource_Level2:
                        case Building.BuildingState.ExtractingRessource_Level3:
                        case Building.BuildingState.StatePortWaitingForPriest:
                        case Building.BuildingState.StatePortWaitingAndTrading:
                        case Building.BuildingState.StatePortActivating:
                        case Building.BuildingState.StatePortWaitingForTradingPriest:
                            // Busy buildings switch to the progress-bar menu only while their
                            // eater character count is 0. Otherwise the current menu stays as it
                            // is.
                            if (mCurrentMenu != (int)MenuUniqueID.ProgressBar && mCurrentBuilding.GetEaterCharacterCount() == 0)
                            {
                                SetCurrentMenu((int)MenuUniqueID.ProgressBar);
                            }
                            break;
                        // Idle states go back to the building's own menu.
                        case Building.BuildingState.Waiting:
                        case Building.BuildingState.StatePortWaitingForTrade:
                        case Building.BuildingState.StatePortTradeAvailable:
                            if (mCurrentMenu != mCurrentBuilding.GetMenuID())
                            {
                                SetCurrentMenu(mCurrentBuilding.GetMenuID());
                            }
                            break;
                        case Building.BuildingState.WaitingForPriest:
                            // Houses waiting for a priest keep their own menu. Other buildings
                            // treat this state like the busy states above.
                            if (mCurrentBuilding.GetBuildingInfo().buildingTypeID >= BuildingTypeID.House1 && 
                                mCurrentBuilding.GetBuildingInfo().buildingTypeID <= BuildingTypeID.House5)
                            {
                                if (mCurrentMenu != mCurrentBuilding.GetMenuID())
                                {
                                    SetCurrentMenu(mCurrentBuilding.GetMenuID());
                                }
                            }
                            else if (mCurrentMenu != (int)MenuUniqueID.ProgressBar && mCurrentBuilding.GetEaterCharacterCount() == 0)
                            {
                                SetCurrentMenu((int)MenuUniqueID.ProgressBar);
                            }
                            break;
                    }
                }
                else
                {
                    // States without a case leave the current menu unchanged.
                    switch(mCurrentBuilding.GetCurrentState().Type)
                    {
                        case Building.BuildingState.InConstruction:
                        case Building.BuildingState.Demolishing:
                        case Building.BuildingState.PayingNomad:
                        case Building.BuildingState.RemoveCrocodile:
                        case Building.BuildingState.DemolishingRock:
                        case Building.BuildingState.InTraining:
                        case Building.BuildingState.WaitingForWorker:
                        case Building.BuildingState.WaitingForPriest:
                        case Building.BuildingState.Collecting:
                            if (mCurrentMenu != (int)MenuUniqueID.ProgressBar)
                            {
                                SetCurrentMenu((int)MenuUniqueID.ProgressBar);
                            }
                            break;
                        case Building.BuildingState.Waiting:
                            // Only a progress-bar menu is replaced, so a submenu opened on an idle
                            // site, such as SubmenuHouse, stays open.
                            if (mCurrentMenu == (int)MenuUniqueID.ProgressBar)
                            {
                                SetCurrentMenu(mCurrentBuilding.GetMenuID());
                            }
                            break;
                        // Frees the elements on every frame of this state and leaves mCurrentMenu
                        // unchanged, so the bar stays empty until the state changes.
                        case Building.BuildingState.SpruceUpTransition:
                            FreeMenuElements();
                            break;
                    }
                }
            }
        }
        else if(mCurrentMenu != 0)
        {
            // With no building but a menu still set, deselecting clears the elements and the info,
            // and sets mCurrentMenu to 0.
            SetCurrentMenu(mCurrentBuilding);
        }
    }
    
    /// <summary>
    /// Requires a selected building. After cancelling, the menu is set to the numeric value of the
    /// building's type ID.
    /// </summary>
    public void CancelAction()
    {
        mCurrentBuilding.CancelAction();
        SetCurrentMenu((int)mCurrentBuilding.GetBuildingInfo().buildingTypeID);
    }

    /// <summary>
    /// Each popup is checked for null because this can be called before Start has created it.
    /// </summary>
    private void HidePopup()
    {
        if (mTextPopup != null)
        {
            mTextPopup.ShowPopup(false);
        }
        
        if (mResourcePopup != null)
        {
            mResourcePopup.ShowPopup(false);
        }
    }

    public int GetCurrentMenu()
    {
            return mCurrentMenu;
    }

    /// <summary>
    /// The finalizer passes false, so it releases nothing. Only Dispose() frees the www request.
    /// </summary>
    ~BottomMenuGUI()
    {
        Dispose(false);
    }
    
    public void Dispose()
    {
        Dispose(true);
        // Tells the garbage collector to skip the finalizer, since cleanup has already been done.
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // The field is set to null after disposal, so a second Dispose call does nothing.
        if (disposing && www != null)
        {
            www.Dispose();
            www = null;
        }
    }
}
