/*
 * Turns a pipe-separated translation table into a Hashtable that maps each row's first-column id
 * to a StringSizePair holding one language's text and font size. parseCSV loads the table from
 * Resources first. The header row names the columns, and the size column is the one just after the
 * language's text column.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using UnityEngine;

class CSVParser
{
    private CSVParser()
    {
    }

    public static Hashtable ParseCSVWithFile(TextAsset Text, String language)
    {
        Hashtable Result = new Hashtable();
        Result.Clear();

        try
        {
            using (StringReader reader = new StringReader(Text.text))
            {
                string line;
                string[] split;
                // These stay -1 unless the header names the language; if the name appears twice,
                // the last match wins.
                int language_index = -1, language_fontsize = -1;

                line = reader.ReadLine();
                split = line.Split('|');

                int i = 0;

                // Search language index and language font size index ( language index + 1 )
                foreach (String LanguageName in split)
                {
                    if (LanguageName == language)
                    {
                        language_index = i;
                        // For the header "ID|English|Size|French|Size" and the language "French",
                        // text comes from column 3 and size from column 4.
                        language_fontsize = i + 1;
                    }
                    ++i;
                }

                // Language not found
                if (language_index == -1)
                {
                    Debug.Log("Unknown translation language: " + language);
                    // Returns null here, while a read failure caught below returns the empty
                    // table.
                    return null;
                }

                while ((line = reader.ReadLine()) != null)
                {
                    try
                    {
                        split = line.Split('|');

                        StringSizePair ssp = new StringSizePair(split[language_index], int.Parse(split[language_fontsize], CultureInfo.InvariantCulture));

                        // Rows with too few columns, a non-numeric size or a repeated id throw and
                        // are skipped, so the first row for each id is kept.
                        Result.Add(split[0], ssp);
                    }
                    catch (Exception)
                    {
                        //Ignore malformed
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log("Exception: " + e.ToString());
        }

        return Result;
    }

    public static Hashtable parseCSV(String path, String language)
    {
        TextAsset Text = Resources.Load(path, typeof(TextAsset)) as TextAsset;
        return ParseCSVWithFile(Text, language);
    }
}
