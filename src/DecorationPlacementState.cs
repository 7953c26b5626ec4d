/*
 * Runs the level designer's decoration mode: a list of placed decorations mirrored from the
 * designer's decor list, and one active decoration that can be dragged, nudged with the arrow
 * keys, re-layered, cloned, deleted or switched to another sprite from a picker. DrawGUI mostly
 * records picks and button presses into fields and flags. Update then consumes them in a fixed
 * order and finally records the selection, so the next change can be detected. Every add or remove
 * touches both the designer's sprite list and this class's wrapper list, so the two stay matched.
 */
#region Using Directives

using UnityEngine;
using System.Collections;

#endregion

public class DecorationPlacementState : LevelDesigner.ILevelDesignerState {

    /// <summary>
    /// Pairs a placed sprite with a name for the decoration list; ToString returns the name, so the
    /// pair prints as that text.
    /// </summary>
    public class SpriteStringPair
    {
        public string mString;
        public Sprite mSprite;
        public SpriteStringPair(Sprite sp, string s)
        {
            mSprite = sp;
            mString = s;
        }

        public override string ToString()
        {
            return mString;
        }
    }

    /// <summary>
    /// Wrappers for the sprites in the designer's decor list; each add or remove here is repeated
    /// on the designer's list.
    /// </summary>
    private ArrayList mDecorList = new ArrayList();
    /// <summary>
    /// Sprite names from the loaded sprite sets, offered in the sprite picker; EnterState appends
    /// to it and nothing here removes from it.
    /// </summary>
    private ArrayList mSpriteList = new ArrayList();

	/// <summary>
	/// The entry picked in the decoration list, typed as object because the select list returns
	/// one; it is compared by reference to spot a new pick.
	/// </summary>
	private object mDecorSelection;

    private string mSelectedDecorationPosX = string.Empty;
    private string mSelectedDecorationPosY = string.Empty;
	/// <summary>
	/// The mSpriteList entry picked in the sprite picker; it is compared by reference with
	/// mPreviousDecorationSpriteName to detect a new pick.
	/// </summary>
	private object mSelectedDecorationSpriteName = string.Empty;
    private string mSelectedDecorationLayer = string.Empty;
	
	/// <summary>
	/// The sprite name seen at the last check, so a pick that differs by reference counts as a
	/// change exactly once.
	/// </summary>
	private object mPreviousDecorationSpriteName;
	
    private Vector2 mScrollbarPos = new Vector2(0.0f, 0.0f);
    private Vector2 mSpriteScrollBarPos = new Vector2(0.0f, 0.0f);

    private Sprite mSelectedSprite;
	
    /// <summary>
    /// Button flags set by DrawGUI and consumed, then cleared, by the Update code that handles
    /// them.
    /// </summary>
    private bool mDelete = false;
    private bool mNew   = false;
    private bool mLayerUp   = false;
    private bool mLayerDown = false;

	/// <summary>
	/// Tracks how long arrow keys have been held, for the hold delay in CheckInputs.
	/// </summary>
	private Timer mKeyboardTimer;

	/// <summary>
	/// The selection as it stood at the end of the last Update, used by isSelectionChanged.
	/// </summary>
	private object mPreviousFrameDecorSelection;

    /// <summary>
    /// Shifts the active sprite's draw layer by a step; for example, layer 8 with variation -1 goes
    /// to 7. It expects an active sprite.
    /// </summary>
    public void ChangeSelectedLayer(int variation)
    {
        int newLayer = mSelectedSprite.drawLayer + variation;
        mSelectedSprite.SetDrawLayer(newLayer);
    }

    /// <summary>
    /// Stores the layer on the sprite, then passes it to SetDrawLayer, so the sprite ends with
    /// exactly the given layer.
    /// </summary>
    public void SetSelectedLayer(int layer)
    {
        mSelectedSprite.drawLayer = layer;
        mSelectedSprite.SetDrawLayer(mSelectedSprite.drawLayer);
    }

    /// <summary>
    /// Strips the drag component and box collider from the active sprite and forgets the picked
    /// sprite name. The sprite reference itself is kept for CreateNewSelection to replace. Nothing
    /// happens when no sprite is active.
    /// </summary>
    public void ClearSelection()
    {
        if (mSelectedSprite != null)
        {
            mSelectedSprite.GetGameObject().GetComponent<DragComponent>().DestroyComponent();
			mSelectedDecorationSpriteName = null;
			
			Object.Destroy(mSelectedSprite.GetGameObject().GetComponent<BoxCollider>());
        }
    }

    /// <summary>
    /// Makes the picked list entry the active sprite. It finds that sprite's name in the picker so
    /// the picker shows it, then adds a drag component and a box collider sized to the sprite. With
    /// no entry picked, the active sprite becomes null.
    /// </summary>
    public void CreateNewSelection()
    {
        if (mDecorSelection != null)
        {
            SpriteStringPair pair = mDecorSelection as SpriteStringPair;
            mSelectedSprite = pair.mSprite;
			
			// Names are matched by string value, and the last matching entry wins. Its object goes
			// into both name fields, so selecting a decoration is not seen as a sprite change. If
			// no entry matches, both fields keep their earlier values.
			foreach(object o in mSpriteList)
			{
				string so = o as string;
				if( so == mSelectedSprite.Name )
				{
					mSelectedDecorationSpriteName = o;
					mPreviousDecorationSpriteName = mSelectedDecorationSpriteName;
				}
			}
			
			DragComponent drag = mSelectedSprite.GetGameObject().AddComponent<DragComponent>();
			
			if (mSelectedSprite != null)
			{
				drag.Init(mSelectedSprite);
				
				// The collider covers the sprite's width and height with depth 1; a 64 by 32
				// sprite gets a 64 x 32 x 1 box.
				BoxCollider collider = mSelectedSprite.GetGameObject().AddComponent<BoxCollider>();
				collider.size = new Vector3(mSelectedSprite.width, mSelectedSprite.height, 1.0f);
			}
        }
        else
        {
            mSelectedSprite = null;
        }
    }
	
	public void Update( LevelDesigner ld )
	{
        mKeyboardTimer.ForceUpdate();

        if (mDelete)
        {
            DeleteCurrentSelection(ld);
        }

        if (mNew)
        {
            AddNewDecor(ld);
        }
		
        if (mLayerUp)
        {
            ChangeSelectedLayer(1);
            mLayerUp = false;
        }
        if (mLayerDown)
        {
            ChangeSelectedLayer(-1);
            mLayerDown = false;
        }


        // This runs after delete and new, so either one is picked up in the same frame. After a
        // delete the selection is null and CreateNewSelection clears the active sprite; a new
        // decor becomes the active, draggable sprite.
        if (isSelectionChanged())
        {
            ClearSelection();
            CreateNewSelection();
        }
		
        // Per-selection work runs only while a sprite is active. The text fields are refreshed
        // last, so they show moved or re-layered values.
        if (mSelectedSprite != null)
        {
            CheckInputs(ld);

            if (isCurrentSelectionSpriteChanged())
            {
                ChangeSelectionSprite(ld);
            }

            UpdateSelectedDecorUI();
        }
		
		// Recorded after cloning or sprite swapping, which set mDecorSelection themselves, so
		// their new entry is not handled again as a fresh pick next frame.
		mPreviousFrameDecorSelection = mDecorSelection;
	}

    /// <summary>
    /// Moves the active sprite one unit per axis: releasing a key moves once, and holding one past
    /// the timer's 0.2 threshold adds a step each frame. Vertical and horizontal keys are checked
    /// separately, so diagonals combine. Within an axis, Down wins over Up and Left over Right.
    /// Releasing D clones the sprite.
    /// </summary>
    void CheckInputs(LevelDesigner ld)
    {

        bool keyIsDown = Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.LeftArrow)
                      || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.UpArrow)  ;

        if (keyIsDown)
        {
            // The timer runs while any arrow is held and is reset once none is, so the hold delay
            // restarts after a full release.
            mKeyboardTimer.startTime();
            if (mKeyboardTimer.getTime() > 0.2f)
            {
                if (Input.GetKey(KeyCode.DownArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position += new Vector3(0.0f, -1.0f, 0.0f);
                }
                else if (Input.GetKey(KeyCode.UpArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position += new Vector3(0.0f, 1.0f, 0.0f);
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position += new Vector3(-1.0f, 0.0f, 0.0f);
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    mSelectedSprite.GetGameObject().transform.position += new Vector3(1.0f, 0.0f, 0.0f);
                }
            }
        }
        else
        {
            mKeyboardTimer.resetTime();
        }

        // A release also moves one step, so a quick tap that never passes the hold delay still
        // moves the sprite by one unit.
        if (Input.GetKeyUp(KeyCode.DownArrow))
        {
            mSelectedSprite.GetGameObject().transform.position += new Vector3(0.0f, -1.0f, 0.0f);
        }
        else if (Input.GetKeyUp(KeyCode.UpArrow))
        {
            mSelectedSprite.GetGameObject().transform.position += new Vector3(0.0f, 1.0f, 0.0f);
        }
        if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            mSelectedSprite.GetGameObject().transform.position += new Vector3(-1.0f, 0.0f, 0.0f);
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
             mSelectedSprite.GetGameObject().transform.position += new Vector3(1.0f, 0.0f, 0.0f);
        }

        if (Input.GetKeyUp(KeyCode.D))
        {
			CloneSelected( ld);
        }
    }

	/// <summary>
	/// Places a copy with the same sprite name and layer at the active sprite's position truncated
	/// to whole units; (100.7, 50.2) becomes (100, 50). The copy joins both lists and becomes the
	/// selection. The old sprite loses its drag component and collider, so only the copy responds.
	/// </summary>
	private void CloneSelected( LevelDesigner ld)
	{
		Sprite sprite = LevelElementFactory.CreateDecorsElement(mSelectedDecorationSpriteName as string, (int)mSelectedSprite.GetPosition().x, 
			     (int)mSelectedSprite.GetPosition().y, mSelectedSprite.drawLayer);
		
		SpriteStringPair pair = new SpriteStringPair(sprite, sprite.Name);
		
		mDecorSelection = pair;
			
		ld.mDecorList.Add(sprite);
		mDecorList.Add(pair);
		
		mSelectedSprite.GetGameObject().GetComponent<DragComponent>().DestroyComponent();
		
		Object.Destroy(mSelectedSprite.GetGameObject().GetComponent<BoxCollider>());

		mSelectedSprite = pair.mSprite;
		mSelectedDecorationSpriteName = pair.mString;
		
		CreateNewSelection();
		// A vertical offset far past the content scrolls the decoration list to its end, where the
		// new entry was appended.
		mScrollbarPos = new Vector2(0.0f, 2147483647.0f);
	}

	/// <summary>
	/// Replaces the active sprite with a new one built from the picked name, at the same truncated
	/// position and layer. The old sprite is removed from the sprite updater and both lists before
	/// it is freed. The new entry is appended, so it moves to the end of the decoration list.
	/// </summary>
	void ChangeSelectionSprite(LevelDesigner ld)
	{
        Debug.Log("ChangingSprite");
		// isCurrentSelectionSpriteChanged has already copied the new pick into this field, so this
		// tests the newly picked name; a null pick leaves the sprite untouched.
		if(mPreviousDecorationSpriteName!=null)
		{
			Sprite sprite = LevelElementFactory.CreateDecorsElement(mSelectedDecorationSpriteName as string, (int)mSelectedSprite.GetPosition().x, 
			                                                             (int)mSelectedSprite.GetPosition().y, mSelectedSprite.drawLayer);
			
			GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedSprite);
			ld.mDecorList.Remove(mSelectedSprite);
			mDecorList.Remove(mDecorSelection);
				
			mSelectedSprite.GetGameObject().GetComponent<DragComponent>().DestroyComponent();
            mSelectedSprite.FreeSprite();

			SpriteStringPair pair = new SpriteStringPair(sprite, sprite.Name);
			
			mDecorSelection = pair;
			
			ld.mDecorList.Add(sprite);
			mDecorList.Add(pair);
			
			mSelectedSprite = pair.mSprite;
			mSelectedDecorationSpriteName = pair.mString;
			
			CreateNewSelection();

		}
	}

    /// <summary>
    /// Removes the active sprite from the sprite updater and both lists, frees it and clears the
    /// selection; the following selection check in Update then sees the null entry.
    /// </summary>
    void DeleteCurrentSelection(LevelDesigner ld)
    {	
		GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedSprite);
		ld.mDecorList.Remove(mSelectedSprite);
    	mDecorList.Remove(mDecorSelection);

        mSelectedSprite.FreeSprite();
        mSelectedSprite = null;
        mDecorSelection = null;
        mDelete = false;
    }

    /// <summary>
    /// Adds a decoration with a fixed sprite name, position and layer to both lists and picks it.
    /// Update's selection check then makes it the active sprite in the same frame.
    /// </summary>
    private void AddNewDecor(LevelDesigner ld)
    {	
		Sprite sprite = LevelElementFactory.CreateDecorsElement("Palm1", 512, 384, 8);
		ld.mDecorList.Add(sprite);
		
		SpriteStringPair pair = new SpriteStringPair(sprite, "Palm1");

		mDecorList.Add(pair);
		
		mDecorSelection = pair;
		mScrollbarPos = new Vector2(0.0f, 2147483647.0f);
		
        mNew = false;
    }

    private void UpdateSelectedDecorUI()
    {
        mSelectedDecorationPosX = "" + mSelectedSprite.GetPosition().x;
        mSelectedDecorationPosY = "" + mSelectedSprite.GetPosition().y;
        mSelectedDecorationLayer = "" + mSelectedSprite.drawLayer;
    }

    /// <summary>
    /// This is a reference comparison, so a fresh wrapper for the same sprite still counts as a
    /// change.
    /// </summary>
    private bool isSelectionChanged()
    {
        return (mPreviousFrameDecorSelection != mDecorSelection);
    }

    /// <summary>
    /// Reports whether the picked sprite name changed and records it, so each new pick returns true
    /// once.
    /// </summary>
    private bool isCurrentSelectionSpriteChanged()
    {
		bool result = (mSelectedDecorationSpriteName != mPreviousDecorationSpriteName);
		
		mPreviousDecorationSpriteName = mSelectedDecorationSpriteName;
		
        return result;
    }
	
	
	
	/// <summary>
	/// Draws the decoration list with New and Delete buttons. For a picked entry it also draws the
	/// position and layer fields, the layer step buttons and the sprite picker. Apart from layer
	/// text edits, it only writes fields and flags for Update to apply.
	/// </summary>
	public void DrawGUI(LevelDesigner ld)
    {

        GUI.Label(new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 110, 125, 30), "Decorations :");

        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 140, 125, 550));
        mScrollbarPos = GUILayout.BeginScrollView(mScrollbarPos, false, true, GUILayout.Width(120), GUILayout.Height(470));
        mDecorSelection = SelectList.CreateSelectList(mDecorList, mDecorSelection, SelectList.RegStyle, SelectList.SelectedStyle);
        GUILayout.EndScrollView();

        mNew = GUILayout.Button("New");

        if (mDecorSelection != null)
        {
            mDelete = GUILayout.Button("Delete");
        }
        GUILayout.EndArea();

        GUILayout.BeginArea(new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 120, 140, 560));


        if (mDecorSelection != null)
        {
            GUILayout.Label("PosX : ");
            // Each field is filtered before drawing and after editing, so the stored text is
            // always filtered. Update overwrites PosX and PosY from the sprite while one is
            // active, so these fields show its position.
            mSelectedDecorationPosX = StringUtils.ClearNonNumericInString(mSelectedDecorationPosX);
            mSelectedDecorationPosX =  GUILayout.TextField(mSelectedDecorationPosX);
            mSelectedDecorationPosX = StringUtils.ClearNonNumericInString(mSelectedDecorationPosX);
            GUILayout.Space(5.0f);

            GUILayout.Label("PosY : ");
            mSelectedDecorationPosY = StringUtils.ClearNonNumericInString(mSelectedDecorationPosY);
            mSelectedDecorationPosY = GUILayout.TextField(mSelectedDecorationPosY);
            mSelectedDecorationPosY = StringUtils.ClearNonNumericInString(mSelectedDecorationPosY);
            GUILayout.Space(5.0f);

            GUILayout.Label("Layer : ");
            // Captured before filtering. Text set by Update after + or - is already in place by
            // now, so only edits made here trigger SetSelectedLayer; changing 1 to 12 applies
            // layer 12.
            string oldDepth = mSelectedDecorationLayer;
            mSelectedDecorationLayer = StringUtils.ClearNonIntegerInString(mSelectedDecorationLayer);
            mSelectedDecorationLayer = GUILayout.TextField(mSelectedDecorationLayer);
            mSelectedDecorationLayer = StringUtils.ClearNonIntegerInString(mSelectedDecorationLayer);
            // The layer is applied only when the text changed this frame. Text that does not parse
            // sets layer 0.
            if (oldDepth != mSelectedDecorationLayer)
            {
                int parsedLayer;
                if (mSelectedDecorationLayer != null && int.TryParse(mSelectedDecorationLayer, out parsedLayer))
                {
                    SetSelectedLayer(parsedLayer);
                }
                else
                {
                    SetSelectedLayer(0);
                }
            }
            GUILayout.Space(5.0f);

            GUILayout.BeginHorizontal();
            // Read by Update, which steps the layer by one and clears the flag.
            mLayerDown = GUILayout.Button("-", GUILayout.Width(65));
            mLayerUp   = GUILayout.Button("+", GUILayout.Width(65));
            GUILayout.EndHorizontal();

			GUILayout.Label("Sprite: ");
			
			mSpriteScrollBarPos = GUILayout.BeginScrollView(mSpriteScrollBarPos, false, true, GUILayout.Width(120), GUILayout.Height(320));
			// Stores the picked object from mSpriteList; Update detects the new pick by reference
			// and swaps the sprite.
			mSelectedDecorationSpriteName = SelectList.CreateSelectList(mSpriteList, mSelectedDecorationSpriteName, SelectList.RegStyle, SelectList.SelectedStyle);
        	GUILayout.EndScrollView();
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Creates the key-hold timer, rebuilds the decoration wrappers and appends every sprite name
    /// from four sprite sets to the picker.
    /// </summary>
    public void EnterState(LevelDesigner ld)
    {
        mKeyboardTimer = new Timer();
		FillDecorList(ld);
		
		FillSpriteList("Decors_Chap1");
		FillSpriteList("Decors_Chap2");
		FillSpriteList("Decors_Chap3");
		FillSpriteList("Decors_DLC");
    }

    /// <summary>
    /// Drops the selection, strips the drag component and collider from the active sprite, then
    /// forgets it.
    /// </summary>
    public void LeaveState(LevelDesigner ld)
    {
        mDecorSelection = null;
        ClearSelection();
        mSelectedSprite = null;
    }
	
	/// <summary>
	/// Rebuilds the wrappers in the designer's list order, naming each after its sprite. New
	/// wrapper objects mean earlier picks no longer match by reference.
	/// </summary>
	void FillDecorList(LevelDesigner ld)
	{
        mDecorList.Clear();
        foreach(object o in ld.mDecorList)
        {
            Sprite sprite = o as Sprite;
            SpriteStringPair pair = new SpriteStringPair(sprite, sprite.Name);
            mDecorList.Add(pair);
        }
	}

	/// <summary>
	/// Loads a sprite set's info from the Configs/SpriteSets folder and appends each sprite name in
	/// its stored order.
	/// </summary>
	void FillSpriteList(string spritesetname)
	{
		string filename = "Configs/SpriteSets/" + spritesetname;

		SpriteManagerInfo smi = SpriteSet.GetManagerInfo(filename);
		
		foreach(SpriteInfo spriteInfo in smi.SpriteInfos)
		{	
    		mSpriteList.Add(spriteInfo.name);	
		}
	}
} // End of class DecorationPlacementState
