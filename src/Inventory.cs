/*
 * Keeps integer counts per enum value in generic collections for currencies, building perks and
 * collectibles. Each collection raises a change event with the new and old amounts, and persists
 * through SaveHandler with one key per value. Load and Save walk every value of each enum, Invalid
 * included.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Inventory {
	public class Collection<T> {
		public delegate void ChangeEvent(T type, int newAmount, int oldAmount);
		public event ChangeEvent AmountChangedEvent;

		Dictionary<T, int> Items = new Dictionary<T, int>();

		public Collection() { }

		/// <summary>
		/// A missing item starts at 0 before the amount is added; Subtract lowers a count by
		/// passing a negative amount here, and the event receives the new total and then the old
		/// one.
		/// </summary>
		public void Add(T item, int amount, bool save=false)
        {
			if(Items.ContainsKey(item) == false) {
				Items.Add(item, 0);
			}
			int oldAmount = Items[item];
			Items[item] += amount;
			if (AmountChangedEvent != null) {
				AmountChangedEvent(item, Items[item], oldAmount);
			}
			if (save) {
				Save(item);
			}
		}

		public bool Subtract(T item, int amount, bool save=false)
        {
			// Refuses when the item is absent or short, so taking exactly what is held is allowed:
			// 5 minus 5 leaves 0 and returns true.
			if(Items.ContainsKey(item) == false || Items[item] < amount) {
				Debug.LogWarning("Inventory item " + item + " is going into negative");
				return false;
			}
			else {
				Add(item, -amount, save);
				return true;
			}
		}
		/// <summary>
		/// Overwrites with no floor and fires the event even when the amount is unchanged; an item
		/// seen for the first time reports an old amount of 0.
		/// </summary>
		public void Set(T item, int amount, bool save = false) {
			int oldAmount = 0;
			if (Items.ContainsKey(item)) {
				oldAmount = Items[item];
			}
			Items[item] = amount;
			if(AmountChangedEvent != null) {
				AmountChangedEvent(item, amount, oldAmount);
			}
			if(save) {
				Save(item);
			}
		}
		public int Get(T item)
        {
			return Items.ContainsKey(item) ? Items[item] : 0;
		}

		private string GetPlayerPrefsString(T item) {
			// ToString is not overridden here, so the middle part is the collection's type name,
			// which keeps the keys of different collections apart; Tokens in Currencies becomes
			// "Inventory_" plus that name plus "_Tokens".
			return "Inventory_" + ToString() + "_" + item.ToString();
		}

		public void Load(T item) {
			// Goes through Set without saving, so listeners hear every loaded value, and a missing
			// key loads as 0.
			Set(item, SaveHandler.GetInt(GetPlayerPrefsString(item), 0));
		}
		public void Save(T item) {
			SaveHandler.SetInt(GetPlayerPrefsString(item), Get(item));
		}
	}

	public enum CurrencyTypes {
		Invalid = -1,
		Tokens = 0,
		CurrentScore,
		PyramidRun_HighScore,
		SpaceDrift_HighScore,
		AeroplaneCruise_HighScore,
		SkiAdventure_Highscore,
		AllMinigamesHighscore
	}

	public enum BuildingPerkTypes {
		Invalid = -1,
		AddLifePoint = 0,
		TokensIncrease,
		LootChanceIncrease,
		ScoreIncrease,
		TokensIncrease2
	}

	public enum CollectibleTypes {
		ReplaceMeWithSomething = 0,
		ReplaceMeWithSomethingElse
	}

	public static Collection<CurrencyTypes> Currencies = new Collection<CurrencyTypes>();

	public static Dictionary<CurrencyTypes, string> CurrencyNames = new Dictionary<CurrencyTypes, string>();

	public static Collection<BuildingPerkTypes> BuildingPerks = new Collection<BuildingPerkTypes>();

	public static Collection<CollectibleTypes> Collectibles = new Collection<CollectibleTypes>();

	public static void Save() {
		foreach(CurrencyTypes type in Enum.GetValues(typeof(CurrencyTypes))) {
			Currencies.Save(type);
		}
		foreach(BuildingPerkTypes type in Enum.GetValues(typeof(BuildingPerkTypes))) {
			BuildingPerks.Save(type);
		}
		foreach(CollectibleTypes type in Enum.GetValues(typeof(CollectibleTypes))) {
			Collectibles.Save(type);
		}
	}

	public static void Load() {
		foreach(CurrencyTypes type in Enum.GetValues(typeof(CurrencyTypes))) {
			Currencies.Load(type);
		}
		foreach(BuildingPerkTypes type in Enum.GetValues(typeof(BuildingPerkTypes))) {
			BuildingPerks.Load(type);
		}
		foreach(CollectibleTypes type in Enum.GetValues(typeof(CollectibleTypes))) {
			Collectibles.Load(type);
		}
	}

	public static CurrencyTypes GetMaxCurrencyType(CurrencyTypes _baseCurrency) {
		// Appends "_Max" to the currency name, so Tokens becomes Tokens_Max, and parses that with
		// UnityUtil.ParseEnum.
		string maxClassName = _baseCurrency.ToString() + "_Max";
		return UnityUtil.ParseEnum<CurrencyTypes>(maxClassName);
	}
		
	public static string GetNameForCurrency(CurrencyTypes type) {
		// The dictionary indexer throws KeyNotFoundException for a type that has no entry.
		return Inventory.CurrencyNames[type];
	}
}
