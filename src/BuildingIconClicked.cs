/*
 * Turns a raycast hit on a building icon into a rent pickup. Once SetBuilding has linked a
 * building with rent available, it sets ContinueScript's flag, dispatches a priest and raises the
 * RentClicked scenario trigger.
 */
using UnityEngine;

public class BuildingIconClicked : MonoBehaviour {
	private Building mAssociatedBuilding = null;

	public void OnHitByRayCast(int nbHits)
	{
		if (mAssociatedBuilding == null || !mAssociatedBuilding.IsRentAvailable())
		{
			return;
		}
		
		if (mAssociatedBuilding != null)
		{
			ContinueScript.ActionTrigerred = true;
			mAssociatedBuilding.DispatchPriest();
			ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.RentClicked());
		}
	}
	public void SetBuilding(Building building)
	{
		mAssociatedBuilding = building;
	}
}
