public enum Rarity
{
	// Common 0, Epic 1, Legendary 2: CosmeticItems.csv stores the number, it is cast to
	// ChestSystem.ChestRarities, and the fall-back loops count down to 0.
	Common,
	Epic,
	Legendary
}
