using UnityEngine;

/// <summary>
/// Button script for the sanctuary's menu: hire a worker or a priest, or upgrade every worker to a
/// camel and then to an elephant. Each one is paid in gold and trained by the sanctuary itself, one
/// at a time.
/// </summary>
public class SanctuaryMenuScript : InGameButtonBase {

    Building mBuilding;

    protected override void LocalStart()
    {
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
    }

    protected override void UpdateButtonState()
    {
        // The cast assumes the menu belongs to the sanctuary, as StartTraining and StartSpruceUp do.
        SanctuaryBuildingInfo sanctuaryInfo = mBuildingInfo as SanctuaryBuildingInfo;

        switch (mButtonObject.mAssociatedAction)
        {
            case "hire_worker":
                // Needs the hiring gold and room below the sanctuary's cap, counted on all trained
                // workers, busy ones included.
                if (ResourceManager.Instance().GetGold() < sanctuaryInfo.HireWorkerCost || ResourceManager.Instance().GetBuilders() >= sanctuaryInfo.MaximumWorker)
                {
                    mButtonObject.SetEnabled(false);
                }
                else
                {
                    mButtonObject.SetEnabled(true);
                }
                break;
            case "hire_priest":
                if (ResourceManager.Instance().GetGold() < sanctuaryInfo.HirePriestCost || ResourceManager.Instance().GetPriests() >= sanctuaryInfo.MaximumPriest)
                {
                    mButtonObject.SetEnabled(false);
                }
                else
                {
                    mButtonObject.SetEnabled(true);
                }
                break;
            case "upgrade_camel":
                // The camel is the first upgrade, so only plain workers can take it. It is also
                // blocked while a camel or elephant is pending, which a port trade can set too.
                if (ResourceManager.Instance().GetGold() < sanctuaryInfo.CamelCost ||
                    CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Worker ||
                    CharacterManager.Instance().GetPendingSpruceUpType() == CharacterType.CharacterType_Camel ||
                    CharacterManager.Instance().GetPendingSpruceUpType() == CharacterType.CharacterType_Elephant)
                {
                    mButtonObject.SetEnabled(false);
                }
                else
                {
                    mButtonObject.SetEnabled(true);
                }
                break;
            case "upgrade_elephant":
                // The elephant follows the camel, and is not bought twice while one is pending.
                if (ResourceManager.Instance().GetGold() < sanctuaryInfo.ElephantCost ||
                    CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel ||
                    CharacterManager.Instance().GetPendingSpruceUpType() == CharacterType.CharacterType_Elephant)
                {
                    mButtonObject.SetEnabled(false);
                }
                else
                {
                    mButtonObject.SetEnabled(true);
                }
                break;
        }

        base.UpdateButtonState();
    }

    private void OnButtonClicked()
    {
        if (mButtonObject.ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            // No character is dispatched: the sanctuary charges the gold as its payload and
            // trains by itself.
            switch (mButtonObject.mAssociatedAction)
            {
                case "hire_worker":
                    mBuilding.StartTraining(CharacterType.CharacterType_Worker);
                    break;
                case "hire_priest":
                    mBuilding.StartTraining(CharacterType.CharacterType_Priest);
                    break;
                case "upgrade_camel":
                    mBuilding.StartSpruceUp(CharacterType.CharacterType_Camel);
                    break;
                case "upgrade_elephant":
                    mBuilding.StartSpruceUp(CharacterType.CharacterType_Elephant);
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
            SanctuaryBuildingInfo sanctuaryInfo = mBuildingInfo as SanctuaryBuildingInfo;

            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + POPUP_OFFSET_MIDDLE));
            switch (mButtonObject.mAssociatedAction)
            {
                case "hire_worker":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, sanctuaryInfo.HireWorkerCost);
                    // Shown as a camel or elephant by the popup once the workers are upgraded.
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerProduction, 1);
                    mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                case "hire_priest":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, sanctuaryInfo.HirePriestCost);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestProduction, 1);
                    mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                case "upgrade_camel":
                    // The spruce line counts the workers that the upgrade turns into camels.
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, sanctuaryInfo.CamelCost);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.CamelSpruce, ResourceManager.Instance().GetBuilders());
                    mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                case "upgrade_elephant":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, sanctuaryInfo.ElephantCost);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.ElephantSpruce, ResourceManager.Instance().GetBuilders());
                    mMenu.mResourcePopup.SetTitle(mButtonObject.mTooltipTitleID);
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                default:
                    break;
            }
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
