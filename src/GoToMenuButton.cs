/*
 * Plays a click and loads the "Menu" scene, first storing ScreenName in the shared ParamsObject's
 * mMenuToLoad.
 */
using UnityEngine;

[RequireComponent ( typeof ( Button ) )]
public class GoToMenuButton : MonoBehaviour
{
    public string ScreenName = string.Empty;

    void OnButtonClicked()
    {
        AudioManager.PlaySFX("01_menu_click");

        ParamsObject paramObj = LoadLevelHelper.GetOrCreateParamObject();
        paramObj.mMenuToLoad = ScreenName;
        LoadLevelHelper.LoadLevel("Menu");
    }
}
