/*
 * Base behaviour for bottom-menu buttons. It binds to the Button on the same GameObject and to the
 * BottomMenuGUI found by name, and recomputes a scenario lock on every frame. Subclasses set the
 * enabled state first, and the lock can then force the button off. The class also shows the
 * button's text tooltip on hover and answers scenario commands that pin or release a tooltip on a
 * given button.
 */
using UnityEngine;

public class InGameButtonBase : MonoBehaviour 
{
    /// <summary>
    /// Added to the button's screen y for popups: a button at y 300 gets its popup at y 178.
    /// </summary>
    protected const float POPUP_OFFSET_MIDDLE = -122f;

    /// <summary>
    /// While true, hover enter and exit are ignored, so a tooltip pinned by the scenario stays up.
    /// </summary>
    protected bool mScanario_TootipLocked = false;
    private bool mScenario_locked = false;

    protected Button mButtonObject;
    protected BottomMenuGUI mMenu;
    public BuildingInfo mBuildingInfo;

    void Start()
    {
        mButtonObject = gameObject.GetComponent<Button>();
        mButtonObject.SetVisible(true);
        mMenu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
        // Building info is captured once, from the building selected when the button starts.
        mBuildingInfo = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetBuildingInfo();

		if (mMenu.IsMenuControlled() && mMenu.IsMenuItemLocked(mButtonObject.UID))
        {
            mScenario_locked = true;
        }

        // Subclass setup runs before the first state update, and scenario registration comes last.
        LocalStart();
        UpdateButtonState();

        ScenarioManager.RegisterCommand(OnScenarioCommand);
    }

    /// <summary>
    /// Unregistering here pairs with the registration in Start, which runs once; the two must stay
    /// matched.
    /// </summary>
    void OnDestroy()
    {
        ScenarioManager.UnregisterCommand(OnScenarioCommand);
    }

    void Update()
    {
		if (mMenu.IsMenuControlled() && mMenu.IsMenuItemLocked(mButtonObject.UID))
        {
            mScenario_locked = true;
        }
        else
        {
            mScenario_locked = false;
        }
        UpdateButtonState();
    }

    protected virtual void LocalStart() { }

    protected virtual void UpdateButtonState()
    {
        // This only ever disables. Subclasses call it after their own SetEnabled, so the lock
        // wins.
        if (mScenario_locked)
        {
            mButtonObject.SetEnabled(false);
        }
    }

    public virtual void OnButtonInfo()
    {
        if (mScanario_TootipLocked)
            return;

        if (mButtonObject.mHasTextPopup)
        {
            mMenu.mTextPopup.SetPosition(new Vector2(
                mButtonObject.ScreenPosition.x,
                mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));

            mMenu.mTextPopup.SetTitle(mButtonObject.mTooltipTitleID);
            mMenu.mTextPopup.SetText(mButtonObject.mTooltipTextID);
            mMenu.mTextPopup.ShowPopup(true);
        }
    }

    public virtual void OnButtonQuit()
    {
        if (mScanario_TootipLocked)
            return;

        if (mButtonObject.mHasTextPopup)
        {
            mMenu.mTextPopup.ShowPopup(false);
        }
    }


    public void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
    {
        ScenarioManager.ScenarioCommand.DisplayTooltip cmdDisplayTooltip = command as ScenarioManager.ScenarioCommand.DisplayTooltip;
        ScenarioManager.ScenarioCommand.HideTooltip cmdHideTooltip= command as ScenarioManager.ScenarioCommand.HideTooltip;
        if (cmdDisplayTooltip != null)
        {
            // A display command applies only to the button whose UID matches, and also only to the
            // matching sub-menu unless SubMenu is -1.
            if (mButtonObject.UID != cmdDisplayTooltip.ID)
            {
                return;
            }

            if (cmdDisplayTooltip.SubMenu != -1)
            {
                if (mButtonObject.mSubMenuID != cmdDisplayTooltip.SubMenu)
                {
                    return;
                }
            }

            // The tooltip is shown before the lock is set, because OnButtonInfo returns early once
            // locked.
            OnButtonInfo();
            mScanario_TootipLocked = true;

			TutorialAnimation tutoAnim = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
			// The arrow is offset by (-15, -80) from the button: a button at (300, 200) puts it at
			// (285, 120).
			tutoAnim.DisplayTutorialAnimation(mButtonObject.ScreenPosition + new Vector2(-15, -80), TutorialAnimationType.arrow_on_top_right);
        }
        else if (cmdHideTooltip != null)
        {
            // The lock is cleared first so that OnButtonQuit actually hides the popup.
            mScanario_TootipLocked = false;
            OnButtonQuit();
        }
    }

}
