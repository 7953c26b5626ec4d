/*
 * Shows a LOADING label and the activity view, then either starts the first unlocked cinematic not
 * yet played or loads the next scene. That scene is MetaGoal when the last level's gold was just
 * unlocked and WorldMap otherwise. The activity view is hidden again when this object is disabled.
 */
using System;
using UnityEngine;

public class EpisodeInitState : MonoBehaviour
{
    private static Boolean PlayNonPlayedUnlockedAnimation()
    {
        // Cinematics are considered only in the full version with cinematics enabled; in any other
        // case the method returns false at once.
        if ((AppVersionFlag.IsFull) && (!ConfigSwitcher.IsCinematicDisabled))
        {
            int cinematicChecked = 1;
            // Scans numbers 1 through HighestCinematicPlayable in order and plays the lowest
            // unplayed one. If the highest value is below 1, the loop body never runs.
            while (cinematicChecked <= ProgressManager.CurrentProgress.HighestCinematicPlayable)
            {
                if (!ProgressManager.CurrentProgress.IsCinematicPlayed(cinematicChecked))
                {
                    LoadLevelHelper.PlayCinematic(cinematicChecked);
                    return true;
                }
                cinematicChecked++;
            }
        }
        return false;
    }

    public void Awake()
    {
        GameObject loadingText = LocalizationManager.GetInstance().CreateTextMeshFromLocale("LOADING", "TextLithosBlack");
        loadingText.renderer.material.color = GUIConstant.RED_CONTINUE;
        loadingText.name = "LOADING";
        loadingText.transform.position = new Vector3(500, -475, 0);
        loadingText.layer = 11;
    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void Start()
    {
        EtceteraBinding.showActivityView();
        // A cinematic was started, so both the unlock update and the level load below are skipped.
        if (PlayNonPlayedUnlockedAnimation())
            return;

        WorldMapPageHandler.Instance().UpdateCinematicUnlockValue();

        if(ProgressManager.CurrentProgress.LastLevelGoldJustUnlocked)
        {
            LoadLevelHelper.LoadLevel("MetaGoal");
        }
        else
        {
            Application.LoadLevel("WorldMap");
        }

    }

	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnDisable()
    {
        EtceteraBinding.hideActivityView();
    }
}
