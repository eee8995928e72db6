/*
 * JSON snapshots of achievement progress for JsonUtility, which writes the public fields of
 * Serializable classes. Each subclass's RegisterSaveData first stores the shared state through
 * RegisterBaseSaveData, then its own counter. Achievement.ReadSaveData reads the state back by
 * parsing the name.
 */
using System;

[Serializable]
public class AchievementSaveData
{
    public string achievementState;

    public void RegisterBaseSaveData(Achievement _achievement)
    {
        // The state is stored as the enum member's name, so saved data relies on AchievementState
        // member names staying unchanged.
        achievementState = _achievement.AchievementState.ToString();
    }
}

[Serializable]
public class AchievementCoinSaveData : AchievementSaveData
{
    public int savedCoins;

    public void RegisterSaveData(Achievement_Coins _achievement)
    {
        RegisterBaseSaveData(_achievement);
        savedCoins = _achievement.savedCoins;
    }
}

[Serializable]
public class AchievementMiniGameScoreSaveData : AchievementSaveData
{
    public int savedScore;

    public void RegisterSaveData(Achievement_Score _achievement)
    {
        RegisterBaseSaveData(_achievement);
        savedScore = _achievement.savedScore;
    }
}

[Serializable]
public class AchievementCharacterScoreSaveData : AchievementSaveData
{
    public int savedScore;

    public void RegisterSaveData(Achievement_CharacterScore _achievement)
    {
        RegisterBaseSaveData(_achievement);
        savedScore = _achievement.savedScore;
    }
}

[Serializable]
public class AchievementRequirementSaveData : AchievementSaveData
{
    public int savedCount;

    public void RegisterSaveData(Achievement_Requirement _achievement)
    {
        RegisterBaseSaveData(_achievement);
        savedCount = _achievement.savedCount;
    }
}
