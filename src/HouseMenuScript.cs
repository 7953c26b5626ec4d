/*
 * Controls the upgrade and demolish buttons shown for a selected house. GetUpgradeBuildingInfo
 * maps the house's current type to the next level's BuildingInfo. That entry drives the upgrade
 * button's enabled state, its tooltip and the expense attached when an upgrade is ordered. Houses
 * at their last level hide the upgrade button, while demolish only needs one free builder. Both
 * clicks cancel the menu's pending action before setting a new one on the house and dispatching
 * one worker.
 */
using UnityEngine;

public class HouseMenuScript : InGameButtonBase 
{
    protected override void UpdateButtonState()
    {
        // Either lookup can come back null while the menu has no valid building. The method logs
        // and returns before the base call, so the scenario lock is not applied on that frame.
        if (mMenu == null)
        {
            Debug.Log("Crash à vit à UpdateButtonState(mMenu)");
            return;
        }
        Building house = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        if (house == null)
        {
            Debug.Log("Crash à vit à UpdateButtonState (building)");
            return;
        }

        BuildingInfo buildingInfo = house.GetBuildingInfo();
        int upgradeCost = 0;
        int demolishCost = 0;
        int builderCost = 0;

        // The _3 types have no next level in GetUpgradeBuildingInfo, so their upgrade button is
        // hidden instead of costed, and nothing in this class makes it visible again.
        if (buildingInfo.buildingTypeID == BuildingTypeID.House_1_3 ||
            buildingInfo.buildingTypeID == BuildingTypeID.House_2_3 ||
            buildingInfo.buildingTypeID == BuildingTypeID.House_3_3)
        {
            if (mButtonObject.mAssociatedAction == "upgrade")
                mButtonObject.SetVisible(false);
        }
        else
        {
            // From here on, buildingInfo describes the next level: for example, a House_1_1 yields
            // House_1_2's costs.
            buildingInfo = GetUpgradeBuildingInfo();
            upgradeCost = buildingInfo.GoldCost;
            demolishCost = buildingInfo.StoneCost;
            builderCost = buildingInfo.WorkersCost;

            // Any shortfall in gold, stone or free builders, or a missing required animal,
            // disables upgrade. The check also runs for demolish buttons, but only an upgrade
            // button's state is changed.
            if (ResourceManager.Instance().GetGold() < upgradeCost ||
                ResourceManager.Instance().GetStone() < demolishCost ||
                ResourceManager.Instance().GetAvailableBuilders() < builderCost ||
                (buildingInfo.NeedCamel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel) ||
                (buildingInfo.NeedElephant && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant))
            {
                if (mButtonObject.mAssociatedAction == "upgrade")
                    mButtonObject.SetEnabled(false);
            }
            else
            {
                if (mButtonObject.mAssociatedAction == "upgrade")
                    mButtonObject.SetEnabled(true);
            }
        }

        // Demolish is enabled whenever at least one builder is free, whatever the house level.
        if (mButtonObject.mAssociatedAction == "demolish")
        {
            mButtonObject.SetEnabled((ResourceManager.Instance().GetAvailableBuilders() >= 1));
        }

        base.UpdateButtonState();
    }

    void OnButtonClicked()
    {
        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);
            // The menu's current action is cancelled before a new one is set on the house.
            mMenu.CancelAction();

            Building house = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            switch (gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "upgrade":
                    Character.ActionType actionType = new WorkerCharacter.CharacterAction_Upgrade();
                    house.SetAction(actionType);

                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, actionType, 1, mMenu.GetCurrentBuildingID());

                    BuildingInfo info = GetUpgradeBuildingInfo();
                    // The expense is the next level's gold and stone cost, looked up from the
                    // house's current type.
                    house.Payload = new ExpensePayload(info.GoldCost, info.StoneCost);

                    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
                    break;
                case "demolish":
                    // Demolishing attaches no payload, unlike upgrading.
                    Character.ActionType actionType2 = new WorkerCharacter.CharacterAction_Demolish();
                    house.SetAction(actionType2);

                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, actionType2, 1, mMenu.GetCurrentBuildingID());
                    break;
            }
        }
    }

    /// <summary>
    /// Steps each house line up by one level: X_0 becomes X_1, X_1 becomes X_2, and X_2 becomes
    /// X_3. Any other type, the X_3 levels included, matches no branch, and the method returns the
    /// building's own info unchanged.
    /// </summary>
    private BuildingInfo GetUpgradeBuildingInfo()
    {
        Building house = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        BuildingInfo buildingInfo = house.GetBuildingInfo();

        if (buildingInfo.buildingTypeID == BuildingTypeID.House_1_0)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_1_1);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_1_1)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_1_2);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_1_2)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_1_3);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_2_0)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_2_1);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_2_1)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_2_2);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_2_2)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_2_3);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_3_0)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_3_1);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_3_1)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_3_2);
        }
        else if (buildingInfo.buildingTypeID == BuildingTypeID.House_3_2)
        {
            buildingInfo = BuildingsInfoLoader.GetBuildingInfo(BuildingTypeID.House_3_3);
        }

        return buildingInfo;
    }

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            // The upgrade tooltip lists the next level's costs and its gold and stone production
            // under a fixed title.
            if (gameObject.GetComponent<Button>().mAssociatedAction == "upgrade")
            {
                BuildingInfo buildingInfo = GetUpgradeBuildingInfo();

                mMenu.mResourcePopup.SetPosition(new Vector2(
                    mButtonObject.ScreenPosition.x,
                    mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));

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
                if (buildingInfo.StoneCost > 0)
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, buildingInfo.StoneCost);
                if (buildingInfo.GoldCost > 0)
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, buildingInfo.GoldCost);

                if (buildingInfo.CollectedGold > 0)
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, buildingInfo.CollectedGold);
                if (buildingInfo.CollectedStone > 0)
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, buildingInfo.CollectedStone);

                mMenu.mResourcePopup.SetTitle("IMPROVE");
                mMenu.mResourcePopup.ShowPopup(true);
            }
            else if (gameObject.GetComponent<Button>().mAssociatedAction == "demolish")
            {
                BuildingInfo buildingInfo = GetUpgradeBuildingInfo();

                mMenu.mResourcePopup.SetPosition(new Vector2(
                    mButtonObject.ScreenPosition.x,
                    mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));

                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, buildingInfo.WorkersCost);

                mMenu.mResourcePopup.SetTitle("DEMOLISH");
                mMenu.mResourcePopup.ShowPopup(true);
            }
        }

        base.OnButtonInfo();
    }

    /// <summary>
    /// The resource popup is hidden and cleared here for either action, whichever one opened it.
    /// </summary>
    public override void OnButtonQuit()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            mMenu.mResourcePopup.ShowPopup(false);
            mMenu.mResourcePopup.ResetValue();
        }

        base.OnButtonQuit();
    }
}
