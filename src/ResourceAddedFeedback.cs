/*
 * Spawns a short-lived icon with a line of text that moves and fades out, then removes itself.
 * CreateFeedback makes a new GameObject, adds this component, stores the position and calls
 * Activate. Activate builds a sprite with position and alpha tweens, plus a TextMesh parented to
 * the sprite with its own alpha tween, all lasting mEffectTime. Update polls the sprite's tween
 * and, once it completes, unregisters the text material from EclipseHandler, frees the sprite and
 * destroys the host object.
 */
using UnityEngine;

public class ResourceAddedFeedback : MonoBehaviour
{
    private Sprite		mSprite;
    private UnityTween mTweenComponent;
    private TextMesh    mResourceTextMesh;

    private Vector3 mPosition = new Vector3();
    /// <summary>
    /// Duration shared by the position tween and both alpha tweens, so the icon and the text finish
    /// fading at the same moment.
    /// </summary>
    private float mEffectTime = 2.0f;
    private Timer mTimer = new Timer();

	// Update is called once per frame
	void Update () 
	{
        mTimer.Update();
        // Only the sprite's tween is polled; the text's tween has the same zero delay and
        // duration, so it ends at the same time.
        if(mTweenComponent.IsTweenCompleted())
        {
            //make sure you unregister the material
            EclipseHandler.Instance().UnregisterMaterial(mResourceTextMesh.renderer.sharedMaterial);
            mSprite.FreeSprite();
            mSprite = null;
            Destroy(gameObject);
        }

	}

    /// <summary>
    /// create a feedback specifying the sprite name of the icons + text
    /// </summary>
    /// <param name="position"></param>
    /// <param name="spriteName"></param>
    /// <param name="text"></param>
    static public void CreateFeedback(Vector3 position, string spriteName, string text)
    {
        // The host GameObject exists only to carry this component, and Update destroys it when the
        // effect ends.
        GameObject go = new GameObject("ResourceAddedFeedback");

        ResourceAddedFeedback feedback = go.AddComponent<ResourceAddedFeedback>();
        // SetPosition must run before Activate, because Activate reads mPosition both to place the
        // sprite and to set the tween target.
        feedback.SetPosition(position);
        feedback.Activate(spriteName, text);
    }

    private void SetPosition(Vector3 position)
    {
        mPosition = position;
    }

    private void Activate(string spriteName, string text)
    {
        mTimer.resetTime();
        mTimer.startTime();

        mSprite = SpriteSet.InstanciateSprite(spriteName);
        //adding the floating sprite
        mSprite.SetCenterPosition(mPosition + new Vector3(0.0f, -50.0f, 0.0f));
        mSprite.SetDrawLayer(6);
        mSprite.SetZ(GUIConstant.GUI_SPRITE_Z);
        mTweenComponent = mSprite.GetGameObject().AddComponent<UnityTween>();
        mTweenComponent.positions = new TweenPositionObject[1];
        TweenPositionObject tweenPosition = new TweenPositionObject();
        tweenPosition.delay = 0.0f;
        tweenPosition.ease = Ease.Linear;
        tweenPosition.totalTime = mEffectTime;
        tweenPosition.tweenValue.x = mPosition.x;
        // The tween target uses y with its sign flipped, as SpecialBuildingFeedback also does for
        // its tween targets, plus 150; for example, a y of 200 gives a target y of -50, with z
        // fixed at -470.
        tweenPosition.tweenValue.y = -mPosition.y + 150.0f;
        tweenPosition.tweenValue.z = -470.0f;
        // The sprite's Transform is handed to the tween as its update delegate;
        // SpecialBuildingFeedback calls the same method itself each frame.
        tweenPosition.tweenUpdateDelegate = mSprite.Transform;

        mTweenComponent.positions[0] = tweenPosition;
        
        mTweenComponent.spriteAlphas = new TweenSpriteAlphaObject[1];
        TweenSpriteAlphaObject tweenSprite = new TweenSpriteAlphaObject(mSprite);
        tweenSprite.delay = 0.0f;
        tweenSprite.ease = Ease.Linear;
        tweenSprite.totalTime = mEffectTime;
        // The alpha goes to 0, so the icon fades out over the same period as the move.
        tweenSprite.tweenValue = 0.0f;

        mTweenComponent.spriteAlphas[0] = tweenSprite;
        // Unlike the looping bob in SpecialBuildingFeedback, this tween is not set to loop, and
        // Update relies on it eventually reporting completion.
        mTweenComponent.loopArray = false;
        GameObject obj = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlackCentered"));
        obj.transform.localScale = new Vector3(0.22f, 0.22f, 1.0f);
        obj.name = "ResourceText";
        mResourceTextMesh = obj.GetComponent<TextMesh>();
        mResourceTextMesh.text = text;
        mResourceTextMesh.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackInGame");
        mResourceTextMesh.renderer.material.color = new Color(255.0f, 255.0f, 255.0f);
        // Parenting the text under the sprite's GameObject makes it follow the moving icon, offset
        // by (10, 10) in local space.
        mResourceTextMesh.transform.parent = mSprite.GetGameObject().transform;
        mResourceTextMesh.transform.localPosition = new Vector3(10, 10, 0);
        
        // This registration is paired with the UnregisterMaterial call in Update, made once the
        // tween completes; the two must stay matched.
        EclipseHandler.Instance().RegisterMaterial(mResourceTextMesh.renderer.sharedMaterial);

        // The text needs its own alpha tween, because the sprite alpha tween is built for mSprite
        // only.
        UnityTween tween = obj.AddComponent<UnityTween>();
        tween.alphas = new TweenAlphaObject[1];
        TweenAlphaObject alp = new TweenAlphaObject();
        alp.delay = 0.0f;
        alp.ease = Ease.Linear;
        alp.totalTime = mEffectTime;
        alp.tweenValue = 0.0f;
        tween.alphas[0] = alp;
       
    }
}
