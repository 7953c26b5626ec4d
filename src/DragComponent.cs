/*
 * Overlays a translucent highlight sprite on a selected sprite and lets the attached object be
 * dragged with the mouse. Init creates the highlight with the selected sprite's size and center.
 * OnMouseDrag moves the object and the highlight to the cursor, and Update re-centers the
 * highlight on the selected sprite every frame. DestroyComponent removes the component and frees
 * the highlight. The null checks let dragging move only the object until Init has run.
 */
using UnityEngine;

/// <summary>
/// Activates click-drag to move a game object.
/// </summary>
[AddComponentMenu("Component/DragComponent")]
[RequireComponent(typeof(Collider))]
public class DragComponent : MonoBehaviour {
    /// <summary>
    /// Fixed depth, reapplied after every reposition so the highlight keeps the same z.
    /// </summary>
    private const float z = -660f;

    Sprite mSprite;
    Sprite mSelectedSprite;

    public void Init(Sprite selectedSprite)
    {
        mSelectedSprite = selectedSprite;

        mSprite = SpriteSet.InstanciateSprite("PauseMenuBackground");

        mSprite.SetSizeXY( selectedSprite .width, selectedSprite.height );
        mSprite.SetCenterPosition(selectedSprite.GetCenterPosition());
                
        mSprite.SetZ(z); 
        mSprite.hidden = false;
        mSprite.SetDrawLayer(0);

        mSprite.SetColor(new Color(1, 1, 1, .36078432f));
    }

    public void DestroyComponent()
    {
        // Unity defers Destroy to the end of the frame, so the sprite is still freed below.
        Destroy(this);

        if(mSprite != null)
            mSprite.FreeSprite();
        mSprite = null;
    }

	/// <summary>
	/// Update the object position based on Mouse Buttons
	/// </summary>
	void OnMouseDrag() {
// Cursor y is shifted down by 768, so a cursor at y 700 puts the object at y -68 with its z
// unchanged.
gameObject.transform.position = new Vector3(Input.mousePosition.x,
                                                                      Input.mousePosition.y - 768,
                                                                      gameObject.transform.position.z);

        if(mSprite != null)
        {
            // The highlight takes the negated value, so the same cursor gives it y 68.
            mSprite.SetCenterPosition(Input.mousePosition.x,
                                                -(Input.mousePosition.y - 768));

            mSprite.SetZ(z);
        }
	}

    void Update()
    {
        if (mSprite != null && mSelectedSprite != null)
        {
            mSprite.SetCenterPosition(mSelectedSprite.GetCenterPosition());
            mSprite.SetZ(z);
        }
    }
}
