/// <summary>
/// Saved by name with each achievement.
/// </summary>
public enum AchievementState
{
	// 0 is the state of an achievement with no save.
	NotAchieved,
	AchievedButNotSeen,
	Achieved,
	Locked
}
