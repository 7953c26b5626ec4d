/*
 * Drives a bottom-menu button that either opens a sub-menu or orders a worker to build or upgrade
 * on the building currently selected in the menu. The button's mAssociatedAction string picks the
 * path: "open_menu" only switches menus, while any other value goes through the Action property to
 * a worker action. That action's building type keys the cost table. UpdateButtonState,
 * OnButtonInfo and the click handler all read that same BuildingInfo, so the enabled state, the
 * tooltip figures and the expense attached on click agree. Each state update ends in the base
 * call, which can still force the button off under scenario lock.
 */
using UnityEngine;

public class BuildHouseMenuScript : InGameButtonBase 
{
    void OnButtonClicked()
    {
        // Clicks on a disabled button are dropped before any sound or action, so the cost check in
        // UpdateButtonState is what stops unaffordable builds from being ordered.
        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            switch (mButtonObject.mAssociatedAction)
            {
                case "open_menu":
                    BottomMenuGUI menu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();
                    menu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
                    break;
                default:
                    // Every read of Action builds a new action object, so the building, the
                    // dispatched worker and the cost lookup below each get their own instance of
                    // the same action type.
                    Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
                    building.SetAction(Action);

                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, Action, 1, mMenu.GetCurrentBuildingID());

                    BuildingInfo info = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
                    // Only the gold and stone cost of the target building type go onto the
                    // building as its payload; the worker count is not part of it.
                    building.Payload = new ExpensePayload(info.GoldCost, info.StoneCost);

                    // The menu is refreshed before switching to the sub-menu configured on this
                    // button, and the scenario is told of the click last.
                    mMenu.UpdateMenu();
                    mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
                    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
                    break;
            }
        }
    }

    private Character.ActionType Action
    {
        get
        {
            // Any unlisted string, "open_menu" included, falls through to CharacterAction_None.
            switch (mButtonObject.mAssociatedAction)
            {
                case "build_home_1_0":
                   return new WorkerCharacter.CharacterAction_Build_Home_1();
                case "build_home_2_0":
                    return new WorkerCharacter.CharacterAction_Build_Home_2();
                case "build_home_3_0":
                    return new WorkerCharacter.CharacterAction_Build_Home_3();
                case "build_quarry":
                    return new WorkerCharacter.CharacterAction_Build_Quarry();
                case "build_temple":
                    return new WorkerCharacter.CharacterAction_Build_Temple();
                case "build_market":
                    return new WorkerCharacter.CharacterAction_Build_Market();
                case "build_pyramid":
                    return new WorkerCharacter.CharacterAction_Build_Pyramid();
                case "upgrade":
                    return new WorkerCharacter.CharacterAction_Upgrade();
            }

            return new Character.CharacterAction_None();
        }
    }

    protected override void UpdateButtonState()
    {
        // Open-menu buttons have no cost entry and keep their current enabled state; every other
        // button is re-evaluated on each frame through the base Update.
        if (mButtonObject.mAssociatedAction != "open_menu")
        {
            BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);

            // One shortfall is enough to disable the button: 40 gold against a GoldCost of 50
            // disables it even when stone and builders suffice. A building that needs a camel or
            // an elephant also requires that animal as the current spruce type.
            if (ResourceManager.Instance().GetGold() < buildingInfo.GoldCost || 
                ResourceManager.Instance().GetStone() < buildingInfo.StoneCost ||
                ResourceManager.Instance().GetAvailableBuilders() < buildingInfo.WorkersCost ||
                (buildingInfo.NeedCamel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel) ||
                (buildingInfo.NeedElephant && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant))
            {
                mButtonObject.SetEnabled(false);
            }
            else
            {
                mButtonObject.SetEnabled(true);
            }
        }

        base.UpdateButtonState();
    }

    public override void OnButtonInfo()
    {
        if (mScanario_TootipLocked)
            return;

        if (mButtonObject.mHasResourcePopup)
        {
            BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);
            
            // The popup keeps the button's x and adds POPUP_OFFSET_MIDDLE to its y, so a button at
            // y 500 puts the popup at y 378.
            mMenu.mResourcePopup.SetPosition(new Vector2(
                mButtonObject.ScreenPosition.x,
                mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));

            // The worker figure is shown under one label only, checked in order: camel, then
            // elephant, else plain workers.
            if (buildingInfo.WorkersCost > 0)
            {
                if (buildingInfo.NeedCamel)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.CamelCost, buildingInfo.WorkersCost);
                }
                else if (buildingInfo.NeedElephant)
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.ElephantCost, buildingInfo.WorkersCost);
                }
                else
                {
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, buildingInfo.WorkersCost);
                }
            }

            // Zero-valued costs and productions are skipped, so only nonzero lines appear in the
            // popup.
            if (buildingInfo.StoneCost > 0)
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, buildingInfo.StoneCost);
            if (buildingInfo.GoldCost > 0)
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, buildingInfo.GoldCost);
            if (buildingInfo.CollectedGold > 0)
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, buildingInfo.CollectedGold);
            if (buildingInfo.CollectedStone > 0)
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, buildingInfo.CollectedStone);

            mMenu.mResourcePopup.SetTitle(buildingInfo.displayName);
            mMenu.mResourcePopup.ShowPopup(true);
        }

        // The base call adds the text popup when the button has one, so both popups can show
        // together.
        base.OnButtonInfo();
    }

    public override void OnButtonQuit()
    {
        if (mScanario_TootipLocked)
            return;

        if (mButtonObject.mHasResourcePopup)
        {
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }

        base.OnButtonQuit();
    }
}
