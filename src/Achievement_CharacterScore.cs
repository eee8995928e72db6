/*
 * Achievement for reaching a score with one specific character in one mini-game, either as a total
 * across rounds (accumulative) or in a single round. Its target is the CSV score scaled by a
 * remote config multiplier. AchievementManager.RegisterCharacterScoreAchievement updates
 * savedScore. Refresh completes the achievement once savedScore reaches the scaled target.
 * Progress is saved and loaded as AchievementCharacterScoreSaveData JSON.
 */
using UnityEngine;

public class Achievement_CharacterScore : Achievement
{
    public string characterId;
    public MiniGameType gameType;

    private int _scoreRequired;
    /// <summary>
    /// The scaled value is truncated toward zero. For example, 1000 with a multiplier of 1.5 gives
    /// 1500, and 7 with 0.5 gives 3.
    /// </summary>
    public int scoreRequired {get {return (int)(_scoreRequired * achievementRequirementMultiplier); }}

    public int savedScore = 0;
    public bool isAccumulative;

    /******************************START OF CSV READ******************************/
    public override void Init(string[] _csvData)
    {
        base.Init(_csvData);

        string entry = _csvData[(int)CSVColumns.CharacterID];
        characterId = entry;

        entry = _csvData[(int)CSVColumns.MiniGameType];
        gameType = UnityUtil.ParseEnum<MiniGameType>(entry);

        entry = _csvData[(int)CSVColumns.ScoreRequired];
        _scoreRequired = UnityUtil.ParseInt(entry);

        entry = _csvData[(int)CSVColumns.Accumulative];
        // Any non-empty text in this column, even "0" or "false", makes the achievement
        // accumulative.
        isAccumulative = !string.IsNullOrEmpty(entry);
    }

    private enum CSVColumns
    {
        /// <summary>
        /// Numbering continues from BaseCSVColumns.Count (2), so CharacterID is column 2 and
        /// Accumulative is column 5.
        /// </summary>
        CharacterID = BaseCSVColumns.Count,
        MiniGameType,
        ScoreRequired,
        Accumulative
    }
    /******************************END OF CSV READ******************************/

    public override string DisplayString
    {
        get
        {
            string typeString = "Earn a score of " + scoreRequired + " with " + LocManager.Translate(characterId, true);

            if (isAccumulative)
                typeString += " total";
            else
                typeString += " in a single round";

            return typeString;
        }
    }
    
    public override float FillProgress
    {
        get
        {
            // Only accumulative achievements show partial progress. For example, a saved score of
            // 250 against a target of 1000 gives 0.25.
            if (isAccumulative)
                return ((float)savedScore)/scoreRequired;
            else
                return 0f;
        }
    }

    public override void Refresh(bool _showHeader = true)
    {
        if (achievementState == AchievementState.NotAchieved)
        {
            if (savedScore >= scoreRequired)
            {
                Debug.Log("Saved Score = " + savedScore);
                Debug.Log("Score Required = " + scoreRequired);
                SetComplete(_showHeader);
            }
        }
    }

    public override void SetComplete(bool _showHeader = true)
    {
        base.SetComplete(_showHeader);
        // Setting the saved score to the target makes the fill read 1, even when completion came
        // from CompleteAllAchievements.
        savedScore = scoreRequired;
    }

    public override string Serialize()
    {
        AchievementCharacterScoreSaveData saveData = new AchievementCharacterScoreSaveData();
        saveData.RegisterSaveData(this);
        return JsonUtility.ToJson(saveData);
    }

    public override void ReadSaveData(string _serializedData)
    {
        AchievementCharacterScoreSaveData scoreSaveData = JsonUtility.FromJson<AchievementCharacterScoreSaveData>(_serializedData);
        ReadSaveData(scoreSaveData);

        savedScore = scoreSaveData.savedScore;
    }

    public override void UpdateRemoteVariables()
    {
        achievementRequirementMultiplier = Config.GetFloat("achievement_character_score_required_multiplier");
    }
}
