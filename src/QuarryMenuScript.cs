using UnityEngine;

/// <summary>
/// Button script for a quarry's menu: three gold-for-stone trade tiers, each run by the tier's
/// number of workers. Costs, stone and worker count follow the current worker look (plain, camel
/// or elephant).
/// </summary>
public class QuarryMenuScript : InGameButtonBase {

    Building mBuilding;

    protected override void LocalStart()
    {
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
    }

    /// <summary>
    /// Reads the button's tier from the quarry info for the current worker look, e.g. tier 2 with
    /// camels gives Trade_2_Camel_GoldCost, Trade_2_Camel_Stone and Trade_2_Camel_Required_Worker,
    /// the same look the dispatched workers read their stone and time with. The cast assumes the
    /// building info is a QuarryBuildingInfo.
    /// </summary>
    private void GetTradeValues(out int goldCost, out int stone, out int requiredWorkers)
    {
        QuarryBuildingInfo quarryInfo = mBuildingInfo as QuarryBuildingInfo;
        CharacterType spruceType = CharacterManager.Instance().GetCurrentSpruceType();

        goldCost = 0;
        stone = 0;
        requiredWorkers = 0;
        switch (mButtonObject.mAssociatedAction)
        {
            case "worker_trade_1":
                if (spruceType == CharacterType.CharacterType_Camel)
                {
                    goldCost = quarryInfo.Trade_1_Camel_GoldCost;
                    stone = quarryInfo.Trade_1_Camel_Stone;
                    requiredWorkers = quarryInfo.Trade_1_Camel_Required_Worker;
                }
                else if (spruceType == CharacterType.CharacterType_Elephant)
                {
                    goldCost = quarryInfo.Trade_1_Elephant_GoldCost;
                    stone = quarryInfo.Trade_1_Elephant_Stone;
                    requiredWorkers = quarryInfo.Trade_1_Elephant_Required_Worker;
                }
                else
                {
                    goldCost = quarryInfo.Trade_1_GoldCost;
                    stone = quarryInfo.Trade_1_Stone;
                    requiredWorkers = quarryInfo.Trade_1_Required_Worker;
                }
                break;
            case "worker_trade_2":
                if (spruceType == CharacterType.CharacterType_Camel)
                {
                    goldCost = quarryInfo.Trade_2_Camel_GoldCost;
                    stone = quarryInfo.Trade_2_Camel_Stone;
                    requiredWorkers = quarryInfo.Trade_2_Camel_Required_Worker;
                }
                else if (spruceType == CharacterType.CharacterType_Elephant)
                {
                    goldCost = quarryInfo.Trade_2_Elephant_GoldCost;
                    stone = quarryInfo.Trade_2_Elephant_Stone;
                    requiredWorkers = quarryInfo.Trade_2_Elephant_Required_Worker;
                }
                else
                {
                    goldCost = quarryInfo.Trade_2_GoldCost;
                    stone = quarryInfo.Trade_2_Stone;
                    requiredWorkers = quarryInfo.Trade_2_Required_Worker;
                }
                break;
            case "worker_trade_3":
                if (spruceType == CharacterType.CharacterType_Camel)
                {
                    goldCost = quarryInfo.Trade_3_Camel_GoldCost;
                    stone = quarryInfo.Trade_3_Camel_Stone;
                    requiredWorkers = quarryInfo.Trade_3_Camel_Required_Worker;
                }
                else if (spruceType == CharacterType.CharacterType_Elephant)
                {
                    goldCost = quarryInfo.Trade_3_Elephant_GoldCost;
                    stone = quarryInfo.Trade_3_Elephant_Stone;
                    requiredWorkers = quarryInfo.Trade_3_Elephant_Required_Worker;
                }
                else
                {
                    goldCost = quarryInfo.Trade_3_GoldCost;
                    stone = quarryInfo.Trade_3_Stone;
                    requiredWorkers = quarryInfo.Trade_3_Required_Worker;
                }
                break;
        }
    }

    protected override void UpdateButtonState()
    {
        int goldCost;
        int stone;
        int requiredWorkers;
        GetTradeValues(out goldCost, out stone, out requiredWorkers);

        // Needs the tier's gold and a free builder for every worker it sends. Stone is not
        // checked because the trade pays out stone.
        if (ResourceManager.Instance().GetGold() < goldCost || ResourceManager.Instance().GetAvailableBuilders() < requiredWorkers)
        {
            mButtonObject.SetEnabled(false);
        }
        else
        {
            mButtonObject.SetEnabled(true);
        }

        base.UpdateButtonState();
    }

    private void OnButtonClicked()
    {
        if (mButtonObject.ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            int goldCost;
            int stone;
            int requiredWorkers;
            GetTradeValues(out goldCost, out stone, out requiredWorkers);

            switch (mButtonObject.mAssociatedAction)
            {
                case "worker_trade_1":
                    Character.ActionType level1Action = new WorkerCharacter.CharacterAction_WorkerTrade_Level1();
                    // The building waits for the workers with the same action instance they carry;
                    // the first one to arrive starts the digging.
                    mBuilding.SetAction(level1Action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, level1Action, requiredWorkers, mMenu.GetCurrentBuildingID());
                    // The gold cost is taken at the click (ExpensePayload reserves it); the stone
                    // travels home with the workers.
                    mBuilding.Payload = new ExpensePayload(goldCost, 0);
                    break;
                case "worker_trade_2":
                    Character.ActionType level2Action = new WorkerCharacter.CharacterAction_WorkerTrade_Level2();
                    mBuilding.SetAction(level2Action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, level2Action, requiredWorkers, mMenu.GetCurrentBuildingID());
                    mBuilding.Payload = new ExpensePayload(goldCost, 0);
                    break;
                case "worker_trade_3":
                    Character.ActionType level3Action = new WorkerCharacter.CharacterAction_WorkerTrade_Level3();
                    mBuilding.SetAction(level3Action);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, level3Action, requiredWorkers, mMenu.GetCurrentBuildingID());
                    mBuilding.Payload = new ExpensePayload(goldCost, 0);
                    break;
                default:
                    break;
            }

            mMenu.UpdateMenu();
            mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            int goldCost;
            int stone;
            int requiredWorkers;
            GetTradeValues(out goldCost, out stone, out requiredWorkers);

            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));
            // The popup swaps the worker line for camels or elephants after an upgrade.
            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerCost, requiredWorkers);
            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, goldCost);
            // Every dispatched worker carries the tier's stone home, so the trade yields it once
            // per worker.
            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, stone * requiredWorkers);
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
