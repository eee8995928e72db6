/*
 * Loads cosmetic item definitions from a CSV resource, indexes them by id, by character and by
 * rarity, and tracks which items the player owns. Init must run first: it clears every static
 * table, reads the item CSV, then the chest CSVs, and finally restores owned items from the save
 * string. Ownership lives in two parallel static collections, a dictionary for lookup and a list
 * that keeps unlock order for saving, and unlocks go through UnlockCosmetic so both stay in step.
 * Chest rewards draw from the rarity tables with weights that change for owned items and for items
 * whose character is locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CosmeticSystem
{
	public class CosmeticItemParams {
		public string id;
		public string meshName;
		public string characterId;
		public string locTitle;
		public Rarity rarity;
		public MapType? requiredMap;
		public PerkTypes? perkType;
		public float perkAmount;
		public string spriteName;
		public float weight;

		/// <summary>
		/// Builds one item from a split CSV row, reading each column at the index of its CSVFields
		/// entry. RequiredMap, PerkType and PerkAmount are read only when the row is long enough,
		/// and blank cells there become null or 0; rarity is the enum's integer value. For example
		/// the row "a,m,c,t,2,,,,s,1.5" gives rarity (Rarity)2, no required map, no perk,
		/// perkAmount 0 and weight 1.5.
		/// </summary>
		public CosmeticItemParams(string[] _csvData) {
			{
				string data = _csvData[(int)CSVFields.ItemID];
				this.id = data;
			}

			{
				string data = _csvData[(int)CSVFields.MeshName];
				this.meshName = data;
			}

			this.characterId = _csvData[(int)CSVFields.CharacterID];

			{
				string data = _csvData[(int)CSVFields.LocTitle];
				this.locTitle = data;
			}

			{
				string data = _csvData[(int)CSVFields.ItemRarity];
				this.rarity = (Rarity)System.Int32.Parse(data);
			}

			if (_csvData.Length > (int)CSVFields.RequiredMap) {
				string data = _csvData[(int)CSVFields.RequiredMap];
				if (string.IsNullOrEmpty(data))
					this.requiredMap = null;
				else
					this.requiredMap = UnityUtil.ParseEnum<MapType>(data);
			}
			else {
				this.requiredMap = null;
			}
			
			if (_csvData.Length > (int)CSVFields.PerkType) {
				string data = _csvData[(int)CSVFields.PerkType];
				if (string.IsNullOrEmpty(data))
					this.perkType = null;
				else
					this.perkType = UnityUtil.ParseEnum<PerkTypes>(data);
			}
			if (_csvData.Length > (int)CSVFields.PerkAmount)
			{
				string data = _csvData[(int)CSVFields.PerkAmount];
				if (string.IsNullOrEmpty(data))
					this.perkAmount = 0;
				else
					this.perkAmount = System.Single.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
			}

			{
				string data = _csvData[(int)CSVFields.SpriteName];
				this.spriteName = data;
			}

			{
				string data = _csvData[(int)CSVFields.Weight];
				// PerkAmount and Weight are read in the invariant culture, so the CSV's decimal point
				// parses the same on locales that write a comma.
				this.weight = System.Convert.ToSingle(data, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		public string LocalisedTitle => LocManager.Translate(this.locTitle);
		/// <summary>
		/// The description key is the title key with "_description" appended, so a title key
		/// hat_title reads hat_title_description.
		/// </summary>
		public string LocalisedDescription => LocManager.Translate(this.locTitle + "_description");

		/// <summary>
		/// Column order of the CSV; each member's integer value is the column index it is read
		/// from.
		/// </summary>
		enum CSVFields {
			ItemID,
			MeshName,
			CharacterID,
			LocTitle,
			ItemRarity,
			RequiredMap,
			PerkType,
			PerkAmount,
			SpriteName,
			Weight
		}
	}

	public class CosmeticItemStats {
		public enum CosmeticItemViewState { UnlockedButNotSeen, Unlocked };
		public string id = string.Empty;
		/// <summary>
		/// Marks whether an unlocked item has been shown yet; new stats start as
		/// UnlockedButNotSeen.
		/// </summary>
		public CosmeticItemViewState viewState;

		public CosmeticItemStats(string _id) {
			this.id = _id;
			this.viewState = CosmeticItemViewState.UnlockedButNotSeen;
		}

		/// <summary>
		/// Null when the id is not in the loaded parameter database.
		/// </summary>
		public CosmeticItemParams Params => CosmeticSystem.GetCosmeticItemParams(this.id);

		/// <summary>
		/// Each record ends in ';', which Save strips from the last one and ReadSaveData splits on.
		/// </summary>
		public string Serialize() {
			return JsonUtility.ToJson(this) + ';';
		}
	}

	/// <summary>
	/// Items with unique ids in CSV order, assigned at the end of ReadCSV and walked by
	/// DebugUnlockAll.
	/// </summary>
	private static CosmeticSystem.CosmeticItemParams[] ParametersIterator;

	static Dictionary<string, CosmeticItemParams> ParametersDatabase = new Dictionary<string, CosmeticItemParams>();

	public static Dictionary<Rarity, CosmeticItemParams[]> itemsByRarity = new Dictionary<Rarity, CosmeticItemParams[]>();
	public static Dictionary<string, List<CosmeticItemParams>> allItemsByCharacter = new Dictionary<string, List<CosmeticItemParams>>();
	/// <summary>
	/// allOwnedItems and ownedItemsIterator hold the same stats objects; the list keeps unlock
	/// order for Save.
	/// </summary>
	public static Dictionary<string, CosmeticItemStats> allOwnedItems = new Dictionary<string, CosmeticItemStats>();
	public static List<CosmeticItemStats> ownedItemsIterator = new List<CosmeticItemStats>();

	/// <summary>
	/// Needed before ReadCSV on a repeated Init, because ReadCSV adds the three rarity keys with
	/// Dictionary.Add, which throws on a key that already exists.
	/// </summary>
	static void Clear() {
		ParametersDatabase.Clear();
		ownedItemsIterator.Clear();
		itemsByRarity.Clear();
		allItemsByCharacter.Clear();
		allOwnedItems.Clear();
	}	

	/// <summary>
	/// Parses every data row of the item CSV into the lookup tables; if the asset is missing it
	/// logs and returns, leaving itemsByRarity without keys.
	/// </summary>
	static void ReadCSV() {
		List<CosmeticItemParams> parametersIterator = new List<CosmeticItemParams>();
		List<CosmeticItemParams> itemsByRarityCommon = new List<CosmeticItemParams>();
		List<CosmeticItemParams> itemsByRarityEpic = new List<CosmeticItemParams>();
		List<CosmeticItemParams> itemsByRarityLegendary = new List<CosmeticItemParams>();

		TextAsset text = Resources.Load<TextAsset>("Design/CSV/CosmeticItems");
		if(text == null) {
			Debug.LogError("CharactersCSV not found at location: Design/CSV/CosmeticItems");
			return;
		}	
		// Split into lines
		string[] lines = text.text.Split('\n');
		// Starts at 1 to skip the header row; empty lines, such as the one after a trailing
		// newline, are skipped.
		for(int i = 1; i < lines.Length; i++) {
			if(string.IsNullOrEmpty(lines[i]))
				continue;

			// Strips the carriage return left by Windows line endings so the last column parses.
			string lineText = lines[i].TrimEnd('\r');
			// Plain comma split, so no cell may itself contain a comma.
			string[] split = lineText.Split(',');

			CosmeticItemParams parameters = new CosmeticItemParams(split);
			// A duplicate id is logged and kept out of the lookup; a duplicate of the same
			// character is also kept out of the character and rarity lists below.
			if(ParametersDatabase.ContainsKey(parameters.id))
			{
				Debug.LogError("Duplicated Cosmetic Item found with id " + parameters.id + " found in CosmeticSystem.csv");
			}
			else {
				ParametersDatabase.Add(parameters.id, parameters);
				parametersIterator.Add(parameters);
			}

			if (!CosmeticSystem.allItemsByCharacter.ContainsKey(parameters.characterId)) {
				CosmeticSystem.allItemsByCharacter.Add(parameters.characterId, new List<CosmeticItemParams>());
			}
			if (CosmeticSystem.allItemsByCharacter[parameters.characterId].Exists(item => item.id == parameters.id)) {
				Debug.LogError("Duplicated cosmetic item found in CosmeticItems.csv");
				continue;
			}
			else {
				CosmeticSystem.allItemsByCharacter[parameters.characterId].Add(parameters);
			}

			// Only Common, Epic and Legendary get buckets; an item of any other rarity stays in
			// the id and character tables but is never drawn by rarity.
			switch (parameters.rarity) {
				case Rarity.Common:
					itemsByRarityCommon.Add(parameters);
					break;
				case Rarity.Epic:
					itemsByRarityEpic.Add(parameters);
					break;
				case Rarity.Legendary:
					itemsByRarityLegendary.Add(parameters);
					break;
			}
		}
		// The arrays are built once, after every row has been read.
		ParametersIterator = parametersIterator.ToArray();
		itemsByRarity.Add(Rarity.Common, itemsByRarityCommon.ToArray());
		itemsByRarity.Add(Rarity.Epic, itemsByRarityEpic.ToArray());
		itemsByRarity.Add(Rarity.Legendary, itemsByRarityLegendary.ToArray());
	}

	/// <summary>
	/// Restores owned items from the save string; with no saved key it returns without touching
	/// ownership. Items are unlocked with save false so loading does not rewrite the string it is
	/// reading.
	/// </summary>
	static void ReadSaveData() {
		if (!SaveHandler.HasKey("SerializedCosmetics")) {
			return;
		}
		CosmeticSystem.allOwnedItems.Clear();
		CosmeticSystem.ownedItemsIterator.Clear();

		string serializedItems = SaveHandler.GetString("SerializedCosmetics", string.Empty);
		string[] eachItem = serializedItems.Split(';');
		for(int i = 0; i < eachItem.Length; i++) {
			UnlockCosmetic(JsonUtility.FromJson<CosmeticItemStats>(eachItem[i]), false);
		}
	}

	/// <summary>
	/// Rejects an already owned id with a warning; otherwise creates stats in the
	/// UnlockedButNotSeen state and hands them to the other overload.
	/// </summary>
	public static void UnlockCosmetic(string _id, bool _save = true) {
		if (!IsCosmeticUnlocked(_id)) {
			CosmeticItemStats stats = new CosmeticItemStats(_id);
			UnlockCosmetic(stats, _save);
		}
		else {
			Debug.LogWarning("Trying to unlock multiple cosmetics with the same id. Id is: " + _id);
		}
	}

	/// <summary>
	/// Adds the stats to both ownership collections and, when _save is true, rewrites the whole
	/// save string.
	/// </summary>
	public static void UnlockCosmetic(CosmeticItemStats _stats, bool _save = true) {
		if(CosmeticSystem.IsCosmeticUnlocked(_stats.id)) {
			Debug.LogWarning("Trying to unlock multiple cosmetics with the same id. Id is: " + _stats.id);
		}
		else {
			CosmeticSystem.allOwnedItems.Add(_stats.id, _stats);
			CosmeticSystem.ownedItemsIterator.Add(_stats);
			if (_save) {
				Save();
			}
		}
	}

	/// <summary>
	/// Returns the stored list itself, so changes to it change the table; an unknown character gets
	/// a new empty list.
	/// </summary>
	public static List<CosmeticItemParams> GetAllItemsOfCharacter(string _characterID) {
		if (CosmeticSystem.allItemsByCharacter.ContainsKey(_characterID)) {
			return CosmeticSystem.allItemsByCharacter[_characterID];
		}
		return new List<CosmeticItemParams>();
	}

	public static CosmeticItemParams GetCosmeticItemParams(string _id) {
		if(ParametersDatabase.ContainsKey(_id)) {
			return ParametersDatabase[_id];
		}
		else {
			return null;
		}
	}

	public static CosmeticItemStats GetCosmeticItemStats(string _id) { 
		if(IsCosmeticUnlocked(_id)) {
			return CosmeticSystem.allOwnedItems[_id];
		}
		else {
			return null;
		}
	}

	public static bool IsCosmeticUnlocked(string _id) {
		return CosmeticSystem.allOwnedItems.ContainsKey(_id);
	}

	public static bool IsUnlockable(CosmeticItemParams item) {
		return true;
	}

	/// <summary>
	/// Concatenates every owned item's JSON in unlock order and drops the final ';', so two items
	/// give "{...};{...}". With nothing owned it returns and the stored string is left as it was.
	/// </summary>
	public static void Save() {
		if (CosmeticSystem.ownedItemsIterator.Count == 0) {
			return;
		}

		string save = string.Empty;
		for (int i = 0; i < CosmeticSystem.ownedItemsIterator.Count; i++) {
			save += CosmeticSystem.ownedItemsIterator[i].Serialize();
		}
		save = save.Substring(0, save.Length - 1);

		SaveHandler.SetString("SerializedCosmetics", save);
	}

	/// <summary>
	/// Tables are cleared before the CSVs refill them, and saved ownership is read last.
	/// </summary>
	public static void Init(){
		Clear();
		ReadCSV();
		ChestSystem.ChestRewardParams.ReadCSV();
		ChestSystem.DuplicateItemChestTokens.ReadCSV();
		ReadSaveData();
	}

	public static float GetDuplicateMultiplier(ChestSystem.ChestRarities rarity) {
		// The config key uses the lowercased rarity name, so a value named Epic reads
		// chest_epic_duplicate_chance_multiplier_cosmetic.
		return Config.GetFloat(string.Format("chest_{0}_duplicate_chance_multiplier_cosmetic", rarity.ToString().ToLower()));
	}

	public static CosmeticItemParams GetRandomUnlockableItemOfRarity(Rarity rarity, out Rarity newRarity, float duplicateMultiplier) {

        // Each item's weight is multiplied by duplicateMultiplier when already owned and by this
        // value when its character is locked; weight 10 with 0.5 and 0.2 gives 1, while an unowned
        // item of an unlocked character keeps 10.
        float nonUnlockedMultiplier = Config.GetFloat("chest_non_unlocked_cosmetic_multiplier");
		
		newRarity = rarity;
		Rarity iteratedRarity = rarity;
		while (true) {
			CosmeticItemParams toSend = UnityUtil.GetWeightedRandom(itemsByRarity[iteratedRarity], item => {
				if (!IsUnlockable(item)) {
					return 0f;
				}
				float dupMultiplier = IsCosmeticUnlocked(item.id) ? duplicateMultiplier : 1f;
				if (!CharacterManager.IsCharacterUnlocked(item.characterId)) {
					dupMultiplier *= nonUnlockedMultiplier;
				}
				return item.weight * dupMultiplier;
			});

			// When the weighted pick returns null, the search drops to the next lower rarity value
			// and newRarity reports it, so callers learn which rarity was actually given; once the
			// value falls below zero the method returns null with newRarity left at that value.
			if (toSend != null) {
				return toSend;
			}
			else {
				iteratedRarity--;
				newRarity = iteratedRarity;
				if (iteratedRarity < 0) {
					break;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Each unlock goes through UnlockCosmetic with saving on, so the save string is rewritten once
	/// per newly unlocked item.
	/// </summary>
	public static void DebugUnlockAll() {
		for (int i = 0; i < CosmeticSystem.ParametersIterator.Length; i++) {
			CosmeticItemParams param = CosmeticSystem.ParametersIterator[i];
			if (!IsCosmeticUnlocked(param.id)) {
				Debug.Log("[DEBUG] -> Unlocking Cosmetic Item with id: " + param.id);
				UnlockCosmetic(param.id);
			}
		}
	}
}
