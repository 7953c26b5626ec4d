/*
 * Turns a left click into OnHitByRayCast messages sent to the colliders under the cursor, passing
 * the total hit count so that a receiver can tell whether it was the only hit. One instance is
 * created lazily and discarded on each level load, and ServiceManager calls Update every frame.
 * Which camera is used depends on editor mode and scene, and while the game is paused only objects
 * in the pause menu receive the message. Once ObjectiveManager reports completion, raycasting
 * stays off until a level load creates a fresh instance.
 */
using UnityEngine;

public class RayCasterManager
{
    /// <summary>
    /// Public; it turns false for the rest of the level once the level completes.
    /// </summary>
    public bool mRaycasting = true;

    private static RayCasterManager mRayCasterManager = null;

    public static RayCasterManager Instance()
    {
        if (mRayCasterManager == null)
        {
            mRayCasterManager = new RayCasterManager();
        }
        return mRayCasterManager;
    }

    public static void OnLevelWasLoaded(int level)
    {
        // The next Instance() call builds a new manager with raycasting enabled again.
        mRayCasterManager = null;
    }

    public void Update()
    {
        if (mRaycasting)
        {
            // RayCast only when clicking
            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit[] mHits;
                GameObject mCameraGO = null;

                if (ConfigSwitcher.LevelDesign.IsLevelEditor)
                {
                    mCameraGO = GameObject.Find("LevelDesignerCamera");
                }
                else
                {
                    // Outside the editor, the game camera is looked up under two names, trying the
                    // second only when the first is missing.
                    mCameraGO = GameObject.Find("AutoAdjustingCamera");
                    if (mCameraGO == null)
                    {
                        mCameraGO = GameObject.Find("AutoAdjustingCamera_2");
                    }
                }

                Camera mainCamera = mCameraGO.GetComponent<Camera>();
                Ray mClickRay = mainCamera.ScreenPointToRay(Input.mousePosition);
                // Every collider along the ray is hit, not just the nearest, and RaycastAll gives
                // no guaranteed order.
                mHits = Physics.RaycastAll(mClickRay);

                // The world map uses its own camera
                if (Application.loadedLevelName == "WorldMap")
                {
                    // On the world map, the first raycast is replaced by one from the menu camera,
                    // and no pause filtering is applied.
                    mCameraGO = GameObject.Find("AutoAdjustingCamera_menu");

                    mainCamera = mCameraGO.GetComponent<Camera>();
                    mClickRay = mainCamera.ScreenPointToRay(Input.mousePosition);
                    mHits = Physics.RaycastAll(mClickRay);
                    // WORKAROUND HACK
                    foreach (RaycastHit mRcHit in mHits)
                    {
                        GameObject mMessageReceptorObj = mRcHit.collider.gameObject;

                        mMessageReceptorObj.SendMessage("OnHitByRayCast", mHits.Length, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    if (PauseManager.Instance().IsPauseActivated())
                    {
                        foreach (RaycastHit mRcHit in mHits)
                        {
                            GameObject mMessageReceptorObj = mRcHit.collider.gameObject;

                            // Only pause-menu objects receive the message, but the count passed
                            // still includes the filtered-out hits.
                            if (PauseManager.IsPauseMenuContains(mMessageReceptorObj))
                            {
                                mMessageReceptorObj.SendMessage("OnHitByRayCast", mHits.Length, SendMessageOptions.DontRequireReceiver);
                            }

                        }
                    }
                    else
                    {
                        foreach (RaycastHit mRcHit in mHits)
                        {
                            GameObject mMessageReceptorObj = mRcHit.collider.gameObject;

                            mMessageReceptorObj.SendMessage("OnHitByRayCast", mHits.Length, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
            }
        }

        if (ObjectiveManager.LevelCompleted == true)
        {
            // Checked after the click handling, so a click in the frame where completion is
            // detected is still dispatched.
            mRaycasting = false;
        }
    }
}
