/*
 * Implements a select-on-press button drawn from a normal and a down sprite, with a BoxCollider
 * sized from the normal sprite. A hit on a visible, enabled button sends RadioButtonIsSelected up
 * the hierarchy, and the handler on this GameObject pushes the button when the sender is itself
 * and clears it for any other sender. While pushed, Update watches the mouse: a release over the
 * button sends OnButtonClicked, and holding for half a second sends OnButtonInfo, which can switch
 * into info mode and suppress that click. Lifecycle events go out through SendMessage as
 * OnButtonInit, OnButtonQuit and OnButtonUnselected.
 */
using UnityEngine;

public class RadioButton : MonoBehaviour
{
	private const float BUTTON_INFO_TRIGGER_TIME = 0.5f;

	public Vector2 ScreenPosition = new Vector2(0f, 0f);

	public bool ButtonIsVisible = true;

	public bool ButtonIsEnabled = true;

	/// <summary>
	/// When false, Start runs Init from the public fields as set on the component; when true, a
	/// caller must use one of the public Init overloads.
	/// </summary>
	public bool InstanciatedFromCode = true;

	/// <summary>
	/// Only when true does a long hold set info mode and cancel the click on release.
	/// </summary>
	public bool mHasResourcePopup;

	public string NormalSpriteName = string.Empty;

	public string DownSpriteName = string.Empty;

	public Button.ColliderResize colliderResize = new Button.ColliderResize();

	private Sprite mNormalButtonSprite;

	private Sprite mDownButtonSprite;

	private bool mPushed;

	private bool mIsInfoMode;

	/// <summary>
	/// Restarted on each selection, and stopped and reset on release, on deselection and in
	/// OnButtonInfo.
	/// </summary>
	private Timer mHoldTimer = new Timer();

	private bool mClickOnDisabled;

	public Button.TextLabel textLabel = new Button.TextLabel();

	public Sprite NormalButtonSprite
	{
		get
		{
			return this.mNormalButtonSprite;
		}
		set
		{
			this.mNormalButtonSprite = value;
		}
	}

	public Sprite DownButtonSprite
	{
		get
		{
			return this.mDownButtonSprite;
		}
		set
		{
			this.mDownButtonSprite = value;
		}
	}

	/// <summary>
	/// Every change is mirrored to textLabel.Pushed.
	/// </summary>
	private bool Pushed
	{
		get
		{
			return this.mPushed;
		}
		set
		{
			this.mPushed = value;
			this.textLabel.Pushed = value;
		}
	}

	/// <summary>
	/// Both sprites get the same Z in InitButtonSprite, so the normal one stands for the button.
	/// </summary>
	public float GetZ()
	{
		return this.mNormalButtonSprite.GetZ();
	}

	private void Start()
	{
		if (!this.InstanciatedFromCode)
		{
			this.Init();
		}
	}

	public void Init(string normalSpriteName, string downSpriteName, Vector2 screenPos, bool hasResourcePopup, Button.TextLabel text)
	{
		this.textLabel = text;
		this.Init(normalSpriteName, downSpriteName, screenPos, hasResourcePopup);
	}

	public void Init(string normalSpriteName, string downSpriteName, Vector2 screenPos, bool hasResourcePopup)
	{
		this.NormalSpriteName = normalSpriteName;
		this.DownSpriteName = downSpriteName;
		this.ScreenPosition = screenPos;
		this.mHasResourcePopup = hasResourcePopup;
		this.Init();
	}

	/// <summary>
	/// Order matters: the sprites must exist before layers, positions and the collider, which is
	/// sized from the normal sprite; OnButtonInit goes out last, once the button is set up.
	/// </summary>
	private void Init()
	{
		this.CreateButtonSprites();
		this.SetSpriteToAppropriateLayer();
		this.InitButtonSprite();
		this.SetBoxColliderPosition();
		this.textLabel.Init(this);
		this.SetVisible(this.ButtonIsVisible);
		base.SendMessage("OnButtonInit", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Frees both sprites without null checks; UpdateTransform skips the cleared fields afterwards.
	/// </summary>
	public void FreeButton()
	{
		this.mNormalButtonSprite.FreeSprite();
		this.mDownButtonSprite.FreeSprite();
		this.mNormalButtonSprite = null;
		this.mDownButtonSprite = null;
	}

	private void CreateButtonSprites()
	{
		this.mNormalButtonSprite = SpriteSet.InstanciateSprite(this.NormalSpriteName);
		// An empty down name gives a second, separate instance of the normal sprite, so FreeButton
		// frees two distinct sprites; the name must not be null, because Length is read.
		if (this.DownSpriteName.Length == 0)
		{
			this.mDownButtonSprite = SpriteSet.InstanciateSprite(this.NormalSpriteName);
		}
		else
		{
			this.mDownButtonSprite = SpriteSet.InstanciateSprite(this.DownSpriteName);
		}
	}

	private void SetSpriteToAppropriateLayer()
	{
		this.mNormalButtonSprite.SetDrawLayer(2);
		this.mDownButtonSprite.SetDrawLayer(2);
	}

	private void InitButtonSprite()
	{
		this.mNormalButtonSprite.SetPosition(this.ScreenPosition);
		this.mDownButtonSprite.SetPosition(this.ScreenPosition);
		this.mNormalButtonSprite.SetZ(-620f);
		this.mDownButtonSprite.SetZ(-620f);
		this.mDownButtonSprite.hidden = true;
	}

	private void SetBoxColliderPosition()
	{
		// Centers the GameObject on the normal sprite and flips y: a sprite at (100, 50) sized 40
		// by 20 puts it at (120, -60).
		Vector2 position = this.mNormalButtonSprite.GetPosition();
		position.x += this.mNormalButtonSprite.width / 2f;
		position.y = -position.y - this.mNormalButtonSprite.height / 2f;
		base.gameObject.transform.position = position;
		this.UpdateColliderSize();
	}

	public void SetColliderResize(Button.ColliderResize resize)
	{
		this.colliderResize = resize;
		this.UpdateColliderSize();
	}

	public void UpdateColliderSize()
	{
		// Reuses an existing BoxCollider so repeated calls don't add more; size is the sprite plus
		// the resize margins, so 40 by 20 with getSize (10, 6) gives 50 by 26, 1 deep.
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		if (boxCollider == null)
		{
			boxCollider = base.gameObject.AddComponent<BoxCollider>();
		}
		boxCollider.size = new Vector3(this.mNormalButtonSprite.width + this.colliderResize.getSize().x, this.mNormalButtonSprite.height + this.colliderResize.getSize().y, 1f);
		boxCollider.center = new Vector3(this.colliderResize.getCenter().x, this.colliderResize.getCenter().y, 0f);
	}

	private void Update()
	{
		// A hidden button is forced out of the pushed state, so it can neither click nor raise
		// info.
		if (!this.ButtonIsVisible)
		{
			this.Pushed = false;
		}
		if (this.Pushed)
		{
			this.mHoldTimer.Update();
			// OnButtonQuit goes out on every release, but OnButtonClicked only if the pointer is
			// still over the button and no info mode was entered; the button stays pushed
			// afterwards, since ReleaseButton does not clear Pushed.
			if (Input.GetMouseButtonUp(0))
			{
				base.SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
				if (this.InputIsOverButton() && !this.mIsInfoMode)
				{
					base.SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
				}
				this.ReleaseButton();
			}
			else if (this.mHoldTimer.getTime() >= 0.5f)
			{
				// This message also reaches this component's own OnButtonInfo, which stops and
				// resets the timer.
				base.SendMessage("OnButtonInfo", SendMessageOptions.DontRequireReceiver);
			}
		}
		else if (this.mClickOnDisabled)
		{
			this.mHoldTimer.Update();
			if (this.mHoldTimer.getTime() >= 0.5f)
			{
				base.SendMessage("OnButtonInfo", SendMessageOptions.DontRequireReceiver);
			}
			if (Input.GetMouseButtonUp(0))
			{
				base.SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
				this.ReleaseButton();
			}
		}
	}

	/// <summary>
	/// Hides both sprites, then shows only the one matching Pushed, and mirrors the state to the
	/// label.
	/// </summary>
	public void SetVisible(bool val)
	{
		this.ButtonIsVisible = val;
		this.mDownButtonSprite.hidden = true;
		this.mNormalButtonSprite.hidden = true;
		if (this.ButtonIsVisible)
		{
			if (this.Pushed)
			{
				this.mDownButtonSprite.hidden = false;
			}
			else
			{
				this.mNormalButtonSprite.hidden = false;
			}
		}
		this.textLabel.Visible = this.ButtonIsVisible;
	}

	private void OnHitByRayCast()
	{
		if (this.ButtonIsVisible && this.ButtonIsEnabled)
		{
			// SendMessageUpwards calls RadioButtonIsSelected on this GameObject and its ancestors,
			// passing this button as the sender.
			base.SendMessageUpwards("RadioButtonIsSelected", this, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void RadioButtonIsSelected(object obj)
	{
		// Any other sender clears this button: the normal sprite returns if visible, the timer is
		// stopped and reset, and OnButtonUnselected is sent.
		if (obj as RadioButton != this)
		{
			this.Pushed = false;
			this.mNormalButtonSprite.hidden = !this.ButtonIsVisible;
			this.mDownButtonSprite.hidden = true;
			this.mHoldTimer.stopTime();
			this.mHoldTimer.resetTime();
			base.SendMessage("OnButtonUnselected", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			// Same sender: push and time the hold from zero, which Update checks against 0.5.
			this.Pushed = true;
			this.mNormalButtonSprite.hidden = true;
			this.mDownButtonSprite.hidden = false;
			this.mHoldTimer.resetTime();
			this.mHoldTimer.startTime();
		}
	}

	private void ReleaseButton()
	{
		this.mIsInfoMode = false;
		this.mClickOnDisabled = false;
		this.mHoldTimer.stopTime();
		this.mHoldTimer.resetTime();
	}

	private void OnButtonInfo()
	{
		this.mHoldTimer.stopTime();
		this.mHoldTimer.resetTime();
		// Without a resource popup only the timer is reset, so a later release over the button
		// still clicks.
		if (this.mHasResourcePopup)
		{
			this.mIsInfoMode = true;
		}
	}

	private bool InputIsOverButton()
	{
		// Uses the first camera; the world point's y is negated to match the sign used by
		// ScreenPosition.
		Camera camera = Camera.allCameras[0];
		Vector3 zero = Vector3.zero;
		Vector3 vector = camera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, camera.nearClipPlane));
		vector.y = -vector.y;
		// Tests against ScreenPosition widened by the resize margins, not the sprite's current
		// position: at x 100, width 40, left and right 5, the pointer's x must fall in 95 to 145.
		return vector.x >= this.ScreenPosition.x - zero.x - this.colliderResize.left && vector.x <= this.ScreenPosition.x + this.mNormalButtonSprite.width + zero.x + this.colliderResize.right && vector.y >= this.ScreenPosition.y - zero.y - this.colliderResize.top && vector.y <= this.ScreenPosition.y + this.mNormalButtonSprite.height + zero.y + this.colliderResize.bottom;
	}

	/// <summary>
	/// Skips fields that FreeButton has cleared.
	/// </summary>
	public void UpdateTransform()
	{
		if (this.mNormalButtonSprite != null)
		{
			this.mNormalButtonSprite.Transform();
		}
		if (this.mDownButtonSprite != null)
		{
			this.mDownButtonSprite.Transform();
		}
	}
}
