/*
 * Turns a player click into the scenario's NextButtonClicked trigger, either through
 * OnButtonClicked or through a left click outside a fixed world-space box, and only while the
 * pause is off. Outside clicks are not sent at once. They set the static ContinueOnNextFrame flag,
 * and the following Update sends the trigger unless ActionTrigerred is set, which consumes that
 * one pending continue instead. ClickingOnMenu likewise suppresses a click and is cleared on every
 * frame in which the scenario can continue.
 */
using UnityEngine;

public class ContinueScript : MonoBehaviour
{
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked()
    {
        if (!PauseManager.Instance().IsPauseActivated())
        {
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.NextButtonClicked());
        }
    }

    /// <summary>
    /// These flags are static, so every instance shares them. ScenarioDisplay.SetText clears
    /// ActionTrigerred for each new page.
    /// </summary>
    public static bool ContinueOnNextFrame = false;
    public static bool ActionTrigerred = false;
    public static bool ClickingOnMenu = false;

    Camera mCamera;

    float xOffset = 0f;
    void Start()
    {
        // This camera converts mouse positions into the world coordinates that the click box is
        // written in.
        mCamera = GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>();
        if (Application.loadedLevelName == "WorldMap")
        {
            // Shifts the click box 500 units right, the same offset ScenarioDisplay applies to the
            // dialog on this level.
            xOffset = 500;
        }
    }

    void Update()
    {
        if (ContinueOnNextFrame)
        {
            if (!ActionTrigerred)
            {
                ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.NextButtonClicked());
            }
            else
            {
                ActionTrigerred = false;
            }
            ContinueOnNextFrame = false;
        }
        if (!PauseManager.Instance().IsPauseActivated())
        {
            if (ScenarioManager.ScenarioCanContinue)
            {
                if (!ClickingOnMenu && Input.GetMouseButtonDown(0))
                {
                    Vector3 p = mCamera.ScreenToWorldPoint(Input.mousePosition);
                    // The box spans x 135 to 331 and y -280 to -257, plus xOffset. For example, on
                    // WorldMap a click at x 700, y -270 falls inside 635..831 and is not turned
                    // into a continue here.
                    if (p.x < 135 + xOffset || p.x > 331 + xOffset || p.y > -257 || p.y < -280)
                    {
                        ContinueOnNextFrame = true;
                    }
                }
                // Cleared after each checked frame, so a menu click suppresses only the click of
                // that frame.
                ClickingOnMenu = false;
            }
        }
    }
    private Vector2 GetMouseToScreenPosition()
    {
        var tempCamera = Camera.allCameras[0];
        var mousePositionOnScreen = (Vector2)tempCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, tempCamera.nearClipPlane));
        return new Vector2(mousePositionOnScreen.x, (-1) * mousePositionOnScreen.y);
    }


}
