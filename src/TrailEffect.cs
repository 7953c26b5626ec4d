using UnityEngine;

/// <summary>
/// Fire-and-forget glow that flies in a straight line from one point to another at a set speed,
/// then frees itself and calls endTrailDelegate. The tween on its sprite drives it, so the caller
/// does not need to keep it.
/// </summary>
public class TrailEffect
{
    public enum Type
    {
        Default,
        Objective
    }

    public delegate void EndTrailDelegate(TrailEffect trail);

    /// <summary>
    /// Called once on arrival, if set.
    /// </summary>
    public EndTrailDelegate endTrailDelegate;

    private Sprite mSprite;

    public TrailEffect()
    {
    }

    /// <summary>
    /// from and to are sprite positions (y grows downward) and speed is in units per second, so
    /// 400 crosses 200 units in 0.5 s. z is the depth of the glow.
    /// </summary>
    public void Init(float speed, float z, Vector2 from, Vector2 to, Type type)
    {
        if (type == Type.Objective)
        {
            mSprite = SpriteSet.InstanciateSprite("trail_effect_objective");
        }
        else
        {
            mSprite = SpriteSet.InstanciateSprite("trail_effect");
        }
        mSprite.SetCenterPosition(from);
        mSprite.SetDrawLayer(6);
        mSprite.SetZ(z);

        UnityTween tween = mSprite.GetGameObject().AddComponent<UnityTween>();
        tween.positions = new TweenPositionObject[1];
        TweenPositionObject tweenPosition = new TweenPositionObject();
        tweenPosition.delay = 0.0f;
        tweenPosition.ease = Ease.Linear;
        tweenPosition.totalTime = (to - from).magnitude / speed;
        // Y is negated for the tween's coordinate space.
        tweenPosition.tweenValue = new Vector3(to.x, -to.y, z);
        tweenPosition.tweenUpdateDelegate = mSprite.Transform;
        tweenPosition.tweenCompleteDelegate = TrailArrived;
        tween.positions[0] = tweenPosition;
        // No loop, so the trail arrives once.
        tween.loopArray = false;
    }

    private void TrailArrived()
    {
        // Freeing the sprite also destroys its GameObject and the tween on it.
        mSprite.FreeSprite();
        mSprite = null;

        if (endTrailDelegate != null)
        {
            endTrailDelegate(this);
        }
    }
}
