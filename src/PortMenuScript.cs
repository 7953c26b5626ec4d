/*
 * Drives a port's two buttons: activate_port, which costs a priest and gold, and exchange_port,
 * which trades gold or stone for the resource in the building's mCurrentPortTradeInfo. LocalStart
 * caches the building and writes the labels. For exchange, UpdateButtonState rebuilds the label
 * and overlay icons on every call, then applies resource, spruce-up and sanctuary-capacity rules.
 * The capacity rules can only switch the button off. A click sets an action and an expense payload
 * on the building and dispatches one priest. An exchange for an elephant or camel also records
 * that spruce type as pending, and the later enable checks read it. OnButtonInfo and OnButtonQuit
 * fill and clear the shared popup.
 */
using UnityEngine;

public class PortMenuScript : InGameButtonBase {

    /// <summary>
    /// Building this menu acts on. LocalStart and UpdateButtonText set it, and the other methods
    /// use it without a null check.
    /// </summary>
    Building mBuilding;

    /// <summary>
    /// Pads each number to four characters with underscores, the left one before it and the right
    /// one after it. For example, amountLeft 30 and amountRight 2 with three spaces give "__30
    /// 2___". Values of 1000 or more are not padded.
    /// </summary>
    private static string AlignTwoInt(int A, string Spacing, int B)
    {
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
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        UpdateButtonText();

        // Assumes mBuildingInfo is a PortBuildingInfo. With any other type, the as cast yields
        // null and reading ActivationCostInGold throws.
        if (mButtonObject.mAssociatedAction == "activate_port")
        {
            mButtonObject.textLabel.Text = (mBuildingInfo as PortBuildingInfo).ActivationCostInGold.ToString();
            mButtonObject.textLabel.characterSize = 26;
        }
    }

    private void UpdateButtonText()
    {
        // Fetches the building again by the menu's current ID, so the label follows the current
        // selection.
        mBuilding = BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID());
        switch (mButtonObject.mAssociatedAction)
        {
            case "exchange_port":
                // With no trade info the exchange label keeps its previous text.
                if (mBuilding.mCurrentPortTradeInfo != null)
                {
                    mButtonObject.textLabel.characterSize = 26;
                    mButtonObject.textLabel.Text = AlignTwoInt(mBuilding.mCurrentPortTradeInfo.amountLeft, "   ",
                                                                mBuilding.mCurrentPortTradeInfo.amountRight);
                }
                break;
        }
    }

    private void UpdateIcons()
    {
        // A trade whose amountLeft is -1 gets no overlays, the same as no trade info.
        if (mBuilding.mCurrentPortTradeInfo != null && mBuilding.mCurrentPortTradeInfo.amountLeft != -1)
        {
            Building.PortTradeInfo info = mBuilding.mCurrentPortTradeInfo;

            var leftSpriteString = info.leftOverlaySpriteName;
            var rightSpriteString = info.rightOverlaySpriteName;

            // Builds four sprite names from each base name: up, down, up again and disabled. For
            // example, a base "icon" gives "icon_up", "icon_down", "icon_up" and "icon_disabled".
            // The left icon sits at x 11 and the right one at x 100, both at y 25.
            mButtonObject.AddOverlay(leftSpriteString + "_up", leftSpriteString + "_down", leftSpriteString + "_up", leftSpriteString + "_disabled",
                new Vector2(11f, 25f));
            mButtonObject.AddSecondOverlay(rightSpriteString + "_up", rightSpriteString + "_down", rightSpriteString + "_up", rightSpriteString + "_disabled",
                new Vector2(100f, 25f));
        }
    }


    protected override void UpdateButtonState()
    {
        switch(mButtonObject.mAssociatedAction)
        {
            #region ActivatePort
            case "activate_port":
                // Once the port has left StatePortNotActivated, the activate button is hidden.
                // This code never shows it again.
                if (mBuilding.GetCurrentState().Type != Building.BuildingState.StatePortNotActivated)
                {
                    mButtonObject.SetVisible(false);
                }
                // Needs a free priest and gold at least equal to ActivationCostInGold. For
                // example, 90 gold against 100 disables the button.
                if (ResourceManager.Instance().GetAvailablePriests() < 1 || ResourceManager.Instance().GetGold() < (mBuilding.GetBuildingInfo() as PortBuildingInfo).ActivationCostInGold)
                {
                    mButtonObject.SetEnabled(false);
                }
                else
                {
                    mButtonObject.SetEnabled(true);
                }
                break;
            #endregion
            #region ExchangePort
            case "exchange_port":
                // Label and icons are rebuilt on each call, so a change in the building's trade
                // info shows on the next update.
                UpdateButtonText();
                UpdateIcons();

                // The null test comes before HaveEnoughResources, which reads the trade info
                // without checking it. The || short-circuit keeps that call from seeing null.
                if (ResourceManager.Instance().GetAvailablePriests() < 1 || mBuilding.mCurrentPortTradeInfo == null || !HaveEnoughResources())
                {
                    mButtonObject.SetEnabled(false);
                }
                else
                {
                    mButtonObject.SetEnabled(true);
                }


                // The checks below only ever disable, so they override an enable set just above.
                // None of them turns a disabled button back on.
                if (mBuilding.mCurrentPortTradeInfo != null)
                {
                    // An elephant trade is blocked while an elephant is the current or the pending
                    // spruce type.
                    if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.SpruceElephant)
                    {
                        if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant ||
                            CharacterManager.Instance().GetPendingSpruceUpType() == CharacterType.CharacterType_Elephant)
                        {
                            mButtonObject.SetEnabled(false);
                        }
                    }
                    // A camel trade is blocked by an elephant current or pending. The next check
                    // also blocks it by a camel current or pending.
                    if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.SpruceCamel)
                    {
                        if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant ||
                           CharacterManager.Instance().GetPendingSpruceUpType() == CharacterType.CharacterType_Elephant)
                        {
                            mButtonObject.SetEnabled(false);
                        }
                    }
                    if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.SpruceCamel)
                    {
                        if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel ||
                           CharacterManager.Instance().GetPendingSpruceUpType() == CharacterType.CharacterType_Camel)
                        {
                            mButtonObject.SetEnabled(false);
                        }
                    }
                    // A priest trade is blocked once priests reach the sanctuary maximum, or when
                    // the last free slot is being trained. For example, with a maximum of 5, 4
                    // priests and a priest in training, LastPriestPending is true.
                    if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.Priest)
                    {
                        if (ResourceManager.Instance().GetPriests() >= (BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo).MaximumPriest || LastPriestPending())
                        {
                            mButtonObject.SetEnabled(false);
                        }
                    }
                    // Same capacity rule for workers, against the sanctuary's MaximumWorker.
                    if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.Worker)
                    {
                        if (ResourceManager.Instance().GetBuilders() >= (BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo).MaximumWorker || LastWorkerPending())
                        {
                            mButtonObject.SetEnabled(false);
                        }
                    }


                }

                // Exchange shows only in StatePortTradeAvailable with trade info present.
                if (mBuilding.GetCurrentState().Type != Building.BuildingState.StatePortTradeAvailable || mBuilding.mCurrentPortTradeInfo == null)
                {
                    mButtonObject.SetVisible(false);
                }
                else
                {
                    mButtonObject.SetVisible(true);
                }
                break;
            #endregion
        }

        base.UpdateButtonState();
    }

    /// <summary>
    /// Only gold or stone can be paid on the left. None, or any other resource, counts as not
    /// affordable. For example, 100 gold against amountLeft 120 returns false.
    /// </summary>
    bool HaveEnoughResources()
    {
        Building.PortTradeInfo info = mBuilding.mCurrentPortTradeInfo;

        switch(info.resourceLeft)
        {
            case Building.PortTradeResource.None:
                return false;
            case Building.PortTradeResource.Gold:
                return ResourceManager.Instance().GetGold() >= info.amountLeft;
            case Building.PortTradeResource.Stone:
                return ResourceManager.Instance().GetStone() >= info.amountLeft;
        }

        return false;
    }

    /// <summary>
    /// True when priests are exactly one below the sanctuary maximum and the sanctuary is training
    /// a priest. In that case the slot in training counts as filled.
    /// </summary>
    static bool LastPriestPending() 
    {
        return ResourceManager.Instance().GetPriests() == (BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo).MaximumPriest - 1
                && BuildingManager.GetSanctuary().IsTraining(CharacterType.CharacterType_Priest);
    }

    /// <summary>
    /// Worker version of the same test, against MaximumWorker and worker training.
    /// </summary>
    static bool LastWorkerPending()
    {
        return ResourceManager.Instance().GetBuilders() == (BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo).MaximumWorker - 1
                && BuildingManager.GetSanctuary().IsTraining(CharacterType.CharacterType_Worker);
    }
    
    /// <summary>
    /// Only sets the building's payload, with gold first and stone second. It doesn't touch
    /// ResourceManager itself. A None or other left resource leaves the payload unchanged.
    /// </summary>
    void ModifyResources()
    {
        Building.PortTradeInfo info = mBuilding.mCurrentPortTradeInfo;

        switch (info.resourceLeft)
        {
            case Building.PortTradeResource.None:
                return;
            case Building.PortTradeResource.Gold:
                mBuilding.Payload = new ExpensePayload(info.amountLeft, 0);
                break;
            case Building.PortTradeResource.Stone:
                mBuilding.Payload = new ExpensePayload(0, info.amountLeft);
                break;

        }
    }

    /// <summary>
    /// Puts the left side of the trade into the popup as a gold or stone cost. A None or other
    /// resource adds no cost line.
    /// </summary>
    private void SetTradePopUpCost()
    {

        Building.PortTradeInfo info = mBuilding.mCurrentPortTradeInfo;

        switch (info.resourceLeft)
        {
            case Building.PortTradeResource.None:
                return ;
            case Building.PortTradeResource.Gold:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, info.amountLeft);
                break;
            case Building.PortTradeResource.Stone:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneCost, info.amountLeft);
                break;

        }
    }

    /// <summary>
    /// Maps the right side of the trade to the matching production entry in the popup. None adds
    /// nothing.
    /// </summary>
    private void SetTradePopUpInReturn()
    {
        Building.PortTradeInfo info = mBuilding.mCurrentPortTradeInfo;

        switch (info.resourceRight)
        {
            case Building.PortTradeResource.None:
                break;
            case Building.PortTradeResource.Gold:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldProduction, info.amountRight);
                break;
            case Building.PortTradeResource.Stone:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.StoneProduction, info.amountRight);
                break;
            case Building.PortTradeResource.SpruceElephant:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.ElephantProduction, info.amountRight);
                break;
            case Building.PortTradeResource.SpruceCamel:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.CamelProduction, info.amountRight);
                break;
            case Building.PortTradeResource.Worker:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.WorkerProduction, info.amountRight);
                break;
            case Building.PortTradeResource.Priest:
                mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestProduction, info.amountRight);
                break;

        }
    }

    private void OnButtonClicked()
    {
        if (mButtonObject.ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            switch (mButtonObject.mAssociatedAction)
            {
                
                #region ActivatePort
                // The activation payload is the gold cost with 0 stone. It is set before the
                // priest is dispatched.
                case "activate_port":
                    Character.ActionType activateAction = new PriestCharacter.CharacterAction_Priest_ActivatePort();
                    mBuilding.SetAction(activateAction);
                    mBuilding.Payload = new ExpensePayload((mBuilding.GetBuildingInfo() as PortBuildingInfo).ActivationCostInGold, 0);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, activateAction, 1, mMenu.GetCurrentBuildingID());
                    break;
                #endregion
                #region ExchangePort
                case "exchange_port":
                    {
                        if (mBuilding.mCurrentPortTradeInfo != null)
                        {
                            // Records the pending spruce type at click time. UpdateButtonState
                            // reads it, so further spruce trades stay disabled while this one is
                            // pending.
                            if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.SpruceCamel)
                            {
                                CharacterManager.Instance().SetPendingSpruceUpType(CharacterType.CharacterType_Camel);
                            }
                            else if (mBuilding.mCurrentPortTradeInfo.resourceRight == Building.PortTradeResource.SpruceElephant)
                            {
                                CharacterManager.Instance().SetPendingSpruceUpType(CharacterType.CharacterType_Elephant);
                            }

                            Character.ActionType exchangeAction = new PriestCharacter.CharacterAction_Priest_ExchangePort();
                            mBuilding.SetAction(exchangeAction);
                            // Sets the payload from the trade's left side after the action is on
                            // the building.
                            ModifyResources();
                            CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, exchangeAction, 1, mMenu.GetCurrentBuildingID());
                        }
                    }
                    break;
                #endregion
            }

            // After any accepted click, refreshes the menu, switches to this button's sub menu and
            // reports the click to the scenario system.
            mMenu.UpdateMenu();
            mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }

    }

    public override void OnButtonInfo()
    {
        if (mButtonObject.mHasResourcePopup)
        {
            // Popup at the button's screen x, with y offset by -122.
            mMenu.mResourcePopup.SetPosition(new Vector2(mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f));
            switch (mButtonObject.mAssociatedAction)
            {
                #region ExchangePort
                case "exchange_port":
                    {
                        // With no trade info, no exchange popup is shown.
                        if (mBuilding.mCurrentPortTradeInfo != null)
                        {
                            // Lists one priest, then the trade's cost and return, filled in by the
                            // two helpers.
                            mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                            SetTradePopUpCost();
                            SetTradePopUpInReturn();

                            mMenu.mResourcePopup.SetTitle("EXCHANGE");
                            mMenu.mResourcePopup.ShowPopup(true);
                        }
                    }
                    break;
                #endregion
                #region ActivatePort
                case "activate_port":
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.PriestCost, 1);
                    mMenu.mResourcePopup.SetValue(ResourcePopup.ResourceItem.GoldCost, (mBuilding.GetBuildingInfo() as PortBuildingInfo).ActivationCostInGold);
                    mMenu.mResourcePopup.SetTitle("ACTIVATE");
                    mMenu.mResourcePopup.ShowPopup(true);
                    break;
                #endregion
            }
        }
        base.OnButtonInfo();
    }

    /// <summary>
    /// Hides the popup and resets its values, so entries from one trade don't remain for the next.
    /// </summary>
    public override void OnButtonQuit()
    {
        mMenu.mResourcePopup.ShowPopup(false);
        mMenu.mResourcePopup.ResetValue();
        base.OnButtonQuit();
    }
}
