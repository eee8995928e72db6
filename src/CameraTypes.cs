/// <summary>
/// Which camera a CameraMapper marks: the map, the UI, or one mini-game's.
/// </summary>
public enum CameraTypes
{
	Map,
	UI,
	PyramidMiniGame,
	SpaceDriftMiniGame,
	AeroplaneCruiseMiniGame,
	SkiAdventureMiniGame
}
