/// <summary>
/// The maps of the world. Names are parsed from the CSVs and make the save keys "Locked_<MapType>".
/// </summary>
public enum MapType
{
	// Value 0 is the first map, which is unlocked from the start (Map.RefreshMapLockState).
	Dumbville,
	Snow,
	Egypt,
	Space,
	Tier1_Map1,
	None,
	NA
}
