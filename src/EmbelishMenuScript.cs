/*
 * Handles the demolish button of the embellishment menu. The button is enabled while at least one
 * builder is free. A click marks the current building for demolition and sends one worker to it.
 * Its tooltip shows the worker cost from mBuildingInfo, which the base class captured once at
 * Start.
 */
using UnityEngine;

public class EmbelishMenuScript : InGameButtonBase 
{
    protected override void LocalStart()
    {
    }

    protected override void UpdateButtonState()
    {
        // Only demolish buttons reach the base call, so a button with any other action keeps its
        // enabled state and is never switched off by the scenario lock.
        if (mButtonObject.mAssociatedAction == "demolish")
        {
            if (ResourceManager.Instance().GetAvailableBuilders() >= 1)
            {
                mButtonObject.SetEnabled(true);
            }
            else
            {
                mButtonObject.SetEnabled(false);
            }

            base.UpdateButtonState();
        }
    }

    void OnButtonClicked()
    {
        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            switch (gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "demolish":
                    AudioManager.PlaySFX("03_GUI_button_click", false);

                    // A single action instance is shared by the building and the dispatched
                    // worker.
                    Character.ActionType actionType = new WorkerCharacter.CharacterAction_Demolish();
                    BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetAction(actionType);

                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, actionType, 1, mMenu.GetCurrentBuildingID());
                    break;
            }
        }
    }

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup && mButtonObject.mAssociatedAction == "demolish")
        {
            mMenu.mResourcePopup.SetPosition(new Vector2(
                mButtonObject.ScreenPosition.x,
                mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));

            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, mBuildingInfo.WorkersCost);

            mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
            mMenu.mResourcePopup.ShowPopup(true);
        }

        base.OnButtonInfo();
    }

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
