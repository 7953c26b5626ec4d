/*
 * Builds and lays out a tooltip popup that lists resource costs and productions as icon-and-number
 * pairs under a localized title. Init must run first: it sizes the per-item arrays, creates every
 * sprite and text mesh hidden, and subscribes to scenario events. Callers fill items with
 * SetValue, place the popup with SetPosition and toggle it with ShowPopup, which reveals items and
 * re-runs the layout in UpdateItemPosition. Each frame, Update turns cost numbers red when they
 * cannot be afforded and moves worker entries to the camel or elephant slot for the current spruce
 * type.
 */
using UnityEngine;

public class ResourcePopup : MonoBehaviour {

    private Vector2 mScreenPosition = Vector2.zero;
    private bool mIsVisible;
    private Sprite mBackgroundSprite;
    private Sprite mSeparatorSprite;
    private Sprite mPlusSprite;
    private Sprite mMinusSprite;
    private Sprite mArrowSprite;

    /// <summary>
    /// The per-item arrays below are parallel, indexed by (int)ResourceItem and sized to
    /// ResourceItemCount by InitArray. mIsResourceDisplayed marks which items take a slot in the
    /// layout, and mResourceValue holds the last number set for each item.
    /// </summary>
    private Sprite[] mResourceSprite;
    private TextMesh[] mResourceText;
    private bool[] mIsResourceDisplayed;
    private int[] mResourceValue;
    private TextMesh mTitleText;

    /// <summary>
    /// Order matters: UpdateItemPosition walks items by value, putting costs on the first row and
    /// starting a second row at the first displayed production or spruce item. ResourceItemCount
    /// must stay last, since it sizes every array and bounds every loop.
    /// </summary>
    public enum ResourceItem
    {
        StoneCost,
        GoldCost,
        WorkerCost,
        CamelCost,
        ElephantCost,
        PriestCost,
        GoldProduction, //6
        StoneProduction, //7
        JoyProduction, //8
        WorkerProduction, //9
        CamelProduction, //10
        ElephantProduction, //11
        PriestProduction, //12
        CamelSpruce, //13
        ElephantSpruce, //14
        ResourceItemCount
    };

    public void Init()
    {
        // Must come before the sprite and text assignments, which index into these arrays.
        InitArray();

        mBackgroundSprite = SpriteSet.InstanciateSprite("popup_background");
        mBackgroundSprite.SetDrawLayer(3);
        mSeparatorSprite = SpriteSet.InstanciateSprite("popup_separator");
        mSeparatorSprite.SetDrawLayer(6);
        
        mPlusSprite = SpriteSet.InstanciateSprite("resource_plus");
        mPlusSprite.SetDrawLayer(5);
        mMinusSprite = SpriteSet.InstanciateSprite("resource_minus");
        mMinusSprite.SetDrawLayer(5);
        mArrowSprite = SpriteSet.InstanciateSprite("resource_spruce_arrow");
        mArrowSprite.SetDrawLayer(5);
        
        mResourceSprite[(int)ResourceItem.WorkerCost] = SpriteSet.InstanciateSprite("resource_worker");
        mResourceSprite[(int)ResourceItem.CamelCost] = SpriteSet.InstanciateSprite("resource_camel");
        mResourceSprite[(int)ResourceItem.ElephantCost] = SpriteSet.InstanciateSprite("resource_elephant");
        mResourceSprite[(int)ResourceItem.PriestCost] = SpriteSet.InstanciateSprite("resource_priest");
        mResourceSprite[(int)ResourceItem.StoneCost] = SpriteSet.InstanciateSprite("resource_stone");
        mResourceSprite[(int)ResourceItem.GoldCost] = SpriteSet.InstanciateSprite("resource_gold");
        mResourceSprite[(int)ResourceItem.GoldProduction] = SpriteSet.InstanciateSprite("resource_gold");
        mResourceSprite[(int)ResourceItem.StoneProduction] = SpriteSet.InstanciateSprite("resource_stone");
        mResourceSprite[(int)ResourceItem.JoyProduction] = SpriteSet.InstanciateSprite("resource_joy");
        mResourceSprite[(int)ResourceItem.WorkerProduction] = SpriteSet.InstanciateSprite("resource_worker");
        mResourceSprite[(int)ResourceItem.CamelProduction] = SpriteSet.InstanciateSprite("resource_camel");
        mResourceSprite[(int)ResourceItem.ElephantProduction] = SpriteSet.InstanciateSprite("resource_elephant");
        mResourceSprite[(int)ResourceItem.PriestProduction] = SpriteSet.InstanciateSprite("resource_priest");
        mResourceSprite[(int)ResourceItem.CamelSpruce] = SpriteSet.InstanciateSprite("resource_camel");
        mResourceSprite[(int)ResourceItem.ElephantSpruce] = SpriteSet.InstanciateSprite("resource_elephant");

        // Every slot was filled above, so none is null here; an enum value added without a sprite
        // would make this loop throw. Items start hidden and only ShowPopup reveals them.
        foreach(Sprite s in mResourceSprite)
        {
            s.SetDrawLayer(4);
            s.hidden = true;
        }

        // One text mesh per item, each at 0.28 scale. As with the sprites, every index below
        // ResourceItemCount needs one, because UpdateColor and ShowPopup touch all of them.
        GameObject textMeshPrefab3 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.CamelCost] = textMeshPrefab3.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.CamelCost].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh4 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.ElephantCost] = textMesh4.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.ElephantCost].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh5 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.WorkerCost] = textMesh5.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.WorkerCost].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh6 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.PriestCost] = textMesh6.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.PriestCost].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh7 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.StoneCost] = textMesh7.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.StoneCost].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh8 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.GoldCost] = textMesh8.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.GoldCost].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh9 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.GoldProduction] = textMesh9.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.GoldProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh10 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.StoneProduction] = textMesh10.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.StoneProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh11 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.JoyProduction] = textMesh11.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.JoyProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh12 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.WorkerProduction] = textMesh12.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.WorkerProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh13 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.CamelProduction] = textMesh13.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.CamelProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh14 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.ElephantProduction] = textMesh14.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.ElephantProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh15 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.PriestProduction] = textMesh15.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.PriestProduction].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh16 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.CamelSpruce] = textMesh16.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.CamelSpruce].transform.localScale = new Vector3(0.28f, 0.28f, 1f);
        GameObject textMesh17 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mResourceText[(int)ResourceItem.ElephantSpruce] = textMesh17.GetComponent<TextMesh>();
        mResourceText[(int)ResourceItem.ElephantSpruce].transform.localScale = new Vector3(0.28f, 0.28f, 1f);

        GameObject textMesh18 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mTitleText = textMesh18.GetComponent<TextMesh>();
        // Initial placement: an x of 2048 fails the right-edge check, so SetPosition clamps it to
        // 694 or 726, while y stays at 2048.
        SetPosition(new Vector2(2048f, 2048f));

        // mIsVisible starts false, so it is set first to make ShowPopup(false) hide the new sprites
        // and texts.
        mIsVisible = true;
        ShowPopup(false);
        // From here on, scenario begin events can point tutorial animations at this popup through
        // OnScenarioEvent.
        ScenarioManager.RegisterBeginEvent(new ScenarioManager.ScenarioEventDelegate(this.OnScenarioEvent));
    }

    /// <summary>
    /// Handles only Misc targets named tooltip, tooltip_minus or tooltip_plus and ignores
    /// everything else. The animation is anchored to the title text or to the minus or plus marker,
    /// with fixed offsets. It expects an object named TutorialAnimation to exist in the scene.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
        ScenarioManager.ScenarioAnimationTarget.Misc scenarioAnimationTarget = scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
        if (scenarioAnimationTarget == null)
        {
            return;
        }
        if (scenarioAnimationTarget.Target == "tooltip")
        {
            TutorialAnimation iTutorialAnimation = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
            // The title text sits at a negated y in world space (see SetPosition), so negating it
            // again gives back the screen-style y that the sprite-based targets use.
            Vector3 v = mTitleText.transform.position;
            v.y = -v.y;
            iTutorialAnimation.DisplayTutorialAnimation(v + new Vector3(-35, 10, 0), scenarioEvent.AnimType);
        }
        else if (scenarioAnimationTarget.Target == "tooltip_minus")
        {
            TutorialAnimation iTutorialAnimation = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
            iTutorialAnimation.DisplayTutorialAnimation(mMinusSprite.GetPosition() + new Vector2(-35, 5), scenarioEvent.AnimType);
        }
        else if (scenarioAnimationTarget.Target == "tooltip_plus")
        {
            TutorialAnimation iTutorialAnimation = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
            iTutorialAnimation.DisplayTutorialAnimation(mPlusSprite.GetPosition() + new Vector2(-35, 17), scenarioEvent.AnimType);
        }
    }

    private void InitArray()
    {
        mResourceSprite = new Sprite[(int)ResourceItem.ResourceItemCount];
        mResourceText = new TextMesh[(int)ResourceItem.ResourceItemCount];
        mIsResourceDisplayed = new bool[(int)ResourceItem.ResourceItemCount];
        mResourceValue = new int[(int)ResourceItem.ResourceItemCount];
    }

    /// <summary>
    /// Clamps x so the 288-wide background plus a 10 margin fits within 1024, or within 992 on
    /// Landscape_iPad. Example: pos.x 800 on iPad gives 800+288+10 = 1098 &gt; 992, so x becomes
    /// 694, and 694+298 = 992 exactly; elsewhere the cap is 726. y is never clamped. Every piece is
    /// then placed at a fixed offset from the clamped point, and the item rows are laid out again.
    /// </summary>
    public void SetPosition(Vector2 pos)
    {
        AutoAdjustingCamera instance = AutoAdjustingCamera.LastInstance;
        if (instance.PlatformCamera == AutoAdjustingCamera.Dimensions.Landscape_iPad)
        {
            if (pos.x + 288 + 10 > 1024 - 32)
                pos.x = 694;
        }
        else
        {
            if (pos.x + 288 + 10 > 1024)
                pos.x = 726;
        }
        mScreenPosition = pos;

        mBackgroundSprite.SetPosition(mScreenPosition);
        mBackgroundSprite.SetZ(-620f);
        mSeparatorSprite.SetPosition(mScreenPosition + new Vector2(11, 60));
        mSeparatorSprite.SetZ(-620f);

        mMinusSprite.SetPosition(mScreenPosition + new Vector2(12, 40));
        mMinusSprite.SetZ(-620f);
        mPlusSprite.SetPosition(mScreenPosition + new Vector2(12, 60));
        mPlusSprite.SetZ(-620f);
        mArrowSprite.SetPosition(mScreenPosition + new Vector2(22, 60));
        mArrowSprite.SetZ(-620f);

        // Text meshes are positioned in world space with y negated, unlike the sprites, which take
        // the screen position directly.
        mTitleText.transform.position = new Vector3(mScreenPosition.x + 15f, -(mScreenPosition.y + 5f), 1f);

        UpdateItemPosition();
    }

    /// <summary>
    /// Lays out displayed items left to right, 121 units apart. Costs take row one. The first
    /// displayed production item moves to row two (35 lower) and restarts the column with the plus
    /// marker; if no production is shown, the first spruce item does this with the arrow marker.
    /// Example: StoneCost, GoldCost and GoldProduction displayed give icons at offsets (40,28),
    /// (161,28) and (40,63). Markers for unused rows are hidden, but none is unhidden here.
    /// </summary>
    private void UpdateItemPosition()
    {
        bool hasPlus = false;
        bool hasMinus = false;
        bool hasArrow = false;
        int line2offset = 0;
        int index = 0;
        for (int i = 0; i < (int)ResourceItem.ResourceItemCount; ++i)
        {
            if (mIsResourceDisplayed[i])
            {
                if (i >= (int)ResourceItem.GoldProduction && i <= (int)ResourceItem.PriestProduction && line2offset == 0)
                {
                    line2offset = 35;
                    index = 0;
                    hasPlus = true;
                }
                else if (i >= (int)ResourceItem.CamelSpruce && line2offset == 0)
                {
                    line2offset = 35;
                    index = 0;
                    hasArrow = true;
                }
                // Cost items come before any row switch, so any displayed cost keeps the minus
                // marker.
                if (i >= (int)ResourceItem.StoneCost && i <= (int)ResourceItem.PriestCost && line2offset == 0)
                {
                    hasMinus = true;
                }

                mResourceSprite[i].SetPosition(mScreenPosition + new Vector2(40 + 121 * index, 28 + line2offset));
                mResourceSprite[i].SetZ(-620f);
                // Each text sits 47 units right of its icon and 9 lower, with y negated for world
                // space.
                mResourceText[i].transform.position = new Vector3(mScreenPosition.x + 87 + 121 * index, -(mScreenPosition.y + 37 + line2offset));

                ++index;
            }
        }

        if (hasPlus == false)
            mPlusSprite.hidden = true;
        if (hasMinus == false)
            mMinusSprite.hidden = true;
        if (hasArrow == false)
            mArrowSprite.hidden = true;
    }

    /// <summary>
    /// Returns early when the state does not change, so a repeated ShowPopup(true) neither reveals
    /// newly set items nor lays them out again. The markers are shown along with the background,
    /// then UpdateItemPosition hides the unused ones; reversing these steps would leave unused
    /// markers visible. An item is shown only when the popup is visible and the item is flagged as
    /// displayed.
    /// </summary>
    public void ShowPopup(bool isVisible)
    {
        // Nothing to do;
        if (mIsVisible == isVisible)
            return;

        mIsVisible = isVisible;

        mBackgroundSprite.hidden = !isVisible;
        mSeparatorSprite.hidden = !isVisible;

        mPlusSprite.hidden = !isVisible;
        mMinusSprite.hidden = !isVisible;
        mArrowSprite.hidden = !isVisible;

        mTitleText.renderer.enabled = isVisible;
        UpdateItemPosition();

        for (int i = 0; i < (int)ResourceItem.ResourceItemCount; ++i)
        {
            mResourceSprite[i].hidden = !isVisible || (mIsResourceDisplayed[i] == false);
            mResourceText[i].renderer.enabled = isVisible && mIsResourceDisplayed[i];
        }
        // Only showing reports TooltipAppeared to the scenario system, and this includes each time
        // UpdateIcon re-toggles a visible popup.
        if (isVisible == true)
        { 
            // update tooltip state
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.TooltipAppeared());
        }
    }

    /// <summary>
    /// Stores a number for an item and flags the item for display. Worker cost and worker
    /// production are redirected to the camel or elephant slot when that is the current spruce
    /// type; any other spruce type keeps the worker slot. A negative value is stored and flagged
    /// but leaves the text as it was. The item is placed and revealed only on the next ShowPopup
    /// state change or UpdateIcon re-toggle.
    /// </summary>
    public void SetValue(ResourceItem item, int value)
    {
        if (item == ResourceItem.WorkerCost)
        {
            if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
            {
                item = ResourceItem.CamelCost;
            }
            else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
            {
                item = ResourceItem.ElephantCost;
            }
        }
        if (item == ResourceItem.WorkerProduction)
        {
            if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Camel)
            {
                item = ResourceItem.CamelProduction;
            }
            else if (CharacterManager.Instance().GetCurrentSpruceType() == CharacterType.CharacterType_Elephant)
            {
                item = ResourceItem.ElephantProduction;
            }
        }

        mResourceValue[(int)item] = value;
        if (value >= 0)
        {
            mResourceText[(int)item].text = value.ToString();
            mResourceText[(int)item].renderer.material.color = GUIConstant.GOLD;
        }
        // Recolors every item, so the gold just set above may turn red at once if the cost cannot
        // be afforded.
        UpdateColor();
        mIsResourceDisplayed[(int)item] = true;
    }

    /// <summary>
    /// Runs each frame, so affordability colors follow resource changes and a spruce change moves
    /// worker entries while the popup is up.
    /// </summary>
    public void Update()
    {
        UpdateColor();
        UpdateIcon();
    }

    /// <summary>
    /// Sets every text to gold, then turns a cost red when its stored value is more than what is
    /// available. Worker, camel and elephant costs are checked against available builders, priest
    /// cost against available priests, and stone and gold against stock. Camel and elephant costs
    /// are also red whenever the current spruce type differs, whatever the count. Example: GoldCost
    /// 50 with 30 gold gives red. Production and spruce items always stay gold.
    /// </summary>
    private void UpdateColor()
    {
        for (int i = 0; i < (int)ResourceItem.ResourceItemCount; ++i)
        {
            mResourceText[i].renderer.material.color = GUIConstant.GOLD;

            switch (i)
            {
                case (int)ResourceItem.WorkerCost:
                case (int)ResourceItem.CamelCost:
                case (int)ResourceItem.ElephantCost:
                    if (ResourceManager.Instance().GetAvailableBuilders() < mResourceValue[i]
                        || (i == (int)ResourceItem.CamelCost && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel)
                        || (i == (int)ResourceItem.ElephantCost && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant))
                        mResourceText[i].renderer.material.color = GUIConstant.RED;
                    break;
                case (int)ResourceItem.PriestCost:
                    if (ResourceManager.Instance().GetAvailablePriests() < mResourceValue[i])
                        mResourceText[i].renderer.material.color = GUIConstant.RED;
                    break;
                case (int)ResourceItem.StoneCost:
                    if (ResourceManager.Instance().GetStone() < mResourceValue[i])
                        mResourceText[i].renderer.material.color = GUIConstant.RED;
                    break;
                case (int)ResourceItem.GoldCost:
                    if (ResourceManager.Instance().GetGold() < mResourceValue[i])
                        mResourceText[i].renderer.material.color = GUIConstant.RED;
                    break;
            }
        }
    }

    /// <summary>
    /// Moves nonzero entries into the slot for the current spruce type. With elephants, worker or
    /// camel cost and production go to the elephant slots; with camels, only worker entries go to
    /// the camel slots. The value and text are copied, the source is zeroed and unflagged, and the
    /// target is flagged. Nothing moves back to worker or from elephant to camel.
    /// </summary>
    private void UpdateIcon()
    {
        bool needUpdate = false;
        for (int i = 0; i < (int)ResourceItem.ResourceItemCount; ++i)
        {
            ResourcePopup.ResourceItem index = (ResourcePopup.ResourceItem)i;
            // Zero marks an unused slot, which also stops sources that were already moved from
            // moving again.
            if (mResourceValue[i] == 0)
                continue;

            CharacterType currentSpruce = CharacterManager.Instance().GetCurrentSpruceType();
            if (currentSpruce == CharacterType.CharacterType_Elephant)
            {
                if (index == ResourceItem.WorkerCost || index == ResourceItem.CamelCost)
                {
                    mResourceValue[(int)ResourceItem.ElephantCost] = mResourceValue[i];
                    mResourceText[(int)ResourceItem.ElephantCost].text = mResourceText[i].text;
                    mResourceValue[i] = 0;
                    mIsResourceDisplayed[i] = false;
                    mIsResourceDisplayed[(int)ResourceItem.ElephantCost] = true;
                    needUpdate = true;
                }
                if (index == ResourceItem.WorkerProduction || index == ResourceItem.CamelProduction)
                {
                    mResourceValue[(int)ResourceItem.ElephantProduction] = mResourceValue[i];
                    mResourceText[(int)ResourceItem.ElephantProduction].text = mResourceText[i].text;
                    mResourceValue[i] = 0;
                    mIsResourceDisplayed[i] = false;
                    mIsResourceDisplayed[(int)ResourceItem.ElephantProduction] = true;
                    needUpdate = true;
                }
            }
            else if (currentSpruce == CharacterType.CharacterType_Camel)
            {
                if (index == ResourceItem.WorkerCost)
                {
                    mResourceValue[(int)ResourceItem.CamelCost] = mResourceValue[i];
                    mResourceText[(int)ResourceItem.CamelCost].text = mResourceText[i].text;
                    mResourceValue[i] = 0;
                    mIsResourceDisplayed[i] = false;
                    mIsResourceDisplayed[(int)ResourceItem.CamelCost] = true;
                    needUpdate = true;
                }
                if (index == ResourceItem.WorkerProduction)
                {
                    mResourceValue[(int)ResourceItem.CamelProduction] = mResourceValue[i];
                    mResourceText[(int)ResourceItem.CamelProduction].text = mResourceText[i].text;
                    mResourceValue[i] = 0;
                    mIsResourceDisplayed[i] = false;
                    mIsResourceDisplayed[(int)ResourceItem.CamelProduction] = true;
                    needUpdate = true;
                }
            }
        }
        // Hiding and then restoring the previous state gets ShowPopup past its early return, so
        // layout and visibility reflect the moved items. If the popup was hidden, both calls
        // return at once and the change shows on the next ShowPopup(true).
        if (needUpdate == true)
        {
            bool currentIsVisible = mIsVisible;
            ShowPopup(false);
            ShowPopup(currentIsVisible);
        }
    }

    public void SetTitle(string localeID)
    {
        StringSizePair pair = LocalizationManager.GetInstance().GetLocalizedText(localeID);
        mTitleText.text = pair.str;
        mTitleText.gameObject.transform.localScale = Vector3.one * pair.FontScale();

    }

    /// <summary>
    /// Replaces every %% in the localized title with the number; for example, a title "Build %%"
    /// with 3 becomes "Build 3". The scale comes from the localized entry's font scale, as in
    /// SetTitle.
    /// </summary>
    public void SetTitleWithNumericalValue(string localeID, int number)
    {
        StringSizePair pair = LocalizationManager.GetInstance().GetLocalizedText(localeID);
        mTitleText.text = pair.str;
        mTitleText.text = mTitleText.text.Replace("%%", number.ToString());
        mTitleText.gameObject.transform.localScale = Vector3.one * pair.FontScale();
    }

    /// <summary>
    /// Clears only values and display flags; texts, colors and sprite visibility keep their state
    /// until the next SetValue or ShowPopup state change.
    /// </summary>
    public void ResetValue()
    {
        for (int i = 0; i < (int)ResourceItem.ResourceItemCount; ++i)
        {
            mResourceValue[i] = 0;
            mIsResourceDisplayed[i] = false;
        }
    }
}
