/*
 * Achievement for performing a counted action (hoops, obstacles, flags or helmet rescues) in one
 * round. savedCount keeps the highest count reported by
 * AchievementManager.RegisterRequirementAchievement for the matching requirement. Refresh
 * completes the achievement once savedCount reaches the CSV number scaled by a remote config
 * multiplier. The display text is chosen by requirement type, and progress round-trips through
 * AchievementRequirementSaveData JSON.
 */
using UnityEngine;

public class Achievement_Requirement : Achievement
{
    public AchievementRequirement requirement;

    private int _numberRequired;
    /// <summary>
    /// The result is truncated. For example, 20 with a multiplier of 0.75 gives 15.
    /// </summary>
    public int numberRequired {get {return (int)(_numberRequired * achievementRequirementMultiplier); }}
    public int savedCount = 0;

    /******************************START OF CSV READ******************************/
    public override void Init(string[] _csvData)
    {
        base.Init(_csvData);

        string entry = _csvData[(int)CSVColumns.Requirement];
        requirement = UnityUtil.ParseEnum<AchievementRequirement>(entry);

        entry = _csvData[(int)CSVColumns.NumberRequired];
        _numberRequired = UnityUtil.ParseInt(entry);
    }

    private enum CSVColumns
    {
        /// <summary>
        /// Numbering continues from the base columns, so Requirement is column 2 and NumberRequired
        /// is column 3.
        /// </summary>
        Requirement = BaseCSVColumns.Count,
        NumberRequired
    }
    /******************************END OF CSV READ******************************/

    public override string Serialize()
    {
        AchievementRequirementSaveData saveData = new AchievementRequirementSaveData();
        saveData.RegisterSaveData(this);
        return JsonUtility.ToJson(saveData);
    }

    public override string DisplayString
    {
        get
        {
            return CalculateStringForRequirement();
        }
    }
    
    public override float FillProgress
    {
        get
        {
            return 0f;
        }
    }

    public override void Refresh(bool _showHeader = true)
    {
        if (achievementState == AchievementState.NotAchieved)
        {
            if (savedCount >= numberRequired)
                SetComplete(_showHeader);
        }
    }

    public override void SetComplete(bool _showHeader = true)
    {
        base.SetComplete(_showHeader);
        // The count is set to the target so the saved value matches a completed state.
        savedCount = numberRequired;
    }

    public override void ReadSaveData(string _serializedData)
    {
        AchievementRequirementSaveData requirementSaveData = JsonUtility.FromJson<AchievementRequirementSaveData>(_serializedData);
        ReadSaveData(requirementSaveData);

        savedCount = requirementSaveData.savedCount;
    }

    /// <summary>
    /// A requirement value with no case here produces an empty display string.
    /// </summary>
    private string CalculateStringForRequirement()
    {
        string retVal = string.Empty;

        switch (requirement)
        {
            case AchievementRequirement.Hoops:
                retVal = "Fly through " + numberRequired  + " hoops in a single round";
                break;
            case AchievementRequirement.Obstacles:
                retVal = "Avoid " + numberRequired  + " obstacles in a single round";
                break;
            case AchievementRequirement.Flags:
                retVal = "Ski between " + numberRequired  + " Flags in a single round";
                break;
            case AchievementRequirement.HelmetRescues:
                retVal = "Rescue your helmet " + numberRequired + " times in a single round";
                break;
        }

        return retVal;
    }

    public override void UpdateRemoteVariables()
    {
        achievementRequirementMultiplier = Config.GetFloat("achievement_number_required_multiplier");
        // This line runs for every requirement row during Init as well as on each
        // UpdateAchievementRemoteVariables call.
        Debug.Log("Achievement_Requirement: Remote variable achievementRequirementMultiplier = " + achievementRequirementMultiplier);
    }
}
