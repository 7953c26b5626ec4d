/*
 * At start, parents CamObj under AttachTo and places it there; callers can show or hide BagObj by
 * switching its renderer.
 */
using UnityEngine;

public class Priest : MonoBehaviour
{
    public GameObject CamObj;
    public GameObject AttachTo;
    public GameObject BagObj;

	// Use this for initialization
	void Start ()
    {
		// Parenting comes first, so the next two assignments are relative to AttachTo and put the
		// camera 0.33 units up from its origin.
		CamObj.transform.parent = AttachTo.transform;
		CamObj.transform.localPosition = new Vector3(0, 0.33f, 0);
        CamObj.transform.localRotation = new Quaternion(0, 0, 0, 0);
	}
	
    public void ShowBag()
    {
        BagObj.renderer.enabled = true;
    }

    public void HideBag()
    {
        BagObj.renderer.enabled = false;
    }

	// Update is called once per frame
	void Update ()
    {
		
	}
}
