/*
 * Draws a clickable button from four base sprites (normal, down, over, disabled), up to two
 * optional overlay sets and an optional TextMesh label, and turns mouse input into click
 * notifications. Init builds the sprites, assigns draw layers, positions them, fits a BoxCollider,
 * creates the label, then applies the enabled and visible state. Each frame, Update tests hover by
 * mapping the mouse into world space and comparing it with ScreenPosition and the normal sprite's
 * size. A press begins in OnHitByRayCast, which arrives as a Unity message that this class sends
 * itself when DoesItsOwnRaycasting is set. Releasing over the button sends OnButtonClicked as a
 * message and also raises the event of that name.
 */
using System;
using UnityEngine;

public class Button : MonoBehaviour
{	
	private const int IPOD_OFFSET_X = 32;
	private const int IPOD_OFFSET_Y = 64;

	private const float BUTTON_INFO_TRIGGER_TIME = 0.3f;
	
	/// <summary>
	/// The base sprites all share one centre. Normal, down and disabled take turns being shown,
	/// while the over sprite is shown together with normal when hovered.
	/// </summary>
	private Sprite mNormalButtonSprite;
	private Sprite mDownButtonSprite;
	private Sprite mOverButtonSprite;
	private Sprite mDisabledButtonSprite;
	/// <summary>
	/// Each overlay set is all or nothing. Code checks only its normal sprite for null and then
	/// uses the down, over and disabled siblings, which CreateOverlay fills whenever the normal one
	/// exists.
	/// </summary>
	private Sprite mNormalOverlayButtonSprite;
	private Sprite mDownOverlayButtonSprite;
	private Sprite mOverOverlayButtonSprite;
	private Sprite mDisabledOverlayButtonSprite;
	private Sprite mSecondNormalOverlayButtonSprite;
	private Sprite mSecondDownOverlayButtonSprite;
	private Sprite mSecondOverOverlayButtonSprite;
	private Sprite mSecondDisabledOverlayButtonSprite;

	public delegate void ButtonEmptyDelegate( Button button);
	/// <summary>
	/// Raised after the OnButtonClicked message, only when a press is released with the pointer
	/// still over the button.
	/// </summary>
	public event ButtonEmptyDelegate OnButtonClicked;

	/// <summary>
	/// Corner with the smallest x and y, with y measured downward. InputIsOverButton negates the
	/// world y before comparing against it.
	/// </summary>
	public Vector2 ScreenPosition = new Vector2(0,0);	

	public bool RepositionWithPlateform = true;

	public bool ButtonIsEnable = true;
	public bool ButtonIsVisible = true;
	/// <summary>
	/// When false, Start calls Init with the values set on the component instead of waiting for a
	/// code caller.
	/// </summary>
	public bool InstanciatedFromCode = true;
	
	public string NormalSpriteName = "";
	public string DownSpriteName = "";
	public string OverSpriteName = "";
	public string DisabledSpriteName = "";
	public string NormalOverlaySpriteName = "";
	public string DownOverlaySpriteName = "";
	public string OverOverlaySpriteName = "";
	public string DisabledOverlaySpriteName = "";
	public string SecondNormalOverlaySpriteName = "";
	public string SecondDownOverlaySpriteName = "";
	public string SecondOverOverlaySpriteName = "";
	public string SecondDisabledOverlaySpriteName = "";
	
	public string mAssociatedAction = "";

	public Sprite NormalButtonSprite
		{
		get{ return mNormalButtonSprite;}
		set { mNormalButtonSprite = value;}
	}
	
	public Sprite DownButtonSprite
		{
		get{ return mDownButtonSprite;}
		set { mDownButtonSprite = value;}
	}
	
	/// <summary>
	/// Added to ScreenPosition to place every sprite of the first overlay set by its corner.
	/// </summary>
	public Vector2 OverlayOffset = new Vector2();
	public Vector2 SecondOverlayOffset = new Vector2();

	/// <summary>
	/// When set, Update raycasts on mouse down and sends OnHitByRayCast to this object if it was
	/// hit.
	/// </summary>
	public bool DoesItsOwnRaycasting = false;
	/// <summary>
	/// Gates the hover sprite in both Update and SetVisible.
	/// </summary>
	public bool OverEnabled = true;

	/// <summary>
	/// Keeps the label's pressed scale in step with the button, so textLabel must be initialised
	/// before the first set.
	/// </summary>
	private bool Pushed {
		get { return mPushed; }
		set { mPushed = value; textLabel.Pushed = value; }
	}
	
	/// <summary>
	/// Swaps the normal and disabled sprites and greys the label. If the button is invisible, only
	/// the label is touched, so hidden sprites are not revealed. Needs the base sprites to exist.
	/// </summary>
	private bool Enabled {
		set {
			textLabel.Disabled = !value; 
			if (!ButtonIsVisible) {
				return;
			}
		
			mNormalButtonSprite.hidden = !value;
			mDisabledButtonSprite.hidden = value;
			
			if(mNormalOverlayButtonSprite != null)
			{
				mNormalOverlayButtonSprite.hidden = !value;
				mDisabledOverlayButtonSprite.hidden = value;
			}
			if(mSecondNormalOverlayButtonSprite != null)
			{
				mSecondNormalOverlayButtonSprite.hidden = !value;
				mSecondDisabledOverlayButtonSprite.hidden = value;
			}
		} 
	}
		
	public int mSubMenuID = 0;
	public string mTooltipTitleID = "";
	public string mTooltipTextID = "";
	/// <summary>
	/// Either popup flag makes OnButtonInfo switch info mode on.
	/// </summary>
	public bool mHasResourcePopup = false;
	public bool mHasTextPopup = false;
	public int UID { get; set; }
	
	/// <summary>
	/// Margins added around the normal sprite's bounds. Both the BoxCollider and the pointer test
	/// in InputIsOverButton use them.
	/// </summary>
	[System.Serializable]
	public class ColliderResize
	{
		public int top = 0;
		public int bottom = 0;
		public int left = 0;
		public int right = 0;
		
		/// <summary>
		/// Shifts the box toward the larger margin. With right 10 and left 4, x is 3, so a box
		/// widened by 14 reaches 4 past the left edge and 10 past the right. Top and bottom work
		/// the same way along y.
		/// </summary>
		public Vector2 getCenter()
		{
			return new Vector2((right - left) *.5f, (top - bottom) *.5f);
		}
		
		/// <summary>
		/// Total growth per axis, e.g. left 4 + right 10 = 14 added to the width.
		/// </summary>
		public Vector2 getSize()
		{
			return new Vector2(right + left, bottom + top);  
		}
	}
	
	public ColliderResize colliderResize = new ColliderResize();
	
	/// <summary>
	/// Label settings, set on the component or copied from another button, plus the TextMesh object
	/// that Init creates under the button.
	/// </summary>
	[System.Serializable]
	public class TextLabel
	{
		private GameObject buttonText;
		private TextMesh textMesh;
		/// <summary>
		/// Result of the last localization lookup; read for its scale only while textFromLocal is
		/// set.
		/// </summary>
		private StringSizePair local;
		
		public string text = "";
		/// <summary>
		/// Divided by 100 to give the label scale, so 28 becomes 0.28.
		/// </summary>
		public int characterSize = 28;
		public Vector2 position = new Vector2(0,0);
		public string textMeshPrefab = "Prefabs/ButtonText";
		public Material material;
		public Font font;
		private bool pushed = false;
		/// <summary>
		/// While pushed, the scale is multiplied by this value and the position by
		/// pressedPositionScale. Since the local origin is the button centre, the label shrinks and
		/// moves toward it: (20,10) becomes (18,9).
		/// </summary>
		public float pressedScale = 0.9f;
		public float pressedPositionScale = 0.9f;
		public bool textFromLocal = false;
		/// <summary>
		/// Z of the button sprites. The label sits at this value minus 10.
		/// </summary>
		private float zOffset;
		
		public Color color = new Color(1,1,1,1);
		public Vector2 scale = new Vector2(1,1);
		
		/// <summary>
		/// Uses the localized entry's own font scale when text comes from localization, otherwise
		/// characterSize / 100.
		/// </summary>
		private float LocalizationSize()
		{	
			if (textFromLocal)
			{
				return local.FontScale();
			}
			else 
			{
				return ((float) characterSize / 100f);
			}
		}
		
		/// <summary>
		/// Example: scaleFactor 0.28 and scale (1,1) give 0.28 unpushed and 0.252 pushed with
		/// pressedScale 0.9. Needs buttonText, so it only works after Init.
		/// </summary>
		void RepositionAndResize()
		{
			float scaleFactor = LocalizationSize();
			
			if (!pushed)
			{
				buttonText.transform.localScale    = new Vector3((scaleFactor * scale.x), (scaleFactor * scale.y), 1);
				buttonText.transform.localPosition = new Vector3((position.x),            (position.y),            zOffset-10);
			}
			else
			{
				buttonText.transform.localScale    = new Vector3((pressedScale * scaleFactor * scale.x),          (pressedScale * scaleFactor * scale.y), 1);
				buttonText.transform.localPosition = new Vector3((position.x * pressedPositionScale), (position.y * pressedPositionScale), zOffset-10);
			}
		}
		
		/// <summary>
		/// The getter reads the mesh, not the text field. With textFromLocal, the value goes to
		/// LocalizationManager, the returned string is shown, and the label is resized because the
		/// font scale may differ.
		/// </summary>
		public string Text {
			get{ 
				return textMesh.text;
			} set { 
				if(textFromLocal)
				{
					local = LocalizationManager.GetInstance().GetLocalizedText(value);
					textMesh.text = local.str;
					RepositionAndResize();
				}
				else
				{
					textMesh.text = value;
				}
			}
		}
		
		public bool TextFromLocal {
			get { 
				return textFromLocal; 
			} set {
				textFromLocal = value;
			}
		}
		
		public bool Pushed {
			get {
				return pushed;
			} set {
				// Setting this repositions the label, so Button.Pushed must not be set before the
				// label's Init.
				pushed = value;
				
				RepositionAndResize();
			}
		}
		
		/// <summary>
		/// Greys with luminance weights 0.3, 0.59 and 0.11 and keeps alpha. Pure red (1,0,0)
		/// becomes grey 0.3. Does nothing before a TextMesh exists.
		/// </summary>
		public bool Disabled {
			set {
				if(textMesh != null) {
					if(value) {
						Vector3 color3 = new Vector3(color.r, color.g, color.b);
						Vector3 grayscaleFactor = new Vector3(0.3f, 0.59f, 0.11f);
						float dotProduct = Vector3.Dot(color3, grayscaleFactor);
						textMesh.renderer.material.color = new Color(dotProduct, dotProduct, dotProduct, color.a);
					} else {
						textMesh.renderer.material.color = color;
					}
				}
			}
		}
		
		public bool Visible {
			set {
				textMesh.gameObject.active = value;
			}
		}
		
		/// <summary>
		/// A copy keeps the source's text object until Init(Button) makes its own.
		/// </summary>
		public TextLabel Copy()
		{
			return (TextLabel)MemberwiseClone();
		}
		
		/// <summary>
		/// Destroys the old text object only if it is parented to this same button. A label copied
		/// from another button still points at that button's object, which is left alone.
		/// </summary>
		public void Init(Button button)
		{
			if(buttonText != null && buttonText.transform.parent == button.transform) {
				Destroy(buttonText);
			}
			buttonText = Instantiate(AssetLoader.Load<GameObject>(textMeshPrefab)) as GameObject;
			textMesh = buttonText.GetComponent<TextMesh>();
			textMesh.renderer.material = material;
			textMesh.renderer.material.color = color;
			textMesh.font = font;
			
			buttonText.transform.parent = button.transform;
			
			// Reads the sprites' Z, so the button sprites must already be created and placed. Init
			// gives them -650, which puts the label at -660.
			zOffset = button.GetZ();
			
			// Routes the serialized text through the Text setter so localization applies.
			Text = text;
			
			RepositionAndResize();
		}
		
		/// <summary>
		/// Same steps for a RadioButton, without destroying any earlier text object.
		/// </summary>
		public void Init(RadioButton button)
		{
			buttonText = Instantiate(AssetLoader.Load<GameObject>(textMeshPrefab)) as GameObject;
			textMesh = buttonText.GetComponent<TextMesh>();
			textMesh.renderer.material = material;
			textMesh.renderer.material.color = color;
			textMesh.font = font;
			
			buttonText.transform.parent = button.transform;
			
			zOffset = button.GetZ();
			
			Text = text;
			
			RepositionAndResize();
		}
	}
	
	public TextLabel textLabel = new TextLabel();
	
	/// <summary>
	/// Started on a press, or on a click on a disabled button; stopped and reset by ReleaseButton
	/// and OnButtonInfo.
	/// </summary>
	private Timer mHoldTimer = new Timer();
	
	public Vector2 GetCenterPosition() 
	{ 
		return mNormalButtonSprite.GetCenterPosition();
	}
	
	public float GetZ() 
	{ 
		return mNormalButtonSprite.GetZ(); 
	}
	
	/// <summary>
	/// Buttons placed in the scene initialise themselves here. Buttons made from code are expected
	/// to call one of the public Init overloads instead.
	/// </summary>
	void Start()
	{
		if(!InstanciatedFromCode)
		{
			Init();
		}
	}
	
	/// <summary>
	/// Rebuilds the first overlay set and reapplies layers and positions to every sprite. An empty
	/// normal name leaves the overlay unset; other empty names reuse the normal overlay image.
	/// </summary>
	public void AddOverlay(string normalOverlaySpriteName, string downOverlaySpriteName, string overOverlaySpriteName, string disableOverlaySpriteName, Vector2 overlayOffset)
	{
		NormalOverlaySpriteName = normalOverlaySpriteName;
		DownOverlaySpriteName = downOverlaySpriteName;
		OverOverlaySpriteName = overOverlaySpriteName;
		DisabledOverlaySpriteName = disableOverlaySpriteName;
		OverlayOffset = overlayOffset;
		
		//Empty the sprites if they exist
		ClearSpriteOverlay();
		
		//Create the new overlay sprites
		CreateOverlay();
		
		// Reapplies the default layers to every sprite, so a layer set earlier through
		// SetDrawLayer is replaced.
		SetSpriteToAppropriateLayer();
		
		//Set the position, hide and enable disable for the sprites
		//this function may be slow as it changes all the attribute for every sprite
		InitButtonSprite();
	}
	
	/// <summary>
	/// Same steps as AddOverlay for the second set, with the same fallback to the normal image for
	/// empty names.
	/// </summary>
	public void AddSecondOverlay(string normalOverlaySpriteName, string downOverlaySpriteName, string overOverlaySpriteName, string disableOverlaySpriteName, Vector2 overlayOffset)
	{
		SecondNormalOverlaySpriteName = normalOverlaySpriteName;
		SecondDownOverlaySpriteName = downOverlaySpriteName;
		SecondOverOverlaySpriteName = overOverlaySpriteName;
		SecondDisabledOverlaySpriteName = disableOverlaySpriteName;
		SecondOverlayOffset = overlayOffset;
		
		//Empty the sprites if they exist
		ClearSecondSpriteOverlay();
		
		//Create the new overlay sprites
		CreateSecondOverlay();
		
		SetSpriteToAppropriateLayer();
		
		//Set the position, hide and enable disable for the sprites
		//this function may be slow as it changes all the attribute for every sprite
		InitButtonSprite();
	}
	
	/// <summary>
	/// Frees each sprite on its own null check and clears the reference, so calling this twice is
	/// harmless.
	/// </summary>
	private void ClearSpriteOverlay()
	{
		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.FreeSprite();
			mNormalOverlayButtonSprite = null;
		}
		
		if(mDownOverlayButtonSprite != null)
		{
			mDownOverlayButtonSprite.FreeSprite();
			mDownOverlayButtonSprite = null;
		}
		
		if(mOverOverlayButtonSprite != null)
		{
			mOverOverlayButtonSprite.FreeSprite();
			mOverOverlayButtonSprite = null;
		}
		
		if(mDisabledOverlayButtonSprite != null)
		{
			mDisabledOverlayButtonSprite.FreeSprite();
			mDisabledOverlayButtonSprite = null;
		}
	}
	
	private void ClearSecondSpriteOverlay()
	{
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.FreeSprite();
			mSecondNormalOverlayButtonSprite = null;
		}
		
		if(mSecondDownOverlayButtonSprite != null)
		{
			mSecondDownOverlayButtonSprite.FreeSprite();
			mSecondDownOverlayButtonSprite = null;
		}
		
		if(mSecondOverOverlayButtonSprite != null)
		{
			mSecondOverOverlayButtonSprite.FreeSprite();
			mSecondOverOverlayButtonSprite = null;
		}
		
		if(mSecondDisabledOverlayButtonSprite != null)
		{
			mSecondDisabledOverlayButtonSprite.FreeSprite();
			mSecondDisabledOverlayButtonSprite = null;
		}
	}
	
	/// <summary>
	/// Assigns over the existing references without freeing them, which is why AddOverlay clears
	/// the old set first.
	/// </summary>
	private void CreateOverlay()
	{
		// An empty normal name creates no overlay; other empty names reuse the normal overlay image.
		if(!string.IsNullOrEmpty(NormalOverlaySpriteName)) {
			mNormalOverlayButtonSprite = SpriteSet.InstanciateSprite(NormalOverlaySpriteName);
		}
		
		if(!string.IsNullOrEmpty(DownOverlaySpriteName)) {
			mDownOverlayButtonSprite = SpriteSet.InstanciateSprite(DownOverlaySpriteName);
		} else if(mNormalOverlayButtonSprite != null) {
			mDownOverlayButtonSprite = SpriteSet.InstanciateSprite(NormalOverlaySpriteName);
		}
			
		if(!string.IsNullOrEmpty(OverOverlaySpriteName)) {
			mOverOverlayButtonSprite = SpriteSet.InstanciateSprite(OverOverlaySpriteName);
		} else if(mNormalOverlayButtonSprite != null) {
			mOverOverlayButtonSprite = SpriteSet.InstanciateSprite(NormalOverlaySpriteName);
		}
				
		if(!string.IsNullOrEmpty(DisabledOverlaySpriteName)) {
			mDisabledOverlayButtonSprite = SpriteSet.InstanciateSprite(DisabledOverlaySpriteName);
		} else if(mNormalOverlayButtonSprite != null) {
			mDisabledOverlayButtonSprite = SpriteSet.InstanciateSprite(NormalOverlaySpriteName);
		}
	}
	
	private void CreateSecondOverlay()
	{
		if(!string.IsNullOrEmpty(SecondNormalOverlaySpriteName)) {
			mSecondNormalOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondNormalOverlaySpriteName);
		}
		
		if(!string.IsNullOrEmpty(SecondDownOverlaySpriteName)) {
			mSecondDownOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondDownOverlaySpriteName);
		} else if(mSecondNormalOverlayButtonSprite != null) {
			mSecondDownOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondNormalOverlaySpriteName);
		}
			
		if(!string.IsNullOrEmpty(SecondOverOverlaySpriteName)) {
			mSecondOverOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondOverOverlaySpriteName);
		} else if(mSecondNormalOverlayButtonSprite != null) {
			mSecondOverOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondNormalOverlaySpriteName);
		}
				
		if(!string.IsNullOrEmpty(SecondDisabledOverlaySpriteName)) {
			mSecondDisabledOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondDisabledOverlaySpriteName);
		} else if(mSecondNormalOverlayButtonSprite != null) {
			mSecondDisabledOverlayButtonSprite = SpriteSet.InstanciateSprite(SecondNormalOverlaySpriteName);
		}
	}
	
	/// <summary>
	/// Clones another button's sprites, action, submenu, popup and tooltip settings at a new
	/// position.
	/// </summary>
	public void Init(Button button, Vector2 screenPos)
	{
		// The label settings are copied so that each button owns its own text object.
		textLabel  = button.textLabel.Copy();
		Init(button.NormalSpriteName,button.DownSpriteName,button.OverSpriteName,button.DisabledSpriteName,screenPos,button.mAssociatedAction,button.mSubMenuID,button.ButtonIsEnable, button.mHasResourcePopup, button.mHasTextPopup, button.mTooltipTitleID, button.mTooltipTextID);
	}
	
	/// <summary>
	/// Uses the given label instance itself rather than a copy, so it becomes this button's label.
	/// </summary>
	public void Init(string normalSpriteName,string downSpriteName,string overSpriteName,string disableSpriteName,Vector2 screenPos,string associatedAction,int submenuID,bool isEnable, bool hasResourcePopup, bool hasTextPopup, string tooltipTextID, string tooltipTitleID, TextLabel text)
	{
		textLabel = text;
		Init(normalSpriteName, downSpriteName, overSpriteName, disableSpriteName, screenPos, associatedAction, submenuID, isEnable, hasResourcePopup, hasTextPopup, tooltipTitleID, tooltipTextID);
	}
	
	public void Init(string normalSpriteName,string downSpriteName,string overSpriteName,string disableSpriteName,Vector2 screenPos,string associatedAction,int submenuID,bool isEnable, bool hasResourcePopup, bool hasTextPopup, string tooltipTitleID, string tooltipTextID)
	{
		NormalSpriteName = normalSpriteName;
		DownSpriteName = downSpriteName;
		OverSpriteName = overSpriteName;
		DisabledSpriteName = disableSpriteName;
		ScreenPosition = screenPos;
		mAssociatedAction = associatedAction;
		mSubMenuID = submenuID;
		ButtonIsEnable = isEnable;
		mHasResourcePopup = hasResourcePopup;
		mHasTextPopup = hasTextPopup;

		mTooltipTitleID = tooltipTitleID;
		mTooltipTextID = tooltipTextID;
		Init();
	}
	
	/// <summary>
	/// The order matters. Sprites must exist before they are layered and placed; the collider uses
	/// the placed normal sprite; the label reads the sprites' Z; and visibility is applied last so
	/// it can hide everything.
	/// </summary>
	private void Init()
	{
		CreateButtonSprites();
		SetSpriteToAppropriateLayer();
		InitButtonSprite();
		SetBoxColliderPosition();
		textLabel.Init(this);
		// InitButtonSprite already applied this before any TextMesh existed, so the label's grey
		// state is only set here.
		Enabled = ButtonIsEnable;
		SetVisible(ButtonIsVisible);
		// Lets other components on this object react once the sprites and label exist.
		SendMessage("OnButtonInit",SendMessageOptions.DontRequireReceiver);
	}
		
	/// <summary>
	/// Clearing ButtonIsEnable and ButtonIsVisible first stops input handling from treating the
	/// button as active: its Update may still run this frame, before the Destroy that follows.
	/// </summary>
	public void FreeButton()
	{
		ButtonIsEnable = false;
		ButtonIsVisible = false;
		// The base sprites are assumed to exist. The label object and this GameObject are left in
		// place.
		mNormalButtonSprite.FreeSprite();
		mDownButtonSprite.FreeSprite();
		mOverButtonSprite.FreeSprite();
		mDisabledButtonSprite.FreeSprite();
		
		mNormalButtonSprite = null;
		mDownButtonSprite = null;
		mOverButtonSprite = null;
		mDisabledButtonSprite = null;
		
		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.FreeSprite();
			mDownOverlayButtonSprite.FreeSprite();
			mOverOverlayButtonSprite.FreeSprite();
			mDisabledOverlayButtonSprite.FreeSprite();
			
			mNormalOverlayButtonSprite = null;
			mDownOverlayButtonSprite = null;
			mOverOverlayButtonSprite = null;
			mDisabledOverlayButtonSprite = null;
		}
		
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.FreeSprite();
			mSecondDownOverlayButtonSprite.FreeSprite();
			mSecondOverOverlayButtonSprite.FreeSprite();
			mSecondDisabledOverlayButtonSprite.FreeSprite();
			
			mSecondNormalOverlayButtonSprite = null;
			mSecondDownOverlayButtonSprite = null;
			mSecondOverOverlayButtonSprite = null;
			mSecondDisabledOverlayButtonSprite = null;
		}
	}
	
	/// <summary>
	/// An empty name for down, over or disabled falls back to a fresh copy of the normal image.
	/// </summary>
	private void CreateButtonSprites()
	{
		mNormalButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		if(DownSpriteName.Length == 0)
			mDownButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		else
			mDownButtonSprite = SpriteSet.InstanciateSprite(DownSpriteName);
		if(OverSpriteName.Length == 0)
			mOverButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		else
			mOverButtonSprite = SpriteSet.InstanciateSprite(OverSpriteName);
		if(DisabledSpriteName.Length == 0)
			mDisabledButtonSprite = SpriteSet.InstanciateSprite(NormalSpriteName);
		else
			mDisabledButtonSprite = SpriteSet.InstanciateSprite(DisabledSpriteName);
	}
	
	/// <summary>
	/// Base sprites get layer 2 and overlays layer 3. The over sprite gets 4, higher than the
	/// overlays.
	/// </summary>
	private void SetSpriteToAppropriateLayer()
	{
		mNormalButtonSprite.SetDrawLayer( 2 );
		mDownButtonSprite.SetDrawLayer( 2 );
		mOverButtonSprite.SetDrawLayer( 4 );
		mDisabledButtonSprite.SetDrawLayer( 2 );
		
		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.SetDrawLayer( 3 );
			mDownOverlayButtonSprite.SetDrawLayer( 3 );
			mOverOverlayButtonSprite.SetDrawLayer( 3 );
			mDisabledOverlayButtonSprite.SetDrawLayer( 3 );
		}
		
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.SetDrawLayer( 3 );
			mSecondDownOverlayButtonSprite.SetDrawLayer( 3 );
			mSecondOverOverlayButtonSprite.SetDrawLayer( 3 );
			mSecondDisabledOverlayButtonSprite.SetDrawLayer( 3 );
		}	
	}
	
	/// <summary>
	/// The normal sprite is placed by its corner, and the other base sprites are centred on it, so
	/// states of different sizes share a centre. Overlays are placed by their corner at
	/// ScreenPosition plus their offset.
	/// </summary>
	private void InitButtonSprite()
	{
		mNormalButtonSprite.SetPosition(ScreenPosition);
		mDownButtonSprite	.SetCenterPosition(mNormalButtonSprite.GetCenterPosition());
		mOverButtonSprite	.SetCenterPosition(mNormalButtonSprite.GetCenterPosition());
		mDisabledButtonSprite.SetCenterPosition(mNormalButtonSprite.GetCenterPosition());
			
		mNormalButtonSprite.SetZ(-650.0f);
		mDownButtonSprite.SetZ(-650.0f);
		mOverButtonSprite.SetZ(-650.0f);
		mDisabledButtonSprite.SetZ(-650.0f);
		
		if(mNormalOverlayButtonSprite != null)
		{
			mNormalOverlayButtonSprite.SetPosition(ScreenPosition+OverlayOffset);
			mDownOverlayButtonSprite.SetPosition(ScreenPosition+OverlayOffset);
			mOverOverlayButtonSprite.SetPosition(ScreenPosition+OverlayOffset);
			mDisabledOverlayButtonSprite.SetPosition(ScreenPosition+OverlayOffset);
			
			mNormalOverlayButtonSprite.SetZ(-650.0f);
			mDownOverlayButtonSprite.SetZ(-650.0f);
			mOverOverlayButtonSprite.SetZ(-650.0f);
			mDisabledOverlayButtonSprite.SetZ(-650.0f);
		}
		
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondNormalOverlayButtonSprite.SetPosition(ScreenPosition+SecondOverlayOffset);
			mSecondDownOverlayButtonSprite.SetPosition(ScreenPosition+SecondOverlayOffset);
			mSecondOverOverlayButtonSprite.SetPosition(ScreenPosition+SecondOverlayOffset);
			mSecondDisabledOverlayButtonSprite.SetPosition(ScreenPosition+SecondOverlayOffset);
			
			mSecondNormalOverlayButtonSprite.SetZ(-650.0f);
			mSecondDownOverlayButtonSprite.SetZ(-650.0f);
			mSecondOverOverlayButtonSprite.SetZ(-650.0f);
			mSecondDisabledOverlayButtonSprite.SetZ(-650.0f);
		}
		
		// Shows normal or disabled according to ButtonIsEnable. Down and over start hidden until
		// input changes them.
		Enabled = ButtonIsEnable;
		
		mDownButtonSprite.hidden = true;
		mOverButtonSprite.hidden = true;
		
		if(mNormalOverlayButtonSprite != null)
		{
			mDownOverlayButtonSprite.hidden = true;
			mOverOverlayButtonSprite.hidden = true;
		}
		
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondDownOverlayButtonSprite.hidden = true;
			mSecondOverOverlayButtonSprite.hidden = true;
		}
	}
	
	/// <summary>
	/// Centres this object on the sprite with y flipped. A sprite at (100,50) sized 40x20 puts the
	/// transform at (120,-60). The Vector2 gives z 0.
	/// </summary>
	private void SetBoxColliderPosition()
	{
		Vector2 colPos = mNormalButtonSprite.GetPosition();
		colPos.x = colPos.x + (mNormalButtonSprite.width / 2);
		colPos.y = -colPos.y - (mNormalButtonSprite.height / 2);
		gameObject.transform.position = colPos;
		
		UpdateColliderSize();
	}
	
	public void SetColliderResize(ColliderResize resize)
	{
		colliderResize = resize;
		UpdateColliderSize();
	}
	
	/// <summary>
	/// Adds a BoxCollider if none exists. A 40x20 sprite with left 4 and right 10 gives a box 54
	/// wide and 20 high.
	/// </summary>
	public void UpdateColliderSize()
	{		
		BoxCollider temp = gameObject.GetComponent<BoxCollider>();
		if (temp == null) {
			temp = gameObject.AddComponent<BoxCollider>();
		}
		temp.size = new Vector3(mNormalButtonSprite.width + colliderResize.getSize().x, mNormalButtonSprite.height + colliderResize.getSize().y, 1);
		temp.center = new Vector3(colliderResize.getCenter().x, colliderResize.getCenter().y,0);
	}
	
	void Update()
	{	
		if(DoesItsOwnRaycasting)
		{
			if(Input.GetMouseButtonDown(0))
			{
				RaycastHit[] hits ;
				
				GameObject cameraCtrlObj;
				
				// Falls back to a second named camera. The raycast needs one of the two to exist.
				cameraCtrlObj = GameObject.Find("AutoAdjustingCamera");
				if(cameraCtrlObj == null)
				{
					cameraCtrlObj = GameObject.Find("AutoAdjustingCamera_2");

				}
				
				Camera camera = cameraCtrlObj.GetComponent<Camera>();
				Ray ray = camera.ScreenPointToRay(Input.mousePosition);
				hits = Physics.RaycastAll(ray);
				foreach (RaycastHit hitWithRay in hits)
				{
					GameObject objectWeHit = hitWithRay.collider.gameObject;
					if(objectWeHit == this.gameObject)
					{
						// Each hit on this object sends the message, passing the total hit count.
						objectWeHit.SendMessage("OnHitByRayCast",hits.Length,SendMessageOptions.DontRequireReceiver);
					}
				}
				
				
			}
		}
		
		// A hidden or disabled button cannot stay pressed.
		if(!ButtonIsEnable || !ButtonIsVisible)
		{
			Pushed = false;
		}
		
		if (ButtonIsVisible) {
			// simulate the onMouseOver method
			if (InputIsOverButton()) {
				SendMessage("OnButtonInfo", SendMessageOptions.DontRequireReceiver);
				// Remembers the hover, so OnButtonQuit is sent once when the pointer leaves.
				mIsInfoModePC = true;
				// The hover sprite shows only when enabled, when the normal sprite is showing (not
				// pressed or force-hidden) and when OverEnabled is set.
				if (ButtonIsEnable && !mNormalButtonSprite.hidden && OverEnabled) {
					mOver = true;
					mOverButtonSprite.hidden = false;
				}
			} else if (mIsInfoModePC) {
				SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
				mIsInfoModePC = false;
				if (mOver && OverEnabled) {
					mOver = false;
					mOverButtonSprite.hidden = true;
				}
			}
		}
		
		mIsInfoMode = false;
		
		if(Pushed)
		{
			// The hover sprite stays hidden while pressed, and the down sprite takes over.
			mOverButtonSprite.hidden = true;
			
			mHoldTimer.Update();
			
			// A release anywhere ends the press, but counts as a click only over the button. The
			// return skips the cheat-key check for that frame.
			if(Input.GetMouseButtonUp(0))
			{
				SendMessage("OnButtonQuit", SendMessageOptions.DontRequireReceiver);
				
				if(InputIsOverButton() && !mIsInfoMode)
				{
					SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);
					
					// anounce other objects
					if (this.OnButtonClicked != null) {
						this.OnButtonClicked( this );
					}
				}
				
				ReleaseButton();
				return;
			}
			else if(InputIsOverButton())
			{
				mNormalButtonSprite.hidden = true;
				mDownButtonSprite.hidden = false;
				textLabel.Pushed = true;
				
				if(mNormalOverlayButtonSprite != null)
				{
					mNormalOverlayButtonSprite.hidden = true;
					mDownOverlayButtonSprite.hidden = false;
				}
				
				if(mSecondNormalOverlayButtonSprite != null)
				{
					mSecondNormalOverlayButtonSprite.hidden = true;
					mSecondDownOverlayButtonSprite.hidden = false;
				}
			}
			else
			{
				mNormalButtonSprite.hidden = false;
				mDownButtonSprite.hidden = true;
				textLabel.Pushed = false;
				
				if(mNormalOverlayButtonSprite != null)
				{
					mNormalOverlayButtonSprite.hidden = false;
					mDownOverlayButtonSprite.hidden = true;
				}
				
				if(mSecondNormalOverlayButtonSprite != null)
				{
					mSecondNormalOverlayButtonSprite.hidden = false;
					mSecondDownOverlayButtonSprite.hidden = true;
				}
			}			
		}
		else if (mClickOnDisabled)
		{
			mHoldTimer.Update();
		}
		
		// With cheats on, Ctrl+6 toggles a forced disable. The flag is set after SetEnabled(false)
		// and cleared before SetEnabled(true), so both calls take effect, while calls from
		// elsewhere are ignored in between.
		if(ConfigSwitcher.IsCheatEnabled)
		{
			if((Input.GetKeyDown(KeyCode.Alpha6) || Input.GetKeyDown(KeyCode.Keypad6)) && 
				( Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
			{
				if(ButtonIsEnable)
				{
					SetEnabled(false);
					mForceDisable = true;
				}
				else
				{
					mForceDisable = false;
					SetEnabled(true);
				}
			}

            else if ((Input.GetKeyDown(KeyCode.Alpha7) || Input.GetKeyDown(KeyCode.Keypad7)) &&
                (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)))
            {
                // Ctrl+7 flips the normal and down sprites' hidden flags.
                mNormalButtonSprite.hidden = !mNormalButtonSprite.hidden;
                mDownButtonSprite.hidden = !mDownButtonSprite.hidden;
            }
		}
	}
	
	/// <summary>
	/// Hides every sprite, then reveals one state. Pressed with the pointer over shows down;
	/// hovered shows normal with over; otherwise normal shows, or disabled when the button is
	/// disabled. The label follows visibility.
	/// </summary>
	public void SetVisible(bool val)
	{
		ButtonIsVisible = val;
		
		mDownButtonSprite.hidden = true;
		mOverButtonSprite.hidden = true;
		mNormalButtonSprite.hidden = true;
		mDisabledButtonSprite.hidden = true;
		
		if(mNormalOverlayButtonSprite != null)
		{
			mDownOverlayButtonSprite.hidden = true;
			mOverOverlayButtonSprite.hidden = true;
			mNormalOverlayButtonSprite.hidden = true;
			mDisabledOverlayButtonSprite.hidden = true;
		}
		
		if(mSecondNormalOverlayButtonSprite != null)
		{
			mSecondDownOverlayButtonSprite.hidden = true;
			mSecondOverOverlayButtonSprite.hidden = true;
			mSecondNormalOverlayButtonSprite.hidden = true;
			mSecondDisabledOverlayButtonSprite.hidden = true;
		}
		
		if(ButtonIsVisible)
		{
			if(ButtonIsEnable)
			{
                if (Pushed && InputIsOverButton())
				{
					mDownButtonSprite.hidden = false;
					if(mNormalOverlayButtonSprite != null)
					{
						mDownOverlayButtonSprite.hidden = false;
					}
					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondDownOverlayButtonSprite.hidden = false;
					}
				}
				else if (mOver && OverEnabled)
				{
					mOverButtonSprite.hidden = false;
					mNormalButtonSprite.hidden = false;
					if(mNormalOverlayButtonSprite != null)
					{
						mOverOverlayButtonSprite.hidden = false;
					}
					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondOverOverlayButtonSprite.hidden = false;
					}
					if(mNormalOverlayButtonSprite != null)
					{
						mNormalOverlayButtonSprite.hidden = false;
					}
					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondNormalOverlayButtonSprite.hidden = false;
					}
				}
				else
				{
					mNormalButtonSprite.hidden = false;
					if(mNormalOverlayButtonSprite != null)
					{
						mNormalOverlayButtonSprite.hidden = false;
					}
					if(mSecondNormalOverlayButtonSprite != null)
					{
						mSecondNormalOverlayButtonSprite.hidden = false;
					}
				}
			}
			else
			{
				mDisabledButtonSprite.hidden = false;
				if(mNormalOverlayButtonSprite != null)
				{
					mDisabledOverlayButtonSprite.hidden = false;
				}
				if(mSecondNormalOverlayButtonSprite != null)
				{
					mSecondDisabledOverlayButtonSprite.hidden = false;
				}
			}
		}
		
		textLabel.Visible = ButtonIsVisible;
	}
	
	/// <summary>
	/// Does nothing if the state is unchanged, or while a forced disable is active.
	/// </summary>
	public void SetEnabled(bool val)
	{
		if(!mForceDisable)
		{
			if (ButtonIsEnable == val) {
				return;
			}
		
			ButtonIsEnable = val;
			Enabled = ButtonIsEnable;
		}
	}
	
	/// <summary>
	/// Replaces only the base sprites and reruns the full Init. This rebuilds the label, sends
	/// OnButtonInit again and re-layers and repositions the existing overlays.
	/// </summary>
	public void UpdateSprite(string normalSpriteName, string downSpriteName, string overSpriteName, string disableSpriteName)
	{
		NormalSpriteName = normalSpriteName;
		DownSpriteName = downSpriteName;
		OverSpriteName = overSpriteName;
		DisabledSpriteName = disableSpriteName;
		
		mNormalButtonSprite.FreeSprite();
		mDownButtonSprite.FreeSprite();
		mOverButtonSprite.FreeSprite();
		mDisabledButtonSprite.FreeSprite();
		
		mNormalButtonSprite = null;
		mDownButtonSprite = null;
		mOverButtonSprite = null;
		mDisabledButtonSprite = null;
		
		Init();
	}
	
	//if raycastHit found
	private void OnHitByRayCast()
	{
		if(ButtonIsEnable)
		{
			if(ButtonIsVisible)
			{
				Pushed = true;
				mNormalButtonSprite.hidden = true;
				mDownButtonSprite.hidden = false;
				if(mNormalOverlayButtonSprite != null)
				{
					mNormalOverlayButtonSprite.hidden = true;
					mDownOverlayButtonSprite.hidden = false;
				}
				if(mSecondNormalOverlayButtonSprite != null)
				{
					mSecondNormalOverlayButtonSprite.hidden = true;
					mSecondDownOverlayButtonSprite.hidden = false;
				}
				mHoldTimer.resetTime();
				mHoldTimer.startTime();
			}
		}
		else
		{
			mClickOnDisabled = true;
			mHoldTimer.resetTime();
			mHoldTimer.startTime();
		}
	}
	
	/// <summary>
	/// Sprites are restored only when enabled. The timer and the info and disabled-click flags are
	/// always cleared.
	/// </summary>
	private void ReleaseButton()
	{
		if(ButtonIsEnable)
		{
			Pushed = false;
			if(mNormalButtonSprite != null)
				mNormalButtonSprite.hidden = false;
			if(mDownButtonSprite != null)
				mDownButtonSprite.hidden = true;
			if(mNormalOverlayButtonSprite != null)
			{
				mNormalOverlayButtonSprite.hidden = false;
				mDownOverlayButtonSprite.hidden = true;
			}
			if(mSecondNormalOverlayButtonSprite != null)
			{
				mSecondNormalOverlayButtonSprite.hidden = false;
				mSecondDownOverlayButtonSprite.hidden = true;
			}
		}
		mHoldTimer.stopTime();
		mHoldTimer.resetTime();
		mIsInfoMode = false;
		mClickOnDisabled = false;
	}
	
	/// <summary>
	/// Sent from Update on every hovered frame, so the hold timer is reset on each such frame.
	/// </summary>
	private void OnButtonInfo()
	{
		mHoldTimer.stopTime();
		mHoldTimer.resetTime();
		if(mHasResourcePopup || mHasTextPopup)
		{
			mIsInfoMode = true;
		}
	}
		
	/// <summary>
	/// Tests the mouse against a rectangle rather than the BoxCollider. With ScreenPosition
	/// (100,50), a 40x20 sprite and zero margins, x must be 100 to 140 and negated world y 50 to
	/// 70. Returns false with a warning when there is no camera.
	/// </summary>
	public bool InputIsOverButton()
	{
		if (Camera.allCameras.Length > 1) {
		} else if (Camera.allCameras.Length == 0) {
			Debug.LogWarning("There is no camera active in the scene.");
			return false;
		}
		
		Camera camera = null;
		
		GameObject cameraCtrlObj =  GameObject.Find("AutoAdjustingCamera");
		
		if(cameraCtrlObj == null)
		{
			// Without the named camera, the first camera in Camera.allCameras is used.
			camera = Camera.allCameras[0];
		}
		else
		{
			camera = cameraCtrlObj.GetComponent<Camera>();
		}

		Vector3 mousePos = Vector3.zero; // mouse sensibility is within the button	
		// calculate the mouse position     
		Vector3 pos = camera.ScreenToWorldPoint(new Vector3 (Input.mousePosition.x,Input.mousePosition.y,camera.nearClipPlane));
		pos.y = -pos.y;
		
		if(	pos.x >= ScreenPosition.x - mousePos.x - colliderResize.left && 		// the mouse collider will go left-right-top-bottom.
			pos.x <= ScreenPosition.x + mNormalButtonSprite.width + mousePos.x + colliderResize.right && 
			pos.y >= ScreenPosition.y - mousePos.y - colliderResize.top && 
			pos.y <= ScreenPosition.y + mNormalButtonSprite.height+ mousePos.y + colliderResize.bottom	)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Changes only the base sprites. Overlays keep their layer, and any later Init, AddOverlay or
	/// AddSecondOverlay restores the defaults.
	/// </summary>
	public void SetDrawLayer(int layer)
	{
		if(mNormalButtonSprite != null)
			mNormalButtonSprite.SetDrawLayer(layer);
		if(mDownButtonSprite != null)
			mDownButtonSprite.SetDrawLayer(layer);
		if(mOverButtonSprite != null)
			mOverButtonSprite.SetDrawLayer(layer);
		if(mDisabledButtonSprite != null)
			mDisabledButtonSprite.SetDrawLayer(layer);
	}
	
	private bool mPushed = false;
	/// <summary>
	/// True while the hover sprite is shown, so SetVisible can restore it and Update can hide it on
	/// leave.
	/// </summary>
	private bool mOver = false;
	
	private bool mIsInfoMode = false;
	private bool mIsInfoModePC = false;
	private bool mClickOnDisabled = false;
	
	/// <summary>
	/// While set, SetEnabled ignores callers. Only the Ctrl+6 handler sets or clears it.
	/// </summary>
	private bool mForceDisable = false;
}
