/*
 * Shows a localized title and a wrapped body text over a popup background sprite. SetPosition
 * clamps x to keep the popup within the screen width and places the texts at fixed offsets.
 * ShowPopup toggles everything together and reports TooltipAppeared to the scenario system when
 * shown.
 */
using UnityEngine;

public class TextPopup : MonoBehaviour
{
    private Vector2 mScreenPosition = Vector2.zero;
    private bool mIsVisible;
    private Sprite mBackgroundSprite;

    private TextMesh mTitleText;
    private TextMesh mText;

    public void Init()
    {
        mBackgroundSprite = SpriteSet.InstanciateSprite("popup_background");
        mBackgroundSprite.SetDrawLayer(3);

        GameObject textMeshPrefab = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mTitleText = textMeshPrefab.GetComponent<TextMesh>();

        GameObject textMesh2 = (GameObject)Instantiate(AssetLoader.Load<GameObject>("GUI/TextLithosBlack"));
        mText = textMesh2.GetComponent<TextMesh>();

        SetPosition(new Vector2(2048f, 2048f));

        ShowPopup(false);
    }

    /// <summary>
    /// Uses the same clamp as the resource popup: x is capped at 694 on Landscape_iPad and 726
    /// elsewhere, so a 288-wide box plus a 10 margin fits. The body sits 40 below the title, with y
    /// negated for world-space text.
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

        mTitleText.transform.position = new Vector3(mScreenPosition.x + 15f, -mScreenPosition.y, 1f);
        mText.transform.position = new Vector3(mScreenPosition.x + 15f, -(mScreenPosition.y + 40), 1f);
    }

    /// <summary>
    /// Returns early when the state is unchanged, so repeated calls with the same value do nothing
    /// and send no trigger.
    /// </summary>
    public void ShowPopup(bool isVisible)
    {
        // Nothing to do;
        if (mIsVisible == isVisible)
            return;

        mIsVisible = isVisible;

        mBackgroundSprite.hidden = !isVisible;

        mTitleText.renderer.enabled = isVisible;
        mText.renderer.enabled = isVisible;

        if (isVisible == true)
        {
            ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.TooltipAppeared());
        }
    }

    public void SetTitle(string localeID)
    {
        StringSizePair pair = LocalizationManager.GetInstance().GetLocalizedText(localeID);
        mTitleText.text = pair.str;
        mTitleText.gameObject.transform.localScale = Vector3.one * pair.FontScale();

    }

    public void SetText(string localeID)
    {
        StringSizePair pair = LocalizationManager.GetInstance().GetLocalizedText(localeID);
        mText.text = pair.str;
        mText.gameObject.transform.localScale = Vector3.one * pair.FontScale();
        // Unlike the title, the body is wrapped to a width of 268 after its scale is applied.
        StringUtils.WrapText(mText, 268);
    }

    /// <summary>
    /// Every %% in the localized title is replaced by the number, and the scale comes from the
    /// entry's font scale.
    /// </summary>
    public void SetTitleWithNumericalValue(string localeID, int number)
    {
        StringSizePair pair = LocalizationManager.GetInstance().GetLocalizedText(localeID);
        mTitleText.text = pair.str;
        mTitleText.text = mTitleText.text.Replace("%%", number.ToString());
        mTitleText.gameObject.transform.localScale = Vector3.one * pair.FontScale();
    }
}
