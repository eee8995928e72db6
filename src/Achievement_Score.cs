/*
 * Achievement for earning a score in one mini-game with any character, either as a total across
 * rounds or in a single round. AchievementManager.RegisterMiniGameScoreAchievement adds to
 * savedScore or keeps the best value. Refresh completes the achievement once savedScore reaches
 * the CSV score scaled by a remote config multiplier. Progress round-trips through
 * AchievementMiniGameScoreSaveData JSON.
 */
using UnityEngine;

public class Achievement_Score : Achievement
{
    public MiniGameType gameType;

    private int _scoreRequired;
    /// <summary>
    /// The result is truncated. For example, 5000 with a multiplier of 0.8 gives 4000.
    /// </summary>
    public int scoreRequired {get {return (int)(_scoreRequired * achievementRequirementMultiplier); }}
    public int savedScore = 0;
    public bool isAccumulative;

    private float scoreRequiredMultiplier = 1f;

    /******************************START OF CSV READ******************************/
    public override void Init(string[] _csvData)
    {
        base.Init(_csvData);

        string entry = _csvData[(int)CSVColumns.MiniGameType];
        gameType = UnityUtil.ParseEnum<MiniGameType>(entry);

        entry = _csvData[(int)CSVColumns.ScoreRequired];
        _scoreRequired = UnityUtil.ParseInt(entry);

        entry = _csvData[(int)CSVColumns.Accumulative];
        // Any non-empty text in the Accumulative column makes the achievement accumulative.
        isAccumulative = !string.IsNullOrEmpty(entry);
    }

    private enum CSVColumns
    {
        /// <summary>
        /// Numbering continues from the base columns, so MiniGameType, ScoreRequired and
        /// Accumulative are columns 2, 3 and 4.
        /// </summary>
        MiniGameType = BaseCSVColumns.Count,
        ScoreRequired,
        Accumulative
    }
    /******************************END OF CSV READ******************************/

     public override void ReadSaveData(string _serializedData)
    {
        AchievementMiniGameScoreSaveData scoreSaveData = JsonUtility.FromJson<AchievementMiniGameScoreSaveData>(_serializedData);
        ReadSaveData(scoreSaveData);

        savedScore = scoreSaveData.savedScore;
    }

    public override string Serialize()
    {
        AchievementMiniGameScoreSaveData saveData = new AchievementMiniGameScoreSaveData();
        saveData.RegisterSaveData(this);
        return JsonUtility.ToJson(saveData);
    }

    public override string DisplayString
    {
        get
        {
            if (isAccumulative)
                return "Earn " + scoreRequired + " total score";
            else
                return "Earn " + scoreRequired + " in a single round";
        }
    }
    
    public override float FillProgress
    {
        get
        {
            // For example, an accumulative saved score of 2500 against a target of 5000 fills to
            // 0.5. Single-round achievements always show 0.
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
                SetComplete(_showHeader);
        }
    }

    public override void SetComplete(bool _showHeader = true)
    {
        base.SetComplete(_showHeader);
        // The saved score is set to the target so the fill reads 1 after completion.
        savedScore = scoreRequired;
    }

    public override void UpdateRemoteVariables()
    {
        achievementRequirementMultiplier = Config.GetFloat("achievement_score_required_multiplier");
    }
}
