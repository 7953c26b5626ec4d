/*
 * Handles a treasure site's "upgrade" button, which digs up the treasure. The button is hidden
 * once the treasure is uncovered. Until then it is enabled only when gold, stone and available
 * builders all meet the building's costs. A click sets the dig action on the building, dispatches
 * one worker and sends a scenario trigger. The info popup lists only the nonzero costs under a
 * fixed title.
 */
using UnityEngine;

public class TreasureMenuScript : InGameButtonBase
{
    protected override void UpdateButtonState ()
    {
        // With no building, the method returns before base.UpdateButtonState runs.
        if (BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() ) == null)
            return;
        BuildingInfo buildingInfo = BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() ).GetBuildingInfo();

        int goldCost= 0;
        int stoneCost= 0;
        int workerCost= 0;

        if(buildingInfo.IsTreasureUncovered)
        {
            switch(mButtonObject.mAssociatedAction)
            {
                case "upgrade" : 
                    // Nothing in this class makes the button visible again.
                    mButtonObject.SetVisible(false);
                break;
            }
        }
        else
        {
            // This repeats the same lookup as above and yields the same building info.
            buildingInfo = BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() ).GetBuildingInfo();

            goldCost = buildingInfo.GoldCost;
            stoneCost = buildingInfo.StoneCost;
            workerCost = buildingInfo.WorkersCost;

            // With costs of 50 gold, 20 stone and 2 workers, a player holding 60 gold and 10 stone
            // sees the button disabled, because stone falls short.
            if( ResourceManager.Instance().GetGold() < goldCost || ResourceManager.Instance().GetStone() < stoneCost || ResourceManager.Instance().GetAvailableBuilders() < workerCost)
            {
                switch(mButtonObject.mAssociatedAction)
                {
                    case "upgrade" : 
                        mButtonObject.SetEnabled(false);
                        break;
                }

            }
            else
            {
                switch(mButtonObject.mAssociatedAction)
                {
                    case "upgrade" : 
                        mButtonObject.SetEnabled(true);
                        break;
                }
            }
        }


        base.UpdateButtonState ();
    }


    void OnButtonClicked()
    {
        if(gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlaySFX( "03_GUI_button_click", false );

            switch(gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "upgrade":
                    // The building's action is set before the worker is dispatched, and the
                    // dispatch result is not checked.
                    Character.ActionType actionType = new WorkerCharacter.CharacterAction_Dig_Treasure();
                    BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() ).SetAction( actionType );
                    CharacterManager.Instance().DispatchCharacter( CharacterType.CharacterType_Worker, actionType, 1, mMenu.GetCurrentBuildingID() );

                    ScenarioManager.SendTrigger( new ScenarioManager.ScenarioTrigger.MenuClicked(  mButtonObject ) );

                break;
            }

        }
    }


	public override void OnButtonInfo ()
    { 		
        if( mButtonObject.mHasResourcePopup )
        {
            if(gameObject.GetComponent<Button>().mAssociatedAction == "upgrade")
            {
                BuildingInfo buildingInfo = BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() ).GetBuildingInfo();

                mMenu.mResourcePopup.SetPosition( new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f ) );

                // Only positive costs are written, so zero-cost items keep whatever value the
                // popup already holds.
                if(buildingInfo.WorkersCost>0)
                {
                    mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.WorkerCost, buildingInfo.WorkersCost );
                }

                if(buildingInfo.StoneCost>0)
                {
                    mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.StoneCost, buildingInfo.StoneCost );
                }

                if(buildingInfo.GoldCost>0)
                {
                    mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.GoldCost, buildingInfo.GoldCost );
                }


                // A fixed title key is used here rather than the button's tooltip title.
                mMenu.mResourcePopup.SetTitle( "Treasure_title" );
                mMenu.mResourcePopup.ShowPopup( true );
            }
        }

        base.OnButtonInfo();
    }

    public override void OnButtonQuit ()
    {
        if( mButtonObject.mHasResourcePopup )
        {
            // Hides the popup and clears its values for the next button that uses it.
            mMenu.mResourcePopup.ShowPopup( false );
            mMenu.mResourcePopup.ResetValue();
        }

        base.OnButtonQuit();
    }
}
