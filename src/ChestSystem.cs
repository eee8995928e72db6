using System.Collections.Generic;
using UnityEngine;

public class ChestSystem {

    /// <summary>
    /// Chest rarity ranking, from greatest to least. (Shouldn't be changed or inserted between the rarities)
    /// </summary>
    public enum ChestRarities {
        /// <summary>
        /// Order matters: ChestRewardParams casts the CSV's integer column to this enum, so
        /// inserting a value would shift every row.
        /// </summary>
        Common,
        Rare,
        Epic
    }

    /// <summary>
    /// Contains a reward created from a chest
    /// </summary> 
    public class Reward {

        public GameObject prefab;
        /// <summary>
        /// The character's or cosmetic item's id
        /// </summary>
        public string id;

        /// <summary>
        /// The rarity that the chest that this reward was made for is
        /// </summary>
        public ChestRarities chestRarity;
        private bool openedChest;

        /// <summary>
        /// The rarity of the reward alone
        /// </summary>
        public Rarity rarity;

        /// <summary>
        /// Whether or not the reward is a character or cosmetic item
        /// </summary>
        public bool isForCharacter;

        /// <summary>
        /// Whether or not the reward item is alread unlocked
        /// </summary>
        public bool isDuplicate;

        /// <summary>
        /// Count keys are per chest rarity, e.g. "num_Rare_chests_opened"; the first chest of each
        /// rarity goes by its own rule.
        /// </summary>
        public static string kPrefsNumChestsOpened = "num_chests_opened";
        public static string kPrefsNumChestsOpenedRarity = "num_{0}_chests_opened";

        /// <summary>
        /// Creates a random reward while taking into account the specified rarity
        /// </summary>
        /// <param name="_rarity">A ChestRarities value</param>
        public Reward(ChestRarities _rarity) {
            // Store data
            chestRarity = _rarity;
            openedChest = true;

            // Get the boost from the loot chance increase from activated perks
            int lootChanceBoostIndex = Mathf.Clamp(Inventory.BuildingPerks.Get(Inventory.BuildingPerkTypes.LootChanceIncrease), 0, 1);

            // Get the chest loot percentages
            ChestRewardParams rewardParams = ChestRewardParams.chestRewards[_rarity][lootChanceBoostIndex];
            float commonItemRarity = rewardParams.commonItemRarity;
            float rareItemRarity = rewardParams.rareItemRarity;
            float epicItemRarity = rewardParams.epicItemRarity;
            float commonCharacterRarity = rewardParams.commonCharacterRarity;
            float rareCharacterRarity = rewardParams.rareCharacterRarity;
            float epicCharacterRarity = rewardParams.epicCharacterRarity;

            int numOpenedGroup = SaveHandler.GetInt(string.Format(kPrefsNumChestsOpenedRarity, _rarity.ToString()), 0);

            // If this is the first time this rarity chest has been opened, give them a random item
            if (numOpenedGroup == 0) {
                isForCharacter = Random.value > 0.5f;

                // Set the rarity
                rarity = ToRarity(_rarity);
            }

            // Otherwise base chance off rarities
            else {
                // Choose a rarity
                float rand = Random.value;
                // The fields are cumulative bounds from NormalizeProbabilities, checked in
                // ascending order; e.g. bounds 0.4, 0.6, 0.7, 0.9, 0.95, 1.0 and a roll of 0.65
                // give an Epic-tier cosmetic.
                if (rand <= commonItemRarity) {
                    isForCharacter = false;
                    rarity = Rarity.Common;
                }
                else if (rand <= rareItemRarity) {
                    isForCharacter = false;
                    rarity = Rarity.Epic;
                }
                else if (rand <= epicItemRarity) {
                    isForCharacter = false;
                    rarity = Rarity.Legendary;
                }
                else if (rand <= commonCharacterRarity) {
                    isForCharacter = true;
                    rarity = Rarity.Common;
                }
                else if (rand <= rareCharacterRarity) {
                    isForCharacter = true;
                    rarity = Rarity.Epic;
                }
                else {
                    isForCharacter = true;
                    rarity = Rarity.Legendary;
                }
            }

            // Choose the unlockable
            if (isForCharacter) {
                // Rerolls until neither excluded id comes up. The rarity passed out may differ
                // from the one asked for.
                do {
                    id = CharacterManager.GetRandomCharacterIdOfRarity(rarity, out rarity, CharacterManager.GetDuplicateMultiplier(chestRarity));
                }
                while (id == "Stumble" || id == "Botch");

                // Is dupe
                isDuplicate = CharacterManager.IsCharacterUnlocked(id);
            }
            else {
                id = CosmeticSystem.GetRandomUnlockableItemOfRarity(rarity, out rarity, CosmeticSystem.GetDuplicateMultiplier(chestRarity)).id;

                // Is dupe
                isDuplicate = CosmeticSystem.IsCosmeticUnlocked(id);
            }
        }

        /// <summary>
        /// Builds a reward not from a chest, so adding it never counts as a chest opened.
        /// </summary>
        public Reward(bool _isForCharacter, string _id) {
            isForCharacter = _isForCharacter;
            id = _id;
            rarity = isForCharacter ? CharacterManager.GetCharacterParams(id).rarity : CosmeticSystem.GetCosmeticItemParams(id).rarity;
            openedChest = false;
        }

        /// <summary>
        /// Converts the chest rarity value to the regular unlockable rarity
        /// </summary>
        /// <param name="rarity"></param>
        /// <returns></returns>
        public static Rarity ToRarity(ChestRarities rarity) {
            switch (rarity) {
                case ChestRarities.Common:
                    return Rarity.Common;
                case ChestRarities.Rare:
                    return Rarity.Epic;
                case ChestRarities.Epic:
                    return Rarity.Legendary;
            }

            return Rarity.Common;
        }

        /// <summary>
        /// Converts the regular rarity to the proper chest rarity
        /// </summary>
        /// <param name="rarity"></param>
        /// <returns></returns>
        public static ChestRarities ToChestRarity(Rarity rarity) {
            switch (rarity) {
                case Rarity.Common:
                    return ChestRarities.Common;
                case Rarity.Epic:
                    return ChestRarities.Rare;
                case Rarity.Legendary:
                    return ChestRarities.Epic;
            }

            return ChestRarities.Common;
        }

        /// <summary>
        /// Adds this reward to the player's inventory
        /// </summary>
        public void AddToInventory() {
            // Duplicates only give tokens; otherwise the item is unlocked.
            if (isDuplicate) {
                int tokenAmount = DuplicateItemChestTokens.GetTokensForReward(rarity, isForCharacter);
                Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, tokenAmount);
            }
            else if (isForCharacter) {
                CharacterManager.UnlockCharacter(id);
            }
            else {
                CosmeticSystem.UnlockCosmetic(id);
            }

            if (openedChest) {
                SaveHandler.IncrementInt(string.Format(kPrefsNumChestsOpenedRarity, chestRarity.ToString()));
                SaveHandler.IncrementInt(kPrefsNumChestsOpened);
            }
        }

        /// <summary>
        /// Creates the 3D reward under the specified parent in World Space
        /// </summary>
        /// <param name="_parent"></param>
        public GameObject Create3DReward(Transform _parent) {
            // The character to spawn into the scene, either the reward character for character rewards, or the cosmetic's character for cosmetic rewards
            string charId = isForCharacter ? id : CosmeticSystem.GetCosmeticItemParams(id).characterId;

            GameObject spawnedCharacter = CharacterManager.CreateCharacter(charId, _parent);

            // If this reward is a cosmetic, find the appropriate cosmetic and activate it
            if (!isForCharacter) {
                // Cosmetic rewards show the owning character with only that cosmetic mesh turned
                // on, if found.
                CharacterLocators locators = spawnedCharacter.GetComponent<CharacterLocators>();
                locators.Init();
                Transform cosmeticToEquip = locators.GetCosmetic(CosmeticSystem.GetCosmeticItemParams(id).meshName);

                if (cosmeticToEquip != null) {
                    cosmeticToEquip.gameObject.SetActive(true);
                }
            }

            return spawnedCharacter;
        }
    }

    /// <summary>
    /// Contains the reward rarity data specific to a chest
    /// </summary>
    public class ChestRewardParams {
        public ChestRarities chestRarity;

        // Item rarities
        public float commonItemRarity;
        public float rareItemRarity;
        public float epicItemRarity;

        // Character rarities
        public float commonCharacterRarity;
        public float rareCharacterRarity;
        public float epicCharacterRarity;

        /// <summary>
        /// Maps ChestRarities to lists of all the chest reward params for that rarity from greatest to least perk-chance increased probability
        /// </summary>
        public static Dictionary<ChestRarities, List<ChestRewardParams>> chestRewards = new Dictionary<ChestRarities, List<ChestRewardParams>>();

        private enum CSVFields {
            ChestRarity = 0,
            CommonItemRarity,
            RareItemRarity,
            EpicItemRarity,
            CommonCharacterRarity,
            RareCharacterRarity,
            EpicCharacterRarity
        }

        /// <summary>
        /// Expects at least seven columns: chest rarity as an integer, then six weights. A short
        /// row throws, and numbers are read in the invariant culture.
        /// </summary>
        public ChestRewardParams(string[] _csvData) {
            string str = _csvData[(int)CSVFields.ChestRarity];
            chestRarity = (ChestRarities)int.Parse(str);

            str = _csvData[(int)CSVFields.CommonItemRarity];
            commonItemRarity = UnityUtil.ParseFloat(str);

            str = _csvData[(int)CSVFields.RareItemRarity];
            rareItemRarity = UnityUtil.ParseFloat(str);

            str = _csvData[(int)CSVFields.EpicItemRarity];
            epicItemRarity = UnityUtil.ParseFloat(str);

            str = _csvData[(int)CSVFields.CommonCharacterRarity];
            commonCharacterRarity = UnityUtil.ParseFloat(str);

            str = _csvData[(int)CSVFields.RareCharacterRarity];
            rareCharacterRarity = UnityUtil.ParseFloat(str);

            str = _csvData[(int)CSVFields.EpicCharacterRarity];
            epicCharacterRarity = UnityUtil.ParseFloat(str);

            NormalizeProbabilities();
        }

        /// <summary>
        /// Makes it so that all of the rarities add up to one, and they're in the proper order for each chest rarity
        /// </summary>
        private void NormalizeProbabilities() {
            // Create normal values
            float sum = commonItemRarity + rareItemRarity + epicItemRarity + commonCharacterRarity + rareCharacterRarity + epicCharacterRarity;
            commonItemRarity /= sum;
            rareItemRarity /= sum;
            epicItemRarity /= sum;
            commonCharacterRarity /= sum;
            rareCharacterRarity /= sum;
            epicCharacterRarity /= sum;

            // Turn them into incrimental probabilities (ex: 0.5 + 0.5 = 1)
            rareItemRarity += commonItemRarity;
            epicItemRarity += rareItemRarity;
            commonCharacterRarity += epicItemRarity;
            rareCharacterRarity += commonCharacterRarity;
            epicCharacterRarity += rareCharacterRarity;
        }

        /// <summary>
        /// Reads data from a CSV file about reward rarities then populates a dictionary that maps chest rarities to a list reward rarities from greatest to least perk chance
        /// </summary>
        public static void ReadCSV() {
            // Cleared first so reloading does not add rows twice.
            chestRewards.Clear();

            TextAsset csv = Resources.Load<TextAsset>("Design/CSV/ChestRewards");
            if (csv == null) {
                Debug.LogError("ChestRewardCSV not found at location: Design/CSV/ChestRewards");
                return;
            }

            string[] rows = csv.text.Split('\n');
            // Skip 1 because we don't need the table headers
            for (int i = 1; i < rows.Length; i++) {
                if (string.IsNullOrEmpty(rows[i])) {
                    continue;
                }

                // Strips the CR of CRLF files so the last field parses.
                string[] values = rows[i].TrimEnd('\r').Split(',');

                ChestRewardParams param = new ChestRewardParams(values);

                if (!chestRewards.ContainsKey(param.chestRarity)) {
                    chestRewards.Add(param.chestRarity, new List<ChestRewardParams>());
                }

                chestRewards[param.chestRarity].Add(param);
            }
        }
    }

    /// <summary>
    /// Holds the number of gold tiles the player receives when they receive a duplicate character or cosmetic
    /// </summary>
    public class DuplicateItemChestTokens {
        public enum CSVRows {
            Character = 0,
            Cosmetic
        }

        // Map rarity to number of tokens
        private static Dictionary<Rarity, int> characterTokens = new Dictionary<Rarity, int>();
        private static Dictionary<Rarity, int> cosmeticTokens = new Dictionary<Rarity, int>();

        /// <summary>
        /// Reads the token amounts for character vs cosmetics and their unlocked rarities
        /// </summary>
        public static void ReadCSV() {
            characterTokens.Clear();
            cosmeticTokens.Clear();

            TextAsset csv = Resources.Load<TextAsset>("Design/CSV/ChestDuplicateTokens");
            if (csv == null) {
                Debug.LogError("Chest duplicate tokens CSV not found at location: Design/CSV/ChestDuplicateTokens");
                return;
            }

            string[] rows = csv.text.Split('\n');
            // Skip 1 because we don't need the table headers
            for (int i = 1; i < rows.Length; i++) {
                if (string.IsNullOrEmpty(rows[i])) {
                    continue;
                }

                // Remove blank entries resulting from number of columns setup in the csv
                string[] values = rows[i].TrimEnd('\r').Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);

                Dictionary<Rarity, int> dict = null;

                // Determine if we're reading from the character or cosmetic row
                switch ((CSVRows)(i - 1)) {
                    case CSVRows.Character:
                        dict = characterTokens;
                        break;
                    case CSVRows.Cosmetic:
                        dict = cosmeticTokens;
                        break;
                }

                for (int j = 1; j < values.Length; j++) {
                    dict.Add((Rarity)(j - 1), int.Parse(values[j]));
                }
            }
        }

        /// <summary>
        /// Returns the number of tokens for a type of Reward. (character vs cosmetic)
        /// </summary>
        /// <param name="_rarity"></param>
        /// <param name="_isCharacter"></param>
        /// <returns></returns>
        public static int GetTokensForReward(Rarity _rarity, bool _isCharacter) {
            if (_isCharacter) {
                return characterTokens[_rarity];
            }

            return cosmeticTokens[_rarity];
        }
    }
}
