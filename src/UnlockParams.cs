/// <summary>
/// One queued reward for UI_Unlock: a given character or item, or a chest of a rarity.
/// </summary>
public class UnlockParams
{
	public bool giveCharacter;
	public string id;
	public ChestSystem.ChestRarities chestRarities;
	public bool skipOpening;
	public bool disableMap;

	public UnlockParams(bool _giveCharacter, string _id, ChestSystem.ChestRarities _chestRarities, bool _skipOpening, bool _disableMap)
	{
		giveCharacter = _giveCharacter;
		id = _id;
		chestRarities = _chestRarities;
		skipOpening = _skipOpening;
		disableMap = _disableMap;
	}
}
