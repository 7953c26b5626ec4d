/*
 * A building-menu button that adds or removes worker characters in eater mode at the current
 * building. LocalStart shows and enables the button and attaches an add or remove overlay.
 * UpdateButtonState re-skins the button for the current spruce type, then enables or disables it.
 * Adding is enabled from available builders and the eater count against the building's
 * WorkersCost, and removing from whether any eater is present. OnButtonClicked dispatches or
 * removes an eater and sends a scenario trigger. OnButtonInfo and OnButtonQuit show and reset the
 * shared resource popup.
 */
using UnityEngine;

public class SpecialMenuScript : InGameButtonBase
{
    /// <summary>
    /// Remembers the last spruce type so UpdateSprite only runs when the type changes. It starts at
    /// the enum default, so no re-skin happens until the current type differs from it.
    /// </summary>
    private CharacterType previousButtonType;

    protected override void LocalStart ()
    {
        mButtonObject.SetVisible(true);
        mButtonObject.SetEnabled(true);

        // A prefix check picks the add overlay. Any other action, not just "remove…", gets the
        // remove overlay, and the two overlays use different offsets.
        if(mButtonObject.mAssociatedAction.StartsWith("add"))
        {
            mButtonObject.AddOverlay ( "add_button_normal_2" , "add_button_down_2", "add_button_normal_2", "add_button_disabled_2", new Vector2( 40f, 18f ) );
        }
        else
        {
            mButtonObject.AddOverlay ( "remove_button_normal_2" , "remove_button_down_2", "remove_button_normal_2", "remove_button_disabled_2", new Vector2( 40f, 35f ) );
        }
    }

    protected override void UpdateButtonState ()
    {
        // The building is looked up on each update. If it is null, the method returns before
        // base.UpdateButtonState runs.
        Building building = BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() );
        //Crash happens when trying to access building if on the MetaGoal screen exiting.
        //I believe it is a race condition where this function gets called after we've unloaded the scene
        if(building == null)
        {
            Debug.Log("Crash avoided with patch when quitting");
            return;
        }
        BuildingInfo info = building.GetBuildingInfo();

        int maxWorkerCount = 0;
        // WorkersCost serves as the cap on eaters for the add button.
        maxWorkerCount = info.WorkersCost;

        if(mButtonObject.mAssociatedAction == "add_worker" )
        {
            if(CharacterManager.Instance().GetCurrentSpruceType() != previousButtonType)
            {
                previousButtonType = CharacterManager.Instance().GetCurrentSpruceType();

                // Only camel and elephant have their own sprites. Any other type keeps whatever
                // sprite set was last applied.
                if(previousButtonType == CharacterType.CharacterType_Camel)
                {
                    mButtonObject.UpdateSprite("camel_spruce_button", "camel_spruce_button_down", "button_mouse_over", "camel_spruce_button_disable");
                }
                else if(previousButtonType == CharacterType.CharacterType_Elephant)
                {
                    mButtonObject.UpdateSprite("elephant_spruce_button", "elephant_spruce_button_down", "button_mouse_over", "elephant_spruce_button_disable");
                }
            }

            // With WorkersCost 3, three eaters already present disable the button, as do zero
            // available builders. Two eaters and one free builder enable it.
            if( ResourceManager.Instance().GetAvailableBuilders() <= 0 || building.GetEaterCharacterCount() >= maxWorkerCount )
            {
                mButtonObject.SetEnabled(false);
            }
            else
            {
                mButtonObject.SetEnabled(true);
            }

        }
        else if(mButtonObject.mAssociatedAction == "remove_worker" )
        {
            if(CharacterManager.Instance().GetCurrentSpruceType() != previousButtonType)
            {
                previousButtonType = CharacterManager.Instance().GetCurrentSpruceType();

                if(previousButtonType == CharacterType.CharacterType_Camel)
                {
                    mButtonObject.UpdateSprite("camel_spruce_button", "camel_spruce_button_down", "button_mouse_over", "camel_spruce_button_disable");
                }
                else if(previousButtonType == CharacterType.CharacterType_Elephant)
                {
                    mButtonObject.UpdateSprite("elephant_spruce_button", "elephant_spruce_button_down", "button_mouse_over", "elephant_spruce_button_disable");
                }
            }

            // Removing is allowed while at least one eater is assigned.
            if( building.GetEaterCharacterCount() == 0 )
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

    void OnButtonClicked()
    {
        if(gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            AudioManager.PlaySFX( "03_GUI_button_click", false );

            if(mButtonObject.mAssociatedAction.Contains("add"))
            {

                // The same action instance goes to the dispatcher and to the building's SetAction.
                Character.ActionType actionType = new WorkerCharacter.CharacterAction_EaterMode();
                CharacterManager.Instance().DispatchEaterCharacter( CharacterType.CharacterType_Worker, actionType, mMenu.GetCurrentBuildingID() );
                // The building lookup here has no null check, unlike the one in UpdateButtonState.
                BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() ).SetAction( actionType );
            }
            else if(mButtonObject.mAssociatedAction.Contains("remove"))
            {

                CharacterManager.Instance().RemoveEaterCharacter( mMenu.GetCurrentBuildingID() );
            }


            // The trigger is sent for both add and remove clicks, but only when the button was
            // enabled.
            ScenarioManager.SendTrigger( new ScenarioManager.ScenarioTrigger.MenuClicked( mButtonObject ) );
        }
    }

    public override void OnButtonInfo ()
    {
        if( mButtonObject.mHasResourcePopup )
        {
            if(mButtonObject.mAssociatedAction == "add_worker")
            {
                // The popup sits 122 units below the button's screen y. Add shows a worker cost of
                // 1, and remove shows a worker production of 1.
                mMenu.mResourcePopup.SetPosition( new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f ) );
                mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.WorkerCost, 1 );
                mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                mMenu.mResourcePopup.ShowPopup( true );
            }
            else if(mButtonObject.mAssociatedAction == "remove_worker")
            {
                mMenu.mResourcePopup.SetPosition( new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f ) );
                mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.WorkerProduction, 1 );
                mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                mMenu.mResourcePopup.ShowPopup( true );
            }
        }

        base.OnButtonInfo();
    }

    public override void OnButtonQuit ()
    {
        if( mButtonObject.mHasResourcePopup )
        {
            // Hides the popup and clears its values, so the next button starts from a reset popup.
            mMenu.mResourcePopup.ShowPopup( false );
            mMenu.mResourcePopup.ResetValue();
        }

        base.OnButtonQuit();
    }
}
