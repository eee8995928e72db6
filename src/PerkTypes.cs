/// <summary>
/// Parsed by name from the perk, character and cosmetic CSVs.
/// </summary>
public enum PerkTypes
{
	Speed,
	FlySkill,
	ExtraAeroplaneHits,
	JumpHeight,
	FireImmune,
	Magnet,
	ExtraLives
}
