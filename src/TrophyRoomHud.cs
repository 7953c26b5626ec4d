/*
 * Sets up the trophy room HUD when the scene starts. It creates background, top and bottom sprites
 * from SpriteSet, then positions them and assigns draw layers. It then shifts three text labels by
 * a shared offset and removes both share buttons.
 */
using UnityEngine;

public class TrophyRoomHud : MonoBehaviour
{
    private Sprite Background;
    private Sprite Bottom;

    private Sprite Top;

    private void Start()
    {
        // Vertical offset shared by the top and bottom bars and the labels. At 0, the Translate
        // calls leave the labels in place.
        float num = 0f;
        Background = SpriteSet.InstanciateSprite("Trophy_Background");
        Background.SetCenterPosition(new Vector2(512f, 372f));
        Background.SetDrawLayer(0);
        Bottom = SpriteSet.InstanciateSprite("Trophy_Bottom");
        Bottom.SetPosition(new Vector2(0f, 598f - num));
        Bottom.SetDrawLayer(100);
        Top = SpriteSet.InstanciateSprite("Trophy_Top");
        Top.SetPosition(new Vector2(0f, 0f + num));
        Top.SetDrawLayer(100);
        GameObject.Find("TitleLabel").transform.Translate(0f, num, 0f);
        GameObject.Find("BottomText").transform.Translate(0f, -num, 0f);
        GameObject.Find("BottomTextTitle").transform.Translate(0f, -num, 0f);
        FaceboookHudInit();
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    private void FaceboookHudInit()
    {
        // GameObject.Find returns null when either object is absent, so both buttons must exist in
        // the scene or the calls below throw.
        GameObject iPhoneShareButton = GameObject.Find("PostOnFacebookiPhone");
        GameObject iPadShareButton = GameObject.Find("PostOnFacebookiPad");
        iPhoneShareButton.GetComponent<Button>().FreeButton();
        iPadShareButton.GetComponent<Button>().FreeButton();
        Object.Destroy(iPhoneShareButton);
        Object.Destroy(iPadShareButton);
    }
}
