public enum BuildingHUDNotificationType
{
	// 0 is a placeholder: UIMap.Init makes no pool for the zero value.
	None,
	CashActive,
	PerkActive,
	RepairInProgress,
	CharacterUnlocked,
	AchievementUnlocked,
	CoinCollected,
	ReadyToRepair
}
