/*
 * Clears the building selection and closes the bottom menu when a click hits only this object's
 * collider inside a vertical band of world space. Scenario lock events keep it inactive unless
 * everything is unlocked.
 */
using UnityEngine;

public class UnselectBuilding : MonoBehaviour
{
    private bool mScenario_InputLocked = false;

    private void Start()
    {
        ScenarioManager.RegisterLock(OnScenarioEvent);
    }

    public void OnScenarioEvent(ScenarioManager.ScenarioUnlocked unlock)
    {
        // Any unlock state other than Everything locks this input.
        if (unlock is ScenarioManager.ScenarioUnlocked.Everything)
        {
            mScenario_InputLocked = false;
        }
        else
        {
            mScenario_InputLocked = true;
        }
    }

    public void OnHitByRayCast(int nbHits)
    {
        if (mScenario_InputLocked)
            return;

        // nbHits counts every collider under the click, so 1 means nothing else, such as a
        // building, was hit.
        if (nbHits == 1)
        {
            int minYIso;
            int maxYIso;
            AutoAdjustingCamera camera = AutoAdjustingCamera.LastInstance; // fetch instance from list of instance
            // The band's bounds depend on whether the last camera instance is the mobile platform
            // camera.
            if (camera.PlatformCamera == AutoAdjustingCamera.PlatformCameraType.Mobile)
            {
                //The ratio defined for the iphone
                minYIso = -610;
                maxYIso = -118;
            }
            else
            {
                minYIso = -668;
                maxYIso = -50;
            }

            Vector2 clickPixelPos = (Vector2)camera.GetComponent<Camera>().ScreenToWorldPoint(Input.mousePosition);

            // Both bounds are exclusive; a click exactly on either edge does nothing.
            if ((clickPixelPos.y > minYIso) && (clickPixelPos.y < maxYIso))
            {
                BuildingManager.Instance().UnSelectAllBuildings();
                BottomMenuGUI mBottomMenuGUI = (GameObject.Find("BottomMenuGUI")).GetComponent<BottomMenuGUI>();
                mBottomMenuGUI.CloseMenu();
            }
        }
    }
}
