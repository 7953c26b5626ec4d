/*
 * Plays a click sound and, after 0.05 s, leaves the meta goal screen. If the shared load
 * parameters name the world map as the scene to load, it goes back there; otherwise it loads the
 * Menu scene with the Extra menu. Every configuration branch ends this way; only the full-version
 * new-workflow branch differs, by setting the Episodes menu first.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

[RequireComponent(typeof(Button))]
public class MetaGoalBackButton : MonoBehaviour 
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Calls by name")]
	public void OnButtonClicked()
	{
        AudioManager.PlaySFX("01_menu_click");
        StartCoroutine(startTransition());
    }

    IEnumerator startTransition()
    {
        yield return new WaitForSeconds(0.05f);
        ParamsObject param = LoadLevelHelper.GetOrCreateParamObject();
        if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled)
        {
            if(param.mSceneToLoad == "WorldMap")
            {
                LoadLevelHelper.LoadWorldMap();
            }
            else
            {
                param.mMenuToLoad = "Extra";
                LoadLevelHelper.LoadLevel("Menu");
            }
        }
        else
        {
            if (AppVersionFlag.IsLite)
            {
                if(param.mSceneToLoad == "WorldMap")
                {
                    LoadLevelHelper.LoadWorldMap();
                }
                else
                {
                    param.mMenuToLoad = "Extra";
                    LoadLevelHelper.LoadLevel("Menu");
                }
            }
            else
            {
                // Overwritten with Extra on the Menu path, so Episodes remains only when the world
                // map is loaded.
                param.mMenuToLoad = "Episodes";
                if(param.mSceneToLoad == "WorldMap")
                {
                    LoadLevelHelper.LoadWorldMap();
                }
                else
                {
                    param.mMenuToLoad = "Extra";
                    LoadLevelHelper.LoadLevel("Menu");
                }
            }
        }
    }
}
