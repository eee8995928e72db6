/// <summary>
/// Lists the stages a mini-game can be in: not started, in play, paused, EOR.
/// </summary>
public enum MiniGameStates
{
	NotStarted,
	InPlay,
	Paused,
	EOR
}
