public enum KitDifficulty
{
	// 0 to 3 in this order: KitManager loops over (KitDifficulty)i.
	VeryEasy,
	Easy,
	Medium,
	Hard
}
