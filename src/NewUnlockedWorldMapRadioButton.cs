/*
 * Pop-in effect for a newly unlocked world map button. Start shrinks the down sprite, the normal
 * sprite and the object itself to zero. It gives each a bouncing one-second scale tween back to
 * full size after a one-second delay, and plays the unlock sound after the same delay. TweenIsDone
 * turns true when a tween completes, and LevelRadioButton polls it to start its pulse.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(RadioButton))]
public class NewUnlockedWorldMapRadioButton : MonoBehaviour 
{
    const float delay = 1.0f;
    public bool TweenIsDone = false;

    RadioButton button;

    void OnTweenFinished() 
    {
        TweenIsDone = true;
    }

    void AddTween(Transform transform)
    {
        // Scaled to zero first, so the target stays invisible during the delay.
        transform.localScale = new Vector3(0, 0, 0);
        UnityTween tween = transform.gameObject.AddComponent<UnityTween>();
        tween.scales = new TweenScaleObject[1];
        TweenScaleObject scaleObject = new TweenScaleObject();
        scaleObject.delay = delay;
        scaleObject.ease = Ease.EaseOutBounce;
        scaleObject.totalTime = delay;
        scaleObject.tweenValue.x = 1.0f;
        scaleObject.tweenValue.y = 1.0f;
        scaleObject.tweenValue.z = 0;    
        scaleObject.SetTweenCompleteDelegate(OnTweenFinished);
        tween.scales[0] = scaleObject;
        tween.loopArray = false;
        tween.Start();
    }

    static IEnumerator playDelayedSound()
    {
        yield return new WaitForSeconds(delay);
        AudioManager.PlaySFX("71_World_map_unlock_level");
    }

    void Start () 
    {
        button = GetComponent<RadioButton>();

        StartCoroutine(playDelayedSound());

        AddTween(button.DownButtonSprite.clientTransform);
        AddTween(button.NormalButtonSprite.clientTransform);
        AddTween(transform);
    }

    void Update () 
    {
        button.UpdateTransform();
    }
}
