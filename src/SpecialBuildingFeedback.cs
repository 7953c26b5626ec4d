/*
 * Shows a bobbing resource icon with an arrow at a given position for a chosen resource type.
 * PlayFeedback rebuilds both sprites only when the type changes, freeing the old ones first, and
 * Init creates them and gives each a looping two-step position tween. The owner must call Update
 * regularly to apply each sprite's Transform. ShowFeedback hides or shows both sprites together.
 */
using UnityEngine;

public class SpecialBuildingFeedback
{
    public enum ResourceType
    {
        ElephantSpruce = 0,
        CamelSpruce,
        Gold,
        Stone,
        /// <summary>
        /// NotSpecified is also the starting value of mCurrentType, so the first PlayFeedback with
        /// any other type builds the sprites.
        /// </summary>
        NotSpecified
    };

    private Sprite mResourceSprite;
    private Sprite mArrowSprite;
    private Vector3 mPosition = new Vector3();
    private ResourceType mCurrentType = ResourceType.NotSpecified ;

	public SpecialBuildingFeedback()
	{
		
	}

    
    public void PlayFeedback(Vector3 position, ResourceType type)
    {
        // A repeat call with the same type keeps the existing sprites and also ignores the new
        // position, so moving the feedback needs a different type in between.
        if (mCurrentType != type)
        {
            mPosition = position;
            // y is flipped here, and AddTween flips the sprite centre again when it builds the
            // tween targets.
            mPosition.y = -mPosition.y;
            mCurrentType = type;
            // Freeing before Init keeps at most one icon and one arrow alive.
            FreeSprite();
            Init();
        }
    }

    private void FreeSprite()
    {
        if (mResourceSprite != null)
        {
            mResourceSprite.FreeSprite();
            mResourceSprite = null;
        }
        if (mArrowSprite != null)
        {
            mArrowSprite.FreeSprite();
            mArrowSprite = null;
        }
    }

    private void Init()
    {
        mResourceSprite = SpriteSet.InstanciateSprite(GetResourceSpriteName(mCurrentType));
        mResourceSprite.SetCenterPosition(mPosition + new Vector3(20.0f, -21.0f, 0.0f));
        mResourceSprite.SetZ(GUIConstant.GUI_SPRITE_Z);

        mArrowSprite = SpriteSet.InstanciateSprite("tuto_icon_arrow");
        // The x offsets of 20 and 50 put the arrow 30 units beside the icon, at almost the same
        // height (-21 and -19).
        mArrowSprite.SetCenterPosition(mPosition + new Vector3(50.0f, -19.0f, 0.0f));
        mArrowSprite.SetZ(GUIConstant.GUI_SPRITE_Z);

        // Each tween is centred on the position its sprite was just given.
        AddTween(mResourceSprite, mResourceSprite.GetCenterPosition());
        AddTween(mArrowSprite, mArrowSprite.GetCenterPosition());
    }

    static private void AddTween(Sprite sp, Vector2 position)
    {
        UnityTween tween = sp.GetGameObject().AddComponent<UnityTween>();
        // Two steps: the first eases to the base point over 0.25; the second starts after a 0.25
        // delay and eases to a point 10 higher in tween y. With loopArray set, the pair repeats as
        // a bob.
        tween.positions = new TweenPositionObject[2];

        TweenPositionObject tweenUp = new TweenPositionObject();
        tweenUp.delay = 0.0f;
        tweenUp.ease = Ease.EaseInSine;
        tweenUp.totalTime = 0.25f;
        tweenUp.tweenValue.x = position.x;
        // Tween y is the sprite's centre y with its sign flipped; for example, a centre y of -121
        // gives 121 for the first step and 131 for the second.
        tweenUp.tweenValue.y = -position.y;
        tweenUp.tweenValue.z = GUIConstant.GUI_SPRITE_Z;

        tween.positions[0] = tweenUp;

        tweenUp = new TweenPositionObject();
        tweenUp.delay = 0.25f;
        tweenUp.ease = Ease.EaseOutSine;
        tweenUp.totalTime = 0.25f;
        tweenUp.tweenValue.x = position.x;
        tweenUp.tweenValue.y = -position.y + 10.0f;
        tweenUp.tweenValue.z = GUIConstant.GUI_SPRITE_Z;

        tween.positions[1] = tweenUp;

        tween.loopArray = true;
    }

    private static string GetResourceSpriteName(ResourceType type)
    {
        switch (type)
        {
            case ResourceType.Gold:
                return "tuto_icon_gold_top_gui";
            case ResourceType.Stone:
                return "tuto_icon_stone_top_gui";
            case ResourceType.CamelSpruce:
                return "tuto_icon_camel_top_gui";
            case ResourceType.ElephantSpruce:
                return "tuto_icon_elephant_top_gui";
        }
        // NotSpecified, and any value not listed above, returns string.Empty.
        return string.Empty;
    }

    /// <summary>
    /// Does nothing until PlayFeedback has created the sprites.
    /// </summary>
    public void Update()
    {
        if (mResourceSprite != null)
        {
            mResourceSprite.Transform();
        }
        
        if (mArrowSprite != null)
        {
            mArrowSprite.Transform();
        }
    }

    public void ShowFeedback(bool show)
    {
        // Acts only when visibility has to change: hidden equal to show means the sprites are in
        // the opposite state. Only the resource sprite is checked, because both sprites are
        // created and freed together.
        if (mResourceSprite != null && mResourceSprite.hidden == show)
        {
            mResourceSprite.hidden = !show;
            mArrowSprite.hidden = !show;
        }
    }
}
