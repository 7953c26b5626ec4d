/*
 * Runs the buttons of a market building's menu, where each button's action string picks one of
 * three stone-for-gold trades or demolishing the building. LocalStart caches the building for the
 * menu's current building ID and writes the trade label. UpdateButtonState then rewrites that
 * label when the trade info asks for it, and enables buttons by free priests, builders and stone.
 * It also hides the trade buttons outside the MarketTradeAvailable state. A click sets an action
 * on the building, dispatches one character and records the stone expense, while OnButtonInfo and
 * OnButtonQuit fill and clear the shared resource popup.
 */
using UnityEngine;

public class MarketMenuScript : InGameButtonBase {

    /// <summary>
    /// Building this menu acts on. LocalStart sets it, UpdateButtonText fetches it again, and the
    /// other methods use it without a null check, so LocalStart has to run before them.
    /// </summary>
    Building mBuilding;

    /// <summary>
    /// Pads each number on the left of its side with underscores up to four characters and joins
    /// them with Spacing. For example, A=5, B=120 and three spaces give "___5   120_". Values of
    /// 1000 or more get no padding, so 12345 stays five characters wide. Zero and negative values
    /// fall to the last branch and get three underscores.
    /// </summary>
    private static string AlignTwoInt(int A, string Spacing, int B)
    {
        // Padding for B goes after it, so the right-hand number is padded on its right side.
        string suffix = string.Empty;
        if (B > 999)
        {
            suffix = string.Empty;
        }
        else if (B > 99)
        {
            suffix = "_";
        }
        else if (B > 9)
        {
            suffix = "__";
        }
        else
        {
            suffix = "___";
        }

        // Padding for A goes before it, so the left-hand number lines up on its right edge.
        string prefix = string.Empty;
        if (A > 999)
        {
            prefix = string.Empty;
        }
        else if (A > 99)
        {
            prefix = "_";
        }
        else if (A > 9)
        {
            prefix = "__";
        }
        else
        {
            prefix = "___";
        }

        return prefix + A.ToString() + Spacing + B.ToString() + suffix;
    }

    protected override void LocalStart()
    {
        // Looks the building up by the ID the menu is showing, rather than holding a reference
        // passed in.
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        UpdateButtonText();
    }

    private void UpdateButtonText()
    {
        // If the building has no trade info, the label keeps whatever text it already has.
        if (mBuilding.mMarketTradeInfo != null)
        {
            // Fetches the building again by the menu's current ID, so the text follows the
            // building that is selected now and not only the one cached at start.
            mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
            // The action string picks the trade tier: stone cost on the left, gold received on the
            // right. Any other action, such as demolish, leaves the label alone.
            switch (mButtonObject.mAssociatedAction)
            {
                case "market_level1":
                    mButtonObject.textLabel.Text = AlignTwoInt(mBuilding.mMarketTradeInfo.Trade_1_StoneCost , "   " , mBuilding.mMarketTradeInfo.Trade_1_Gold );
                    mButtonObject.textLabel.characterSize = 26;
                    break;
                case "market_level2":
                    mButtonObject.textLabel.Text = AlignTwoInt(mBuilding.mMarketTradeInfo.Trade_2_StoneCost, "   ", mBuilding.mMarketTradeInfo.Trade_2_Gold);
                    mButtonObject.textLabel.characterSize = 26;
                    break;
                case "market_level3":
                    mButtonObject.textLabel.Text = AlignTwoInt(mBuilding.mMarketTradeInfo.Trade_3_StoneCost, "   ", mBuilding.mMarketTradeInfo.Trade_3_Gold);
                    mButtonObject.textLabel.characterSize = 26;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Every branch except demolish needs trade info. If mMarketTradeInfo is null, no enable state
    /// changes here, but visibility is still set below.
    /// </summary>
    protected override void UpdateButtonState()
    {
        if (mBuilding.mMarketTradeInfo != null)
        {
            switch (mButtonObject.mAssociatedAction)
            {
                case "market_level1":
                    // Rebuilds the label only when the trade info reports tier 1 as changed,
                    // instead of on every call.
                    if (mBuilding.mMarketTradeInfo.IsUpdateNeeded(1))
                    {
                        UpdateButtonText();
                    }

                    // Needs one free priest and enough stone. For example, 40 stone against a cost
                    // of 50 disables the button, and 0 free priests disables it whatever the
                    // stone.
                    if (ResourceManager.Instance().GetAvailablePriests() < 1 || ResourceManager.Instance().GetStone() < mBuilding.mMarketTradeInfo.Trade_1_StoneCost)
                    {
                        mButtonObject.SetEnabled(false);
                    }
                    else
                    {
                        mButtonObject.SetEnabled(true);
                    }
                    break;
                case "market_level2":
                    if (mBuilding.mMarketTradeInfo.IsUpdateNeeded(2))
                    {
                        UpdateButtonText();
                    }

                    if (ResourceManager.Instance().GetAvailablePriests() < 1 || ResourceManager.Instance().GetStone() < mBuilding.mMarketTradeInfo.Trade_2_StoneCost)
                    {
                        mButtonObject.SetEnabled(false);
                    }
                    else
                    {
                        mButtonObject.SetEnabled(true);
                    }
                    break;                    
                case "market_level3":
                    if (mBuilding.mMarketTradeInfo.IsUpdateNeeded(3))
                    {
                        UpdateButtonText();
                    }
                    
                    if (ResourceManager.Instance().GetAvailablePriests() < 1 || ResourceManager.Instance().GetStone() < mBuilding.mMarketTradeInfo.Trade_3_StoneCost)
                    {
                        mButtonObject.SetEnabled(false);
                    }
                    else
                    {
                        mButtonObject.SetEnabled(true);
                    }
                    break;                    
                // Demolishing needs one free builder; it costs no stone or gold.
                case "demolish":
                    if (ResourceManager.Instance().GetAvailableBuilders() >= 1)
                    {
                        mButtonObject.SetEnabled(true);
                    }
                    else
                    {
                        mButtonObject.SetEnabled(false);
                    }
             	    break;                    
            }
        }
        // Trade buttons show only while the building is in MarketTradeAvailable. This code never
        // hides the demolish button.
        if (mButtonObject.mAssociatedAction != "demolish")
        {
            if ( mBuilding.GetCurrentState().Type == Building.BuildingState.MarketTradeAvailable)
            {
                mButtonObject.SetVisible(true);
            }
            else
            {
                mButtonObject.SetVisible(false);
            }
        }

        base.UpdateButtonState();

    }
    /// <summary>
    /// Does nothing unless the button is enabled. Each trade builds a new action object, puts it on
    /// the building and sends one priest to the current building ID.
    /// </summary>
    private void OnButtonClicked()
    {
        if (mButtonObject.ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            switch (mButtonObject.mAssociatedAction)
            {
                case "market_level1":
                    Character.ActionType level1Action = new PriestCharacter.CharacterAction_PriestTrade_Level1();
                    mBuilding.SetAction(level1Action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, level1Action, 1, mMenu.GetCurrentBuildingID());
                    // Records the tier's stone cost on the building, with gold as the first
                    // argument set to 0 and stone as the second.
                    mBuilding.Payload = new ExpensePayload(0, mBuilding.mMarketTradeInfo.Trade_1_StoneCost);
                    break;
                case "market_level2":
                    Character.ActionType level2Action = new PriestCharacter.CharacterAction_PriestTrade_Level2();
                    mBuilding.SetAction(level2Action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, level2Action, 1, mMenu.GetCurrentBuildingID());
                    mBuilding.Payload = new ExpensePayload(0, mBuilding.mMarketTradeInfo.Trade_2_StoneCost);
                    break;
               case "market_level3":
                    Character.ActionType level3Action = new PriestCharacter.CharacterAction_PriestTrade_Level3();
                    mBuilding.SetAction(level3Action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, level3Action, 1, mMenu.GetCurrentBuildingID());
                    mBuilding.Payload = new ExpensePayload(0, mBuilding.mMarketTradeInfo.Trade_3_StoneCost);
                    break;
                case "demolish":
                    // Demolish sends one worker and sets no payload.
                    Character.ActionType demolishAction = new WorkerCharacter.CharacterAction_Demolish();
                    mBuilding.SetAction(demolishAction);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, demolishAction, 1, mMenu.GetCurrentBuildingID());
                    break;
                default:
                    break;
            }

            // After any accepted click, refreshes the menu, switches to the sub menu set on this
            // button, and reports the click to the scenario system.
            mMenu.UpdateMenu();
            mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }

    }

    /// <summary>
    /// Fills the popup only for buttons flagged to have one; base.OnButtonInfo runs either way.
    /// </summary>
    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            // Places the popup at the button's screen x, with y offset by -122.
            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f));
            switch (mButtonObject.mAssociatedAction)
            {
                #region MarketLevel
                // Each trade tier lists one priest and its own stone cost and gold return, read
                // from the same fields the label and the click use.
                case "market_level1":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, mBuilding.mMarketTradeInfo.Trade_1_StoneCost);
                    mMenu.mResourcePopup.SetTitle("MARKET_TRADE");
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, mBuilding.mMarketTradeInfo.Trade_1_Gold);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                case "market_level2":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, mBuilding.mMarketTradeInfo.Trade_2_StoneCost);
                    mMenu.mResourcePopup.SetTitle("MARKET_TRADE");
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, mBuilding.mMarketTradeInfo.Trade_2_Gold);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
               case "market_level3":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, mBuilding.mMarketTradeInfo.Trade_3_StoneCost);
                    mMenu.mResourcePopup.SetTitle("MARKET_TRADE");
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, mBuilding.mMarketTradeInfo.Trade_3_Gold);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                #endregion
                case "demolish":
                    // Demolish lists only the single worker it dispatches.
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, 1);
                    mMenu.mResourcePopup.SetTitle("DEMOLISH");
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                default:
                    break;
            }

        }
        base.OnButtonInfo();
    }

    /// <summary>
    /// Hides the popup and resets its values, so values shown for one button don't carry over to
    /// the next.
    /// </summary>
    public override void OnButtonQuit()
    {
        mMenu.mResourcePopup.ShowPopup(false);
        mMenu.mResourcePopup.ResetValue();
        base.OnButtonQuit();
    }

}
