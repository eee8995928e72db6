/// <summary>
/// Names are parsed from the achievement CSVs and make the save keys "LockState_<MiniGameType>".
/// </summary>
public enum MiniGameType
{
	None,
	Unset,
	PyramidRun,
	SpaceDrift,
	AeroplaneCruise,
	SkiAdventure
}
