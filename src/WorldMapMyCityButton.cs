/*
 * Plays a click sound and records WorldMap as the scene to load, which MetaGoalBackButton checks
 * to return here. It then loads the MetaGoal scene.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

[RequireComponent(typeof(Button))]
public class WorldMapMyCityButton : MonoBehaviour 
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "Calls by name")]
	public void OnButtonClicked()
	{
        AudioManager.PlaySFX("01_menu_click");
        ParamsObject param = LoadLevelHelper.GetOrCreateParamObject();
        param.mSceneToLoad = "WorldMap";
        LoadLevelHelper.LoadLevel("MetaGoal");
    }
}
