/*
 * Plays a click sound and, after 0.05 s, loads the Menu scene. The menu shown is Main, except in
 * the full version with the new workflow, where it is Episodes.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

[RequireComponent(typeof(Button))]
public class WorldMapBackButton : MonoBehaviour 
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Calls by name")]
	public void OnButtonClicked()
	{
        AudioManager.PlaySFX("01_menu_click");
        StartCoroutine(startScene());
    }

    IEnumerator startScene()
    {
        yield return new WaitForSeconds(0.05f);
        ParamsObject param = LoadLevelHelper.GetOrCreateParamObject();
        // Default target; only the full-version new-workflow branch replaces it.
        param.mMenuToLoad = "Main";
        if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled)
        {
            LoadLevelHelper.LoadLevel("Menu");
        }
        else
        {
            if (AppVersionFlag.IsLite)
            {
                LoadLevelHelper.LoadLevel("Menu");
            }
            else
            {
                param.mMenuToLoad = "Episodes";
                LoadLevelHelper.LoadLevel("Menu");
            }
        }
    }
}
