/*
 * Stores thief tuning values and picks a disguise skin using cumulative percentage weights.
 */
using UnityEngine;

public class ThiefBuildingInfo : BuildingInfo
{
	public enum ThiefSkin
	{
		Normal,
		Tree,
		Camel,
		None
	}
	
	public float Speed;
	
	public float MinimumFrequencyInSeconds;
	public float MaximumFrequencyInSeconds;
	public float TimeToStealInSeconds;
	
	public int GoldPossesed;
	public float TimeToGetBackMoneyInSeconds;
	public int MaximumGoldStolen;
	
	public int[] ThiefSkinChances = new int[3];
	
	public ThiefSkin GetRandomSkin ()
	{
		// The roll is 0 to 100. With weights {30, 50, _}, 0 to 30 gives Normal, 31 to 80 gives
		// Tree and anything else gives Camel, and a zero weight skips its skin.
		int random = Random.Range (0, 101);
		
		if (ThiefSkinChances [0] != 0 && random <= ThiefSkinChances [0]) {
			return ThiefSkin.Normal;
		} else if (ThiefSkinChances [1] != 0 && random <= ThiefSkinChances [0] + ThiefSkinChances [1]) {
			return ThiefSkin.Tree;
		} else {
			return ThiefSkin.Camel;
		}
	}

}
