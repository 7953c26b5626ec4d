/*
 * Backs a building-site button whose only handled action is "open_menu", which switches the bottom
 * menu to the button's sub-menu and reports the click to the scenario. It is enabled on every
 * update, so only the base scenario lock can disable it, and clicks are ignored while a tutorial
 * tooltip is shown.
 */
using UnityEngine;

public class BuildSiteScript : InGameButtonBase {

    protected override void LocalStart()
    {
    }

    protected override void UpdateButtonState()
    {
        mButtonObject.SetEnabled(true);
        base.UpdateButtonState();
    }

    void OnButtonClicked()
    {
		if (mMenu.IsTutoTooltip())
			return;

        if (gameObject.GetComponent<Button>().ButtonIsEnable)
        {
            BottomMenuGUI menu = GameObject.Find("BottomMenuGUI").GetComponent<BottomMenuGUI>();

            switch (gameObject.GetComponent<Button>().mAssociatedAction)
            {
                case "open_menu":
                    AudioManager.PlaySFX("03_GUI_button_click", false);
                    menu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);
                    ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
                    break;
            }

        }
    }
}
