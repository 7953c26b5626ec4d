/*
 * Moves a beetle sprite along a chain of quadratic Bezier curves after StartAnimation is called,
 * advancing through one segment at a time in Update. Start must run before the public methods,
 * because it creates the beetle and glow sprites and attaches the FairyDust emitter to the beetle.
 * A timer started with the path triggers a glow animation and sound after GLOW_EFFECT_TIME
 * seconds. GlowAnimCompleted, registered as the animation-complete callback, hides the glow again.
 * The path is expressed in this object's local space, which SetCenterPosition places.
 */
using UnityEngine;

public class MetaGoalAnimation : MonoBehaviour
{
    /// <summary>
    /// One curve segment: it starts at StartPoint, bends toward ControlPoint without touching it,
    /// and ends at EndPoint.
    /// </summary>
    public class Triplet
    {
        public Vector2 StartPoint;
        public Vector2 ControlPoint;
        public Vector2 EndPoint;

        public Triplet(Vector2 start, Vector2 control, Vector2 end)
        {
            StartPoint = start;
            ControlPoint = control;
            EndPoint = end;
        }
    }
    
    /// <summary>
    /// Update walks these in array order, and segmentSpeed is read with the same index, so both
    /// arrays must keep the same length (15 each).
    /// </summary>
    public Triplet[] controlPoints = new Triplet[] {new Triplet(new Vector2(178f, -977f), new Vector2(-650, -977), new Vector2(-650, -149)),
                                                    new Triplet(new Vector2(-650, -146), new Vector2(-650, 363), new Vector2(-138, 363)),
                                                    new Triplet(new Vector2(-138, 363), new Vector2(178, 363), new Vector2(178, 47)),
                                                    new Triplet(new Vector2(178, 47), new Vector2(178, -149), new Vector2(-17, -149)),
                                                    new Triplet(new Vector2(-17, -149), new Vector2(-138, -149), new Vector2(-138, -29)),
                                                    new Triplet(new Vector2(-138, -29), new Vector2(-138, 45), new Vector2(-64, 45)),
                                                    new Triplet(new Vector2(-64, 45), new Vector2(-17, 45), new Vector2(-17, -1)),
                                                    new Triplet(new Vector2(-17, -1), new Vector2(-17, -29), new Vector2(-43, -29)),
                                                    new Triplet(new Vector2(-43, -29), new Vector2(-71, -28), new Vector2(-71, -1)),
                                                    new Triplet(new Vector2(-71, -1), new Vector2(-71, 24), new Vector2(-43, 24)),
                                                    new Triplet(new Vector2(-43, 24), new Vector2(-17, 24), new Vector2(-17, -1)),
                                                    new Triplet(new Vector2(-17, -1), new Vector2(-17, -29), new Vector2(-43, -29)),
                                                    new Triplet(new Vector2(-43, -29), new Vector2(-71, -29), new Vector2(-71, -1)),
                                                    new Triplet(new Vector2(-71, -1), new Vector2(-71, 24), new Vector2(-43, 24)),
                                                    new Triplet(new Vector2(-43, 24), new Vector2(-17, 24), new Vector2(-17, -1))};

    /// <summary>
    /// Duration in seconds of each segment, since Update adds deltaTime divided by this value; the
    /// sum is about 6.9 s for the whole path.
    /// </summary>
    private float[] segmentSpeed = {0.9f, 0.7f, 0.5f, 0.325f, 0.225f, 0.3f, 0.375f, 
                                    0.45f, 0.45f, 0.45f, 0.45f, 0.45f, 0.45f, 0.45f, 0.45f};

    /// <summary>
    /// Curve parameter t along the current segment, kept in [0, 1) while drawing.
    /// </summary>
    private float BezierTime;
    /// <summary>
    /// Reaches controlPoints.Length when the path is finished.
    /// </summary>
    private int mCurrentIndex;

    private Sprite mSprite;
    private Sprite mGlowEffect;

    private bool mHasBeenStarted = false;
    private bool mHasReachedEnd = false;

    private ParticleEmitter mFairyDust;

    private readonly float GLOW_EFFECT_TIME = 3.5f;
    private Timer mTimer = new Timer();

    private void Start()
    {
        mSprite = SpriteSet.InstanciateSprite("Beetle_Timer");
        mSprite.hidden = true;
        mSprite.SetDrawLayer(0);
        mSprite.SetZ(-650);
        mSprite.client.transform.parent = gameObject.transform;
        // Keeps the beetle far off-screen until Update first places it on the path.
        mSprite.client.transform.localPosition = new Vector3(2000, 2000, 0);

        mGlowEffect = SpriteSet.InstanciateAnimatedSprite("special_building_effects");
        mGlowEffect.hidden = true;
        mGlowEffect.SetDrawLayer(0);
        mGlowEffect.SetZ(-649);
        mGlowEffect.client.transform.parent = gameObject.transform;
        mGlowEffect.client.transform.localPosition = new Vector3(-50, 0, -649);
        
        mFairyDust = GameObject.Find("FairyDust").GetComponent<ParticleEmitter>();        
        // As a child of the beetle, the dust trail moves with it without any per-frame code.
        mFairyDust.gameObject.transform.parent = mSprite.client.transform;
        mFairyDust.gameObject.transform.localPosition = new Vector3(-16, 0, 1);
    }

    private void Update()
    {
        if (mHasBeenStarted)
        {
            mTimer.Update();
            // The timer runs independently of path progress, so at 3.5 s the glow fires while the
            // beetle is still in segment 7 of the roughly 6.9 s path.
            if (mTimer.getTime() >= GLOW_EFFECT_TIME)
            {
                mGlowEffect.hidden = false;
                mGlowEffect.PlayAnim("construction_finished", false);
                mGlowEffect.SetAnimCompleteDelegate(GlowAnimCompleted);
                mTimer.resetTime();
                mTimer.stopTime();
                AudioManager.PlaySFX("24_Constuction_completed");
            }

            if (!mHasReachedEnd)
            {
                BezierTime += Time.deltaTime / segmentSpeed[mCurrentIndex];
                
                // On the frame t passes 1 the sprite is not moved, and any overshoot is dropped;
                // the next segment starts at t = 0 with its own speed.
                if (BezierTime >= 1.0f)
                {
                    BezierTime = 0.0f;
                    ++mCurrentIndex;
                    // Without this flag the next frame would index past the end of both arrays.
                    if (mCurrentIndex >= controlPoints.Length)
                    {
                        mHasReachedEnd = true;
                    }
                } 
                else
                {
                    Vector3 position;

                    // Quadratic Bezier (1-t)²P0 + 2t(1-t)P1 + t²P2; for segment 0 at t = 0.5, x =
                    // 0.25·178 + 0.5·(-650) + 0.25·(-650) = -443.
                    position.x = (1 - BezierTime) * (1 - BezierTime) * controlPoints[mCurrentIndex].StartPoint.x +
                                 2.0f * BezierTime * (1 - BezierTime) * controlPoints[mCurrentIndex].ControlPoint.x +
                                 BezierTime * BezierTime * controlPoints[mCurrentIndex].EndPoint.x;
                    position.y = (1 - BezierTime) * (1 - BezierTime) * controlPoints[mCurrentIndex].StartPoint.y +
                                 2.0f * BezierTime * (1 - BezierTime) * controlPoints[mCurrentIndex].ControlPoint.y +
                                 BezierTime * BezierTime * controlPoints[mCurrentIndex].EndPoint.y;
                    // Same depth as the SetZ value given to the beetle in Start.
                    position.z = -650;

                    mSprite.client.transform.localPosition = position;
                    mSprite.Transform();
                }
            }            
        }
    }

    public void GlowAnimCompleted()
    {
        mGlowEffect.hidden = true;
    }

    public void StartAnimation()
    {
        // BezierTime is not cleared here, so a restart keeps whatever fraction of a segment was
        // left.
        mCurrentIndex = 0;
        mHasBeenStarted = true;
        mHasReachedEnd = false;

        mSprite.hidden = false;

        mFairyDust.enabled = true;
        mFairyDust.emit = true;
        mTimer.resetTime();
        mTimer.startTime();
    }

    public void SetCenterPosition(Vector2 pos)
    {
        // The y axis is flipped, so callers pass positions whose y grows downward.
        pos.y = -pos.y;
        gameObject.transform.position = pos;
    }

    public void SetGlowSize(Vector2 size)
    {
        Vector2 newSize = new Vector2();
        // Each side is capped at 150 and divided by the glow's native size; a 300×60 request on a
        // 100×100 glow gives scale (1.5, 0.6).
        newSize.x = Mathf.Min(size.x, 150f) / mGlowEffect.width;
        newSize.y = Mathf.Min(size.y, 150f) / mGlowEffect.height;

        mGlowEffect.client.transform.localScale = newSize;
    }

    public void StopFairyDustEmission()
    {
        if (mFairyDust.emit)
        {
            mFairyDust.emit = false;
        }
    }

	public void SetBeetleAlpha(float percent)
	{
		// RGB is fixed at black, and percent goes straight into alpha, so it is expected in the 0
		// to 1 range.
		mSprite.SetColor(new Color(0,0,0,percent));
	}
	
	public void HideSprite()
	{
		mSprite.hidden = true;
	}
}
