/*
 * Draws a three-layer bar (background, fill and ornament) parented to this GameObject and, each
 * frame, resizes the fill to a fraction taken from a caller-supplied delegate. Init must run first
 * because it creates the sprites that the other methods use. SetDelegate must be called before the
 * first visible Update, which invokes the delegate directly. The fill is cut through both its UV
 * dimensions and its logical size, so the texture is cropped rather than squashed. ChangeColor
 * swaps the fill for a suffixed variant, and Destroy or FreeSprite release all three sprites.
 */
using UnityEngine;

public class ProgressBar : MonoBehaviour
{
	public enum Direction
	{
		Fill,
		Empty
	}

	public enum Orientation
	{
		Horizontal,
		Vertical
	}

	public enum BarColor
	{
		red,
		gray,
		none
	}

	/// <summary>
	/// Update scales the fill by the returned value, so 0.5 shows half of the bar; the value -1
	/// hides the bar instead.
	/// </summary>
	public delegate float ProgressBarDelegate();

	public string ProgressBarSpriteName;

	public string BackgroundSpriteName;

	public string OrnementSpriteName;

	public Vector2 ScreenPosition;

	public Vector2 BarOffsetPosition;

	public ProgressBar.Orientation ProgressBarOrientation;

	public ProgressBar.Direction ProgressBarDirection;

	private ProgressBar.ProgressBarDelegate mProgressBarUpdater;

	private Sprite mProgressBarSprite;

	private Sprite mBackgroundSprite;

	private Sprite mOrnementSprite;

	/// <summary>
	/// Read by Update each frame; SetVisible changes it, and Update turns it off when the delegate
	/// returns -1.
	/// </summary>
	private bool mIsVisible = true;

	/// <summary>
	/// Starts at none, so ChangeColor(none) returns at once until another color has been applied.
	/// </summary>
	private ProgressBar.BarColor mCurrentBarColor = ProgressBar.BarColor.none;

	public void Update()
	{
		if (this.mIsVisible)
		{
			float progress = this.mProgressBarUpdater();
			// -1 is the hide signal: SetVisible(false) clears mIsVisible, so later frames take the
			// else branch and keep the sprites hidden until SetVisible(true) is called. Any other
			// value unhides all three sprites every frame, overriding hidden flags set elsewhere.
			if (progress == -1f)
			{
				this.SetVisible(false);
			}
			else
			{
				this.mProgressBarSprite.hidden = false;
				this.mBackgroundSprite.hidden = false;
				this.mOrnementSprite.hidden = false;
			}
			// Empty mode inverts the fraction: a delegate value of 0.25 leaves the bar 0.75 full.
			if (this.ProgressBarDirection == ProgressBar.Direction.Empty)
			{
				progress = 1f - progress;
			}
			// Full sizes of the fill graphic; the texture region and the drawn size are scaled by
			// the same fraction, so the image is cut off rather than stretched.
			Vector2 originalSize = this.mProgressBarSprite.CurrentSpriteoid.OriginalSize;
			Vector2 originalLogicalSize = this.mProgressBarSprite.CurrentSpriteoid.OriginalLogicalSize;
			if (this.ProgressBarOrientation == ProgressBar.Orientation.Horizontal)
			{
				// Horizontal: only the width scales and the bar keeps its start at
				// BarOffsetPosition; at 0.5 a 200 by 20 bar becomes 100 by 20.
				this.mProgressBarSprite.uvDimensions = new Vector2(progress * originalSize.x, originalSize.y);
				this.mProgressBarSprite.SetSizeXY(progress * originalLogicalSize.x, originalLogicalSize.y);
				this.mProgressBarSprite.SetLocalPosition(this.BarOffsetPosition, false);
			}
			else
			{
				this.mProgressBarSprite.uvDimensions = new Vector2(originalSize.x, progress * originalSize.y);
				this.mProgressBarSprite.SetSizeXY(originalLogicalSize.x, progress * originalLogicalSize.y);
				// Vertical: the height scales and the position moves by the empty part, so
				// position plus height stays at offset y plus full height; with full height 100
				// and progress 0.3 the bar is 30 tall and placed at offset y + 70.
				this.mProgressBarSprite.SetLocalPosition(this.BarOffsetPosition + new Vector2(0f, originalLogicalSize.y - originalLogicalSize.y * progress), false);
			}
			// Keeps the fill at the same depth that Init and SetPosition give all three sprites.
			this.mProgressBarSprite.SetZ(-620f);
		}
		else
		{
			this.mProgressBarSprite.hidden = true;
			this.mBackgroundSprite.hidden = true;
			this.mOrnementSprite.hidden = true;
		}
		this.mProgressBarSprite.Transform();
		this.mBackgroundSprite.Transform();
		this.mOrnementSprite.Transform();
	}

	/// <summary>
	/// Must run before any member that touches the sprites, since it creates all three; the fill
	/// sprite gets its own clone of its spriteoid, which Update reads every frame.
	/// </summary>
	public void Init(string backgroundSpriteName, string progressBarSpriteName, string ornementSpriteName, Vector2 screenPos, Vector2 barOffsetPosition, ProgressBar.Orientation barOrientation, ProgressBar.Direction barDirection)
	{
		this.BackgroundSpriteName = backgroundSpriteName;
		this.ProgressBarSpriteName = progressBarSpriteName;
		this.OrnementSpriteName = ornementSpriteName;
		this.ScreenPosition = screenPos;
		this.BarOffsetPosition = barOffsetPosition;
		this.ProgressBarOrientation = barOrientation;
		this.ProgressBarDirection = barDirection;
		this.mBackgroundSprite = SpriteSet.InstanciateSprite(this.BackgroundSpriteName);
		this.mBackgroundSprite.clientTransform.parent = base.gameObject.transform;
		this.mProgressBarSprite = SpriteSet.InstanciateSprite(this.ProgressBarSpriteName);
		this.mProgressBarSprite.CurrentSpriteoid = this.mProgressBarSprite.CurrentSpriteoid.Clone();
		this.mProgressBarSprite.clientTransform.parent = base.gameObject.transform;
		this.mOrnementSprite = SpriteSet.InstanciateSprite(this.OrnementSpriteName);
		this.mOrnementSprite.clientTransform.parent = base.gameObject.transform;
		// Background, fill and ornament get layers 2, 3 and 4 in that order; ChangeColor gives a
		// replacement fill layer 3 again.
		this.mBackgroundSprite.SetDrawLayer(2);
		this.mProgressBarSprite.SetDrawLayer(3);
		this.mOrnementSprite.SetDrawLayer(4);
		// ScreenPosition keeps the caller's value, while the transform gets y negated: (300, 40)
		// places the GameObject at (300, -40).
		screenPos.y = -screenPos.y;
		base.gameObject.transform.position = screenPos;
		this.UpdatePosition();
		this.SetZ(-620f);
		this.mBackgroundSprite.hidden = !this.mIsVisible;
		this.mProgressBarSprite.hidden = !this.mIsVisible;
		this.mOrnementSprite.hidden = !this.mIsVisible;
	}

	public void Destroy()
	{
		// The Destroy of this component that follows only takes effect at the end of the frame;
		// until then Update must not run on the freed sprites.
		base.enabled = false;
		// RemoveSprite skips null, so Destroy still works after FreeSprite has cleared the fields.
		ProgressBar.RemoveSprite(this.mProgressBarSprite);
		this.mProgressBarSprite = null;
		ProgressBar.RemoveSprite(this.mBackgroundSprite);
		this.mBackgroundSprite = null;
		ProgressBar.RemoveSprite(this.mOrnementSprite);
		this.mOrnementSprite = null;
	}

	private static void RemoveSprite(Sprite sp)
	{
		if (sp != null)
		{
			sp.FreeSprite();
		}
	}

	public void SetDelegate(ProgressBar.ProgressBarDelegate function)
	{
		this.mProgressBarUpdater = function;
	}

	/// <summary>
	/// Frees all three without null checks, so it expects the sprites created by Init still to be
	/// held.
	/// </summary>
	public void FreeSprite()
	{
		this.mBackgroundSprite.FreeSprite();
		this.mProgressBarSprite.FreeSprite();
		this.mOrnementSprite.FreeSprite();
		this.mBackgroundSprite = null;
		this.mProgressBarSprite = null;
		this.mOrnementSprite = null;
	}

	/// <summary>
	/// Same flip as Init: the stored position keeps screen y, the transform gets -y, then offsets
	/// and Z are reapplied to all three sprites.
	/// </summary>
	public void SetPosition(Vector2 screenPos)
	{
		this.ScreenPosition = screenPos;
		screenPos.y = -screenPos.y;
		base.gameObject.transform.position = screenPos;
		this.UpdatePosition();
		this.SetZ(-620f);
	}

	private void UpdatePosition()
	{
		this.mBackgroundSprite.SetLocalPosition(this.BarOffsetPosition, false);
		this.mProgressBarSprite.SetLocalPosition(this.BarOffsetPosition, false);
		// The ornament sits at the GameObject's origin, while background and fill are shifted by
		// BarOffsetPosition.
		this.mOrnementSprite.SetLocalPosition(new Vector3(0f, 0f, 0f));
	}

	public void SetVisible(bool isVisible)
	{
		// Returns early when the state is unchanged; while visible, Update rewrites the hidden
		// flags each frame anyway.
		if (this.mIsVisible == isVisible)
		{
			return;
		}
		this.mIsVisible = isVisible;
		this.mBackgroundSprite.hidden = !this.mIsVisible;
		this.mProgressBarSprite.hidden = !this.mIsVisible;
		this.mOrnementSprite.hidden = !this.mIsVisible;
	}

	public void SetZ(float zIndex)
	{
		this.mBackgroundSprite.SetZ(zIndex);
		this.mProgressBarSprite.SetZ(zIndex);
		this.mOrnementSprite.SetZ(zIndex);
	}

	/// <summary>
	/// Swaps the fill for a variant named after the color: red on a base name Bar looks for
	/// Bar_red, and none goes back to Bar.
	/// </summary>
	public void ChangeColor(ProgressBar.BarColor color)
	{
		if (this.mCurrentBarColor == color)
		{
			return;
		}
		Sprite newSprite;
		if (color == ProgressBar.BarColor.none)
		{
			newSprite = SpriteSet.InstanciateSprite(this.ProgressBarSpriteName);
		}
		else
		{
			newSprite = SpriteSet.InstanciateSprite(this.ProgressBarSpriteName + "_" + color);
		}
		// When the variant is missing, the current sprite and color are kept.
		if (newSprite == null)
		{
			Debug.LogError("Unknown Sprite : you must have a sprite named " + this.ProgressBarSpriteName + "_" + color + ".");
			return;
		}
		this.mCurrentBarColor = color;
		// Carries the old fill's position to its replacement before the old sprite is freed;
		// Update resets the local position from BarOffsetPosition on its next visible frame.
		Vector2 position = this.mProgressBarSprite.GetPosition();
		this.mProgressBarSprite.hidden = true;
		this.mProgressBarSprite.FreeSprite();
		this.mProgressBarSprite = newSprite;
		// Like Init, the replacement gets its own spriteoid clone, the same parent, layer 3 and Z
		// -620, so Update can resize it.
		this.mProgressBarSprite.CurrentSpriteoid = this.mProgressBarSprite.CurrentSpriteoid.Clone();
		this.mProgressBarSprite.clientTransform.parent = base.gameObject.transform;
		this.mProgressBarSprite.SetDrawLayer(3);
		this.mProgressBarSprite.SetPosition(position);
		this.mProgressBarSprite.SetZ(-620f);
		// Unlike Init, the replacement is also rotated 90 degrees around z.
		this.mProgressBarSprite.client.transform.eulerAngles = new Vector3(0f, 0f, 90f);
	}
}
