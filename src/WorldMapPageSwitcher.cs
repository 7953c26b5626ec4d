/*
 * Base for world map page switching. Start finds the camera object by name, records its starting
 * position, attaches a tween component to it and looks up the WorldMapGUI. The fields are
 * protected and Update is virtual and empty, leaving movement to derived classes.
 */
using UnityEngine;
using System.Diagnostics.CodeAnalysis;

[RequireComponent(typeof(Button))]
public class WorldMapPageSwitcher : MonoBehaviour 
{
    protected UnityTween            mTweenComponent;
    protected GameObject            mCamObject;
    protected WorldMapGUI           mWorlMapGUI;
    protected bool                  mClicked = false;
    protected Vector3               mOriginalPosition = new Vector3(0,0,0); 

	void Start () 
    {
        mCamObject = GameObject.Find("AutoAdjustingCamera");
        // Read before any tween is attached, so the recorded position is the camera's starting
        // one.
        mOriginalPosition = mCamObject.transform.position;
        
        mTweenComponent = mCamObject.AddComponent<UnityTween>();
        mWorlMapGUI = GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>();
	}
    
    public virtual void Update()
    {
    }
}
