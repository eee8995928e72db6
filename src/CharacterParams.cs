/// <summary>
/// Holds one character's parameters, read from a CSV row with a fixed column order: id, prefab,
/// rarity, title key, perk type, perk value, perk sprite and weight in columns 0 to 7. Localised
/// texts are looked up by adding suffixes such as "_blurb" or "_perk" to the title key. Lives and
/// hospital time come from Config keys chosen by rarity. Lives also add the amount of any active
/// ExtraLives perk.
/// </summary>
public class CharacterParams
{
    public string id;
    public string prefab;
    public Rarity rarity;
    private string localisedTitleID;
    public PerkTypes perkType;
    public float perkValue;
    public string perkSpriteName;

    public CharacterParams(string[] _csvData)
    {
        string entry = _csvData[0];
        id = entry;

        entry = _csvData[1];
        prefab = entry;

        entry = _csvData[2];
        rarity = UnityUtil.ParseEnum<Rarity>(entry);

        entry = _csvData[3];
        localisedTitleID = entry;

        entry = _csvData[4];
        perkType = UnityUtil.ParseEnum<PerkTypes>(entry);

        entry = _csvData[5];
        // InvariantCulture makes a value like "1.5" parse with a dot on every device locale.
        // float.Parse throws FormatException on text that is not a number.
        perkValue = float.Parse(entry, System.Globalization.CultureInfo.InvariantCulture);

        entry = _csvData[6];
        perkSpriteName = entry;

        entry = _csvData[7];
        weight = System.Convert.ToSingle(entry, System.Globalization.CultureInfo.InvariantCulture);
    }

    
    public string LocalisedName
    {
        get { return LocManager.Translate(localisedTitleID, true); }
    }

    public string LocalisedBlurb
    {
        get { return LocManager.Translate(localisedTitleID + "_blurb", true); }
    }

    public string LocalisedDescription
    {
        get { return LocManager.Translate(localisedTitleID + "_description", true); }
    }
    
    public string LocalisedPerk
    {
        get { return LocManager.Translate(localisedTitleID + "_perk", true); }
    }
	
	public string LocalisedPerkDescription
    {
        get { return LocManager.Translate(localisedTitleID + "_perk_description", true); }
    }

    /// <summary>
    /// The perk amount is truncated to an int before it is added. For example, 3 lives from config
    /// plus a perk amount of 1 gives 4 allowed deaths.
    /// </summary>
    public int NumberOfAllowedDeaths { get { return GetNumLives(rarity) + (int)ManagersMaster.PerkManager.GetActivePerkAmount(PerkTypes.ExtraLives, this); } }
    public float HospitalisationMinutes { get { return GetHospitalDuration(rarity); } }
    /// <summary>
    /// Every character has the same revive cost, whatever its rarity.
    /// </summary>
    public int ReviveCost { get { return 1000; } }

    /// <summary>
    /// A rarity without a case here is logged as an error and returns -1.
    /// </summary>
    static public int GetNumLives(Rarity rarity)
    {
        switch(rarity)
        {
            case Rarity.Common:
                return Config.GetInt("num_character_lives_common");
            case Rarity.Epic:
                return Config.GetInt("num_character_lives_epic");
            case Rarity.Legendary:
                return Config.GetInt("num_character_lives_legendary");
            default:
                UnityEngine.Debug.LogError("Unhandled character lives rarity " + rarity);
                break;
        }

        return -1;
    }

    /// <summary>
    /// Returns minutes from Config per rarity. A rarity without a case here is logged as an error
    /// and returns -1.
    /// </summary>
    static public int GetHospitalDuration(Rarity rarity)
    {
        switch(rarity)
        {
            case Rarity.Common:
                return Config.GetInt("bean_hospital_time_common");
            case Rarity.Epic:
                return Config.GetInt("bean_hospital_time_epic");
            case Rarity.Legendary:
                return Config.GetInt("bean_hospital_time_legendary");
            default:
                UnityEngine.Debug.LogError("Unhandled hospital duration rarity " + rarity);
                break;
        }

        return -1;
    }

    /// <summary>
    /// Set from CSV column 7 in the constructor.
    /// </summary>
    public float weight;
}
