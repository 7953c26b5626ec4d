/*
 * Lazily creates one shared manager that chooses the game language, loads its translations from
 * Configs/Local, and serves localized strings and text meshes. The constructor uses English in the
 * level editor; otherwise it uses the saved language, saving the platform default when none is
 * stored. SetNewLanguage replaces the Localization object, because a loaded one won't load again.
 */
using System;
using UnityEngine;

public class LocalizationManager
{
    static LocalizationManager mInstance = null;

   private string myCurrentLanguage = "en";
    
    private Localization mCurrentLocale = new Localization();

    public LocalizationManager()
    {
        if (!ConfigSwitcher.LevelDesign.IsLevelEditor)
        {
            myCurrentLanguage = SaveGameGlobals.Instance.Language;
            if (myCurrentLanguage.Length == 0)
            {
                String szLanguage = LanguageBinding.GetDefaultLanguage();

                SaveGameGlobals.Instance.Language = szLanguage;
                SaveGameGlobals.Instance.Save();

                myCurrentLanguage = szLanguage;
            }
        }
        else
        {
            myCurrentLanguage = SystemLanguage.English.ToString();
        }

        Debug.Log("The Game Localization is in : " + myCurrentLanguage);
        TextAsset textAssetLang = AssetLoader.Load<TextAsset>("Configs/Local");
        mCurrentLocale.LoadTranslations(myCurrentLanguage, textAssetLang);
    }

    public static LocalizationManager GetInstance()
    {
        if (mInstance == null)
            mInstance = new LocalizationManager();

        return mInstance;
    }

    public void SetNewLanguage(string language)
    {
        mCurrentLocale = new Localization();

        myCurrentLanguage = language;

        TextAsset textAssetLang = AssetLoader.Load<TextAsset>("Configs/Local");
        mCurrentLocale.LoadTranslations(myCurrentLanguage, textAssetLang);
    }

    public string GetCurrentLanguage()
    {
        return myCurrentLanguage;
    }

    public StringSizePair GetLocalizedText(string id)
    {
        StringSizePair ret = mCurrentLocale.TranslateText(id);
        // This changes the text on the stored pair itself, so later lookups of the same id get it
        // already converted; repeats are harmless because no @@ remains.
        ret.str = ret.str.Replace("@@", "\n");
        return ret;
    }

    public GameObject CreateTextMeshFromLocale(string localeID, string fontName)
    {
        StringSizePair str = GetLocalizedText(localeID);

        GameObject go = MonoBehaviour.Instantiate(AssetLoader.Load<GameObject>("GUI/" + fontName)) as GameObject;
        if (go != null)
        {
            TextMesh localeText = go.GetComponent<TextMesh>();
            localeText.text = str.str;
            // Scales the prefab evenly on all axes by the pair's size divided by 100.
            go.transform.localScale = new Vector3(1, 1, 1) * str.FontScale();
            return go;
        }

        Debug.Log("Font does not exist");
        // This is reached when the loaded asset is not a GameObject.
        return null;
    }
}
