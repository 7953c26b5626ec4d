using UnityEngine;

public class RadioButtonGroup : MonoBehaviour
{
    //only accept one radio button line at a time
    //the broadcast methods are not triggered its children so any line select only affects the
    //buttons below it.
    bool isBroadcasting;

    void RadioButtonIsSelected(System.Object caller)
    {
        if(isBroadcasting == false)
        {
            // The guard stops the broadcast from looping back: the child that receives the message
            // would otherwise send it up again.
            isBroadcasting = true;

            BroadcastMessage("RadioButtonIsSelected", caller, SendMessageOptions.DontRequireReceiver);

            isBroadcasting = false;
        }
    }
}
