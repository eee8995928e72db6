/*
 * Achievement for collecting a number of tokens in one round of a given mini-game. savedCoins
 * holds the best round reported by AchievementManager.RegisterCoinAchievement. Refresh completes
 * the achievement once savedCoins reaches the CSV target scaled by a remote config multiplier.
 * FillProgress is always 0, so no partial progress is shown. Progress round-trips through
 * AchievementCoinSaveData JSON.
 */
using UnityEngine;

public class Achievement_Coins : Achievement
{
    public MiniGameType gameType;

    private int _coinsRequired;
    /// <summary>
    /// The result is truncated. For example, 50 tokens with a multiplier of 1.2 gives 60.
    /// </summary>
    public int coinsRequired {get {return (int)(_coinsRequired * achievementRequirementMultiplier); }}
    public int savedCoins = 0;

    /******************************START OF CSV READ******************************/
    public override void Init(string[] _csvData)
    {
        base.Init(_csvData);

        string entry = _csvData[(int)CSVColumns.MiniGameType];
        gameType = UnityUtil.ParseEnum<MiniGameType>(entry);

        entry = _csvData[(int)CSVColumns.CoinsRequired];
        _coinsRequired = UnityUtil.ParseInt(entry);
    }

    private enum CSVColumns
    {
        /// <summary>
        /// Numbering continues from the base columns, so MiniGameType is column 2 and CoinsRequired
        /// is column 3.
        /// </summary>
        MiniGameType = BaseCSVColumns.Count,
        CoinsRequired
    }
    /******************************END OF CSV READ******************************/

    public override void Refresh(bool _showHeader = true)
    {
        if (achievementState == AchievementState.NotAchieved)
        {
            if (savedCoins >= coinsRequired)
                SetComplete(_showHeader);
        }
    }

    public override string DisplayString
    {
        get
        {
            return "Collect " + coinsRequired + " Tokens in a single round";
        }
    }
    
    public override float FillProgress
    {
        get
        {
            return 0f;
        }
    }

    public override void ReadSaveData(string _serializedData)
    {
        AchievementCoinSaveData coinSaveData = JsonUtility.FromJson<AchievementCoinSaveData>(_serializedData);
        ReadSaveData(coinSaveData);

        savedCoins = coinSaveData.savedCoins;
    }

    public override string Serialize()
    {
        AchievementCoinSaveData saveData = new AchievementCoinSaveData();
        saveData.RegisterSaveData(this);
        return JsonUtility.ToJson(saveData);
    }

    public override void SetComplete(bool _showHeader = true)
    {
        base.SetComplete(_showHeader);
        // The stored coins are set to the target so the saved value matches a completed state.
        savedCoins = coinsRequired;
    }

    public override void UpdateRemoteVariables()
    {
        achievementRequirementMultiplier = Config.GetFloat("achievement_coins_required_multiplier");
    }
}
