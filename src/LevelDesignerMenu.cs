/*
 * Draws the level designer's start menu. It has four columns of fifteen buttons for built-in
 * levels 1 to 60, plus a text field and a button for loading from a file. Each button writes its
 * choice into the ParamsObject component on "ParamObject", adds a LevelDesigner component to the
 * "LevelDesigner" object and loads the "LevelLoader" scene.
 */
using UnityEngine;

public class LevelDesignerMenu : MonoBehaviour
{
    string mFilePath = string.Empty;
    
    void OnGUI()
    {
        // ORIGINAL BUILT-IN LEVELS
        int space = 40;
        // The columns start at x 1000, 1080, 1160 and 1240, and rows are 40 apart from y 80. The
        // fifteenth button sits at y 640, and startY ends at 680.
        int buttonY = 20;
        int buttonX = 65;
        int startX = 1000;
        int startY = 80;
        for (int i = 1; i <= 15; ++i)
        {
            if (GUI.Button(new Rect(startX, startY, buttonX, buttonY), new GUIContent("Level " + i)))
            {
                GameObject paramObject = GameObject.Find("ParamObject");
                ParamsObject param = paramObject.GetComponent<ParamsObject>();
                // A built-in load sets the level number together with the built-in flag.
                param.mLevelToLoad = i;
                param.mLoadedFromBuiltInLevel = true;

                var go = GameObject.Find("LevelDesigner");
                go.AddComponent<LevelDesigner>();
                Application.LoadLevel("LevelLoader");
            }
            startY += space;
        }
        
        space = 40;
        buttonY = 20;
        buttonX = 65;
        startX = 1080;
        startY = 80;
        for (int i = 16; i <= 30; ++i)
        {
            if (GUI.Button(new Rect(startX, startY, buttonX, buttonY), new GUIContent("Level " + i)))
            {
                GameObject paramObject = GameObject.Find("ParamObject");
                ParamsObject param = paramObject.GetComponent<ParamsObject>();
                param.mLevelToLoad = i;
                param.mLoadedFromBuiltInLevel = true;

                var go = GameObject.Find("LevelDesigner");
                go.AddComponent<LevelDesigner>();
                Application.LoadLevel("LevelLoader");
            }
            startY += space;
        }

        space = 40;
        buttonY = 20;
        buttonX = 65;
        startX = 1160;
        startY = 80;
        for (int i = 31; i <= 45; ++i)
        {
            if (GUI.Button(new Rect(startX, startY, buttonX, buttonY), new GUIContent("Level " + i)))
            {
                GameObject paramObject = GameObject.Find("ParamObject");
                ParamsObject param = paramObject.GetComponent<ParamsObject>();
                param.mLevelToLoad = i;
                param.mLoadedFromBuiltInLevel = true;

                var go = GameObject.Find("LevelDesigner");
                go.AddComponent<LevelDesigner>();
                Application.LoadLevel("LevelLoader");
            }
            startY += space;
        }

        space = 40;
        buttonY = 20;
        buttonX = 65;
        startX = 1240;
        startY = 80;
        for (int i = 46; i <= 60; ++i)
        {
            if (GUI.Button(new Rect(startX, startY, buttonX, buttonY), new GUIContent("Level " + i)))
            {
                GameObject paramObject = GameObject.Find("ParamObject");
                ParamsObject param = paramObject.GetComponent<ParamsObject>();
                param.mLevelToLoad = i;
                param.mLoadedFromBuiltInLevel = true;

                var go = GameObject.Find("LevelDesigner");
                go.AddComponent<LevelDesigner>();
                Application.LoadLevel("LevelLoader");
            }
            startY += space;
        }

        // After the last column startY is 680, so the field and the button sit at y 720. The field
        // is at x 1170, just past the 130-wide button that starts at x 1000.
        mFilePath = GUI.TextField(new Rect(1170, startY + space, buttonX, buttonY), mFilePath);
        if (GUI.Button(new Rect(1000, startY + space, buttonX * 2, buttonY), "Load From File : "))
        {
            GameObject paramObject = GameObject.Find("ParamObject");
            ParamsObject param = paramObject.GetComponent<ParamsObject>();

            param.mLoadLevelFromLocalFile = true;

            // ".txt" is appended, so typing "mylevel" loads "mylevel.txt". This path sets the file
            // flag but not the built-in flag.
            param.mFilePath = mFilePath + ".txt";

            var go = GameObject.Find("LevelDesigner");
            go.AddComponent<LevelDesigner>();
            Application.LoadLevel("LevelLoader");
        }
    }
}
