/*
 * Relays calls to the CinematicLoader given to RegisterOwner; every event method uses mOwner, so
 * RegisterOwner must run before any event arrives.
 */
using UnityEngine;

public class CutsceneEventReceiver : MonoBehaviour
{
    private CinematicLoader mOwner;

    public void RegisterOwner(CinematicLoader Owner)
    {
        mOwner = Owner;
    }

    public void CutsceneEvent(string text)
    {
        mOwner.CutsceneEvent(text);
    }

    public void ShowCharacter(string name)
    {
        // Names are trimmed of surrounding whitespace before the loader sees them, as in
        // HideCharacter.
        mOwner.ShowCharacter(name.Trim());
    }

    public void HideCharacter(string name)
    {
        mOwner.HideCharacter(name.Trim());
    }

    public void FadeIn(float time)
    {
        // FadeIn and FadeOut share FadeEvent, differing only in the true or false flag.
        mOwner.FadeEvent(true, time);
    }

    public void FadeOut(float time)
    {
        mOwner.FadeEvent(false, time);
    }

    public void CinematicEndEvent()
    {
        mOwner.CinematicEndEvent();
    }

    public void MuteEvent()
    {
        mOwner.MuteEvent();
    }

    public void CameraCutEvent()
    {
        mOwner.CameraCutEvent();
    }
}
