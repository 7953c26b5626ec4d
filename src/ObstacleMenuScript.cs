/*
 * Drives the buttons on an obstacle: demolish for clearing it, pay_nomad, repair_bridge and
 * remove_crocodile, with their costs read from mBuildingInfo. LocalStart writes the gold or stone
 * cost onto the buttons that show one. UpdateButtonState enables each button by comparing that
 * action's cost with the free characters and stock in ResourceManager. A click looks up the
 * building for the menu's current ID, puts a new action on it, dispatches one worker or priest,
 * and for most actions records an expense payload. OnButtonInfo and OnButtonQuit fill and clear
 * the shared resource popup.
 */
using UnityEngine;

public class ObstacleMenuScript : InGameButtonBase {

	protected override void LocalStart()
	{
        // Only pay_nomad and repair_bridge get a cost label: the gold cost for the nomad, the
        // stone cost for the bridge. Other buttons keep their text.
        if (mButtonObject.mAssociatedAction == "pay_nomad")
        {
            mButtonObject.textLabel.Text = mBuildingInfo.GoldCost.ToString();
            mButtonObject.textLabel.characterSize = 26;
        }
        else if (mButtonObject.mAssociatedAction == "repair_bridge")
        {
            mButtonObject.textLabel.Text = mBuildingInfo.StoneCost.ToString();
            mButtonObject.textLabel.characterSize = 26;
        }
	}

	protected override void UpdateButtonState()
	{
        if( mButtonObject.mAssociatedAction == "demolish" )
        {
            // Demolish is enabled when free builders reach WorkersCost. For example, a cost of 2
            // with 1 free builder disables it.
            if (ResourceManager.Instance().GetAvailableBuilders() >= mBuildingInfo.WorkersCost)
            {
                mButtonObject.SetEnabled(true);
            }
            else
            {
                mButtonObject.SetEnabled(false);
            }
        }
        else if( mButtonObject.mAssociatedAction == "pay_nomad" )
        {
            // Both conditions must hold. For example, 3 priests with 50 gold against a 60 gold
            // cost stays disabled.
            if (ResourceManager.Instance().GetAvailablePriests() >= mBuildingInfo.PriestCost &&
                ResourceManager.Instance().GetGold() >= mBuildingInfo.GoldCost)
            {
                mButtonObject.SetEnabled(true);
            }
            else
            {
                mButtonObject.SetEnabled(false);
            }        	
        }
        else if (mButtonObject.mAssociatedAction == "repair_bridge")
        {
            if (ResourceManager.Instance().GetAvailableBuilders() >= mBuildingInfo.WorkersCost &&
                ResourceManager.Instance().GetStone() >= mBuildingInfo.StoneCost)
            {
                mButtonObject.SetEnabled(true);
            }
            else
            {
                mButtonObject.SetEnabled(false);
            }
        }
        else if (mButtonObject.mAssociatedAction == "remove_crocodile")
        {
            // Crocodile removal needs the current spruce type to be elephant or camel and, in
            // addition, enough free builders. With any other spruce type the button is disabled
            // whatever the builders.
            if ((CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant ||
                CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel) &&
                ResourceManager.Instance().GetAvailableBuilders() >= mBuildingInfo.WorkersCost)
            {
                mButtonObject.SetEnabled(true);
            }
            else
            {
                mButtonObject.SetEnabled(false);
            }
        }

		base.UpdateButtonState();
	}

	private void OnButtonClicked()
	{
		// Clicks on a disabled button do nothing. The flag is read from the Button component on
		// this object.
		if ( gameObject.GetComponent<Button>().ButtonIsEnable == true )
		{
            AudioManager.PlaySFX("03_GUI_button_click", false);

            // The building is looked up again on every click from the menu's current ID. This
            // local has the field-style name but isn't cached.
            Building mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());

            switch (gameObject.GetComponent<Button>().mAssociatedAction)
            {
                //Worker
                case "demolish":
					{
						// Rock demolition sends one worker and sets no payload.
						Character.ActionType tempAction = new WorkerCharacter.CharacterAction_Demolish_Rock() ;
						mBuilding.SetAction( tempAction ) ;
						CharacterManager.Instance().DispatchCharacter( CharacterType.CharacterType_Worker, tempAction,1 , mMenu.GetCurrentBuildingID() ) ;
					}
					break;
                //Priest
                case "pay_nomad":
                    {
                        Character.ActionType tempAction = new PriestCharacter.CharacterAction_Pay_Nomad();
                        mBuilding.SetAction(tempAction);
                        CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, tempAction, 1, mMenu.GetCurrentBuildingID());

                        // The payload carries both the gold and the stone cost from the building
                        // info, even though this button labels only gold.
                        mBuilding.Payload = new ExpensePayload(mBuildingInfo.GoldCost, mBuildingInfo.StoneCost);
                    }
                    break;
                //Worker
                case "repair_bridge":
                    {
                        Character.ActionType tempAction = new WorkerCharacter.CharacterAction_Repair_Bridge();
                        mBuilding.SetAction(tempAction);
                        CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, tempAction, 1, mMenu.GetCurrentBuildingID());

                        mBuilding.Payload = new ExpensePayload(mBuildingInfo.GoldCost, mBuildingInfo.StoneCost);
                    }
                    break;
                case "remove_crocodile":
                    {
                        // Sends a worker, although the enable check above also requires an
                        // elephant or camel spruce type.
                        Character.ActionType tempAction = new WorkerCharacter.CharacterAction_Remove_Crocodile();
                        mBuilding.SetAction(tempAction);
                        CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, tempAction, 1, mMenu.GetCurrentBuildingID());

                        mBuilding.Payload = new ExpensePayload(mBuildingInfo.GoldCost, mBuildingInfo.StoneCost);

                    }
                    break;
                default:
 					break ;

            }
			// The scenario trigger fires after any accepted click. This script doesn't refresh the
			// menu or change sub menus.
			ScenarioManager.SendTrigger( new ScenarioManager.ScenarioTrigger.MenuClicked( mButtonObject ) );
		}

	}

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            // The popup sits at the button's screen x, with y offset by -122.
            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f));
            switch (mButtonObject.mAssociatedAction)
            {
                //Worker
                case "demolish":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, 1);
                    // Demolish lists one worker and the stone the clearing yields, shown as
                    // production.
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, mBuildingInfo.CollectedStone);
                    mMenu.mResourcePopup.SetTitle("CLEAR");

                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                //Priest
                case "pay_nomad":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, mBuildingInfo.GoldCost);

                    mMenu.mResourcePopup.SetTitle("PAY_NOMAD");
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                //Worker
                case "repair_bridge":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, 1);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, mBuildingInfo.StoneCost);
                    mMenu.mResourcePopup.SetTitle("REPAIR_BRIDGE");
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                case "remove_crocodile":
                    // Shows an elephant cost when the current spruce is an elephant. Every other
                    // type, including ones that keep the button disabled, shows a camel cost.
                    if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
                    {
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.ElephantCost, 1);
                    }
                    else
                    {
                        mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.CamelCost, 1);
                    }
                    mMenu.mResourcePopup.SetTitle("REMOVE_CROCODILE");
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                default:
                    break;
            }
        }
        base.OnButtonInfo();
    }

    /// <summary>
    /// Hides the popup and clears its values, so they don't leak into the next button's popup.
    /// </summary>
    public override void OnButtonQuit()
    {
        mMenu.mResourcePopup.ShowPopup(false);
        mMenu.mResourcePopup.ResetValue();
        base.OnButtonQuit();
    }
}
