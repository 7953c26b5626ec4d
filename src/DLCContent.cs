/*
 * Holds one downloadable product's identifier plus a title and description in five languages, and
 * returns the text for the language LocalizationManager currently reports. Instances come from
 * Parse, either from a pipe-separated line in the same field order ToString writes or from a
 * Hashtable keyed by upper-case field names. Download status is not kept on the instance. It lives
 * in the SaveGameGlobals DLCDownloaded array, reached through a fixed identifier-to-slot table,
 * and setting it saves at once.
 */
using System.Collections;
using System.Collections.Generic;

public class DLCContent
{
    public string ProductIdentifier { get; private set; }
    private string TitleEN;
    private string TitleFR;
    private string TitleSP;
    private string TitleDE;
    private string TitleIT;

    /// <summary>
    /// Any language other than the five listed, for example "Japanese", falls back to the English
    /// title; Description below follows the same rule.
    /// </summary>
    public string Title {
        get {
            switch(LocalizationManager.GetInstance().GetCurrentLanguage()) {
            case "French": return TitleFR;
            case "English": return TitleEN;
            case "German": return TitleDE;
            case "Spanish": return TitleSP;
            case "Italian": return TitleIT;
            default: return TitleEN;
            }
        }
    }

    private string DescriptionEN;
    private string DescriptionFR;
    private string DescriptionSP;
    private string DescriptionDE;
    private string DescriptionIT;

    public string Description {
        get {
            switch(LocalizationManager.GetInstance().GetCurrentLanguage()) {
            case "French": return DescriptionFR;
            case "English": return DescriptionEN;
            case "German": return DescriptionDE;
            case "Spanish": return DescriptionSP;
            case "Italian": return DescriptionIT;
            default: return DescriptionEN;
            }
        }
    }

	/// <summary>
	/// Maps an identifier to its slot in SaveGameGlobals.Instance.DLCDownloaded, so "DLC0" reads
	/// and writes slot 1; an identifier missing from this table throws KeyNotFoundException in both
	/// Downloaded and IsDownloaded.
	/// </summary>
	private static Dictionary<string, int> dlcArrayIndex = new Dictionary<string, int>{{"FullGame", 0},{"DLC0", 1}};
    /// <summary>
    /// Writes 1 or 0 into the mapped slot and calls Save on every assignment, even when the value
    /// does not change.
    /// </summary>
    public bool Downloaded { get {return IsDownloaded(ProductIdentifier);} set { SaveGameGlobals.Instance.DLCDownloaded[dlcArrayIndex[ProductIdentifier]] = value?1:0; SaveGameGlobals.Instance.Save();}}

    public static bool IsDownloaded(string productIdentifier) {
        // Only the exact value 1 counts as downloaded; 0 or any other number reads as false.
        return SaveGameGlobals.Instance.DLCDownloaded[dlcArrayIndex[productIdentifier]] == 1;
    }

    public override string ToString()
    {
        // The field order here has to match the token indexes in Parse(string) for the pair to
        // round-trip.
        return ProductIdentifier + '|' + TitleEN + '|' + TitleFR + '|' + TitleSP + '|' + TitleDE + '|' + TitleIT + '|' + DescriptionEN + '|' + DescriptionFR + '|' + DescriptionSP + '|' + DescriptionDE + '|' + DescriptionIT;
    }

    public static DLCContent Parse(string data)
    {
        // A title or description containing '|' shifts every later token, and fewer than eleven
        // tokens throws IndexOutOfRangeException.
        string[] tokens = data.Split('|');
        return new DLCContent {
            ProductIdentifier = tokens[0],
            TitleEN = tokens[1],
            TitleFR = tokens[2],
            TitleSP = tokens[3],
            TitleDE = tokens[4],
            TitleIT = tokens[5],
            DescriptionEN = tokens[6],
            DescriptionFR = tokens[7],
            DescriptionSP = tokens[8],
            DescriptionDE = tokens[9],
            DescriptionIT = tokens[10]
        };
    }

    public static DLCContent Parse(Hashtable data)
    {
        // A missing key or a non-string value leaves that field null, because the Hashtable
        // indexer returns null for absent keys and 'as string' turns other types into null.
        return new DLCContent
        {
            ProductIdentifier = data["PRODUCTIDENTIFIER"] as string,
            TitleDE = data["TITLEDE"] as string,
            TitleIT = data["TITLEIT"] as string,
            TitleFR = data["TITLEFR"] as string,
            TitleEN = data["TITLEEN"] as string,
            TitleSP = data["TITLESP"] as string,
            DescriptionDE = data["DESCRIPTIONDE"] as string,
            DescriptionIT = data["DESCRIPTIONIT"] as string,
            DescriptionFR = data["DESCRIPTIONFR"] as string,
            DescriptionEN = data["DESCRIPTIONEN"] as string,
            DescriptionSP = data["DESCRIPTIONSP"] as string
        };
    }
}
