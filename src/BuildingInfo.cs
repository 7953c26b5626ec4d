/*
 * Holds one building type's configuration values, as filled in by the loader's ParseConfig, and
 * derives categories and display text from them. Most category checks compare buildingTypeID
 * against inclusive ranges of BuildingTypeID values, so they depend on the declaration order of
 * that enum. Serialize and Deserialize round-trip through the buildingType string, which is also
 * the key of the loader's shared table. DisplayName and InfoText build their text through
 * LocalizationManager.
 */
using System;
using System.ComponentModel;
using System.Text.RegularExpressions;
using UnityEngine;

public class BuildingInfo
{
    public BuildingTypeID buildingTypeID;
    /// <summary>
    /// Key under which BuildingsInfoLoader stores this entry; Serialize, Deserialize and
    /// GenericBuildingType all work from it.
    /// </summary>
    public string buildingType;
    /// <summary>
    /// A localization key passed to GetLocalizedText by DisplayName, not the text shown to the
    /// player.
    /// </summary>
    public string displayName;
    public int GoldCost;
    public int StoneCost;
    /// <summary>
    /// FinalSpecialBuildingUpgrade keeps walking the upgrade chain while this is above zero.
    /// </summary>
    public int WorkersCost;
    public int PriestCost;
    public float TimeToBuildInSeconds;
    public float SelectionScaleMin;
    public float SelectionScaleMax;
    public float SelectionOffsetX;
    public float SelectionOffsetY;
    public float TimeToCollectInSeconds;
    public float TimeBetweenCollectionInSeconds;
    /// <summary>
    /// InfoText puts this number into the house tax text.
    /// </summary>
    public int CollectedGold;
    public int CollectedStone;
    public float IconOffsetX;
    public float IconOffsetY;
    public string IconName;
    public float ProgressbarOffsetX;
    public float ProgressbarOffsetY;
    public string Description;
    /// <summary>
    /// InfoText puts this number into the embellishment text.
    /// </summary>
    public int JoyPerHouse;
    public bool NeedCamel;
    public bool NeedElephant;
    public float ColliderOffsetX;
    public float ColliderOffsetY;
    public float ColliderScaleX;
    public float ColliderScaleY;

    public BuildingInfo()
    {
    }

    public string Serialize()
    {
        // Returns only the type key; every other field is recovered by looking that key up again
        // in Deserialize.
        return buildingType;
    }

    public static object Deserialize(string s)
    {
        // Returns the instance held in the loader's shared table, so every caller deserializing
        // the same key gets the same object; a key the table lacks gives null.
        BuildingInfo buildingInfo = BuildingsInfoLoader.GetBuildingInfo(s);
        return buildingInfo;
    }

    public string GenericBuildingType
    {
        get {
            // A name starting with "zz", in any letter case, loses that prefix and every digit, so
            // numbered variants share one name: "zzPort3" becomes "Port". Other names are returned
            // unchanged, digits included.
            if (buildingType.StartsWith("zz", StringComparison.InvariantCultureIgnoreCase))
            {
                return Regex.Replace(buildingType.Substring(2), @"\d", string.Empty); 
            }
            else
            {
                return buildingType;
            }
        }
    }

    public bool IsSpecial
    {
        // Two inclusive enum ranges, so every value declared between Mine_Level1 and
        // Statue_Level2, or between Resei_Templesmall and Final_Pyramid6, counts as special.
        get { return 
                (buildingTypeID >= BuildingTypeID.Mine_Level1 && buildingTypeID <= BuildingTypeID.Statue_Level2) ||
                (buildingTypeID >= BuildingTypeID.Resei_Templesmall && buildingTypeID <= BuildingTypeID.Final_Pyramid6); }
    }

    public bool IsSpecialFinished
    {
        get
        {
            // Only these twelve values count as the last stage of a special building; every other
            // value, including the earlier levels of the same buildings, gives false.
            switch(buildingTypeID)
            {
                case BuildingTypeID.Mine_Level2:
                case BuildingTypeID.Port_Level3:
                case BuildingTypeID.Statue_Level2:
                case BuildingTypeID.Aquatic_Temple_Level3:
                case BuildingTypeID.Sphynx_Level3:
                case BuildingTypeID.Karnak_Temple_Level3:
                case BuildingTypeID.Hatchepsout_Temple3:
                case BuildingTypeID.Lighthouse_Level3:
                case BuildingTypeID.Wall_Level3:
                case BuildingTypeID.Totem_Level3:
                case BuildingTypeID.Final_Pyramid6:
                case BuildingTypeID.Pyramid_3:
                    return true;
                default:
                    return false;
            }
        }
    }

    public bool IsTreasure
    {
        get
        {
            // Inclusive range from the base Treasure value through zzTreasure15; the uncovered
            // states have their own test in CheckTreasureUncovered.
            return (buildingTypeID >= BuildingTypeID.Treasure && buildingTypeID <= BuildingTypeID.zzTreasure15);
        }
    }

    public bool IsNomad
    {
        get { return buildingTypeID >= BuildingTypeID.zzNomads && buildingTypeID <= BuildingTypeID.zzNomadsLast; }
    }

    public bool IsCrocodile
    {
        get { return buildingTypeID >= BuildingTypeID.zzCrocodile && buildingTypeID <= BuildingTypeID.zzCrocodileLast; }
    }

    public bool IsBridge
    {
        get { return buildingTypeID >= BuildingTypeID.zzBridge && buildingTypeID <= BuildingTypeID.zzBridgeLast; }
    }

    public bool IsRepairedBridge
    {
        get { return buildingTypeID == BuildingTypeID.Bridge_Repaired; }
    }

    public bool IsTreasureUncovered
    {
        get { return CheckTreasureUncovered(this.buildingTypeID); }
    }

    public static bool CheckTreasureUncovered(BuildingTypeID type)
    {
        // Static so that code holding only a type ID can test it without a BuildingInfo; three
        // uncovered variants are accepted.
        return type == BuildingTypeID.Treasure_Uncovered || type == BuildingTypeID.Treasure_Uncovered_Hidden || type == BuildingTypeID.Treasure_Uncovered_Water;
    }

    public bool IsHouse
    {
        get { return buildingTypeID >= BuildingTypeID.Shack_small && buildingTypeID <= BuildingTypeID.House_3_3; }
    }

    public bool IsPortSpecial
    {
        // IsPortSpecial covers the Port_Level1 to Port_Level3 chain, while IsPort covers the
        // numbered zzPort range; these are separate enum spans.
        get { return buildingTypeID >= BuildingTypeID.Port_Level1 && buildingTypeID <= BuildingTypeID.Port_Level3; }
    }

    public bool IsPort
    {
        get { return buildingTypeID >= BuildingTypeID.zzPort1 && buildingTypeID <= BuildingTypeID.zzPortLast; }
    }

    public bool IsObstacle
    {
        // The union of four categories: nomads, the single rock obstacle, crocodiles and the
        // bridge range.
        get { return this.IsNomad || this.IsRockObstacle || this.IsCrocodile || this.IsBridge; }
    }

    public bool IsRockObstacle
    {
        get { return buildingTypeID == BuildingTypeID.Rock_Obstacle; }
    }

    public bool IsThiefHideout
    {
        get { return buildingTypeID >= BuildingTypeID.zzThiefHideout && buildingTypeID <= BuildingTypeID.zzThiefHideoutLast; }
    }

    public bool IsEmbelish
    {
        // InfoText tests the same six values when it picks the joy text.
        get { return buildingTypeID == BuildingTypeID.Fountain || buildingTypeID == BuildingTypeID.Statue || buildingTypeID == BuildingTypeID.Obelisk || buildingTypeID == BuildingTypeID.Tree || buildingTypeID == BuildingTypeID.Incense_Offering || buildingTypeID == BuildingTypeID.Ra_Eye; }
    }

    public BuildingInfo FinalSpecialBuildingUpgrade
    {
        get {
            // Search the max
            BuildingTypeID type = this.buildingTypeID;
            // Walks consecutive enum values while the current entry needs workers, and returns the
            // entry visited just before the first one with WorkersCost 0. Example: A (2 workers),
            // B (1), C (0) returns B. A type with 0 workers returns itself. Each upgrade must be
            // the next enum value and must have a loaded entry.
            BuildingInfo info = BuildingsInfoLoader.GetBuildingInfo(type);
            BuildingInfo oldinfo = info;

            // Number of worker is: 0 -> Final, 1 -> upgra 1, 2 -> upgra 2 ...
            while (info.WorkersCost > 0)
            {
                // Warns when a step costs less gold or stone than the step before it; on the first
                // pass both variables hold the same entry, so nothing is logged.
                if (info.GoldCost < oldinfo.GoldCost || info.StoneCost < oldinfo.StoneCost)
                {
                    Debug.LogWarning(info.DisplayName + "(" + info.GoldCost + "g," + info.StoneCost + "s) requires less than " + oldinfo.DisplayName + "(" + oldinfo.GoldCost + "g," + oldinfo.StoneCost + "s), this will probably bug progress bars!");
                }
                type++;
                oldinfo = info;
                info = BuildingsInfoLoader.GetBuildingInfo(type);
            }

            return oldinfo;
        }
    }

    public string DisplayName
    {
        get {
            // House types at levels 1 to 3 of each of the three house lines get the matching
            // UPGRADE_n text appended after a space.
            string name = LocalizationManager.GetInstance().GetLocalizedText(displayName).str;
            if (buildingTypeID == BuildingTypeID.House_1_1 || buildingTypeID == BuildingTypeID.House_2_1 || buildingTypeID == BuildingTypeID.House_3_1)
		    {
			    name += " " + LocalizationManager.GetInstance().GetLocalizedText("UPGRADE_1").str;
		    }
		    else if (buildingTypeID == BuildingTypeID.House_1_2 || buildingTypeID == BuildingTypeID.House_2_2 || buildingTypeID == BuildingTypeID.House_3_2)
		    {
			    name += " " + LocalizationManager.GetInstance().GetLocalizedText("UPGRADE_2").str;
		    }
		    else if (buildingTypeID == BuildingTypeID.House_1_3 || buildingTypeID == BuildingTypeID.House_2_3 || buildingTypeID == BuildingTypeID.House_3_3)
		    {
			    name += " " + LocalizationManager.GetInstance().GetLocalizedText("UPGRADE_3").str;
		    }

            return name;
        }
    }

    public string InfoText
    {
        get
        {
            // Same range as IsHouse. The "%%" in the localized HOUSE_TAX text is replaced with
            // CollectedGold, so a value of 25 puts "25" in its place.
            if ((buildingTypeID >= BuildingTypeID.Shack_small && buildingTypeID <= BuildingTypeID.House_3_3))
            {
                string str = LocalizationManager.GetInstance().GetLocalizedText("HOUSE_TAX").str;
                return str.Replace("%%", this.CollectedGold.ToString());

            }
            else if (buildingTypeID == BuildingTypeID.Market || (buildingTypeID >= BuildingTypeID.zzPort1 && buildingTypeID <= BuildingTypeID.zzPort6))
            {
                // Markets and the ports zzPort1 to zzPort6 show the NEXT_OFFER text with no
                // substitution.
                return LocalizationManager.GetInstance().GetLocalizedText("NEXT_OFFER").str;
            }
            else if (buildingTypeID == BuildingTypeID.Fountain || buildingTypeID == BuildingTypeID.Incense_Offering || buildingTypeID == BuildingTypeID.Obelisk || buildingTypeID == BuildingTypeID.Ra_Eye || buildingTypeID == BuildingTypeID.Statue || buildingTypeID == BuildingTypeID.Tree)
            {
                // Embellishments replace "%%" with JoyPerHouse in the same way houses use
                // CollectedGold.
                string str = LocalizationManager.GetInstance().GetLocalizedText("EMBELLISH_JOY").str;
                return str.Replace("%%", this.JoyPerHouse.ToString());
            }

            // Any other type gets an empty string rather than null.
            return "";
        }
    }
}

/// <summary>
/// Adds the hiring, camel and elephant values, which ParseConfig fills only when BUILDINGTYPEID
/// equals SANCTUARY.
/// </summary>
public class SanctuaryBuildingInfo : BuildingInfo
{
    public int MaximumPriest;
    public int MaximumWorker;
    public float HirePriestTimeInSecond;
    public float HireWorkerTimeInSecond;
    public int HirePriestCost;
    public int HireWorkerCost;
    public int CamelCost;
    public int ElephantCost;
    public float TimeToSpruceToCamel;
    public float TimeToSpruceToElephant;

    public SanctuaryBuildingInfo()
        : base()
    {
    }
}
