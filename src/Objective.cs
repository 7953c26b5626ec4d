/*
 * Tracks a mission objective made of minimum resource, worker and building counts, checks them
 * every frame against ResourceManager and BuildingManager, and drives an on-screen label with how
 * many more of the first required building are needed. The requirement properties must be set
 * first, then textMesh, then Init to cache the first required building type and count, and then
 * Update is called each frame. Once all requirements hold, a timer runs, and the objective is
 * marked completed only after COMPLETION_DELAY has passed and no trail is still in flight.
 * ShowFeedback and the EndTrail callback share mPendingFeedback and mRemainingCount, so the shown
 * number drops only when a trail lands.
 */
using System;
using UnityEngine;

public class Objective
{
    /// <summary>
    /// Compared against mCompletedTimer.getTime() to hold off marking completion after the
    /// requirements are first met.
    /// </summary>
    private const float COMPLETION_DELAY = 1.3f;


	/// <summary>
	/// Every requirement starts at zero, which GetFirstRequiredValue and
	/// GetFirstRequiredBuildingType skip and which the &gt;= checks in Update pass for any
	/// non-negative count.
	/// </summary>
	public Objective()
	{
        mDescription = string.Empty;

        mRequiredGold = 0;
        mRequiredStone = 0;
        mRequiredJoy = 0;

        mRequiredBuilder = 0;
        mRequiredPriest = 0;

        mRequiredHouseLevel1_0 = 0;
        mRequiredHouseLevel1_1 = 0; 
        mRequiredHouseLevel1_2 = 0;
        mRequiredHouseLevel1_3 = 0;

        mRequiredHouseLevel2_0 = 0;
        mRequiredHouseLevel2_1 = 0; 
        mRequiredHouseLevel2_2 = 0;
        mRequiredHouseLevel2_3 = 0;

        mRequiredHouseLevel3_0 = 0;
        mRequiredHouseLevel3_1 = 0; 
        mRequiredHouseLevel3_2 = 0;
        mRequiredHouseLevel3_3 = 0;

        mRequiredSpecialBuilding = 0;

        mRequiredQuarry = 0;
        mRequiredMarket = 0;
        mRequiredTemple = 0;
        mRequiredPort = 0;
        mRequiredFountain = 0;
        mRequiredIncense_Offering = 0;
        mRequiredObelisk = 0;
        mRequiredRa_Eye = 0;
        mRequiredStatue = 0;
        mRequiredTree = 0;

        // Set as soon as requirements hold, before the delay ends, and cleared only when a
        // completed objective loses a requirement.
        ObjectiveCompletionStartedOrCompleted = false;
	}


    // Public Properties - Building
    public bool ObjectiveCompletionStartedOrCompleted { get; private set; }

    /// <summary>
    /// Write-only; the stored mesh is read by CreateRemainingCountLabel, UpdateRemainingCount and
    /// the completion trail, so it must be assigned before the first Update.
    /// </summary>
    public TextMesh textMesh
    {
        set
        {
            BuildingManager.Instance().Update(); // Make sure the other systems and/or TextMeshes can be instaciated

            mObjectiveTextMesh = value;
        }
    }
   
   
    /// <summary>
    /// Must run after the requirement properties are set; called earlier, it caches Invalid_id and
    /// 0 from the zeroed fields.
    /// </summary>
    public void Init()
    {
        mRequiredType = GetFirstRequiredBuildingType();
        mRequiredCount = GetFirstRequiredValue();
    }
    
    
    // Public Properties - Mission
    public string Description
    {
        get { return mDescription; }
        set { mDescription = value; }
    }
    
    public int RequiredBuilder
    {
        get { return mRequiredBuilder; }
        set { mRequiredBuilder = value; }
    }
    
    public int RequiredGold
    {
        get { return mRequiredGold; }
        set { mRequiredGold = value; }
    }
    
    public int RequiredHouseLevel1_0
    {
        get { return mRequiredHouseLevel1_0; }
        set { mRequiredHouseLevel1_0 = value; }
    }
    
    public int RequiredHouseLevel1_1
    {
        get { return mRequiredHouseLevel1_1; }
        set { mRequiredHouseLevel1_1 = value; }
    }
    
    public int RequiredHouseLevel1_2
    {
        get { return mRequiredHouseLevel1_2; }
        set { mRequiredHouseLevel1_2 = value; }
    }
    
    public int RequiredHouseLevel1_3
    {
        get { return mRequiredHouseLevel1_3; }
        set { mRequiredHouseLevel1_3 = value; }
    }

    public int RequiredHouseLevel2_0
    {
        get { return mRequiredHouseLevel2_0; }
        set { mRequiredHouseLevel2_0 = value; }
    }
    
    public int RequiredHouseLevel2_1
    {
        get { return mRequiredHouseLevel2_1; }
        set { mRequiredHouseLevel2_1 = value; }
    }
    
    public int RequiredHouseLevel2_2
    {
        get { return mRequiredHouseLevel2_2; }
        set { mRequiredHouseLevel2_2 = value; }
    }
    
    public int RequiredHouseLevel2_3
    {
        get { return mRequiredHouseLevel2_3; }
        set { mRequiredHouseLevel2_3 = value; }
    }
    
    public int RequiredHouseLevel3_0
    {
        get { return mRequiredHouseLevel3_0; }
        set { mRequiredHouseLevel3_0 = value; }
    }

    public int RequiredHouseLevel3_1
    {
        get { return mRequiredHouseLevel3_1; }
        set { mRequiredHouseLevel3_1 = value; }
    }
    
    public int RequiredHouseLevel3_2
    {
        get { return mRequiredHouseLevel3_2; }
        set { mRequiredHouseLevel3_2 = value; }
    }
    
    public int RequiredHouseLevel3_3
    {
        get { return mRequiredHouseLevel3_3; }
        set { mRequiredHouseLevel3_3 = value; }
    }
    
    public int RequiredJoy
    {
        get { return mRequiredJoy; }
        set { mRequiredJoy = value; }
    }
    
    public int RequiredMarket
    {
        get { return mRequiredMarket; }
        set { mRequiredMarket = value; }
    }
        
    public int RequiredPort
    {
        get { return mRequiredPort; }
        set { mRequiredPort = value; }
    }
    
    public int RequiredPriest
    {
        get { return mRequiredPriest; }
        set { mRequiredPriest = value; }
    }
    
    public int RequiredSpecialBuilding
    {
        get { return mRequiredSpecialBuilding; }
        set { mRequiredSpecialBuilding = value; }
    }
    
    public int RequiredQuarry
    {
        get { return mRequiredQuarry; }
        set { mRequiredQuarry = value; }
    }
    
    public int RequiredStone
    {
        get { return mRequiredStone; }
        set { mRequiredStone = value; }
    }
    
    public int RequiredTemple
    {
        get { return mRequiredTemple; }
        set { mRequiredTemple = value; }
    }    
    
    public int RequiredFountain
    {
        get { return mRequiredFountain; }
        set { mRequiredFountain = value; }
    }
    
    public int RequiredIncense_Offering
    {
        get { return mRequiredIncense_Offering; }
        set { mRequiredIncense_Offering = value; }
    }
    
    
    public int RequiredObelisk
    {
        get { return mRequiredObelisk; }
        set { mRequiredObelisk = value; }
    }
    public int RequiredRa_Eye
    {
        get { return mRequiredRa_Eye; }
        set { mRequiredRa_Eye = value; }
    }
    
    public int RequiredStatue
    {
        get { return mRequiredStatue; }
        set { mRequiredStatue = value; }
    }
    
    public int RequiredTree
    {
        get { return mRequiredTree; }
        set { mRequiredTree = value; }
    }

    /// <summary>
    /// The priority order must stay aligned with GetFirstRequiredBuildingType for building fields.
    /// Resource and worker fields come first here but have no building type there. They, like port
    /// and special buildings, are therefore returned only when no building type is required.
    /// </summary>
    public int GetFirstRequiredValue()
    {
        // Computed once so that every guarded branch below sees the same answer. Example: gold 100
        // and temple 2 give Temple, so gold is skipped and 2 is returned from the temple branch.
        bool noBuildingType = GetFirstRequiredBuildingType() == BuildingTypeID.Invalid_id;
        if (mRequiredGold != 0 && noBuildingType)
        {
            return mRequiredGold;
        }
        
        if (mRequiredStone != 0 && noBuildingType)
        {
            return mRequiredStone;
        }
        
        if (mRequiredJoy != 0 && noBuildingType)
        {
            return mRequiredJoy;
        }
        
        if (mRequiredBuilder != 0 && noBuildingType)
        {
            return mRequiredBuilder;
        }
        
        if (mRequiredPriest != 0 && noBuildingType)
        {
            return mRequiredPriest;
        }

        // 1_0
        if (mRequiredHouseLevel1_0 != 0)
        {
            return mRequiredHouseLevel1_0;
        }
        
        if (mRequiredHouseLevel1_1 != 0)
        {
            return mRequiredHouseLevel1_1;
        }
        
        if (mRequiredHouseLevel1_2 != 0)
        {
            return mRequiredHouseLevel1_2;
        }
        
        if (mRequiredHouseLevel1_3 != 0)
        {
            return mRequiredHouseLevel1_3;
        }

        // 2_0
        if (mRequiredHouseLevel2_0 != 0)
        {
            return mRequiredHouseLevel2_0;
        }
        
        if (mRequiredHouseLevel2_1 != 0)
        {
            return mRequiredHouseLevel2_1;
        }
        
        if (mRequiredHouseLevel2_2 != 0)
        {
            return mRequiredHouseLevel2_2;
        }
        
        if (mRequiredHouseLevel2_3 != 0)
        {
            return mRequiredHouseLevel2_3;
        }

        // 3_0
        if (mRequiredHouseLevel3_0 != 0)
        {
            return mRequiredHouseLevel3_0;
        }
        
        if (mRequiredHouseLevel3_1 != 0)
        {
            return mRequiredHouseLevel3_1;
        }
        
        if (mRequiredHouseLevel3_2 != 0)
        {
            return mRequiredHouseLevel3_2;
        }
        
        if (mRequiredHouseLevel3_3 != 0)
        {
            return mRequiredHouseLevel3_3;
        }
        
        // GetFirstRequiredBuildingType has no branch for special buildings or ports, so these two
        // are guarded like the resource fields.
        if (mRequiredSpecialBuilding != 0 && noBuildingType)
        {
            return mRequiredSpecialBuilding;
        }
        
        if (mRequiredQuarry != 0)
        {
            return mRequiredQuarry;
        }
        
        if (mRequiredMarket != 0)
        {
            return mRequiredMarket;
        }
        
        if (mRequiredTemple != 0)
        {
            return mRequiredTemple;
        }
        
        if (mRequiredPort != 0 && noBuildingType)
        {
            return mRequiredPort;
        }
        
        if (mRequiredFountain != 0)
        {
            return mRequiredFountain;
        }
        
        if (mRequiredIncense_Offering != 0)
        {
            return mRequiredIncense_Offering;
        }
        
        if (mRequiredObelisk != 0)
        {
            return mRequiredObelisk;
        }
        
        if (mRequiredRa_Eye != 0)
        {
            return mRequiredRa_Eye;
        }
        
        if (mRequiredStatue != 0)
        {
            return mRequiredStatue;
        }
        
        if (mRequiredTree != 0)
        {
            return mRequiredTree;
        }

        // Nothing required at all.
        return 0;
    }


    /// <summary>
    /// Checks the fields in the same order as the unguarded building branches of
    /// GetFirstRequiredValue, so Init caches a matching type and count.
    /// </summary>
    public BuildingTypeID GetFirstRequiredBuildingType()
    {
        if (mRequiredHouseLevel1_0 != 0)
        {
            return BuildingTypeID.House_1_0;
        }
        if (mRequiredHouseLevel1_1 != 0)
        {
            return BuildingTypeID.House_1_1;
        }
        if (mRequiredHouseLevel1_2 != 0)
        {
            return BuildingTypeID.House_1_2;
        }
        if (mRequiredHouseLevel1_3 != 0)
        {
            return BuildingTypeID.House_1_3;
        }
        if (mRequiredHouseLevel2_0 != 0)
        {
            return BuildingTypeID.House_2_0;
        }
        if (mRequiredHouseLevel2_1 != 0)
        {
            return BuildingTypeID.House_2_1;
        }
        if (mRequiredHouseLevel2_2 != 0)
        {
            return BuildingTypeID.House_2_2;
        }
        if (mRequiredHouseLevel2_3 != 0)
        {
            return BuildingTypeID.House_2_3;
        }
        if (mRequiredHouseLevel3_0 != 0)
        {
            return BuildingTypeID.House_3_0;
        }
        if (mRequiredHouseLevel3_1 != 0)
        {
            return BuildingTypeID.House_3_1;
        }
        if (mRequiredHouseLevel3_2 != 0)
        {
            return BuildingTypeID.House_3_2;
        }
        if (mRequiredHouseLevel3_3 != 0)
        {
            return BuildingTypeID.House_3_3;
        }
        if (mRequiredQuarry != 0)
        {
            return BuildingTypeID.Quarry;
        }
        if (mRequiredMarket != 0)
        {
            return BuildingTypeID.Market;
        }
        if (mRequiredTemple != 0)
        {
            return BuildingTypeID.Temple;
        }
        if (mRequiredFountain != 0)
        {
            return BuildingTypeID.Fountain;
        }
        if (mRequiredIncense_Offering != 0)
        {
            return BuildingTypeID.Incense_Offering;
        }
        if (mRequiredObelisk != 0)
        {
            return BuildingTypeID.Obelisk;
        }
        if (mRequiredRa_Eye != 0)
        {
            return BuildingTypeID.Ra_Eye;
        }
        if (mRequiredStatue != 0)
        {
            return BuildingTypeID.Statue;
        }
        if (mRequiredTree != 0)
        {
            return BuildingTypeID.Tree;
        }

        // Returned when only resources, workers, ports or special buildings are required.
        return BuildingTypeID.Invalid_id;
    }


    /// <summary>
    /// Clears the lock flag read by IsLocked; Update does not consult it.
    /// </summary>
    public void UnLock()
    {
        mLocked = false;
    }

    public bool IsLocked()
    {
        return mLocked;
    }

    /// <summary>
    /// True only after the completion delay has run out, and reset to false by Update if a
    /// requirement stops holding.
    /// </summary>
    public bool IsCompleted()
    {
        return mIsCompleted;
    }

    public void Update()
    {
        // Creating the label needs mObjectiveTextMesh, so this first pass waits for the first
        // Update.
        if (mFirstFrame)
        {
            UpdateInitialObjectiveText();
            mFirstFrame = false;
        }

        // Advances the timer every frame whether or not it is running.
        mCompletedTimer.Update();

        // Refreshes the label only outside the completion delay and before completion, so the
        // number stays put while the delay runs.
        if (!mCompletedTimer.IsTimerRunning() && !mIsCompleted)
        {
            UpdateObjectiveText();
        }


        // Every requirement must hold at once. Ports count only Port_Level1, and the special
        // requirement is a total over twelve types. Example: a required special count of 2 is met
        // by one Pyramid_3 plus one Wall_Level3.
        if (ResourceManager.Instance().GetGold() >= mRequiredGold &&
            ResourceManager.Instance().GetStone() >= mRequiredStone &&
            ResourceManager.Instance().GetJoy() >= mRequiredJoy &&
            ResourceManager.Instance().GetBuilders() >= mRequiredBuilder &&
            ResourceManager.Instance().GetPriests() >= mRequiredPriest &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_1_0) >= mRequiredHouseLevel1_0 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_1_1) >= mRequiredHouseLevel1_1 && 
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_1_2) >= mRequiredHouseLevel1_2 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_1_3) >= mRequiredHouseLevel1_3 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_2_0) >= mRequiredHouseLevel2_0 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_2_1) >= mRequiredHouseLevel2_1 && 
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_2_2) >= mRequiredHouseLevel2_2 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_2_3) >= mRequiredHouseLevel2_3 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_3_0) >= mRequiredHouseLevel3_0 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_3_1) >= mRequiredHouseLevel3_1 && 
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_3_2) >= mRequiredHouseLevel3_2 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.House_3_3) >= mRequiredHouseLevel3_3 &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Quarry) >= mRequiredQuarry &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Market) >= mRequiredMarket &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Temple) >= mRequiredTemple &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Port_Level1) >= mRequiredPort &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Fountain) >= mRequiredFountain &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Incense_Offering) >= mRequiredIncense_Offering &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Obelisk) >= mRequiredObelisk &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Ra_Eye) >= mRequiredRa_Eye &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Statue) >= mRequiredStatue &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Tree) >= mRequiredTree &&
            BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Pyramid_3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Sphynx_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Karnak_Temple_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Statue_Level2)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Port_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Totem_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Aquatic_Temple_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Mine_Level2)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Lighthouse_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Hatchepsout_Temple3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Wall_Level3)
            + BuildingManager.Instance().GetBuildingCount(BuildingTypeID.Final_Pyramid6)
            >= mRequiredSpecialBuilding)
        {
            // Completed objectives skip this, so the timer is not started again after completion.
            if (!mIsCompleted)
            {
                ObjectiveCompletionStartedOrCompleted = true;
                mCompletedTimer.startTime();
            }
        }
        else
        {
            // Losing any requirement undoes completion and stops and resets the timer, so the full
            // delay must pass again next time.
            if (mIsCompleted)
            {
                ObjectiveCompletionStartedOrCompleted = false;
            }
            mIsCompleted = false;
            mCompletedTimer.resetTime();
            mCompletedTimer.stopTime();
        }

        // A trail still flying during the delay suppresses the completion trail below.
        if(mCompletedTimer.IsTimerRunning() && mPendingFeedback != 0)
        {
            mDontDisplaycompletionFeedback = true;
        }
        // Both the delay and all pending trails must finish, so completion waits for the last
        // count trail to land.
        if (mCompletedTimer.IsTimerRunning() && mCompletedTimer.getTime() > COMPLETION_DELAY && mPendingFeedback == 0) // let enough time to the player to see the number change
        {
            if (mDontDisplaycompletionFeedback == false)
            {
                // Despite its name this is the objective text position; the trail runs from there
                // to just past the text's right edge.
                Vector3 halfSize = mObjectiveTextMesh.transform.position; 
                TrailEffect trail = new TrailEffect();
                trail.Init(50, -650, new Vector2(halfSize.x, -halfSize.y +7f), new Vector2(halfSize.x + mObjectiveTextMesh.renderer.bounds.size.x + 5f, -halfSize.y + 2f), TrailEffect.Type.Default);
            }
            AudioManager.PlaySFX("23_Task_update");
            // Stops the timer so later frames neither restart the delay nor replay the sound.
            mIsCompleted = true;
            mCompletedTimer.resetTime();
            mCompletedTimer.stopTime();
        }
    }

    /// <summary>
    /// Example: required 5 with 2 built gives remaining 3, shown as the localized count; with 0
    /// built remaining equals 5 and UpdateRemainingCount shows a blank.
    /// </summary>
    private void UpdateInitialObjectiveText()
    {
        CreateRemainingCountLabel();
        // With Init not called, mRequiredType is still its default value and mRequiredCount is 0.
        int remaining = mRequiredCount - BuildingManager.Instance().GetBuildingCount(mRequiredType);
        mRemainingCount = remaining;
        UpdateRemainingCount(remaining);
    }

    /// <summary>
    /// Compares the live remaining count with the shown count plus trails still flying, so each
    /// newly counted building launches exactly one trail.
    /// </summary>
    private void UpdateObjectiveText()
    {
        int remaining = mRequiredCount - BuildingManager.Instance().GetBuildingCount(mRequiredType);
        // Remaining went up, for example a building was lost, so the label jumps at once. Example:
        // shown 3, pending 1, live 5: 5 > 4, so the label shows 5 - 1 = 4.
        if(remaining > (mRemainingCount + mPendingFeedback))
        {
            mRemainingCount = remaining - mPendingFeedback;
            UpdateRemainingCount(mRemainingCount);
        } 
        else if (remaining != mRemainingCount && mRequiredCount != remaining)// Objective has updated
        {
            // At zero, feedback is launched only while the completion timer is idle, since the
            // requirement check later in the same Update may start it.
            if (remaining == 0) //last part of the objective have been updated
            {
                if (!mCompletedTimer.IsTimerRunning())
                {
                    ShowFeedback();
                }
            }
            else
            {
                // Example: shown 3, pending 0, live 2: 2 < 3 launches a trail and pending becomes
                // 1; next frame 2 + 1 < 3 fails, so no second trail for the same building.
                if( remaining + mPendingFeedback < mRemainingCount)
                {
                    ShowFeedback();
                }
            }
        }
    }

    /// <summary>
    /// Flies a trail from the newest building of the required type to the label and counts it as
    /// pending; with no such building nothing happens and no count changes.
    /// </summary>
    private void ShowFeedback()
    {
        Building building = BuildingManager.Instance().GetLastBuildingByType(mRequiredType);
        if (building != null)
        {
            Vector3 halfSize = mRemainingTextMesh.transform.position; // position is at text center.
            TrailEffect trail = new TrailEffect();
            // EndTrail runs when the trail ends, which is what lowers the shown count.
            trail.endTrailDelegate = EndTrail;
            trail.Init(400, -650, building.GetCenterPosition(), new Vector2(halfSize.x, -halfSize.y), TrailEffect.Type.Objective);
            mPendingFeedback++;
        }
    }

    /// <summary>
    /// Detaches itself, releases one pending trail, and lowers the shown count by one. Example:
    /// shown 3, pending 1 becomes shown 2, pending 0.
    /// </summary>
    private void EndTrail(TrailEffect trail)
    {
        trail.endTrailDelegate = null;
        mPendingFeedback--;
        UpdateRemainingCount(--mRemainingCount);
    }


    /// <summary>
    /// Builds the label from the OBJ_MORE_NEEDED locale entry with the TextLithosBlack font, blank
    /// at first.
    /// </summary>
    private void CreateRemainingCountLabel()
    {
        GameObject remainingTextMeshGameObject = LocalizationManager.GetInstance().CreateTextMeshFromLocale("OBJ_MORE_NEEDED", "TextLithosBlack");
        mRemainingTextMesh = remainingTextMeshGameObject.GetComponent<TextMesh>();
        mRemainingTextMesh.text = " ";
        // Places the label 5 units right of the objective text's right edge, moved down by the
        // difference between the two half-heights.
        mRemainingTextMesh.transform.position = mObjectiveTextMesh.transform.position +
                                                 new Vector3(mObjectiveTextMesh.renderer.bounds.size.x + 5,
                                                 -(mObjectiveTextMesh.renderer.bounds.extents.y -
                                                 mRemainingTextMesh.renderer.bounds.extents.y));
    }


    /// <summary>
    /// Counts of zero or less hide the label rather than show a number.
    /// </summary>
    private void UpdateRemainingCount(int remainingCount)
    {
        if (remainingCount <= 0)
        {
            mRemainingTextMesh.renderer.enabled = false;
            return;
        }

        mRemainingTextMesh.renderer.enabled = true;

        // The localized text carries a %% placeholder that is replaced with the count.
        string objTxt = LocalizationManager.GetInstance().GetLocalizedText("OBJ_MORE_NEEDED").str;

        // A count equal to the full requirement means no progress yet, so a blank is shown instead
        // of the number.
        if (remainingCount != mRequiredCount)
            mRemainingTextMesh.text = objTxt.Replace("%%", remainingCount.ToString());
        else
            mRemainingTextMesh.text = " ";

        // Repositioned on every refresh because the offset depends on bounds of both text meshes.
        mRemainingTextMesh.transform.position = mObjectiveTextMesh.transform.position +
                                                   new Vector3(mObjectiveTextMesh.renderer.bounds.size.x + 5,
                                                   -(mObjectiveTextMesh.renderer.bounds.extents.y -
                                                   mRemainingTextMesh.renderer.bounds.extents.y));
    }


    // Private Members
    private bool            mIsCompleted;
    /// <summary>
    /// Starts false by default and is only ever cleared by UnLock.
    /// </summary>
    private bool            mLocked;
    private string          mDescription;
    private TextMesh        mObjectiveTextMesh;
    private TextMesh        mRemainingTextMesh;
    /// <summary>
    /// First required building type, cached by Init; the label counts only this type.
    /// </summary>
    private BuildingTypeID  mRequiredType;
    /// <summary>
    /// Count trails launched by ShowFeedback that have not yet reached EndTrail.
    /// </summary>
    private int             mPendingFeedback;

    /// <summary>
    /// Count currently shown on the label; it can lag the live remaining count while trails fly.
    /// </summary>
    private int             mRemainingCount;
    /// <summary>
    /// First required value from GetFirstRequiredValue, cached by Init; it may belong to a resource
    /// when no building type is required.
    /// </summary>
    private int             mRequiredCount;

    /// <summary>
    /// Makes the first Update create the label and set the first count.
    /// </summary>
    private bool            mFirstFrame = true;
    /// <summary>
    /// Set when a trail is in flight during the completion delay; it suppresses the completion
    /// trail.
    /// </summary>
    private bool            mDontDisplaycompletionFeedback;
    /// <summary>
    /// Runs from when all requirements hold until completion or until a requirement is lost.
    /// </summary>
    private Timer           mCompletedTimer = new Timer(); 

    private int mRequiredGold;
    private int mRequiredStone;
    private int mRequiredJoy;
    
    private int mRequiredBuilder;
    private int mRequiredPriest;
    
    private int mRequiredHouseLevel1_0;
    private int mRequiredHouseLevel1_1;
    private int mRequiredHouseLevel1_2;
    private int mRequiredHouseLevel1_3;

    private int mRequiredHouseLevel2_0;
    private int mRequiredHouseLevel2_1; 
    private int mRequiredHouseLevel2_2;
    private int mRequiredHouseLevel2_3;

    private int mRequiredHouseLevel3_0;
    private int mRequiredHouseLevel3_1; 
    private int mRequiredHouseLevel3_2;
    private int mRequiredHouseLevel3_3;
    
    /// <summary>
    /// Compared against the summed count of twelve special building types rather than one type.
    /// </summary>
    private int mRequiredSpecialBuilding;
    
    private int mRequiredQuarry;
    private int mRequiredMarket;
    private int mRequiredTemple;
    /// <summary>
    /// Checked only against Port_Level1 buildings.
    /// </summary>
    private int mRequiredPort;
    private int mRequiredFountain;
    private int mRequiredIncense_Offering;
    private int mRequiredObelisk;
    private int mRequiredRa_Eye;
    private int mRequiredStatue;
    private int mRequiredTree;
}
