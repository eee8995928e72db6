/*
 * Plain data for saving a map item. RegisterSaveData stores the state as its enum name and the
 * start time as ticks, which MapItem.ReadSaveData parses back. The cash variant fills its two
 * extra fields and then the shared ones.
 */
using UnityEngine;

public class MapItemSaveData
{
	public string mapItemState = string.Empty;
	public long startBuildTime;
	public bool hasBeenSeenByUIOnRepair;
	
	public void RegisterSaveData(MapItem _mapItem)
	{
		mapItemState = _mapItem.CurrentMapItemState.ToString();
		startBuildTime = _mapItem.startBuildTime.Ticks;
		hasBeenSeenByUIOnRepair = _mapItem.hasBeenSeenByUIOnRepair;
	}
}

public class CashGeneratingMapItemSaveData : MapItemSaveData
{
	public float currentCashAmount;
	public long currentProductionTime;

	public void RegisterSaveData(CashGeneratingMapItem _mapItem)
	{
		currentCashAmount = _mapItem.currentCashAmount;
		currentProductionTime = _mapItem.cashProductionTracker.Ticks;

		base.RegisterSaveData(_mapItem);
	}
}
