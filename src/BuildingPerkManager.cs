/*
 * MonoBehaviour that tracks active building perks in a list for per-frame iteration and in a
 * dictionary for lookup by type. Init restores perks from the "SerializedPerks" string. Each Unity
 * Update removes perks whose time has run out and calls their OnCompletion. CreatePerk starts a
 * perk of a type unless Inventory already reports that type active. Save joins every perk's
 * ';'-terminated JSON, drops the final ';', and stores the result through SaveHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
public class BuildingPerkManager : MonoBehaviour 
{
    /// <summary>
    /// Maps a perk type to its analytics reward id. Any type without a case here, including
    /// TokensIncrease2, gives "unknown".
    /// </summary>
    public static string GetAnalyticsPerkRewardId(Inventory.BuildingPerkTypes _perkType)
    {
        switch (_perkType)
        {
            case Inventory.BuildingPerkTypes.AddLifePoint:
                return Analytics.kRewardLifePerk;
            case Inventory.BuildingPerkTypes.TokensIncrease:
                return Analytics.kRewardTokensPerk;
            case Inventory.BuildingPerkTypes.LootChanceIncrease:
                return Analytics.kRewardLootChancePerk;
            case Inventory.BuildingPerkTypes.ScoreIncrease:
                return Analytics.kRewardScorePerk;
            default:
                return "unknown";
        }
    }

    private List<BuildingPerk> perkIterator = new List<BuildingPerk>();
    private Dictionary<Inventory.BuildingPerkTypes, BuildingPerk> perkDatabase = new Dictionary<Inventory.BuildingPerkTypes, BuildingPerk>();

    public void Init()
    {
        ReadSaveData();
    }

    private void ReadSaveData()
    {
        string serializedPerks = PlayerPrefs.GetString("SerializedPerks", string.Empty);

        // An empty or missing value means there are no perks to restore.
        if (!string.IsNullOrEmpty(serializedPerks))
        {
            // Splitting on ';' matches the separator that BuildingPerk.Serialize appends. Save
            // removes the last separator, so no empty entry is produced.
            string[] lines = serializedPerks.Split(';');
            foreach (string s in lines)
            {
                // Restored perks are added without calling OnBegin; only CreatePerk calls it.
                AddPerk(new BuildingPerk(JsonUtility.FromJson<PerkSaveData>(s)));
            }
        }
    }

    public void Update()
    {
        UpdatePerks();
    }

    public void UpdatePerks()
    {
        for(int i = 0; i < perkIterator.Count; i++)
        {
            if(perkIterator[i].Update() == false)
            {
                RemovePerk(perkIterator[i]);
            }
        }
    }

    public void Save()
    {
        string serializedData = string.Empty;
        for(int i = 0; i < perkIterator.Count; i++)
        {
            serializedData += perkIterator[i].Serialize();
        }

        if(string.IsNullOrEmpty(serializedData) == false)
        {
            // Drops the final separator. For example, two perks serialize as "{a};{b};" and are
            // stored as "{a};{b}".
            serializedData = serializedData.Substring(0, serializedData.Length - 1);
        }

        SaveHandler.SetString("SerializedPerks", serializedData);
    }

    public void CreatePerk(Inventory.BuildingPerkTypes _perkType)
    {
        // Whether the perk is active is checked through the Inventory count, not through
        // perkDatabase.
        if(Inventory.BuildingPerks.Get(_perkType) > 0)
        {
            Debug.LogError("Perk with type " + _perkType.ToString() + " already in use");
            return;
        }

        BuildingPerk perk = new BuildingPerk(_perkType);
        perk.OnBegin();
        AddPerk(perk);
    }

    //Storage
    private void AddPerk(BuildingPerk _perk)
    {
        // The list check compares instances. The dictionary allows one perk per type, and
        // Dictionary.Add throws if that type is already present.
        if(perkIterator.Contains(_perk) == false)
        {
            perkIterator.Add(_perk);
            perkDatabase.Add(_perk.perkType, _perk);
        }
        else
        {
            Debug.LogError("Multiple Perks found with type " + _perk.perkType);
        }
    }

    private void RemovePerk(BuildingPerk _perk)
    {
        if (perkIterator.Contains(_perk))
        {
            // OnCompletion runs before removal, so the perk's Inventory count is reset to 0.
            _perk.OnCompletion();
            perkDatabase.Remove(_perk.perkType);
            perkIterator.Remove(_perk);
        }
    }

    public BuildingPerk GetPerk(Inventory.BuildingPerkTypes _perkType)
    {
        // Returns null when no perk of that type is active.
        if(perkDatabase.ContainsKey(_perkType) == true)
        {
            return perkDatabase[_perkType];
        }

        return null;
    }

    //Displaying
    public string GetPerkDescription(Inventory.BuildingPerkTypes _perkType)
    {
        // TokensIncrease and TokensIncrease2 share the same text, and any other type returns an
        // empty string.
        switch(_perkType)
        {
            case Inventory.BuildingPerkTypes.AddLifePoint:
                return "All Beans gain 1 life";
            case Inventory.BuildingPerkTypes.LootChanceIncrease:
                return "Increased chance of finding rare items";
            case Inventory.BuildingPerkTypes.ScoreIncrease:
                return "Multiplies score earned in games";
            case Inventory.BuildingPerkTypes.TokensIncrease:
            case Inventory.BuildingPerkTypes.TokensIncrease2:
                return"Multiplies Tokens collected in games";
            default:
                return string.Empty;
        }
    }
}
