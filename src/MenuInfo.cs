using System.Collections.Generic;

/// <summary>
/// One bottom menu, read from a MENU section of Configs/Menu.
/// </summary>
public class MenuInfo
{
    public int menuID;
    // Name of the component added to each button of the menu.
    public string script;
    public List<MenuItemInfo> menuItems;

    public MenuInfo()
    {
    }
}
