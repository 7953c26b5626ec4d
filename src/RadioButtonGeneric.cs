/*
 * Turns raycast hits and mouse release into button messages. A hit on a visible button sends
 * RadioButtonIsSelected upwards with this component. A parent group broadcasts it back down, and
 * each button compares the caller with itself: it either unselects itself or becomes pushed and
 * starts its hold timer. While pushed, Update sends OnButtonQuit on mouse release, plus
 * OnButtonClicked if the pointer is still over the button, or OnButtonInfo once the hold reaches
 * half a second.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

public class RadioButtonGeneric : MonoBehaviour
{
    const float BUTTON_INFO_TRIGGER_TIME = 0.5f;
    
    bool mPushed=false;
    public bool ButtonIsVisible = true;
    /// <summary>
    /// Measures how long the button has been held since it was selected.
    /// </summary>
    Timer mHoldTimer = new Timer();
    
    void Start ()
    {
        Init();
    }

    void Init()
    {
        SetBoxColliderPosition();
        SetVisible(ButtonIsVisible);
        
        gameObject.SendMessage("OnButtonInit", SendMessageOptions.DontRequireReceiver);
    }
    
    void SetBoxColliderPosition()
    {
        UpdateColliderSize();
    }
    
    /// <summary>
    /// Only makes sure a BoxCollider exists; its size is not changed.
    /// </summary>
    public void UpdateColliderSize()
    {
        BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
        if(boxCollider == null)
        {
           boxCollider = gameObject.AddComponent<BoxCollider>();
        }
    }

    void Update()
    {
        // A hidden button drops any press, so neither a click nor info fires.
        if( !ButtonIsVisible )
        {
            mPushed = false;
        }
        
        if( mPushed )
        {
            mHoldTimer.Update();
            if(Input.GetMouseButtonUp(0))
            {
                mPushed = false;
                mHoldTimer.stopTime();
                mHoldTimer.resetTime();
                gameObject.SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
                if(InputIsOverButton())
                {
                    gameObject.SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
                }
            }
            else // wait for info
            {
                // OnButtonInfo also reaches this component, which stops and resets the timer.
                if(mHoldTimer.getTime() >= BUTTON_INFO_TRIGGER_TIME)
                {
                    gameObject.SendMessage("OnButtonInfo", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
    
    public void SetVisible( bool val )
    {
        ButtonIsVisible = val;
    }
    
    //-------------------
    //
    //Raycast events - de-select button if another is selected
    //
    //-------------------
    void OnHitByRayCast()
    {
        if( ButtonIsVisible )
        {
            SendMessageUpwards("RadioButtonIsSelected", this, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    /// <summary>
    /// Called on every button under the broadcasting group, with the button that was hit as the
    /// argument.
    /// </summary>
    void RadioButtonIsSelected(System.Object obj)
    {
        if((obj as RadioButtonGeneric) != this)
        {
            mPushed = false;
            mHoldTimer.stopTime();
            mHoldTimer.resetTime();
            gameObject.SendMessage("OnButtonUnselected", SendMessageOptions.DontRequireReceiver);
        }
        else //this has been selected
        {
            // OnButtonSelected goes out only on the change to pushed, while the hold timer
            // restarts on every hit.
            if( !mPushed )
            {
                gameObject.SendMessage("OnButtonSelected", SendMessageOptions.DontRequireReceiver);
            }
            mPushed = true;
            mHoldTimer.resetTime();
            mHoldTimer.startTime();
        }
    }
    
    void OnButtonInfo()
    {
        mHoldTimer.stopTime();
        mHoldTimer.resetTime();
    }

    bool InputIsOverButton()
    {
        // Assumes the first camera is the GUI camera. The point stays in world space, as the
        // button's position is.
        Camera cam = Camera.allCameras[0];
        
        Vector3 worldPt = cam.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, cam.nearClipPlane));

        // localScale is used as the half size. At position (0, 0) with scale (2, 1), the accepted
        // area is x in [-2, 2], y in [-1, 1].
        if( worldPt.x >= gameObject.transform.position.x-gameObject.transform.localScale.x &&
            worldPt.x <= gameObject.transform.position.x+gameObject.transform.localScale.x &&
            worldPt.y >= gameObject.transform.position.y-gameObject.transform.localScale.y &&
            worldPt.y <= gameObject.transform.position.y+gameObject.transform.localScale.y)
        {
            return true;
        }
        return false;
    }
}
