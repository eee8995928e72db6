/// <summary>
/// How active perks of one type combine; parsed by name from Perks.csv.
/// </summary>
public enum PerkCombinations
{
	Additive,
	Multiplicative,
	Unique
}
