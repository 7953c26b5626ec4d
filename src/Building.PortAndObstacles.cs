/*
 * Builds and runs a port building's trade offers, and also handles rent collection timing,
 * obstacle removal and the repaired-bridge look for a Building. The trade offer list,
 * mPortTradeList, is rebuilt from the port's PortBuildingInfo on every RenewPortTrade call. Which
 * offers go in depends on sanctuary limits and on the character type returned by
 * GetCurrentSpruceType. One entry is then picked at random as mCurrentPortTradeInfo. ActivatePort
 * and Exchange each replace CurrentState and restart mBuildingTimer from zero. Exchange also
 * starts the trader's looping sound and animation, which StopMarketSound later fades out and
 * frees. DestroyObstacle removes the obstacle from routing before asking BuildingManager to
 * recompute which buildings can be reached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class Building : MonoBehaviour
{
    /// <summary>
    /// Fills mPortTradeList from this building's PortBuildingInfo in a fixed order: priest offers,
    /// worker offers, stone-for-gold, gold-for-stone, camel offers, then elephant offers. Each
    /// priced slot is a separate tier, and each positive tier adds one entry. A slot of zero or
    /// below adds nothing, so the list can end up empty. The method needs GetBuildingInfo to return
    /// a PortBuildingInfo; with any other type the "as" cast gives null, and the first field read
    /// throws. It also needs BuildingManager.GetSanctuary to return a sanctuary, since its info is
    /// read twice.
    /// </summary>
    private void BuildPortTradeList()
    {
        PortBuildingInfo purtBuildingInfo = GetBuildingInfo() as PortBuildingInfo;
        // The list is cleared first so that repeated calls from RenewPortTrade replace the offers
        // and never add to the previous set.
        this.mPortTradeList.Clear();
        // Priest offers appear only while the current priest count is strictly below the
        // sanctuary's MaximumPriest. For example, with MaximumPriest 5, a count of 4 shows them
        // and a count of 5 hides all six priest tiers.
        if (ResourceManager.Instance().GetPriests() < (BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo).MaximumPriest)
        {
            // The three gold tiers and three stone tiers are checked one by one, so a data table
            // can switch off a single tier by setting its price to 0.
            if (purtBuildingInfo.GoldForPriest_1 > 0)
            {
                // For priest offers, the left side is the configured price and the right side is
                // always exactly one priest.
                Building.PortTradeInfo portTradeInfo = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.GoldForPriest_1,
                	resourceLeft = Building.PortTradeResource.Gold,
                    leftOverlaySpriteName = "gold_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Priest,
                    rightOverlaySpriteName = "priest_icon"
                };
                this.mPortTradeList.Add(portTradeInfo);
            }
            // Second gold tier, built the same way as the first, with only the price taken from a
            // different field.
            if (purtBuildingInfo.GoldForPriest_2 > 0)
            {
                Building.PortTradeInfo portTradeInfo2 = new Building.PortTradeInfo
                {
                	amountLeft = purtBuildingInfo.GoldForPriest_2,
                	resourceLeft = Building.PortTradeResource.Gold,
                	amountRight = 1,
                    resourceRight = Building.PortTradeResource.Priest,
                    leftOverlaySpriteName = "gold_icon",
                    rightOverlaySpriteName = "priest_icon"
                };
                this.mPortTradeList.Add(portTradeInfo2);
            }
            if (purtBuildingInfo.GoldForPriest_3 > 0)
            {
                Building.PortTradeInfo portTradeInfo3 = new Building.PortTradeInfo
                {
                	amountLeft = purtBuildingInfo.GoldForPriest_3,
                    resourceLeft = Building.PortTradeResource.Gold,
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Priest,
                    leftOverlaySpriteName = "gold_icon",
                    rightOverlaySpriteName = "priest_icon"
                };
                this.mPortTradeList.Add(portTradeInfo3);
            }
            // Stone-priced priest tiers follow the gold ones, so in a full list the gold offers
            // come first.
            if (purtBuildingInfo.StoneForPriest_1 > 0)
            {
                Building.PortTradeInfo portTradeInfo4 = new Building.PortTradeInfo
                {
                	amountLeft = purtBuildingInfo.StoneForPriest_1,
                    resourceLeft = Building.PortTradeResource.Stone,
                    leftOverlaySpriteName = "stone_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Priest,
                    rightOverlaySpriteName = "priest_icon"
                };
                this.mPortTradeList.Add(portTradeInfo4);
            }
            if (purtBuildingInfo.StoneForPriest_2 > 0)
            {
                Building.PortTradeInfo portTradeInfo5 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.StoneForPriest_2,
                    resourceLeft = Building.PortTradeResource.Stone,
                    leftOverlaySpriteName = "stone_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Priest,
                    rightOverlaySpriteName = "priest_icon"
                };
                this.mPortTradeList.Add(portTradeInfo5);
            }
            if (purtBuildingInfo.StoneForPriest_3 > 0)
            {
                Building.PortTradeInfo portTradeInfo6 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.StoneForPriest_3,
                    resourceLeft = Building.PortTradeResource.Stone,
                    leftOverlaySpriteName = "stone_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Priest,
                    rightOverlaySpriteName = "priest_icon"
                };
                this.mPortTradeList.Add(portTradeInfo6);
            }
        }
        // The worker cap is compared against GetBuilders, not against any worker-named counter.
        // Worker offers appear only while that count is below the sanctuary's MaximumWorker, and
        // this check is separate from the priest check above.
        if (ResourceManager.Instance().GetBuilders() < (BuildingManager.GetSanctuary().GetBuildingInfo() as SanctuaryBuildingInfo).MaximumWorker)
        {
            // As with priests, each worker tier is added only when its price is positive, and the
            // right side is fixed at one worker.
            if (purtBuildingInfo.GoldForWorker_1 > 0)
            {
                Building.PortTradeInfo portTradeInfo7 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.GoldForWorker_1,
                    resourceLeft = Building.PortTradeResource.Gold,
                    leftOverlaySpriteName = "gold_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Worker,
                    rightOverlaySpriteName = "worker_icon"
                };
                this.mPortTradeList.Add(portTradeInfo7);
            }
            if (purtBuildingInfo.GoldForWorker_2 > 0)
            {
                Building.PortTradeInfo portTradeInfo8 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.GoldForWorker_2,
                    resourceLeft = Building.PortTradeResource.Gold,
                    leftOverlaySpriteName = "gold_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Worker,
                    rightOverlaySpriteName = "worker_icon"
                };
                this.mPortTradeList.Add(portTradeInfo8);
            }
            if (purtBuildingInfo.GoldForWorker_3 > 0)
            {
                Building.PortTradeInfo portTradeInfo9 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.GoldForWorker_3,
                    resourceLeft = Building.PortTradeResource.Gold,
                    leftOverlaySpriteName = "gold_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Worker,
                    rightOverlaySpriteName = "worker_icon"
                };
                this.mPortTradeList.Add(portTradeInfo9);
            }
            if (purtBuildingInfo.StoneForWorker_1 > 0)
            {
                Building.PortTradeInfo portTradeInfo10 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.StoneForWorker_1,
                    resourceLeft = Building.PortTradeResource.Stone,
                    leftOverlaySpriteName = "stone_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Worker,
                    rightOverlaySpriteName = "worker_icon"
                };
                this.mPortTradeList.Add(portTradeInfo10);
            }
            if (purtBuildingInfo.StoneForWorker_2 > 0)
            {
                Building.PortTradeInfo portTradeInfo11 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.StoneForWorker_2,
                    resourceLeft = Building.PortTradeResource.Stone,
                    leftOverlaySpriteName = "stone_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Worker,
                    rightOverlaySpriteName = "worker_icon"
                };
                this.mPortTradeList.Add(portTradeInfo11);
            }
            if (purtBuildingInfo.StoneForWorker_3 > 0)
            {
                Building.PortTradeInfo portTradeInfo12 = new Building.PortTradeInfo
                {
                    amountLeft = purtBuildingInfo.StoneForWorker_3,
                    resourceLeft = Building.PortTradeResource.Stone,
                    leftOverlaySpriteName = "stone_icon",
                    amountRight = 1,
                    resourceRight = Building.PortTradeResource.Worker,
                    rightOverlaySpriteName = "worker_icon"
                };
                this.mPortTradeList.Add(portTradeInfo12);
            }
        }
        // Stone-for-gold tiers take both amounts from data, so both must be positive for an entry.
        // For example, with Stone_1 = 50 and Gold_1 = 20 the entry is 50 stone on the left and 20
        // gold on the right. With Gold_1 = 0 the tier is skipped even though Stone_1 is set.
        if (purtBuildingInfo.StoneForGold_Gold_1 > 0 && purtBuildingInfo.StoneForGold_Stone_1 > 0)
        {
            Building.PortTradeInfo portTradeInfo13 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_1,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_1,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo13);
        }
        // Up to twelve stone-for-gold tiers are checked in numeric order. Each is independent, so
        // gaps such as tier 2 set and tier 1 unset are allowed.
        if (purtBuildingInfo.StoneForGold_Gold_2 > 0 && purtBuildingInfo.StoneForGold_Stone_2 > 0)
        {
            Building.PortTradeInfo portTradeInfo14 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_2,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_2,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo14);
        }
        if (purtBuildingInfo.StoneForGold_Gold_3 > 0 && purtBuildingInfo.StoneForGold_Stone_3 > 0)
        {
            Building.PortTradeInfo portTradeInfo15 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_3,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_3,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo15);
        }
        if (purtBuildingInfo.StoneForGold_Gold_4 > 0 && purtBuildingInfo.StoneForGold_Stone_4 > 0)
        {
            Building.PortTradeInfo portTradeInfo16 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_4,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_4,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo16);
        }
        if (purtBuildingInfo.StoneForGold_Gold_5 > 0 && purtBuildingInfo.StoneForGold_Stone_5 > 0)
        {
            Building.PortTradeInfo portTradeInfo17 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_5,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_5,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo17);
        }
        // The sixth tier onward follows the same rule as the first: both sides must be positive,
        // or no entry is added.
        if (purtBuildingInfo.StoneForGold_Gold_6 > 0 && purtBuildingInfo.StoneForGold_Stone_6 > 0)
        {
            Building.PortTradeInfo portTradeInfo18 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_6,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_6,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo18);
        }
        if (purtBuildingInfo.StoneForGold_Gold_7 > 0 && purtBuildingInfo.StoneForGold_Stone_7 > 0)
        {
            Building.PortTradeInfo portTradeInfo19 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_7,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_7,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo19);
        }
        if (purtBuildingInfo.StoneForGold_Gold_8 > 0 && purtBuildingInfo.StoneForGold_Stone_8 > 0)
        {
            Building.PortTradeInfo portTradeInfo20 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_8,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_8,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo20);
        }
        if (purtBuildingInfo.StoneForGold_Gold_9 > 0 && purtBuildingInfo.StoneForGold_Stone_9 > 0)
        {
            Building.PortTradeInfo portTradeInfo21 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_9,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_9,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo21);
        }
        // The last stone-for-gold tiers use the same pattern, reading the Stone_N field for the
        // left side and the Gold_N field for the right side.
        if (purtBuildingInfo.StoneForGold_Gold_10 > 0 && purtBuildingInfo.StoneForGold_Stone_10 > 0)
        {
            Building.PortTradeInfo portTradeInfo22 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_10,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_10,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo22);
        }
        if (purtBuildingInfo.StoneForGold_Gold_11 > 0 && purtBuildingInfo.StoneForGold_Stone_11 > 0)
        {
            Building.PortTradeInfo portTradeInfo23 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_11,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_11,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo23);
        }
        if (purtBuildingInfo.StoneForGold_Gold_12 > 0 && purtBuildingInfo.StoneForGold_Stone_12 > 0)
        {
            Building.PortTradeInfo portTradeInfo24 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForGold_Stone_12,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = purtBuildingInfo.StoneForGold_Gold_12,
                resourceRight = Building.PortTradeResource.Gold,
                rightOverlaySpriteName = "gold_icon"
            };
            this.mPortTradeList.Add(portTradeInfo24);
        }
        // Gold-for-stone is the mirror of stone-for-gold: gold is on the left, stone is on the
        // right, and again both amounts must be positive.
        if (purtBuildingInfo.GoldForStone_Gold_1 > 0 && purtBuildingInfo.GoldForStone_Stone_1 > 0)
        {
            Building.PortTradeInfo portTradeInfo25 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_1,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_1,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo25);
        }
        if (purtBuildingInfo.GoldForStone_Gold_2 > 0 && purtBuildingInfo.GoldForStone_Stone_2 > 0)
        {
            Building.PortTradeInfo portTradeInfo26 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_2,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_2,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo26);
        }
        if (purtBuildingInfo.GoldForStone_Gold_3 > 0 && purtBuildingInfo.GoldForStone_Stone_3 > 0)
        {
            Building.PortTradeInfo portTradeInfo27 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_3,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_3,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo27);
        }
        if (purtBuildingInfo.GoldForStone_Gold_4 > 0 && purtBuildingInfo.GoldForStone_Stone_4 > 0)
        {
            Building.PortTradeInfo portTradeInfo28 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_4,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_4,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo28);
        }
        // Middle gold-for-stone tiers, with the same both-sides-positive rule.
        if (purtBuildingInfo.GoldForStone_Gold_5 > 0 && purtBuildingInfo.GoldForStone_Stone_5 > 0)
        {
            Building.PortTradeInfo portTradeInfo29 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_5,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_5,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo29);
        }
        if (purtBuildingInfo.GoldForStone_Gold_6 > 0 && purtBuildingInfo.GoldForStone_Stone_6 > 0)
        {
            Building.PortTradeInfo portTradeInfo30 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_6,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_6,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo30);
        }
        if (purtBuildingInfo.GoldForStone_Gold_7 > 0 && purtBuildingInfo.GoldForStone_Stone_7 > 0)
        {
            Building.PortTradeInfo portTradeInfo31 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_7,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_7,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo31);
        }
        if (purtBuildingInfo.GoldForStone_Gold_8 > 0 && purtBuildingInfo.GoldForStone_Stone_8 > 0)
        {
            Building.PortTradeInfo portTradeInfo32 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_8,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_8,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo32);
        }
        if (purtBuildingInfo.GoldForStone_Gold_9 > 0 && purtBuildingInfo.GoldForStone_Stone_9 > 0)
        {
            Building.PortTradeInfo portTradeInfo33 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_9,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_9,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo33);
        }
        // The final gold-for-stone tiers complete the twelve. Any tier left at zero simply adds no
        // entry.
        if (purtBuildingInfo.GoldForStone_Gold_10 > 0 && purtBuildingInfo.GoldForStone_Stone_10 > 0)
        {
            Building.PortTradeInfo portTradeInfo34 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_10,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_10,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo34);
        }
        if (purtBuildingInfo.GoldForStone_Gold_11 > 0 && purtBuildingInfo.GoldForStone_Stone_11 > 0)
        {
            Building.PortTradeInfo portTradeInfo35 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_11,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_11,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo35);
        }
        if (purtBuildingInfo.GoldForStone_Gold_12 > 0 && purtBuildingInfo.GoldForStone_Stone_12 > 0)
        {
            Building.PortTradeInfo portTradeInfo36 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForStone_Gold_12,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = purtBuildingInfo.GoldForStone_Stone_12,
                resourceRight = Building.PortTradeResource.Stone,
                rightOverlaySpriteName = "stone_icon"
            };
            this.mPortTradeList.Add(portTradeInfo36);
        }
        // Camel offers are hidden when the current character type is already camel or elephant.
        // Because of the short-circuit on "&&", GetCurrentSpruceType is not called at all when the
        // price is 0.
        if (purtBuildingInfo.GoldForCamel_1 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel &&CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo37 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForCamel_1,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceCamel,
                rightOverlaySpriteName = "camel_icon"
            };
            this.mPortTradeList.Add(portTradeInfo37);
        }
        // Each camel tier repeats the same type check, which calls GetCurrentSpruceType twice per
        // tier.
        if (purtBuildingInfo.GoldForCamel_2 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo38 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForCamel_2,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceCamel,
                rightOverlaySpriteName = "camel_icon"
            };
            this.mPortTradeList.Add(portTradeInfo38);
        }
        if (purtBuildingInfo.GoldForCamel_3 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo39 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForCamel_3,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceCamel,
                rightOverlaySpriteName = "camel_icon"
            };
            this.mPortTradeList.Add(portTradeInfo39);
        }
        // Stone-priced camel tiers come after the gold-priced ones. The right side is always a
        // single camel.
        if (purtBuildingInfo.StoneForCamel_1 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo40 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForCamel_1,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceCamel,
                rightOverlaySpriteName = "camel_icon"
            };
            this.mPortTradeList.Add(portTradeInfo40);
        }
        if (purtBuildingInfo.StoneForCamel_2 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo41 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForCamel_2,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceCamel,
                rightOverlaySpriteName = "camel_icon"
            };
            this.mPortTradeList.Add(portTradeInfo41);
        }
        if (purtBuildingInfo.StoneForCamel_3 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Camel && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo42 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForCamel_3,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceCamel,
                rightOverlaySpriteName = "camel_icon"
            };
            this.mPortTradeList.Add(portTradeInfo42);
        }
        // Elephant offers are hidden only when the current type is elephant. A player with a camel
        // therefore still sees elephant offers, while camel offers stay hidden.
        if (purtBuildingInfo.StoneForElephant_1 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo43 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForElephant_1,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceElephant,
                rightOverlaySpriteName = "elephant_icon"
            };
            this.mPortTradeList.Add(portTradeInfo43);
        }
        // Second stone-priced elephant tier, under the same elephant-only exclusion.
        if (purtBuildingInfo.StoneForElephant_2 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo44 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForElephant_2,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceElephant,
                rightOverlaySpriteName = "elephant_icon"
            };
            this.mPortTradeList.Add(portTradeInfo44);
        }
        if (purtBuildingInfo.StoneForElephant_3 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo45 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.StoneForElephant_3,
                resourceLeft = Building.PortTradeResource.Stone,
                leftOverlaySpriteName = "stone_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceElephant,
                rightOverlaySpriteName = "elephant_icon"
            };
            this.mPortTradeList.Add(portTradeInfo45);
        }
        // For elephants the stone tiers come before the gold tiers, which is the opposite order to
        // the camel offers. RenewPortTrade picks at random, so this order only matters to code
        // that reads the list in sequence.
        if (purtBuildingInfo.GoldForElephant_1 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo46 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForElephant_1,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceElephant,
                rightOverlaySpriteName = "elephant_icon"
            };
            this.mPortTradeList.Add(portTradeInfo46);
        }
        // Remaining gold-priced elephant tiers. Each configured tier is its own entry, so it also
        // gets its own equal share in the random pick.
        if (purtBuildingInfo.GoldForElephant_2 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo47 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForElephant_2,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceElephant,
                rightOverlaySpriteName = "elephant_icon"
            };
            this.mPortTradeList.Add(portTradeInfo47);
        }
        if (purtBuildingInfo.GoldForElephant_3 > 0 && CharacterManager.Instance().GetCurrentSpruceType() != CharacterType.CharacterType_Elephant)
        {
            Building.PortTradeInfo portTradeInfo48 = new Building.PortTradeInfo
            {
                amountLeft = purtBuildingInfo.GoldForElephant_3,
                resourceLeft = Building.PortTradeResource.Gold,
                leftOverlaySpriteName = "gold_icon",
                amountRight = 1,
                resourceRight = Building.PortTradeResource.SpruceElephant,
                rightOverlaySpriteName = "elephant_icon"
            };
            this.mPortTradeList.Add(portTradeInfo48);
        }
    }
	
	/// <summary>
	/// Rebuilds the offer list from current game state and picks one entry uniformly at random, so
	/// offers that have stopped applying, such as priests at the cap, cannot be chosen.
	/// </summary>
	private void RenewPortTrade()
	{
		BuildPortTradeList();
		// The integer overload of Random.Range excludes its upper bound, so with 3 offers the
		// index is 0, 1 or 2. With an empty list, Range(0, 0) returns 0, and the indexer on the
		// next line throws ArgumentOutOfRangeException.
		int index = UnityEngine.Random.Range(0, mPortTradeList.Count);
		// mCurrentPortTradeInfo holds the chosen offer until the next call to RenewPortTrade.
		mCurrentPortTradeInfo = mPortTradeList[index];
	}

	/// <summary>
	/// Moves the port into its activating state and measures that phase from zero. The timer is
	/// reset before it is started, so no time left over from an earlier phase is counted.
	/// </summary>
	public void ActivatePort()
	{
		CurrentState = new Building.StatePortActivating();
		mBuildingTimer.resetTime();
		mBuildingTimer.startTime();
	}

	/// <summary>
	/// Starts a trade: it switches to the waiting-and-trading state, stops the port trade timer and
	/// restarts the building timer from zero. It uses mTraderSprite without a null check, so a
	/// trader sprite must exist here; StopMarketSound sets that field to null.
	/// </summary>
	public void Exchange()
	{
		CurrentState = new Building.StatePortWaitingAndTrading();
		mPortTradeTimer.stopTime();
		mBuildingTimer.resetTime();
		mBuildingTimer.startTime();
		// The looping sound handle is kept in mTraderAudio so that StopMarketSound can fade it out
		// later.
		mTraderAudio = AudioManager.PlayLoopingSFX("21_Trade_talk");
		mTraderSprite.PlayAnim("trader_talk", true);
	}

	/// <summary>
	/// Turns a fraction into seconds on the collect timer. For example, a progress of 0.5 with a
	/// 3600-second interval forces the timer to 1800. A progress of 1 or more makes the next
	/// UpdateCollect treat the rent as ready.
	/// </summary>
	public void SetCollectProgress(float progress)
	{
		mCollectTimer.forceTime(progress * mCurrentBuildingInfo.TimeBetweenCollectionInSeconds);
	}

	/// <summary>
	/// Port and market share the same trader audio and sprite fields, so stopping the port sound
	/// goes through the market routine.
	/// </summary>
	public void StopPortSound()
	{
		StopMarketSound();
	}
	
	/// <summary>
	/// Fades out the trader's looping sound over 0.1 seconds and releases the trader sprite.
	/// Because mTraderSprite is set to null, a second call skips the sprite block.
	/// </summary>
	public void StopMarketSound()
	{
		if (mTraderAudio != null)
		{
			AudioManager.FadeOutAndDestroyLoopingSFX(mTraderAudio, 0.1f);
		}
		if (mTraderSprite != null)
		{
			mTraderSprite.FreeSprite();
			mTraderSprite = null;
			// Only when the "trade_available" effect is playing is it hidden, paused and placed
			// back on the building's center. This handling only runs if a trader sprite existed,
			// since it sits inside that block.
			if (mEffectsSprite.IsAnimPlaying("trade_available"))
			{
				mEffectsSprite.hidden = true;
				mEffectsSprite.SetCenterPosition(mCurrentSprite.GetCenterPosition());
				mEffectsSprite.PauseAnim();
				// The effect is placed one Z unit below the building sprite so that its depth is
				// set relative to the building.
				mEffectsSprite.SetZ(mCurrentSprite.GetZ() - 1f);
			}
		}
	}

	/// <summary>
	/// Does nothing until mCollectTimer reaches TimeBetweenCollectionInSeconds. After that it marks
	/// the rent as available, shows the collect icon with the CollectedGold amount, hides the
	/// progress bar and plays the ready sound.
	/// </summary>
	private void UpdateCollect()
	{
		if (mCollectTimer.getTime() < mCurrentBuildingInfo.TimeBetweenCollectionInSeconds)
		{
			return;
		}
		CurrentState = new Building.StateRentAvailable();
		// The icon text is CollectedGold as a number, and the icon is offset 32 units on Y from
		// its anchor.
		SetIcon("collect_icon", mCurrentBuildingInfo.CollectedGold.ToString(), new Vector2(0f, 32f));
		UpdateProgressBar(false);
		AudioManager.PlaySFX("04_rent_ready");
		// The tutorial click animation is shown only in scenarios that set
		// mScenario_DisplayClickAnimOnRent. All other rent completions end here.
		if (!mScenario_DisplayClickAnimOnRent)
		{
			return;
		}
		Vector3 displayAnimPosition = new Vector3(0f, -115f, 0f);
		// This lookup requires an object named "TutorialAnimation" that has a TutorialAnimation
		// component. If either is missing, the chained call throws a NullReferenceException.
		TutorialAnimation tutorialAnimation = GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>();
		// The animation is placed 115 units below the building center. The value returned is kept
		// in mScenario_IsTutorialAnim.
		mScenario_IsTutorialAnim = tutorialAnimation.DisplayTutorialAnimation(mBuildingCenterPosition + displayAnimPosition, mScenario_AnimTypeOnRent);
	}

	/// <summary>
	/// Removes this building's obstacle from route finding and removes its box collider. A bridge
	/// is not marked as destroyed, because isBridge sets mIsObstacleDestroyed to false, while any
	/// other obstacle is marked true.
	/// </summary>
	public void DestroyObstacle(bool isBridge)
	{
		RouteEngine.Remove(Obstacle);
		mIsObstacleDestroyed = !isBridge;
        // Unity's Destroy takes effect at the end of the frame, so the collider may still answer
        // raycasts for the rest of this frame.
        Destroy(GetComponent<BoxCollider>());
		// Accessibility is recomputed after the route removal, so it sees the new route layout.
		BuildingManager.Instance().UpdateAccessibleBuildings();
	}

	/// <summary>
	/// Gives the front part of the bridge and the main sprite the same color value, then releases
	/// the construction sprite. Since mConstructingSprite is set to null, calling this again before
	/// a new construction sprite is set would fail on FreeSprite.
	/// </summary>
	public void ShowRepairedBridge()
	{
		mBridgeFrontPartSprite.SetColor(new Color(0f, 0f, 0f, 1f));
		mCurrentSprite.SetColor(new Color(0f, 0f, 0f, 1f));
		mConstructingSprite.FreeSprite();
		mConstructingSprite = null;
	}
}
