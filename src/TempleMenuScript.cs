/*
 * Drives a temple's menu buttons. "collect" sends one priest to gather the temple's gold, and
 * "demolish" sends one worker. LocalStart caches the building and builds two text meshes, a
 * localized title and a "total / maximum" gold line, placed according to the camera platform.
 * OnDisable destroys both. UpdateButtonState enables each action from resource checks, forces the
 * button off while the building is stealing, and refreshes the gold line on every call.
 * OnButtonClicked dispatches the action, then refreshes and switches the menu.
 */
using UnityEngine;

public class TempleMenuScript : InGameButtonBase
{
	/// <summary>
	/// Collecting needs at least this much gold in the temple.
	/// </summary>
	private const int MINIMUM_UNLOCK_GOLD = 1;

	/// <summary>
	/// Cached once in LocalStart and used for the gold text, while the button checks repeat the
	/// lookup on each call.
	/// </summary>
	Building mCurrentBuilding;

	UnityEngine.TextMesh mTitleText;
	UnityEngine.TextMesh mProgressText;

	protected override void LocalStart ()
	{
        mCurrentBuilding = BuildingManager.Instance().GetBuildingByID( mMenu.GetCurrentBuildingID() );
		CreateText();
	}

	/// <summary>
	/// Unity objects compare equal to null once destroyed, so a later CreateText call would build
	/// fresh meshes.
	/// </summary>
	public void OnDisable ()
	{
        if(mTitleText != null)
            GameObject.Destroy( mTitleText.gameObject );
        if(mProgressText != null)
        GameObject.Destroy( mProgressText.gameObject );
    }

	protected void CreateText()
	{
		if( mTitleText == null )
		{
			var resourceTitle = LocalizationManager.GetInstance().CreateTextMeshFromLocale( "GOLD_IN_TEMPLE", "TextLithosBlackCentered" );
			mTitleText = resourceTitle.GetComponent<TextMesh>();
		}

        if (mProgressText == null)
        {
            var progress = Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlackCentered")) as GameObject;
            mProgressText = progress.GetComponent<TextMesh>();

            // With 3 gold stored and MaximumGoldKept 10, this shows "3 / 10". The cast expects the
            // building info to be a TempleBuildingInfo.
            mProgressText.text = mCurrentBuilding.GetTempleGoldTotal().ToString() + " / " + (mCurrentBuilding.GetBuildingInfo() as TempleBuildingInfo).MaximumGoldKept;

            mProgressText.transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        }

		// The layout depends on the camera type. In both layouts the progress line sits 55 units
		// below the title.
		AutoAdjustingCamera autoCam = AutoAdjustingCamera.LastInstance;


		if( autoCam.PlatformCamera == AutoAdjustingCamera.PlatformCameraTypes.OuyaCamera )
        {
            mTitleText.transform.position = new Vector3( 540f, -616f, -630f );
            mProgressText.transform.position = new Vector3( 540f, -671f, -630f );
		}
		else
		{
            mTitleText.transform.position = new Vector3( 572f, -680f, -630f );
            mProgressText.transform.position = new Vector3(572f, -735f, -630f);
        }
	}
	
	protected override void UpdateButtonState ()
	{
		switch(mButtonObject.mAssociatedAction)
		{
			case "collect" : 
                // Collect is enabled only when the building exists, holds at least 1 gold, and at
                // least one priest is available. For example, 0 gold disables it.
                if (BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()) != null)
                {
                    if (BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetTempleGoldTotal()
                           >= MINIMUM_UNLOCK_GOLD && ResourceManager.Instance().GetAvailablePriests() >= 1)
                    {
                        mButtonObject.SetEnabled(true);

                    }
                    else
                    {
                        mButtonObject.SetEnabled(false);

                    }
			}
				break;

			case "demolish" : 
				// Demolish needs at least one available builder.
				if( ResourceManager.Instance().GetAvailableBuilders() >= 1 )
				{
                    mButtonObject.SetEnabled(true);
				}
				else
				{
                    mButtonObject.SetEnabled(false);
				}
				break;
		}


        // This check runs after the switch, so a stealing building disables the button whatever
        // the resource checks decided.
        if (BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()) != null
            && BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).GetCurrentState() is Building.StateStealing)
            mButtonObject.SetEnabled(false);

        // Refreshed on every update so the count follows the temple's gold.
        mProgressText.text = mCurrentBuilding.GetTempleGoldTotal().ToString() + " / " + (mCurrentBuilding.GetBuildingInfo() as TempleBuildingInfo).MaximumGoldKept;

        base.UpdateButtonState ();
	}

    void OnButtonClicked()
    {
        if (mButtonObject.ButtonIsEnable)
        {
            AudioManager.PlaySFX("03_GUI_button_click", false);

            switch (mButtonObject.mAssociatedAction)
            {
                case "collect":
                    Character.ActionType actionType = new PriestCharacter.CharacterAction_Collect_Temple();
                    // For collect, the building's action is set only if dispatching the priest
                    // succeeds. Demolish below sets the action first and ignores the dispatch
                    // result.
                    if (CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Priest, actionType, 1, mMenu.GetCurrentBuildingID()))
                    {
                        BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetAction(actionType);
                    }
                    break;
                case "demolish":
                    Character.ActionType demolishAction = new WorkerCharacter.CharacterAction_Demolish();
                    BuildingManager.Instance().GetBuildingByID(mMenu.GetCurrentBuildingID()).SetAction(demolishAction);
                    CharacterManager.Instance().DispatchCharacter(CharacterType.CharacterType_Worker, demolishAction, 1, mMenu.GetCurrentBuildingID());
                    break;
            }

            // After either action, the menu is refreshed and then switched to the button's
            // mSubMenuID.
            mMenu.UpdateMenu();
            mMenu.SetCurrentMenu(gameObject.GetComponent<Button>().mSubMenuID);

            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.MenuClicked(mButtonObject));
        }
    }

	public override void OnButtonInfo ()
	{
        if (mButtonObject.mHasResourcePopup)
        {
            if (mButtonObject.mAssociatedAction == "collect")
            {
                mMenu.mResourcePopup.SetPosition( new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f ) );
                // Collect shows a priest cost of 1. Demolish shows the WorkersCost of
                // mBuildingInfo, a field this class inherits.
                mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.PriestCost, 1 );
                mMenu.mResourcePopup.SetTitle( mButtonObject.mTooltipTitleID );
                mMenu.mResourcePopup.ShowPopup( true );
            }
            else if (mButtonObject.mAssociatedAction == "demolish")
            {
                mMenu.mResourcePopup.SetPosition( new Vector2( mButtonObject.ScreenPosition.x, mButtonObject.ScreenPosition.y + -122f ) );
                mMenu.mResourcePopup.SetValue( ResourcePopup.ResourceItem.WorkerCost, mBuildingInfo.WorkersCost );
                mMenu.mResourcePopup.SetTitle( mButtonObject.mTooltipTitleID );
                mMenu.mResourcePopup.ShowPopup( true );
            }
        }

        base.OnButtonInfo();
	}

    public override void OnButtonQuit()
    {
        if( mButtonObject.mHasResourcePopup )
        {
            // Hides the popup and resets its values when the pointer leaves.
            mMenu.mResourcePopup.ShowPopup( false );
            mMenu.mResourcePopup.ResetValue();
        }

        base.OnButtonQuit();
    }
}
