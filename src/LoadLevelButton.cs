/*
 * Button that loads a level by number when clicked and shows that number as its label, with
 * localisation lookup turned off. The static factory instantiates the prefab and sets the level
 * and the object name.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class LoadLevelButton : MonoBehaviour
{
    public int Level = 1;
    
    void OnButtonClicked()
    {
        LoadLevelHelper.LoadLevel(Level);
    }
    
    void OnButtonInit()
    {
        GetComponent<Button>().textLabel.TextFromLocal = false;
        GetComponent<Button>().textLabel.Text = Level.ToString();
    }
    
    public static GameObject CreateLoadLevelButton(int level)
    {
        GameObject obj = Instantiate(AssetLoader.Load<GameObject>("Prefabs/LoadLevelButton")) as GameObject;
        obj.GetComponent<LoadLevelButton>().Level = level;
        obj.name = "LoadLevelButton" + level.ToString();    
        return obj;
    }
}
