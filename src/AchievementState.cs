/// <summary>
/// Saved by name with each achievement.
/// </summary>
public enum AchievementState
{
	// 0 is the state of an achievement with no save.
	NotAchieved,
	AchievedButNotSeen,
	Achieved,
	// Not reached yet: the name UIEOR reads for the plane goal's minimum-score screen.
	Locked = NotAchieved
}
