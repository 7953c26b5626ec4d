/*
 * Deselects every radio button below it when a raycast reports exactly one hit, by broadcasting
 * itself as the selected caller, which no button matches, then sends OnUnselect. A missing
 * collider is added at double width and height.
 */
using UnityEngine;

public class RadioButtonGroupUnselector : MonoBehaviour 
{
	void Start () {
        BoxCollider col = GetComponent<BoxCollider>();
        if (col == null)
        {
            col = gameObject.AddComponent<BoxCollider>();
            col.size = new Vector3(col.size.x * 2, col.size.y * 2, col.size.z);
        }
	}

    void OnHitByRayCast(int nbHits)
    {
        if (nbHits == 1) {
            BroadcastMessage("RadioButtonIsSelected", this, SendMessageOptions.DontRequireReceiver);
            gameObject.SendMessage("OnUnselect", SendMessageOptions.DontRequireReceiver);
        }
    }
}
