/// <summary>
/// The in-round feats counted by requirement achievements; parsed by name from the CSV.
/// </summary>
public enum AchievementRequirement
{
	Hoops,
	Obstacles,
	Flags,
	HelmetRescues
}
