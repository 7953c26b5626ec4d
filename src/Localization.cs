/*
 * Holds one language's translation table and looks up ids in it, returning placeholder text at
 * size 28 for empty or unknown ids.
 */
using System.Collections;
using UnityEngine;

public class Localization
{
    private Hashtable _translationData = new Hashtable();
    private bool isTranslationLoaded = false;

    public StringSizePair TranslateText(string id)
    {
        if (id.Length == 0)
        {
            return new StringSizePair("ID : <Empty String>", 28);
        }

        // For an unknown id the Hashtable indexer gives null, which is handled just below.
        StringSizePair stringSizePair = (StringSizePair)_translationData[id];
        if (stringSizePair == null)
        {
            Debug.Log("ID: " + id);
            return new StringSizePair("ID : " + id, 28);
        }

        return stringSizePair;
    }

    public void LoadTranslations(string Language, TextAsset asset)
    {
        // Loads only once and ignores later calls, so a new language needs a new instance.
        if (isTranslationLoaded == false)
        {
            _translationData = CSVParser.ParseCSVWithFile(asset, Language);
            isTranslationLoaded = true;
        }
    }
}

public class StringSizePair
{
    public string str;
    public int fontSize;

    public StringSizePair(string s, int size)
    {
        str = s;
        fontSize = size;
    }

	public float FontScale()
	{
		// A size of 28 gives a scale of 0.28.
		return fontSize/100.0f;
	}
}
