/// <summary>
/// One element of a bottom menu, read from a MENU_ITEM section of Configs/Menu.
/// </summary>
public class MenuItemInfo
{
    public int buttonUID;
    public string itemName;
    public string textID;
    // "button", "progress_bar", "split_progress_bar" or "text".
    public string type;
    public int submenuID;
    public int unlockedLevel;
    public string action;
    public int positionX;
    public int positionY;
    public bool hasResourcePopup;
    public bool hasTextPopup;
    public string tooltipTitleID;
    public string tooltipTextID;
    public string font;

    public MenuItemInfo()
    {
    }
}
