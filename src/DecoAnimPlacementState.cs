/*
 * Runs the level designer's editor state for placing and editing animated decorations. DrawGUI
 * draws a list of placed decorations, a form of text fields and a list of sprite animations, and
 * only stores the picks, button presses and typed text in fields. Update runs once per frame and
 * acts on those fields: it deletes or adds an element, rebuilds the selection when the list pick
 * changes, moves or clones the element from the keyboard, swaps its sprite, and writes the form
 * back into its anim info. EnterState must run first because it creates the key-repeat timer and
 * fills both lists. mDecorList is kept in step with ld.mDecorAnimList.
 */
using System.Globalization;
using UnityEngine;

public class DecoAnimPlacementState : LevelDesigner.ILevelDesignerState
{
    // MEMBERS   ///////////////////////////////////////////////////////////////


    public class DecorAnimStringPair
    {
        /// <summary>
        /// Entry of the decoration list that pairs a placed element with its label; ToString
        /// returns only the label.
        /// </summary>
        public string mString;
        public DecorAnim mDecorAnim;

        public DecorAnimStringPair(DecorAnim da, string s)
        {
            mDecorAnim = da;
            mString = s;
        }

        public override string ToString()
        {
            return mString;
        }
    }

    public class AnimationSpriteValues
    {
        /// <summary>
        /// One non-default animation of one sprite, used as an entry of the sprite list; ToString
        /// gives sprite then animation, so sprite "fish_flip" with animation "jump" reads
        /// "fish_flip-jump".
        /// </summary>
        public string mAnimationName;
        public string mSpriteName;

        public AnimationSpriteValues(string anim, string sprite)
        {
            mAnimationName = anim;
            mSpriteName = sprite;
        }

        public override string ToString()
        {
            return mSpriteName + "-" + mAnimationName;
        }
    }

    /// <summary>
    /// The DecorAnimStringPair picked in the decoration list, or null. Changes are detected by
    /// reference against mPreviousFrameDecorSelection, so assigning a new pair here is what
    /// triggers a reselect.
    /// </summary>
    object mDecorSelection;
    /// <summary>
    /// The AnimationSpriteValues picked in the sprite list. Comparing it by reference with
    /// mPreviousDecorationAnim tells Update that a different sprite or animation was chosen.
    /// </summary>
    object mSelectedDecorationAnim;
    /// <summary>
    /// Value of mSelectedDecorationAnim already acted on. CreateNewSelection and
    /// isCurrentSelectionSpriteChanged update it, so a selection's own list entry does not count as
    /// a sprite change.
    /// </summary>
    object mPreviousDecorationAnim;
    /// <summary>
    /// Value of mDecorSelection at the end of the last Update, used only by isSelectionChanged.
    /// </summary>
    object mPreviousFrameDecorSelection;

    /// <summary>
    /// Shown in the form but refreshed from the sprite's position every frame in
    /// UpdateSelectedDecorationUI. Text typed here is overwritten and never moves the sprite.
    /// </summary>
    string mSelectedDecorationPosX = string.Empty;
    string mSelectedDecorationPosY = string.Empty;

    /// <summary>
    /// Scroll offsets of the three scroll views. AddNewDecor and CloneSelected set the decoration
    /// list's y to int.MaxValue so that the view opens at its end.
    /// </summary>
    Vector2 mScrollbarPos        = new Vector2(0, 0);
    Vector2 mSpriteScrollBarPos  = new Vector2(0, 0);
    Vector2 mFormScrollBarPos    = new Vector2(0, 0);

    /// <summary>
    /// One DecorAnimStringPair per element of ld.mDecorAnimList. Every add and remove below changes
    /// both lists together.
    /// </summary>
    System.Collections.ArrayList mDecorList      = new System.Collections.ArrayList();
    /// <summary>
    /// AnimationSpriteValues entries that FillSpriteList appends.
    /// </summary>
    System.Collections.ArrayList mAnimationList  = new System.Collections.ArrayList();
    /// <summary>
    /// Element being edited, or null. While it is set, its sprite's GameObject carries the
    /// DragComponent and BoxCollider that CreateNewSelection added.
    /// </summary>
    DecorAnim mSelectedAnim;

    // Sound
    string mSelectedActionSound        = string.Empty;
    /// <summary>
    /// Text-box buffers for the sound fields. CreateNewSelection fills them from the anim info and
    /// UpdateSelectedDecorUI parses them back every frame.
    /// </summary>
    string mSelectedRandomSound        = string.Empty;
    string mSelectedLoopSound          = string.Empty;

    string mSelectedRandomSoundMinFreq = string.Empty;
    string mSelectedRandomSoundMaxFreq = string.Empty;

    // animation
    string mSelectedDestX        = string.Empty;
    /// <summary>
    /// Text-box buffers for the animation fields, kept as text so that a half-typed value can sit
    /// in the box between frames.
    /// </summary>
    string mSelectedDestY        = string.Empty;
    string mSelectedSpeed        = string.Empty;
    string mSelectedLoop         = string.Empty;
    string mSelectedMinFrequency = string.Empty;
    string mSelectedMaxFrequency = string.Empty;
    string mSelectedLayer        = string.Empty;

    /// <summary>
    /// Set by the Delete and New buttons in DrawGUI and reset by the method each one triggers in
    /// Update. A press therefore acts once.
    /// </summary>
    bool mDelete = false;
    bool mNew = false;

    /// <summary>
    /// Key-repeat timer for arrow-key moves, created in EnterState.
    /// </summary>
    Timer mKeyboardTimer;

    // METHODS   ///////////////////////////////////////////////////////////////


	public DecoAnimPlacementState() {}


    /// <summary>
    /// Undoes what CreateNewSelection added to the old element by removing its drag component and
    /// its collider. It leaves mSelectedAnim set; the caller either replaces it or nulls it.
    /// </summary>
    public void ClearSelection()
    {
        if( mSelectedAnim != null )
        {
            mSelectedAnim.GetSprite().GetGameObject().GetComponent<DragComponent>().DestroyComponent();
            mSelectedDecorationAnim = null;
            UnityEngine.Object.Destroy( mSelectedAnim.GetSprite().GetGameObject().GetComponent<BoxCollider>() );
        }
    }

    /// <summary>
    /// set a new decoration and read all its values from DecorAnimElement
    /// </summary>
    public void CreateNewSelection()
    {
        // Reads the chosen pair's element into mSelectedAnim, finds its sprite-list entry, makes
        // it draggable and loads every form buffer from its anim info. With no pair chosen,
        // mSelectedAnim becomes null and the form keeps its old text.
        if( mDecorSelection != null )
        {
            DecorAnimStringPair dsp = mDecorSelection as DecorAnimStringPair;
            mSelectedAnim = dsp.mDecorAnim;

            // The first list entry whose sprite and animation names both match is highlighted.
            foreach( object o in mAnimationList )
            {
                string animName = (o as AnimationSpriteValues).mSpriteName;
                if( animName == mSelectedAnim.GetAnimInfo().spriteName && (o as AnimationSpriteValues).mAnimationName == mSelectedAnim.GetAnimInfo().animName )
                {
                    mSelectedDecorationAnim = o;
                    mPreviousDecorationAnim = mSelectedDecorationAnim;
                    break;
                }
            }

            // The DragComponent is given the sprite, and the BoxCollider is sized to the sprite's
            // width and height with a depth of 1.
            DragComponent dc = mSelectedAnim.GetSprite().GetGameObject().AddComponent<DragComponent>();
            if ( mSelectedAnim != null )
            {
                dc.Init( mSelectedAnim.GetSprite() );
                
                BoxCollider bc = mSelectedAnim.GetSprite().GetGameObject().AddComponent<BoxCollider>();
                bc.size = new Vector3( mSelectedAnim.GetSprite().width, mSelectedAnim.GetSprite().height, 1 );

                // Sound
                mSelectedActionSound        = mSelectedAnim.GetAnimInfo().actionSoundName;
                mSelectedLoopSound          = mSelectedAnim.GetAnimInfo().loopSoundName;
                mSelectedRandomSound        = mSelectedAnim.GetAnimInfo().randomSoundName;
                mSelectedRandomSoundMinFreq = mSelectedAnim.GetAnimInfo().randomSoundMinFrequency.ToString();
                mSelectedRandomSoundMaxFreq = mSelectedAnim.GetAnimInfo().randomSoundMaxFrequency.ToString();

                // animation
                mSelectedMaxFrequency       = mSelectedAnim.GetAnimInfo().maxFrequency.ToString();
                mSelectedMaxFrequency       = mSelectedAnim.GetAnimInfo().maxFrequency.ToString();
                mSelectedMinFrequency       = mSelectedAnim.GetAnimInfo().minFrequency.ToString();
                // Loop is shown as "1" or "0". UpdateSelectedDecorUI reads any positive number
                // back as true.
                mSelectedLoop               = mSelectedAnim.GetAnimInfo().loop ? "1" : "0";
                // The speed is formatted with the invariant culture, which is also the culture
                // UpdateSelectedDecorUI parses it with, so "1.5" survives the round trip whatever
                // the machine's locale.
                mSelectedSpeed              = mSelectedAnim.GetAnimInfo().speedVariation.ToString( System.Globalization.CultureInfo.InvariantCulture);
                // The destination is truncated to an int for display. A destination x of 12.7
                // shows as "12", and because the form is written back every frame, the element's
                // destination becomes 12 once it is selected.
                mSelectedDestX              = ((int)mSelectedAnim.GetAnimInfo().destination.x).ToString();
                mSelectedDestY              = ((int)mSelectedAnim.GetAnimInfo().destination.y).ToString();
                mSelectedLayer              = (mSelectedAnim.GetAnimInfo().layer).ToString();
            }
        }
        else
        {
            // Nothing in the list is chosen, so no element is edited.
            mSelectedAnim = null;
        }
    }

    public void Update( LevelDesigner ld )
    {
        // The timer is updated on every frame, even when nothing is selected, before CheckInputs
        // reads it.
        mKeyboardTimer.ForceUpdate();
        
        // Delete and New run before the selection check, so the null or new pair they leave in
        // mDecorSelection is picked up in the same frame. Deletion sets it to null, which makes
        // isSelectionChanged true and clears mSelectedAnim.
        if(mDelete)
        {
            DeleteCurrentSelection( ld );
        }

        if(mNew)
        {
            AddNewDecor(ld);
        }

        // The old element loses its drag component and collider before the new one gains them.
        if( isSelectionChanged() )
        {
            ClearSelection();
            CreateNewSelection();
        }

        if( mSelectedAnim != null )
        {
            CheckInputs( ld );

            // Only called once per frame, because the check also records the current pick as
            // already seen.
            if( isCurrentSelectionSpriteChanged() )
            {
                ChangeSelectionSprite( ld );
            }

            UpdateSelectedDecorUI();
        }

        // Recorded after every step, so a pair that CloneSelected or ChangeSelectionSprite
        // assigned and selected themselves does not trigger a second reselect on the next frame.
        mPreviousFrameDecorSelection = mDecorSelection;
    }

    private void CheckInputs( LevelDesigner ld )
    {
        // Moves the selected sprite one unit per step. Holding an arrow past the timer's 0.2
        // threshold moves it on every frame. Down beats Up and Left beats Right, but one vertical
        // and one horizontal arrow can act together.
        bool input = Input.GetKey( KeyCode.DownArrow ) || 
                      Input.GetKey( KeyCode.UpArrow )|| 
                      Input.GetKey( KeyCode.LeftArrow ) || 
                      Input.GetKey( KeyCode.RightArrow );
        if(input)
        {
            mKeyboardTimer.startTime();
            // A quick tap never passes the threshold, so only the key-up step below moves the
            // sprite, by exactly one unit.
            if(mKeyboardTimer.getTime() > 0.2)
            {
                if(Input.GetKey(KeyCode.DownArrow))
                {
                    mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0, -1, 0);
                }
                else if(Input.GetKey(KeyCode.UpArrow))
                {
                    mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0, 1, 0);
                }
                if(Input.GetKey(KeyCode.LeftArrow))
                {
                    mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(-1, 0, 0);
                }
                else if(Input.GetKey(KeyCode.RightArrow))
                {
                    mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(1, 0, 0);
                }
            }
        }
        else
        {
            mKeyboardTimer.resetTime();
        }

        // Releasing an arrow always adds one more unit step, both after a tap and after a held
        // repeat.
        if(Input.GetKeyUp( KeyCode.DownArrow ))
        {
            mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0, -1, 0);
        }
        else if(Input.GetKeyUp( KeyCode.UpArrow ))
        {
            mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(0, 1, 0);
        }
        if(Input.GetKeyUp( KeyCode.LeftArrow ))
        {
            mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(-1, 0, 0);
        }
        else if(Input.GetKeyUp( KeyCode.RightArrow ))
        {
            mSelectedAnim.GetSprite().GetGameObject().transform.position = mSelectedAnim.GetSprite().GetGameObject().transform.position + new Vector3(1, 0, 0);
        }

        // Releasing D duplicates the selected element and selects the copy.
        if(Input.GetKeyUp( KeyCode.D ))
        {
            CloneSelected( ld );
        }
    }

    private void CloneSelected( LevelDesigner ld )
    {
        // Builds a copy from the current sprite-list entry's sprite name and from the element's
        // animation, sounds, rounded position, layer, destination, loop, frequencies and speed.
        // The random-sound values are not among the arguments.
        DecorAnim clonedDecorAnim = LevelElementFactory.CreateDecorsAnimElement( 
                (mSelectedDecorationAnim as AnimationSpriteValues).mSpriteName,
                mSelectedAnim.GetAnimInfo().animName,
                mSelectedAnim.GetAnimInfo().actionSoundName,
                mSelectedAnim.GetAnimInfo().loopSoundName,
                (int) mSelectedAnim.GetSprite().GetPosition().x,
                (int) mSelectedAnim.GetSprite().GetPosition().y,
                mSelectedAnim.GetAnimInfo().layer,
                (int) mSelectedAnim.GetAnimInfo().destination.x,
                (int) mSelectedAnim.GetAnimInfo().destination.y,
                mSelectedAnim.GetAnimInfo().loop,
                mSelectedAnim.GetAnimInfo().minFrequency,
                mSelectedAnim.GetAnimInfo().maxFrequency, 
                mSelectedAnim.GetAnimInfo().speedVariation);
        // The copy's list label is its sprite's name.
        DecorAnimStringPair clonedPair = new DecorAnimStringPair( clonedDecorAnim, clonedDecorAnim.GetSprite().Name );
        
        mDecorSelection = clonedPair;

        ld.mDecorAnimList.Add( clonedDecorAnim );

        mDecorList.Add( clonedPair );

        // The previous-frame check is bypassed because CheckInputs runs after it. The old element
        // is therefore stripped here by hand, as ClearSelection would do.
        mSelectedAnim.GetSprite().GetGameObject().GetComponent<DragComponent>().DestroyComponent();
        UnityEngine.Object.Destroy( mSelectedAnim.GetSprite().GetGameObject().GetComponent<BoxCollider>() );

        mSelectedAnim = clonedPair.mDecorAnim;
        mSelectedDecorationAnim = new AnimationSpriteValues( clonedPair.mDecorAnim.GetSprite().Name, clonedPair.mDecorAnim.GetAnimInfo().animName );

        // This reselects the copy in place, giving it the drag component and collider and
        // reloading the form. The list is then scrolled to the end, where the copy was appended.
        CreateNewSelection();

        // scroll to bottom of decoration list
        mScrollbarPos = new Vector2( 0, int.MaxValue );
    }

    /// <summary>
    /// Replaces the selected element with a new one built from the sprite and animation picked in
    /// the sprite list. It keeps the position, loop sound, destination, loop, frequencies and
    /// speed, and removes the old element completely. Nothing happens while mPreviousDecorationAnim
    /// is null.
    /// </summary>
    private void ChangeSelectionSprite(LevelDesigner ld)
    {
        // the sprite has changed, hence the selectedAnim is no more good ( not correct name/animation)
        Debug.Log("ChangingSprite");
        // HACK : there is something wrong the first time the decoration is created
        if(mPreviousDecorationAnim != null)
        {
            // The layer is always passed as 8, not the old element's layer. The action sound
            // passed here is overwritten by every branch of the switch below.
            DecorAnim newDecoAnim = LevelElementFactory.CreateDecorsAnimElement( 
                    (mSelectedDecorationAnim as AnimationSpriteValues).mSpriteName,
                    (mSelectedDecorationAnim as AnimationSpriteValues).mAnimationName,
                mSelectedAnim.GetAnimInfo().actionSoundName,
                mSelectedAnim.GetAnimInfo().loopSoundName,
                (int) mSelectedAnim.GetSprite().GetPosition().x,
                (int) mSelectedAnim.GetSprite().GetPosition().y,
                8,
                (int) mSelectedAnim.GetAnimInfo().destination.x,
                (int) mSelectedAnim.GetAnimInfo().destination.y,
                mSelectedAnim.GetAnimInfo().loop,
                mSelectedAnim.GetAnimInfo().minFrequency,
                mSelectedAnim.GetAnimInfo().maxFrequency, 
                mSelectedAnim.GetAnimInfo().speedVariation);

            // Sound settings come from the new sprite's name. For example, "bird" gets a random
            // cry every 2 to 5 and no action sound, and any unlisted name gets no sounds and zero
            // frequencies.
            switch(newDecoAnim.GetAnimInfo().spriteName)
            {
                // sound
            case "bird_flip":
            case "bird":
                newDecoAnim.GetAnimInfo().actionSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundName = "56_bird_cry1";
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 2;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 5;
                break;
            case "hippo":
                newDecoAnim.GetAnimInfo().actionSoundName = "53_hippopotamus_cry";
                newDecoAnim.GetAnimInfo().randomSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 0;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 0;
                break;
            case "fish":
            case "fish_flip":
                newDecoAnim.GetAnimInfo().actionSoundName = "55_fish_splashing";
                newDecoAnim.GetAnimInfo().randomSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 0;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 0;
                break;
            case "fennec":
                newDecoAnim.GetAnimInfo().actionSoundName = "88_fennec_cry";
                newDecoAnim.GetAnimInfo().randomSoundName =string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 0;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 0;
                break;
            case "cobra":
                newDecoAnim.GetAnimInfo().actionSoundName = "91_snake_hissing";
                newDecoAnim.GetAnimInfo().randomSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 0;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 0;
                break;
            case "wind_sound":
                newDecoAnim.GetAnimInfo().actionSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundName = "54_Wind_desert";
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 5;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 15;
                break;
            case "bird_cry_2_sound":
                newDecoAnim.GetAnimInfo().actionSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundName = "57_bird_cry2";
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 5;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 15;
                break;
            case "bird_cry_3_sound":
                newDecoAnim.GetAnimInfo().actionSoundName = string.Empty;
                newDecoAnim.GetAnimInfo().randomSoundName = "58_bird_cry3";
                newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 5;
                newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 15;
                break;
                default :
                newDecoAnim.GetAnimInfo().actionSoundName = string.Empty;
                    newDecoAnim.GetAnimInfo().randomSoundName = string.Empty;
                    newDecoAnim.GetAnimInfo().randomSoundMinFrequency = 0;
                    newDecoAnim.GetAnimInfo().randomSoundMaxFrequency = 0;
                break;
            }

            // remove the sprite from the updater
            GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedAnim.GetSprite());

            // deactivate the old decoration and remove it
            ld.mDecorAnimList.Remove(mSelectedAnim);
            mDecorList.Remove(mDecorSelection);
            mSelectedAnim.GetSprite().FreeSprite();
            UnityEngine.Object.Destroy(mSelectedAnim.gameObject);

            // The new element replaces the old one at the end of both lists, and its label is its
            // sprite's name.
            DecorAnimStringPair clonedPair = new DecorAnimStringPair( newDecoAnim, newDecoAnim.GetSprite().Name );
            
            // add the new one
            mDecorSelection = clonedPair;

            ld.mDecorAnimList.Add( newDecoAnim );

            mDecorList.Add( clonedPair );

            mSelectedAnim = clonedPair.mDecorAnim;
            mSelectedDecorationAnim = new AnimationSpriteValues( clonedPair.mDecorAnim.GetAnimInfo().animName, clonedPair.mDecorAnim.GetSprite().Name );

            // CreateNewSelection finds the sprite-list entry from the new element's anim info,
            // sets mPreviousDecorationAnim, and adds the drag component and collider to the new
            // sprite.
            CreateNewSelection();
        }
    }

    /// <summary>
    /// Delete the current decoration
    /// </summary>
    private void DeleteCurrentSelection(LevelDesigner ld)
    {
        // remove the sprite from the updater
        GameObject.Find("SpriteUpdater").GetComponent<SpriteUpdater>().RemoveSprite(mSelectedAnim.GetSprite());

        // Needs mSelectedAnim to be set. The Delete button is drawn only while a pair is chosen.
        // The element is taken off the sprite updater and both lists before its sprite is freed
        // and its GameObject destroyed.
        ld.mDecorAnimList.Remove(mSelectedAnim);
        mDecorList.Remove( mDecorSelection );
        mSelectedAnim.GetSprite().FreeSprite();
        UnityEngine.Object.Destroy(mSelectedAnim.gameObject);
        // Nulling both fields makes the selection check later in this Update see a change. The
        // check then runs CreateNewSelection's empty branch.
        mSelectedAnim = null;
        mDecorSelection = null;
        mDelete = false;
    }

    /// <summary>
    /// Add a new decoration to the selection
    /// </summary>
    private void AddNewDecor(LevelDesigner ld)
    {
        // Every new decoration starts as a "fish_flip" with animation "jump" at (256, 512), with
        // layer 10, destination (256, 512), no loop, frequencies 5 to 10 and speed variation 0.
        DecorAnim clonedDecorAnim = LevelElementFactory.CreateDecorsAnimElement( "fish_flip",
                "jump",
                string.Empty,
                string.Empty,
                256,
                512,
                10,
                256,
                512,
                false,
                5,
                10, 0 );
        ld.mDecorAnimList.Add( clonedDecorAnim );
        
        DecorAnimStringPair pair = new DecorAnimStringPair( clonedDecorAnim, "fish_flip" );
        mDecorList.Add( pair );
        // Setting the selection here lets the selection check later in this same Update select the
        // new element.
        mDecorSelection = pair;

        // scroll to bottom of decoration list
        mScrollbarPos = new Vector2( 0, int.MaxValue );
        mNew = false;
    }


    /// <summary>
    /// Runs every frame while something is selected, copying the form back into the element;
    /// a text box that holds no number, such as one just cleared, reads as zero.
    /// </summary>
    private void UpdateSelectedDecorUI()
    {
        // position of the decoration
        mSelectedDecorationPosX = mSelectedAnim.GetSprite().GetPosition().x.ToString();
        // Position is copied from the sprite into the form, never the other way round.
        mSelectedDecorationPosY = mSelectedAnim.GetSprite().GetPosition().y.ToString();
        // dest of the decoration
        
        // it's an animated decoration
        mSelectedAnim.GetAnimInfo().destination.x = ParseOrZero( mSelectedDestX );
        // An empty destination box sets the element's destination to 0 on this axis.
        mSelectedAnim.GetAnimInfo().destination.y = ParseOrZero( mSelectedDestY );

        // Sound
        mSelectedAnim.GetAnimInfo().actionSoundName = mSelectedActionSound;
        mSelectedAnim.GetAnimInfo().loopSoundName = mSelectedLoopSound;
        mSelectedAnim.GetAnimInfo().randomSoundName       = mSelectedRandomSound;
        // A cleared frequency box writes 0 into the element on the same frame.
        mSelectedAnim.GetAnimInfo().randomSoundMinFrequency       = ParseOrZero(mSelectedRandomSoundMinFreq);
        mSelectedAnim.GetAnimInfo().randomSoundMaxFrequency       = ParseOrZero(mSelectedRandomSoundMaxFreq);

        // animation
        mSelectedAnim.GetAnimInfo().maxFrequency = ParseOrZero( mSelectedMaxFrequency );
        mSelectedAnim.GetAnimInfo().minFrequency = ParseOrZero( mSelectedMinFrequency );

        // "1" or "7" turn looping on; "0", an empty box or a negative number turn it off.
        int tempLoop = ParseOrZero(mSelectedLoop);
        mSelectedAnim.GetAnimInfo().loop = tempLoop > 0 ? true : false;
        
        mSelectedAnim.GetAnimInfo().layer = ParseOrZero(mSelectedLayer);
        float speed;
        // If parsing fails, TryParse leaves speed at 0 and that is written into the element. "1.5"
        // gives 1.5, and "" or "." give 0.
        float.TryParse( mSelectedSpeed, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out speed );
        mSelectedAnim.GetAnimInfo().speedVariation = speed;
    }

    /// <summary>
    /// int.TryParse uses the current culture and yields 0 on failure. "12" gives 12, while "",
    /// "abc" and a value too large for an int such as "99999999999" all give 0.
    /// </summary>
    private static int ParseOrZero( string text )
    {
        int value;
        int.TryParse( text, out value );
        return value;
    }

    /// <summary>
    /// Compares references, so a different pair with the same label still counts as a change.
    /// </summary>
    private bool isSelectionChanged()
    {
        return mPreviousFrameDecorSelection != mDecorSelection;
    }

    /// <summary>
    /// Records the current pick as the one already seen while it checks, so a second call in the
    /// same frame always returns false.
    /// </summary>
    private bool isCurrentSelectionSpriteChanged()
    {
        bool res = mSelectedDecorationAnim != mPreviousDecorationAnim;

        mPreviousDecorationAnim = mSelectedDecorationAnim;

        return res;
    }
    
    /// <summary>
    /// Draws the editor and stores what the user picked or typed. It changes no element; Update
    /// applies the results.
    /// </summary>
    public void DrawGUI(LevelDesigner ld)
    {
        GUI.Label( new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 110, 125, 30), "Decorations :" );

        GUILayout.BeginArea( new Rect(ld.DockingPoint.x + 180, ld.DockingPoint.y + 140, 125, 550));
        
        // decorations list
        mScrollbarPos = GUILayout.BeginScrollView( mScrollbarPos, false, true, GUILayout.Width(120), GUILayout.Height(470) );
        // The pair returned becomes mDecorSelection, which Update compares against the previous
        // frame.
        mDecorSelection = SelectList.CreateSelectList( mDecorList, mDecorSelection, SelectList.RegStyle, SelectList.SelectedStyle );
        GUILayout.EndScrollView();

        // A button returns true only on the frame it is clicked. Update runs AddNewDecor and then
        // clears the flag.
        mNew = GUILayout.Button("New");
        if( mDecorSelection != null )
        {
            mDelete = GUILayout.Button("Delete");
        }

        GUILayout.EndArea();

        GUILayout.BeginArea( new Rect(ld.DockingPoint.x + 20, ld.DockingPoint.y + 120, 140, 560));
        if( mDecorSelection != null )
        {
            mFormScrollBarPos = GUILayout.BeginScrollView( mFormScrollBarPos, false, true, GUILayout.Width(140), GUILayout.Height(350) );
            GUILayout.Label( "PosX : " );
            // Each numeric buffer passes through StringUtils.ClearNonNumericInString both before
            // and after its text field. The text that is drawn and the text that is kept both go
            // through that filter.
            mSelectedDecorationPosX = StringUtils.ClearNonNumericInString( mSelectedDecorationPosX );
            mSelectedDecorationPosX = GUILayout.TextField( mSelectedDecorationPosX );
            mSelectedDecorationPosX = StringUtils.ClearNonNumericInString( mSelectedDecorationPosX );

            GUILayout.Label( "PosY : " );
            mSelectedDecorationPosY = StringUtils.ClearNonNumericInString( mSelectedDecorationPosY );
            mSelectedDecorationPosY = GUILayout.TextField( mSelectedDecorationPosY );
            mSelectedDecorationPosY = StringUtils.ClearNonNumericInString( mSelectedDecorationPosY );

            GUILayout.Label( "Layer : " );
            mSelectedLayer = StringUtils.ClearNonNumericInString( mSelectedLayer );
            mSelectedLayer = GUILayout.TextField( mSelectedLayer );
            mSelectedLayer = StringUtils.ClearNonNumericInString( mSelectedLayer );
            

            GUILayout.Label( "DestX : " );
            mSelectedDestX = StringUtils.ClearNonNumericInString( mSelectedDestX );
            mSelectedDestX = GUILayout.TextField( mSelectedDestX );
            mSelectedDestX = StringUtils.ClearNonNumericInString( mSelectedDestX );

            GUILayout.Label( "DestY : " );
            mSelectedDestY = StringUtils.ClearNonNumericInString( mSelectedDestY );
            mSelectedDestY = GUILayout.TextField( mSelectedDestY );
            mSelectedDestY = StringUtils.ClearNonNumericInString( mSelectedDestY );

            GUILayout.Label( "Speed : " );
            mSelectedSpeed = StringUtils.ClearNonNumericInString( mSelectedSpeed );
            mSelectedSpeed = GUILayout.TextField( mSelectedSpeed );
            mSelectedSpeed = StringUtils.ClearNonNumericInString( mSelectedSpeed );

            GUILayout.Label( "Loop : " );
            mSelectedLoop = StringUtils.ClearNonNumericInString( mSelectedLoop );
            mSelectedLoop = GUILayout.TextField( mSelectedLoop );
            mSelectedLoop = StringUtils.ClearNonNumericInString( mSelectedLoop );

            GUILayout.Label( "MinFrequency : " );
            mSelectedMinFrequency = StringUtils.ClearNonNumericInString( mSelectedMinFrequency );
            mSelectedMinFrequency = GUILayout.TextField( mSelectedMinFrequency );
            mSelectedMinFrequency = StringUtils.ClearNonNumericInString( mSelectedMinFrequency );

            GUILayout.Label( "MaxFrequency : " );
            mSelectedMaxFrequency = StringUtils.ClearNonNumericInString( mSelectedMaxFrequency );
            mSelectedMaxFrequency = GUILayout.TextField( mSelectedMaxFrequency );
            mSelectedMaxFrequency = StringUtils.ClearNonNumericInString( mSelectedMaxFrequency );

            GUILayout.Label( "Action Sound : " );
            // A null sound name read from the anim info becomes an empty string before it is
            // drawn.
            if( mSelectedActionSound == null ) mSelectedActionSound = string.Empty;
            mSelectedActionSound = GUILayout.TextField( mSelectedActionSound );

            GUILayout.Label( "Loop Sound : " );
            if( mSelectedLoopSound == null ) mSelectedLoopSound = string.Empty;
            mSelectedLoopSound = GUILayout.TextField( mSelectedLoopSound );

            GUILayout.Label( "Random Sound : " );
            if( mSelectedRandomSound == null ) mSelectedRandomSound = string.Empty;
            mSelectedRandomSound = GUILayout.TextField( mSelectedRandomSound );

            GUILayout.Label( "Sound Min Freq : " );
            mSelectedRandomSoundMinFreq = StringUtils.ClearNonNumericInString( mSelectedRandomSoundMinFreq );
            mSelectedRandomSoundMinFreq = GUILayout.TextField( mSelectedRandomSoundMinFreq );
            mSelectedRandomSoundMinFreq = StringUtils.ClearNonNumericInString( mSelectedRandomSoundMinFreq );

            GUILayout.Label( "Sound Max Freq : " );
            mSelectedRandomSoundMaxFreq = StringUtils.ClearNonNumericInString( mSelectedRandomSoundMaxFreq );
            mSelectedRandomSoundMaxFreq = GUILayout.TextField( mSelectedRandomSoundMaxFreq );
            mSelectedRandomSoundMaxFreq = StringUtils.ClearNonNumericInString( mSelectedRandomSoundMaxFreq );

            GUILayout.EndScrollView();

            // decoations sprite and animation to display
            GUILayout.Label( "Sprite: " );
            mSpriteScrollBarPos = GUILayout.BeginScrollView( mSpriteScrollBarPos, false, true, GUILayout.Width(140), GUILayout.Height(160) );
            // Picking another entry here starts a sprite swap in the next Update, through
            // isCurrentSelectionSpriteChanged.
            mSelectedDecorationAnim = SelectList.CreateSelectList( mAnimationList, mSelectedDecorationAnim, SelectList.RegStyle, SelectList.SelectedStyle );
            GUILayout.EndScrollView();
        }

        GUILayout.EndArea();
    }
 
    /// <summary>
    /// The timer must exist before Update runs. The decoration list is rebuilt from the designer's
    /// elements, and the sprite list is filled from five sprite sets.
    /// </summary>
    public void EnterState( LevelDesigner ld )
    {
        mKeyboardTimer = new Timer();

        FillDecorList( ld );

        FillSpriteList( "Effects_Over_Building" );
        FillSpriteList( "Effects_Under_Building" );
        FillSpriteList( "Effects_Under_Building_2" );
        FillSpriteList( "Effects_Over_InGame_GUI" );
        FillSpriteList( "Effects2" );
    }

    public void LeaveState( LevelDesigner ld )
    {
        // Once the selection is nulled, ClearSelection strips the drag component and collider from
        // the element that was selected. mSelectedAnim is then nulled so that no element stays
        // bound to the form.
        mDecorSelection = null;

        ClearSelection();
        mSelectedAnim = null;
    }

    /// <summary>
    /// Clears and rebuilds the list with one pair per element, each labelled with its sprite's
    /// name.
    /// </summary>
    private void FillDecorList( LevelDesigner ld )
    {
        mDecorList.Clear();
        foreach( object o in ld.mDecorAnimList )
        {
            DecorAnim decorAnim = o as DecorAnim;
            
            DecorAnimStringPair pair = new DecorAnimStringPair( decorAnim, decorAnim.GetSprite().Name );
            mDecorList.Add( pair );
        }
    }

    private void FillSpriteList( string spritesetname )
    {
        // Loads the sprite set's configuration from the path "Configs/SpriteSets/" followed by the
        // set's name.
        SpriteManagerInfo fileEffectsOverBuilding = SpriteSet.GetManagerInfo( "Configs/SpriteSets/" + spritesetname );
        foreach( SpriteInfo leInfo in fileEffectsOverBuilding.SpriteInfos )
        {
            // these values are effects
            if( leInfo.name == "building_effects"             ||
                    leInfo.name == "building_effects_temple"      ||
                    leInfo.name == "smoke"                        ||
                    leInfo.name == "crocodile"                     ||
                    leInfo.name == "Splash"                        || 
                    leInfo.name == "ship"                         ||
                    leInfo.name == "special_building_effects"    )
            {
            }
            else
            {
                // Sprites whose names are in the list above add nothing. Every other sprite adds
                // all of its animations except its default one.
                foreach( AnimationInfo anInfo in leInfo.Animations.Values )
                {
                    // don't use default animation
                    if( anInfo != leInfo.DefaultAnim )
                    {
                        mAnimationList.Add( new AnimationSpriteValues(anInfo.Name, leInfo.name) );
                    }
                }
            }
        }
    }
}
