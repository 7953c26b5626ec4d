/*
 * Holds a temple's gold caps: the total kept and the amount per collect.
 */
using UnityEngine;

public class TempleBuildingInfo : BuildingInfo {
	public int MaximumGoldKept;
	public int MaximumGoldPerCollect;
}
