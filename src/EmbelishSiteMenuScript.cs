/*
 * Drives embellishment buttons, such as fountains, statues or tree planting, that a worker builds
 * on the building selected in the bottom menu. The Action property maps mAssociatedAction to a
 * worker action. That action's type keys the BuildingInfo used for the enabled check, the tooltip
 * and the expense attached on click. There is no open_menu case, so every button runs the cost
 * check, and every click on an enabled button dispatches a worker.
 */
using UnityEngine;

public class EmbelishSiteMenuScript : InGameButtonBase 
{
    protected override void UpdateButtonState()
    {
        // This runs on every frame through the base Update. An action string that the property
        // does not map yields CharacterAction_None, and that object's type is still used as the
        // lookup key.
        BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);

        // The first shortfall disables the button: 3 free builders against a WorkersCost of 4
        // disables it even when gold and stone suffice.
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

        base.UpdateButtonState();
    }

    void OnButtonClicked()
    {
        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            // The action is read once and reused, so the building and the worker share one
            // instance.
            Character.ActionType actionType = Action;
            Building building = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            building.SetAction(actionType);

            CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, actionType, 1, mMenu.GetCurrentBuildingID());

            BuildingInfo info = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)actionType.Type);
            // Gold and stone cost go onto the building as an ExpensePayload; the worker cost is
            // not part of it.
            building.Payload = new ExpensePayload(info.GoldCost, info.StoneCost);

            // The menu is refreshed first, then switched to the sub-menu set on this button, then
            // the scenario is notified.
            mMenu.UpdateMenu();
            mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }

    private Character.ActionType Action
    {
        get
        {
            switch (mButtonObject.mAssociatedAction)
            {
                case "build_fountain":
                    return new WorkerCharacter.CharacterAction_Build_Fountain();
                case "build_statue":
                    return new WorkerCharacter.CharacterAction_Build_Statue();
                case "build_obelisk":
                    return new WorkerCharacter.CharacterAction_Build_Obelisk();
                case "plant_tree":
                    return new WorkerCharacter.CharacterAction_Plant_Tree();
                case "incense_offering":
                    return new WorkerCharacter.CharacterAction_Incense_Offering();
                case "build_ra_eye":
                    return new WorkerCharacter.CharacterAction_Build_Ra_Eye();
            }

            // Any action string not listed above falls back to CharacterAction_None.
            return new Character.CharacterAction_None();
        }
    }

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo((BuildingTypeID)Action.Type);

            mMenu.mResourcePopup.SetPosition(new Vector2(
                mButtonObject.ScreenPosition.x,
                mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));

            // Worker cost is labelled as camel, elephant or worker cost, checked in that order.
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
            // Joy per house takes the place of the gold and stone production shown by the house
            // menus; zero values are left out.
            if (buildingInfo.JoyPerHouse > 0)
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.JoyProduction, buildingInfo.JoyPerHouse);

            mMenu.mResourcePopup.SetTitle(buildingInfo.displayName);
            mMenu.mResourcePopup.ShowPopup(true);
        }

        base.OnButtonInfo();
    }

    /// <summary>
    /// The resource popup is hidden and cleared, so the next hover starts from an empty popup.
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
