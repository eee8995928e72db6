/// <summary>
/// Base type for achievements built from CSV rows. Init reads the shared id and map columns, then
/// calls UpdateRemoteVariables so each subclass can load its requirement multiplier before anything
/// is compared. Subclasses read their own columns after these. SetComplete moves the state to
/// AchievedButNotSeen and can show the unlock header. The string overload of ReadSaveData is
/// expected to parse JSON and pass the result to the AchievementSaveData overload, which restores
/// the shared state.
/// </summary>
public abstract class Achievement
{
    public string id;
    public MapType mapDependancy;

    protected AchievementState achievementState;
    public AchievementState AchievementState {get {return achievementState;} }

    public abstract string DisplayString { get;}
    public abstract float FillProgress {get;}
    
    /// <summary>
    /// Starts at 1, so a scaled target equals the CSV value until UpdateRemoteVariables replaces
    /// the multiplier.
    /// </summary>
    protected float achievementRequirementMultiplier = 1f;

    public virtual void SetComplete(bool _showHeader = true)
    {
        achievementState = AchievementState.AchievedButNotSeen;

        if (_showHeader)
            ManagersMaster.UIMaster.UIAchievementUnlocked.Init(this);
    }

    public void SetAchievementState(AchievementState _state)
    {
        achievementState = _state;
    }

    public abstract void ReadSaveData(string _serializedData);

    /******************************START OF CSV READ******************************/
    public void ReadSaveData(AchievementSaveData _saveData)
    {
        achievementState = UnityUtil.ParseEnum<AchievementState>(_saveData.achievementState);
    }

    public virtual void Init(string[] _csvData)
    {
        string entry = _csvData[(int)BaseCSVColumns.ID];
        id = entry;

        entry = _csvData[(int)BaseCSVColumns.MapDependancy];
        // An empty map column becomes MapType.NA instead of being parsed.
        mapDependancy = string.IsNullOrEmpty(entry) ? MapType.NA : UnityUtil.ParseEnum<MapType>(entry);

        UpdateRemoteVariables();
    }

    public enum BaseCSVColumns
    {
        ID,
        MapDependancy,
        /// <summary>
        /// Count is the index of the first column a subclass reads, so subclass column enums start
        /// their numbering here.
        /// </summary>
        Count
    }
    /******************************END OF CSV READ******************************/

    public abstract void Refresh(bool _showHeader = true);

    public abstract string Serialize();

    public abstract void UpdateRemoteVariables();
}
