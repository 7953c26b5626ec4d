/*
 * Builds the static table of BuildingInfo objects, keyed by building type name, from a config text
 * that ConfigManager parses into a flat list of nodes. Awake calls LoadBuildings, which reads the
 * Configs/Buildings text asset unless the table is already filled, runs ParseConfig, and then
 * sends BuildingsInfoLoaderCompleted to the components on the same GameObject. ParseConfig gathers
 * name/value nodes until a BUILDING section ends, then creates the subclass that matches the type
 * ID and copies the gathered values into it. Because the table is static, every loader instance
 * and every caller of the GetBuildingInfo overloads shares it for the rest of the run.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
public class BuildingsInfoLoader : MonoBehaviour,IDisposable
{
	/// <summary>
	/// getConfig waits on this object and reads its text; Dispose releases it and sets it to null.
	/// </summary>
	private WWW www;
    public readonly string DEV_LOADING_PATH = "http://dev.studio.example/pyramid/";
	/// <summary>
	/// Static, so it is shared by every instance and kept across scene loads. Keys are the
	/// BUILDINGTYPE strings; values are BuildingInfo or one of its subclasses. LoadBuildings skips
	/// loading whenever this holds any entry.
	/// </summary>
	static Hashtable BuildingsInfo = new Hashtable();
    public static BuildingInfo GetBuildingInfo(string buildingName)
    {
        try
        {
            // Hashtable's indexer returns null for a key it does not hold, so an unknown name
            // yields null without reaching the catch. A null name makes the indexer throw, and the
            // catch turns that into a logged null.
            return (BuildingInfo)BuildingsInfo[buildingName];
        }
        catch
        {
            Debug.Log("Unknown Building");
            return null;
        }
    }
    public static BuildingInfo GetBuildingInfo(BuildingTypeID buildingtype)
    {
		// Linear scan over every entry, so each call costs time in proportion to the table size.
		// Several entries with one ID would return whichever comes first in the table's
		// unspecified enumeration order. Logs and returns null when no entry has the ID.
		foreach(DictionaryEntry building in BuildingsInfo)
		{  
			BuildingInfo info = building.Value as BuildingInfo;
			if(info.buildingTypeID == buildingtype)
			{
				return info;
			}
	    }
		Debug.Log("Unknown Building : "+ buildingtype);
		return null;
    }

	public static ArrayList GetListOfTypeNames()
	{
		// Collects the table keys, the BUILDINGTYPE strings, in Hashtable enumeration order, which
		// is not the order of the config file.
		ArrayList listofNames = new ArrayList ();
		foreach(DictionaryEntry building in BuildingsInfo)
		{
			listofNames.Add(building.Key);
		} 
		return listofNames;
	}
	
	private IEnumerator getConfig()
	{
		// A coroutine: yielding the WWW object suspends it until the download completes. The text
		// is then parsed the same way as the local asset.
		yield return www;
		var configstring = www.text;
		List<Node> config_array = new List<Node>();
		config_array = ConfigManager.getConfig(configstring);
		ParseConfig(config_array);
		// Sent only after ParseConfig returns, so receivers can already read the table.
		SendMessage("BuildingsInfoLoaderCompleted");
	
	}
	
	private void LoadBuildings()
	{
		// An earlier load left the table filled. Parsing again would call Hashtable.Add with keys
		// already present, so the loader only repeats the completion message.
		if (BuildingsInfo.Count > 0) {
			SendMessage ("BuildingsInfoLoaderCompleted");
			return;
		}

		Debug.Log ("Loading BUILDINGS From LOCAL");
	
		// If the asset cannot be loaded, the parse runs over an empty list, the table stays empty,
		// and the completion message is still sent.
		TextAsset mytxtData = AssetLoader.Load<TextAsset>("Configs/Buildings");
		List<Node> config_array = new List<Node>();

		if(mytxtData!=null)
		{
			config_array = ConfigManager.	getConfig(mytxtData.text);
		}
				
		ParseConfig(config_array);
		Debug.Log("Building loaded");
		// Under Unity's default SendMessage options, an error is logged if no component on this
		// GameObject defines BuildingsInfoLoaderCompleted.
		SendMessage("BuildingsInfoLoaderCompleted");
	}

	static void ParseConfig(List<Node> config_array)
	{
		// The table is cleared after each BUILDING section, so a key that a later section omits
		// reads as missing (0, false or null) rather than keeping the previous section's value.
		Hashtable begin_sections_values = new Hashtable();
		// Nodes are handled strictly in order. Every node other than the end of a BUILDING section
		// is stored under its name, so one building's values are gathered first and only applied
		// when its section closes. A name repeated inside a section keeps its last value.
		foreach (Node node in config_array) 
		{
			
			// Only the closing node of a BUILDING section creates an entry; end nodes of other
			// sections fall through to the else and are stored like values.
			if(node.type == NodeType.Section_end && node.name =="BUILDING")
			{
				BuildingInfo building;
				
				// The concrete subclass is chosen here from the type ID, and the second chain
				// below casts to it using the same tests. The two chains must stay in step, or a
				// cast throws InvalidCastException. SANCTUARY, QUARRY, TEMPLE and MARKET are
				// single IDs, while thieves and ports are inclusive ID ranges, and the first test
				// that matches wins.
				if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.SANCTUARY))
				{
					building =  new	SanctuaryBuildingInfo();
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.QUARRY))
				{
					building =  new	QuarryBuildingInfo();
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.TEMPLE))
				{
					building =  new	TempleBuildingInfo();
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.MARKET))
				{
					building =  new	MarketBuildingInfo();
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) >= (int)(BuildingTypeID.THIEFFIRST) && Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) <= (int)(BuildingTypeID.THIEFLAST))
				{
					building =  new	ThiefBuildingInfo();
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) >= (int)(BuildingTypeID.PORT_BEGIN) && Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) <= (int)(BuildingTypeID.PORT_END))
				{
					building =  new	PortBuildingInfo();
				}
				else
				{
					building =  new	BuildingInfo();
				}
				// Shared fields are copied for every subclass. Integers go through
				// Convert.ToInt32. Floats go through double with the invariant culture, so "1.5"
				// reads as 1.5 on any device.
				building.buildingTypeID = (BuildingTypeID)Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]);
				// BUILDINGTYPE also becomes the table key added below, so it must be unique across
				// sections.
				building.buildingType = (string)begin_sections_values["BUILDINGTYPE"];
				building. displayName= (string) begin_sections_values["DISPLAYNAME"];
				building.GoldCost = Convert.ToInt32(begin_sections_values["GOLDCOST"]);
				building.StoneCost = Convert.ToInt32(begin_sections_values["STONECOST"]);
				building.WorkersCost = Convert.ToInt32(begin_sections_values["WORKERSCOST"]);
				building.PriestCost = Convert.ToInt32(begin_sections_values["PRIESTCOST"]);
				building.TimeToBuildInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMETOBUILDINSECONDS"], CultureInfo.InvariantCulture);
				building.SelectionScaleMin = (float)Convert.ToDouble(begin_sections_values["SELECT_SCALE_MIN"], CultureInfo.InvariantCulture);
				building.SelectionScaleMax = (float)Convert.ToDouble(begin_sections_values["SELECT_SCALE_MAX"], CultureInfo.InvariantCulture);
				building.SelectionOffsetX = (float)Convert.ToDouble(begin_sections_values["SELECT_OFFSET_X"], CultureInfo.InvariantCulture);
				building.SelectionOffsetY = (float)Convert.ToDouble(begin_sections_values["SELECT_OFFSET_Y"], CultureInfo.InvariantCulture);
				building.TimeToCollectInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMETOCOLLECTINSECONDS"], CultureInfo.InvariantCulture);
				building.TimeBetweenCollectionInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMEBETWEENCOLLECTIONINSECONDS"], CultureInfo.InvariantCulture);
				building.CollectedGold = Convert.ToInt32(begin_sections_values["COLLECTEDGOLD"]);
				building.CollectedStone = Convert.ToInt32(begin_sections_values["COLLECTEDSTONE"]);
				building.IconOffsetX = (float) Convert.ToDouble(begin_sections_values["ICONOFFSETX"], CultureInfo.InvariantCulture);
				building.IconOffsetY = (float) Convert.ToDouble(begin_sections_values["ICONOFFSETY"], CultureInfo.InvariantCulture);
				building.IconName = (string)begin_sections_values["ICONNAME"];
				building.ProgressbarOffsetX = (float) Convert.ToDouble(begin_sections_values["PROGRESSBAROFFSETX"], CultureInfo.InvariantCulture);
				building.ProgressbarOffsetY = (float) Convert.ToDouble(begin_sections_values["PROGRESSBAROFFSETY"], CultureInfo.InvariantCulture);
				// JoyPerHouse is an integer, so the culture argument only affects how the digits
				// are parsed.
				building.JoyPerHouse = Convert.ToInt32(begin_sections_values["JOYPERHOUSE"], CultureInfo.InvariantCulture);
                // A flag is true only when its value converts to exactly 1; 0, 2 or a missing key
                // all give false.
                building.NeedCamel = (Convert.ToInt32(begin_sections_values["NEED_CAMEL"]) == 1);
                building.NeedElephant = (Convert.ToInt32(begin_sections_values["NEED_ELEPHANT"]) == 1);
				building.ColliderOffsetX = (float) Convert.ToDouble(begin_sections_values["COLLIDER_OFFSETX"], CultureInfo.InvariantCulture);
				building.ColliderOffsetY = (float) Convert.ToDouble(begin_sections_values["COLLIDER_OFFSETY"], CultureInfo.InvariantCulture);
				building.ColliderScaleX = (float) Convert.ToDouble(begin_sections_values["COLLIDER_SCALEX"], CultureInfo.InvariantCulture);
				building.ColliderScaleY = (float) Convert.ToDouble(begin_sections_values["COLLIDER_SCALEY"], CultureInfo.InvariantCulture);
				// Every "@@" becomes a line break, so "Gold@@Stone" turns into two lines. The
				// section must supply DESCRIPTION, because Replace is called on the stored value.
				building.Description = ((string)begin_sections_values["DESCRIPTION"]).Replace("@@","\n");
				// Type-specific fields: only the branch for the subclass created above runs, and
				// each casts the shared building reference to that subclass.
				if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.SANCTUARY))
				{
					SanctuaryBuildingInfo sanctuary = (SanctuaryBuildingInfo)building;
					sanctuary.MaximumPriest          = Convert.ToInt32(begin_sections_values["MAXIMUM_PRIEST"]);
					sanctuary.MaximumWorker          = Convert.ToInt32(begin_sections_values["MAXIMUM_WORKER"]);
					// Like the shared fields, the type-specific floats here and in the quarry,
					// market and thief blocks pass the invariant culture. They are read the same
					// way whatever the device's current culture, so the config must use '.' as
					// the separator.
					sanctuary.HirePriestTimeInSecond = (float) Convert.ToDouble(begin_sections_values["HIREPRIESTTIMEINSECOND"], CultureInfo.InvariantCulture);
					sanctuary.HireWorkerTimeInSecond = (float) Convert.ToDouble(begin_sections_values["HIREWORKERTIMEINSECOND"], CultureInfo.InvariantCulture);
					sanctuary.HirePriestCost         = Convert.ToInt32(begin_sections_values["HIREPRIESTCOST"]);
					sanctuary.HireWorkerCost         = Convert.ToInt32(begin_sections_values["HIREWORKERCOST"]);
					sanctuary.CamelCost              = Convert.ToInt32(begin_sections_values["CAMELCOST"]);
					sanctuary.ElephantCost           = Convert.ToInt32(begin_sections_values["ELEPHANTCOST"]);
					sanctuary.TimeToSpruceToCamel    = (float) Convert.ToDouble(begin_sections_values["TIMETOSPRUCETOCAMELINSECONDS"], CultureInfo.InvariantCulture);
					sanctuary.TimeToSpruceToElephant = (float) Convert.ToDouble(begin_sections_values["TIMETOSPRUCETOELEPHANTINSECONDS"], CultureInfo.InvariantCulture);
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.QUARRY))
				{
					QuarryBuildingInfo quarry = (QuarryBuildingInfo)building;
					// Quarry trades come in three tiers for each of three variants: plain, camel
					// and elephant. Each tier reads a time, a gold cost, a stone amount and a
					// required worker count, under keys of the form TRADE_n_FIELD.
					quarry.Trade_1_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_1_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_1_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_1_GOLDCOST"]);
					quarry.Trade_1_Stone = Convert.ToInt32(begin_sections_values["TRADE_1_STONE"]);
					quarry.Trade_1_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_1_REQUIRED_WORKER"]);
					quarry.Trade_2_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_2_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_2_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_2_GOLDCOST"]);
					quarry.Trade_2_Stone = Convert.ToInt32(begin_sections_values["TRADE_2_STONE"]);
					quarry.Trade_2_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_2_REQUIRED_WORKER"]);
					quarry.Trade_3_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_3_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_3_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_3_GOLDCOST"]);
					quarry.Trade_3_Stone = Convert.ToInt32(begin_sections_values["TRADE_3_STONE"]);
					quarry.Trade_3_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_3_REQUIRED_WORKER"]);
					// Camel tiers insert _CAMEL after the tier number in each key, with the same
					// four fields.
					quarry.Trade_1_Camel_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_1_CAMEL_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_1_Camel_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_1_CAMEL_GOLDCOST"]);
					quarry.Trade_1_Camel_Stone = Convert.ToInt32(begin_sections_values["TRADE_1_CAMEL_STONE"]);
					quarry.Trade_1_Camel_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_1_CAMEL_REQUIRED_WORKER"]);
					quarry.Trade_2_Camel_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_2_CAMEL_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_2_Camel_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_2_CAMEL_GOLDCOST"]);
					quarry.Trade_2_Camel_Stone = Convert.ToInt32(begin_sections_values["TRADE_2_CAMEL_STONE"]);
					quarry.Trade_2_Camel_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_2_CAMEL_REQUIRED_WORKER"]);
					quarry.Trade_3_Camel_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_3_CAMEL_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_3_Camel_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_3_CAMEL_GOLDCOST"]);
					quarry.Trade_3_Camel_Stone = Convert.ToInt32(begin_sections_values["TRADE_3_CAMEL_STONE"]);
					quarry.Trade_3_Camel_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_3_CAMEL_REQUIRED_WORKER"]);
					// Elephant tiers follow the same pattern with _ELEPHANT.
					quarry.Trade_1_Elephant_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_1_ELEPHANT_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_1_Elephant_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_1_ELEPHANT_GOLDCOST"]);
					quarry.Trade_1_Elephant_Stone = Convert.ToInt32(begin_sections_values["TRADE_1_ELEPHANT_STONE"]);
					quarry.Trade_1_Elephant_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_1_ELEPHANT_REQUIRED_WORKER"]);
					quarry.Trade_2_Elephant_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_2_ELEPHANT_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_2_Elephant_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_2_ELEPHANT_GOLDCOST"]);
					quarry.Trade_2_Elephant_Stone = Convert.ToInt32(begin_sections_values["TRADE_2_ELEPHANT_STONE"]);
					quarry.Trade_2_Elephant_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_2_ELEPHANT_REQUIRED_WORKER"]);
					quarry.Trade_3_Elephant_TimeInSecond = (float) Convert.ToDouble(begin_sections_values["TRADE_3_ELEPHANT_TIMEINSECOND"], CultureInfo.InvariantCulture);
					quarry.Trade_3_Elephant_GoldCost = Convert.ToInt32(begin_sections_values["TRADE_3_ELEPHANT_GOLDCOST"]);
					quarry.Trade_3_Elephant_Stone = Convert.ToInt32(begin_sections_values["TRADE_3_ELEPHANT_STONE"]);
					quarry.Trade_3_Elephant_Required_Worker = Convert.ToInt32(begin_sections_values["TRADE_3_ELEPHANT_REQUIRED_WORKER"]);
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) == (int)(BuildingTypeID.MARKET))
				{
					MarketBuildingInfo market = (MarketBuildingInfo)building;
					// TimeBeforeDeal goes through Convert.ToInt32, unlike most timings here, so
					// its config value must be a whole number.
					market.TimeBeforeDeal = Convert.ToInt32(begin_sections_values["TIMEBEFOREDEAL"]);
					// The bad, best and max trade settings each come in three numbered levels,
					// split into a stone percentage and a gold multiplier.
					market.TradeBadStonePercentage1 = (float) Convert.ToDouble(begin_sections_values["TRADEBADSTONEPERCENTAGE1"], CultureInfo.InvariantCulture);
					market.TradeBadStonePercentage2 = (float) Convert.ToDouble(begin_sections_values["TRADEBADSTONEPERCENTAGE2"], CultureInfo.InvariantCulture);
					market.TradeBadStonePercentage3 = (float) Convert.ToDouble(begin_sections_values["TRADEBADSTONEPERCENTAGE3"], CultureInfo.InvariantCulture);
					market.TradeBadGoldMultiplier1 = (float) Convert.ToDouble(begin_sections_values["TRADEBADGOLDMULTIPLIER1"], CultureInfo.InvariantCulture);
					market.TradeBadGoldMultiplier2 = (float) Convert.ToDouble(begin_sections_values["TRADEBADGOLDMULTIPLIER2"], CultureInfo.InvariantCulture);
					market.TradeBadGoldMultiplier3 = (float) Convert.ToDouble(begin_sections_values["TRADEBADGOLDMULTIPLIER3"], CultureInfo.InvariantCulture);
					market.TradeBestStonePercentage1 = (float) Convert.ToDouble(begin_sections_values["TRADEBESTSTONEPERCENTAGE1"], CultureInfo.InvariantCulture);
					market.TradeBestStonePercentage2 = (float) Convert.ToDouble(begin_sections_values["TRADEBESTSTONEPERCENTAGE2"], CultureInfo.InvariantCulture);
					market.TradeBestStonePercentage3 = (float) Convert.ToDouble(begin_sections_values["TRADEBESTSTONEPERCENTAGE3"], CultureInfo.InvariantCulture);
					market.TradeBestGoldMultiplier1 = (float) Convert.ToDouble(begin_sections_values["TRADEBESTGOLDMULTIPLIER1"], CultureInfo.InvariantCulture);
					market.TradeBestGoldMultiplier2 = (float) Convert.ToDouble(begin_sections_values["TRADEBESTGOLDMULTIPLIER2"], CultureInfo.InvariantCulture);
					market.TradeBestGoldMultiplier3 = (float) Convert.ToDouble(begin_sections_values["TRADEBESTGOLDMULTIPLIER3"], CultureInfo.InvariantCulture);
					market.TradeMaxStonePercentage1 = (float) Convert.ToDouble(begin_sections_values["TRADEMAXSTONEPERCENTAGE1"], CultureInfo.InvariantCulture);
					market.TradeMaxStonePercentage2 = (float) Convert.ToDouble(begin_sections_values["TRADEMAXSTONEPERCENTAGE2"], CultureInfo.InvariantCulture);
					market.TradeMaxStonePercentage3 = (float) Convert.ToDouble(begin_sections_values["TRADEMAXSTONEPERCENTAGE3"], CultureInfo.InvariantCulture);
					market.TradeMaxGoldMultiplier1 = (float) Convert.ToDouble(begin_sections_values["TRADEMAXGOLDMULTIPLIER1"], CultureInfo.InvariantCulture);
					market.TradeMaxGoldMultiplier2 = (float) Convert.ToDouble(begin_sections_values["TRADEMAXGOLDMULTIPLIER2"], CultureInfo.InvariantCulture);
					market.TradeMaxGoldMultiplier3 = (float) Convert.ToDouble(begin_sections_values["TRADEMAXGOLDMULTIPLIER3"], CultureInfo.InvariantCulture);
					// Three fixed trades, each pairing an integer stone cost with an integer gold
					// amount.
					market.Trade_1_StoneCost = Convert.ToInt32(begin_sections_values["TRADE_1_STONECOST"]);
					market.Trade_1_Gold = Convert.ToInt32(begin_sections_values["TRADE_1_GOLD"]);
					market.Trade_2_StoneCost = Convert.ToInt32(begin_sections_values["TRADE_2_STONECOST"]);
					market.Trade_2_Gold = Convert.ToInt32(begin_sections_values["TRADE_2_GOLD"]);
					market.Trade_3_StoneCost = Convert.ToInt32(begin_sections_values["TRADE_3_STONECOST"]);
					market.Trade_3_Gold = Convert.ToInt32(begin_sections_values["TRADE_3_GOLD"]);
					// STONECAP is the only market field with a single value rather than numbered
					// levels.
					market.StoneCap =  Convert.ToInt32(begin_sections_values["STONECAP"]);
				}	
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) ==  (int)(BuildingTypeID.TEMPLE))
				{
					TempleBuildingInfo temple = (TempleBuildingInfo)building;
					// Temples read only two integer gold limits on top of the shared fields.
					temple.MaximumGoldKept = Convert.ToInt32(begin_sections_values["MAXIMUMGOLDKEPT"]);
					temple.MaximumGoldPerCollect = Convert.ToInt32(begin_sections_values["MAXIMUMGOLDPERCOLLECT"]);
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) >= (int)(BuildingTypeID.THIEFFIRST) && Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) <= (int)(BuildingTypeID.THIEFLAST))
				{
					ThiefBuildingInfo thief = (ThiefBuildingInfo)building;
					// Thief movement and timing values are floats read with the invariant culture;
					// GoldPossesed and MaximumGoldStolen are integers.
					thief.Speed                       = (float) Convert.ToDouble(begin_sections_values["SPEED"], CultureInfo.InvariantCulture);
					thief.MinimumFrequencyInSeconds   = (float) Convert.ToDouble(begin_sections_values["MINIMUMFREQUENCYINSECONDS"], CultureInfo.InvariantCulture);
					thief.MaximumFrequencyInSeconds   = (float) Convert.ToDouble(begin_sections_values["MAXIMUMFREQUENCYINSECONDS"], CultureInfo.InvariantCulture);
					thief.TimeToStealInSeconds        = (float) Convert.ToDouble(begin_sections_values["TIMETOSTEALINSECONDS"], CultureInfo.InvariantCulture);
					thief.GoldPossesed                = Convert.ToInt32(begin_sections_values["GOLDPOSSESED"]);
					thief.TimeToGetBackMoneyInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMETOGETBACKMONEYINSECONDS"], CultureInfo.InvariantCulture);
					thief.MaximumGoldStolen           = Convert.ToInt32(begin_sections_values["MAXIMUMGOLDSTOLEN"]);
					// The three skin chances are written into fixed slots 0, 1 and 2 of
					// ThiefSkinChances, in the order normal, tree, camel.
					thief.ThiefSkinChances[0]         = Convert.ToInt32(begin_sections_values["NORMALSKINCHANCES"]);
					thief.ThiefSkinChances[1]         = Convert.ToInt32(begin_sections_values["TREESKINCHANCES"]);
					thief.ThiefSkinChances[2]         = Convert.ToInt32(begin_sections_values["CAMELSKINCHANCES"]);
				}
				else if(Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) >= (int)(BuildingTypeID.PORT_BEGIN) && Convert.ToInt32(begin_sections_values["BUILDINGTYPEID"]) <= (int)(BuildingTypeID.PORT_END))
				{
					// Port timings, like the other type-specific floats, pass the invariant
					// culture, so '.' is required here.
					PortBuildingInfo port = (PortBuildingInfo)building;
					// The activation cost is an integer; the three timings that follow are floats.
					port.ActivationCostInGold = Convert.ToInt32(begin_sections_values["ACTIVATIONCOSTINGOLD"]);
					port.TimeToActivateInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMETOACTIVATEINSECONDS"],CultureInfo.InvariantCulture);
                    port.TimeToExchangeInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMETOEXCHANGEINSECONDS"],CultureInfo.InvariantCulture);
					port.TimeBetweenOffersInSeconds = (float) Convert.ToDouble(begin_sections_values["TIMEBETWEENOFFERSINSECONDS"],CultureInfo.InvariantCulture);
					
					// Priest, worker, camel and elephant offers each have three numbered levels,
					// with a gold amount and a stone amount per level.
					port.GoldForPriest_1 = Convert.ToInt32(begin_sections_values["GOLDFORPRIEST_1"]);
					port.GoldForPriest_2 = Convert.ToInt32(begin_sections_values["GOLDFORPRIEST_2"]);
					port.GoldForPriest_3 = Convert.ToInt32(begin_sections_values["GOLDFORPRIEST_3"]);
					port.StoneForPriest_1 = Convert.ToInt32(begin_sections_values["STONEFORPRIEST_1"]);
					port.StoneForPriest_2 = Convert.ToInt32(begin_sections_values["STONEFORPRIEST_2"]);
					port.StoneForPriest_3 = Convert.ToInt32(begin_sections_values["STONEFORPRIEST_3"]);
			
					port.GoldForWorker_1 = Convert.ToInt32(begin_sections_values["GOLDFORWORKER_1"]);
					port.GoldForWorker_2 = Convert.ToInt32(begin_sections_values["GOLDFORWORKER_2"]);
					port.GoldForWorker_3 = Convert.ToInt32(begin_sections_values["GOLDFORWORKER_3"]);
					port.StoneForWorker_1 = Convert.ToInt32(begin_sections_values["STONEFORWORKER_1"]);
					port.StoneForWorker_2 = Convert.ToInt32(begin_sections_values["STONEFORWORKER_2"]);
					port.StoneForWorker_3 = Convert.ToInt32(begin_sections_values["STONEFORWORKER_3"]);

					// Stone-for-gold offers run to twelve numbered pairs, each field read from its
					// own key.
					port.StoneForGold_Gold_1 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_1"]);
					port.StoneForGold_Stone_1 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_1"]);
					port.StoneForGold_Gold_2 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_2"]);
					port.StoneForGold_Stone_2 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_2"]);
					port.StoneForGold_Gold_3 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_3"]);
					port.StoneForGold_Stone_3 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_3"]);
					port.StoneForGold_Gold_4 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_4"]);
					port.StoneForGold_Stone_4 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_4"]);
					port.StoneForGold_Gold_5 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_5"]);
					port.StoneForGold_Stone_5 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_5"]);
					port.StoneForGold_Gold_6 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_6"]);
					port.StoneForGold_Stone_6 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_6"]);
					port.StoneForGold_Gold_7 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_7"]);
					port.StoneForGold_Stone_7 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_7"]);
					port.StoneForGold_Gold_8 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_8"]);
					port.StoneForGold_Stone_8 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_8"]);
					port.StoneForGold_Gold_9 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_9"]);
					port.StoneForGold_Stone_9 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_9"]);
					port.StoneForGold_Gold_10 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_10"]);
					port.StoneForGold_Stone_10 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_10"]);
					port.StoneForGold_Gold_11 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_11"]);
					port.StoneForGold_Stone_11 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_11"]);
					port.StoneForGold_Gold_12 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_GOLD_12"]);
					port.StoneForGold_Stone_12 = Convert.ToInt32(begin_sections_values["STONEFORGOLD_STONE_12"]);

					// Gold-for-stone pairs also run to twelve, listing the stone amount before the
					// gold amount, the reverse of the block above.
					port.GoldForStone_Stone_1 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_1"]);
					port.GoldForStone_Gold_1 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_1"]);
					port.GoldForStone_Stone_2 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_2"]);
					port.GoldForStone_Gold_2 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_2"]);
					port.GoldForStone_Stone_3 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_3"]);
					port.GoldForStone_Gold_3 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_3"]);
					port.GoldForStone_Stone_4 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_4"]);
					port.GoldForStone_Gold_4 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_4"]);
					port.GoldForStone_Stone_5 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_5"]);
					port.GoldForStone_Gold_5 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_5"]);
					port.GoldForStone_Stone_6 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_6"]);
					port.GoldForStone_Gold_6 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_6"]);
					port.GoldForStone_Stone_7 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_7"]);
					port.GoldForStone_Gold_7 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_7"]);
					port.GoldForStone_Stone_8 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_8"]);
					port.GoldForStone_Gold_8 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_8"]);
					port.GoldForStone_Stone_9 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_9"]);
					port.GoldForStone_Gold_9 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_9"]);
					port.GoldForStone_Stone_10 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_10"]);
					port.GoldForStone_Gold_10 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_10"]);
					port.GoldForStone_Stone_11 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_11"]);
					port.GoldForStone_Gold_11 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_11"]);
					port.GoldForStone_Stone_12 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_STONE_12"]);
					port.GoldForStone_Gold_12 = Convert.ToInt32(begin_sections_values["GOLDFORSTONE_GOLD_12"]);

					port.GoldForCamel_1 = Convert.ToInt32(begin_sections_values["GOLDFORCAMEL_1"]);
					port.GoldForCamel_2 = Convert.ToInt32(begin_sections_values["GOLDFORCAMEL_2"]);
					port.GoldForCamel_3 = Convert.ToInt32(begin_sections_values["GOLDFORCAMEL_3"]);
					port.StoneForCamel_1 = Convert.ToInt32(begin_sections_values["STONEFORCAMEL_1"]);
					port.StoneForCamel_2 = Convert.ToInt32(begin_sections_values["STONEFORCAMEL_2"]);
					port.StoneForCamel_3 = Convert.ToInt32(begin_sections_values["STONEFORCAMEL_3"]);

					port.GoldForElephant_1 = Convert.ToInt32(begin_sections_values["GOLDFORELEPHANT_1"]);
					port.GoldForElephant_2 = Convert.ToInt32(begin_sections_values["GOLDFORELEPHANT_2"]);
					port.GoldForElephant_3 = Convert.ToInt32(begin_sections_values["GOLDFORELEPHANT_3"]);
					port.StoneForElephant_1 = Convert.ToInt32(begin_sections_values["STONEFORELEPHANT_1"]);
					port.StoneForElephant_2 = Convert.ToInt32(begin_sections_values["STONEFORELEPHANT_2"]);
					port.StoneForElephant_3 = Convert.ToInt32(begin_sections_values["STONEFORELEPHANT_3"]);
				}
				
				// Hashtable.Add throws ArgumentException if this key is already present and
				// ArgumentNullException if BUILDINGTYPE is missing. Either exception leaves
				// ParseConfig with the rest of the list unparsed, and the completion message is
				// not sent. The entry is added before the Clear below because its key is read from
				// the table.
				BuildingsInfo.Add((string) begin_sections_values["BUILDINGTYPE"], building);
				begin_sections_values.Clear();
			} else {
				// Any other node stores its value under its name, overwriting a same-named value
				// from earlier in the section.
				begin_sections_values[node.name] = node.value;
			}
		}
	}
	
	private static void ClearBuildings()
	{
		// Emptying the shared table is what lets a later LoadBuildings parse again instead of
		// returning at its early check.
		BuildingsInfo.Clear();
	}
	
	public void Awake()
	{
		// For the local asset the table is filled, and the completion message sent, synchronously
		// during Awake, before this object's own Start runs.
		LoadBuildings();
	}
	
	~BuildingsInfoLoader()
	{
		// On the finalizer path false is passed, so no managed object is touched, since it may
		// already have been finalized.
		Dispose(false);
	}
	public void Dispose()
	{
		// Releases the WWW object, then suppresses the finalizer, which would have nothing left to
		// do.
		Dispose(true);
		GC.SuppressFinalize(this);
	}		
	
	private void Dispose(bool disposing)
	{
		// Only the explicit Dispose path releases www; setting it to null makes a second call do
		// nothing.
		if(disposing)
		{
			if(www != null)
			{
				www.Dispose();
				www = null;
			}
		}
	}
}
