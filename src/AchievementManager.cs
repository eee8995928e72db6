/*
 * Loads four kinds of achievement from CSV resources into a dictionary keyed by id, a combined
 * list, and one array per kind. It restores each achievement from save data, then refreshes them
 * all without headers. Gameplay code reports progress through the Register methods. Each one
 * updates the saved value of matching achievements whose map is unlocked and that are still
 * NotAchieved, then refreshes that kind so any achievement that has reached its target completes.
 * Init must run before any Register, Refresh, Save or GetAchievement call, because the arrays and
 * AchievementsIterator are only built there. Save writes each achievement's JSON under its id.
 */
using System.Collections.Generic;
using System.Linq;

public class AchievementManager
{
    /// <summary>
    /// Every loaded achievement in load order: coins, character score, mini-game score, then
    /// requirement. It is rebuilt by each Init.
    /// </summary>
    public static Achievement[] AchievementsIterator;

    /// <summary>
    /// Keyed by id across all four kinds, so an id must be unique over all the CSVs. The first row
    /// with an id is kept, and later rows with the same id are logged and dropped.
    /// </summary>
    private static Dictionary<string, Achievement> AchievementDatabase = new Dictionary<string, Achievement>();

    private static List<Achievement> AchievementsList = new List<Achievement>();

    private static Achievement_Coins[] coinAchievements;
    private static Achievement_CharacterScore[] characterScoreAchievements;
    private static Achievement_Score[] miniGameScoreAchievements;
    private static Achievement_Requirement[] requirementAchievements;
    private static bool initialised = false;

    public static void Init()
    {
        // Clearing first lets Init run again without every id being reported as a duplicate of the
        // previous load.
        AchievementDatabase.Clear();
        AchievementsList.Clear();

        InitCoinAchievements();
        InitCharacterScoreAchievements();
        InitMiniGameScoreAchievements();
        InitRequirementAchievements();

        // Built before ReadSaveData because that method walks this array.
        AchievementsIterator = AchievementsList.ToArray();

        // Saved progress is loaded before the refresh, so restored counts are compared against the
        // current scaled targets. Passing false keeps unlock headers from appearing for
        // achievements completed by loaded data.
        ReadSaveData();
        // MUST call refresh on init, otherwise achievements may not count as complete
        Refresh(false);

        initialised = true;
    }

    public static bool IsInitialised()
    {
        return initialised;
    }

    /// <summary>
    /// Row 0 is a header and is skipped. Rows are split on '\n' and have a trailing '\r' trimmed,
    /// so files with either line ending parse the same way. Each row is split on every comma, so a
    /// field cannot contain a comma.
    /// </summary>
    private static void InitCoinAchievements()
    {
        List<Achievement_Coins> list = new List<Achievement_Coins>();

        // read the file and create corresponding score achievements
        UnityEngine.TextAsset achievementsCsv = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Design/CSV/Achievements/AchievementCoin");

        if (achievementsCsv == null)
        {
            UnityEngine.Debug.LogError("No AchievementCoin.csv found at location Design/CSV/Achievements/AchievementCoin");
            return;
        }

        string[] rows = achievementsCsv.text.Split('\n');

        for (int i = 1 ; i < rows.Length ; ++i)
        {
            string[] columns = rows[i].TrimEnd('\r').Split(',');

            // A trailing newline at the end of the file produces an empty last row, and that row
            // is skipped here.
            if (string.IsNullOrEmpty(columns[0]))
                continue;

            Achievement_Coins achievement = new Achievement_Coins();
            achievement.Init(columns);

            // This check covers ids from every kind loaded earlier in Init, not only coin
            // achievements.
            if (!AchievementDatabase.ContainsKey(achievement.id))
            {
                list.Add(achievement);
                AchievementDatabase.Add(achievement.id, achievement);
                AchievementsList.Add(achievement);
            }
            else
            {
                UnityEngine.Debug.LogError("Duplicated Coin Achievement found in database with id " + achievement.id);
            }
        }

        coinAchievements = list.ToArray();
    }

    /// <summary>
    /// Same loading pattern as the coin achievements, applied to the character score CSV.
    /// </summary>
    private static void InitCharacterScoreAchievements()
    {
        List<Achievement_CharacterScore> list = new List<Achievement_CharacterScore>();

        // read the file and create corresponding score achievements
        UnityEngine.TextAsset achievementsCsv = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Design/CSV/Achievements/AchievementCharacterScore");

        if (achievementsCsv == null)
        {
            UnityEngine.Debug.LogError("No AchievementCoin.csv found at location Design/CSV/Achievements/AchievementCharacterScore");
            return;
        }

        string[] rows = achievementsCsv.text.Split('\n');

        for (int i = 1 ; i < rows.Length ; ++i)
        {
            string[] columns = rows[i].TrimEnd('\r').Split(',');

            if (string.IsNullOrEmpty(columns[0]))
                continue;

            Achievement_CharacterScore achievement = new Achievement_CharacterScore();
            achievement.Init(columns);

            if (!AchievementDatabase.ContainsKey(achievement.id))
            {
                list.Add(achievement);
                AchievementDatabase.Add(achievement.id, achievement);
                AchievementsList.Add(achievement);
            }
            else
            {
                UnityEngine.Debug.LogError("Duplicated Achievement found in database with id " + achievement.id);
            }
        }

        characterScoreAchievements = list.ToArray();
    }

    /// <summary>
    /// Same loading pattern, applied to the mini-game score CSV.
    /// </summary>
    private static void InitMiniGameScoreAchievements()
    {
        List<Achievement_Score> list = new List<Achievement_Score>();

        // read the file and create corresponding score achievements
        UnityEngine.TextAsset achievementsCsv = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Design/CSV/Achievements/AchievementMiniGameScore");

        if (achievementsCsv == null)
        {
            UnityEngine.Debug.LogError("No AchievementMiniGameScore.csv found at location Design/CSV/Achievements/AchievementMiniGameScore");
            return;
        }

        string[] rows = achievementsCsv.text.Split('\n');

        for (int i = 1 ; i < rows.Length ; ++i)
        {
            string[] columns = rows[i].TrimEnd('\r').Split(',');

            if (string.IsNullOrEmpty(columns[0]))
                continue;

            Achievement_Score achievement = new Achievement_Score();
            achievement.Init(columns);

            if (!AchievementDatabase.ContainsKey(achievement.id))
            {
                list.Add(achievement);
                AchievementDatabase.Add(achievement.id, achievement);
                AchievementsList.Add(achievement);
            }
            else
            {
                UnityEngine.Debug.LogError("Duplicated Coin Achievement found in database with id " + achievement.id);
            }
        }

        miniGameScoreAchievements = list.ToArray();
    }

    /// <summary>
    /// Same loading pattern, applied to the requirement CSV.
    /// </summary>
    private static void InitRequirementAchievements()
    {
        List<Achievement_Requirement> list = new List<Achievement_Requirement>();

        // read the file and create corresponding score achievements
        UnityEngine.TextAsset achievementsCsv = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Design/CSV/Achievements/AchievementRequirement");

        if (achievementsCsv == null)
        {
            UnityEngine.Debug.LogError("No AchievementRequirement.csv found at location Design/CSV/Achievements/AchievementRequirement");
            return;
        }

        string[] rows = achievementsCsv.text.Split('\n');

        for (int i = 1 ; i < rows.Length ; ++i)
        {
            string[] columns = rows[i].TrimEnd('\r').Split(',');

            if (string.IsNullOrEmpty(columns[0]))
                continue;

            Achievement_Requirement achievement = new Achievement_Requirement();
            achievement.Init(columns);

            if (!AchievementDatabase.ContainsKey(achievement.id))
            {
                list.Add(achievement);
                AchievementDatabase.Add(achievement.id, achievement);
                AchievementsList.Add(achievement);
            }
            else
            {
                UnityEngine.Debug.LogError("Duplicated Coin Achievement found in database with id " + achievement.id);
            }
        }

        requirementAchievements = list.ToArray();
    }

    /// <summary>
    /// An achievement with no saved key keeps the values set by Init and its field defaults.
    /// </summary>
    private static void ReadSaveData()
    {
        // retreive its save data and initialise it
        for (int i = 0 ; i < AchievementsIterator.Length ; ++i)
        {
            string id = AchievementsIterator[i].id;
            if (SaveHandler.HasKey(id))
                AchievementsIterator[i].ReadSaveData(SaveHandler.GetString(id, string.Empty));
        }
    }

    /// <summary>
    /// Does nothing until the FTUE screen "chapter_two_repair_building_Start" has been shown. It
    /// keeps the highest count reported rather than a sum. For example, with a savedCount of 5, a
    /// report of 3 leaves it at 5 and a report of 8 raises it to 8.
    /// </summary>
    public static void RegisterRequirementAchievement(AchievementRequirement _requirement, int _count)
    {
        if (!ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown("chapter_two_repair_building_Start"))
            return;

        for (int i = 0 ; i < requirementAchievements.Length ; ++i)
        {
            Achievement_Requirement achievement = requirementAchievements[i];
            if (ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(achievement.mapDependancy) && achievement.AchievementState == AchievementState.NotAchieved && achievement.requirement == _requirement && _count > achievement.savedCount)
                achievement.savedCount = _count;
        }

        RefreshRequirementAchievements();
    }

    /// <summary>
    /// An accumulative achievement adds _delta; otherwise the best single score is kept. For
    /// example, an accumulative saved score of 100 with a delta of 40 becomes 140. Before the FTUE
    /// screen has been shown, only "ach_score_aero_1" can progress.
    /// </summary>
    public static void RegisterMiniGameScoreAchievement(MiniGameType _gameType, int _score, int _delta)
    {
        for (int i = 0 ; i < miniGameScoreAchievements.Length ; ++i)
        {
            Achievement_Score achievement = miniGameScoreAchievements[i];
            if (ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(achievement.mapDependancy) && achievement.AchievementState == AchievementState.NotAchieved && achievement.gameType == _gameType)
            {

                if (ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown("chapter_two_repair_building_Start"))
                {
                    if (achievement.isAccumulative)
                        achievement.savedScore += _delta;
                    else if (_score > achievement.savedScore)
                        achievement.savedScore = _score;
                }
                else
                {
                    if (achievement.id == "ach_score_aero_1")
                    {
                        if (achievement.isAccumulative)
                            achievement.savedScore += _delta;
                        else if (_score > achievement.savedScore)
                            achievement.savedScore = _score;
                    }
                }

            }
        }

        RefreshMiniGameScoreAchievements();
    }

    /// <summary>
    /// Keeps the best single-round token count for each matching achievement, and only after the
    /// FTUE screen has been shown.
    /// </summary>
    public static void RegisterCoinAchievement(MiniGameType _gameType, int _coinsCollected)
    {
        if (!ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown("chapter_two_repair_building_Start"))
            return;

        for (int i = 0 ; i < coinAchievements.Length ; ++i)
        {
            Achievement_Coins achievement = coinAchievements[i];
            if (ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(achievement.mapDependancy) && achievement.AchievementState == AchievementState.NotAchieved && achievement.gameType == _gameType)
            {
                if (_coinsCollected > achievement.savedCoins)
                    achievement.savedCoins = _coinsCollected;
            }
        }

        RefreshCoinAchievements();
    }

    /// <summary>
    /// Does nothing while "ach_score_aero_1" is still NotAchieved. Only achievements for the given
    /// character id are considered.
    /// </summary>
    public static void RegisterCharacterScoreAchievement(MiniGameType _gameType, string _characterId, int _score, int delta)
    {
        if (GetAchievement("ach_score_aero_1").AchievementState == AchievementState.NotAchieved)
            return;
        
        for (int i = 0 ; i < characterScoreAchievements.Length ; ++i)
        {
            Achievement_CharacterScore achievement = characterScoreAchievements[i];
            if (achievement.characterId != _characterId)
                continue;

            if (ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(achievement.mapDependancy) && achievement.AchievementState == AchievementState.NotAchieved && achievement.gameType == _gameType)
            {
                // For an accumulative achievement the delta is added and then the round score can
                // still replace it, so the result is the larger of the two. For example, saved 100
                // with delta 30 and score 50 gives 130, while saved 10 with delta 5 and score 50
                // gives 50.
                if (achievement.isAccumulative)
                    achievement.savedScore += delta;

                if (_score > achievement.savedScore)
                    achievement.savedScore = _score;
            }
        }

        RefreshCharacterScoreAchievements();
    }

    /// <summary>
    /// Refreshes each kind in load order, passing _showHeader through so Init can complete
    /// achievements silently.
    /// </summary>
    public static void Refresh(bool _showHeader = true)
    {
        RefreshCoinAchievements(_showHeader);
        RefreshCharacterScoreAchievements(_showHeader);
        RefreshMiniGameScoreAchievements(_showHeader);
        RefreshRequirementAchievements(_showHeader);
    }

    private static void RefreshMiniGameScoreAchievements(bool _showHeader = true)
    {
        for (int i = 0 ; i < miniGameScoreAchievements.Length ; ++i)
        {
            miniGameScoreAchievements[i].Refresh(_showHeader);
        }
    }
    
    private static void RefreshCharacterScoreAchievements(bool _showHeader = true)
    {
        for (int i = 0 ; i < characterScoreAchievements.Length ; ++i)
        {
            characterScoreAchievements[i].Refresh(_showHeader);
        }
    }
    
    private static void RefreshCoinAchievements(bool _showHeader = true)
    {
        for (int i = 0 ; i < coinAchievements.Length ; ++i)
        {
            coinAchievements[i].Refresh(_showHeader);
        }
    }

    private static void RefreshRequirementAchievements(bool _showHeader = true)
    {
        for (int i = 0 ; i < requirementAchievements.Length ; ++i)
        {
            requirementAchievements[i].Refresh(_showHeader);
        }
    }

    /// <summary>
    /// Logs an error and returns null for an unknown id, so callers must handle null.
    /// </summary>
    public static Achievement GetAchievement(string _id)
    {
        if (AchievementDatabase.ContainsKey(_id))
            return AchievementDatabase[_id];
        
        UnityEngine.Debug.LogError("No achievement found with id " + _id + " in AchievementDatabase");

        return null;
    }

    /// <summary>
    /// Writes every achievement, including untouched ones, under its id. These are the same keys
    /// that ReadSaveData checks.
    /// </summary>
    public static void Save()
    {
        for (int i = 0 ; i < AchievementsIterator.Length ; ++i)
        {
            SaveHandler.SetString(AchievementsIterator[i].id, AchievementsIterator[i].Serialize());
        }
    }

    /// <summary>
    /// Completes only achievements that are still NotAchieved, and without headers. Each subclass's
    /// SetComplete also sets its saved value to the target. Nothing is saved here.
    /// </summary>
    public static void CompleteAllAchievements()
    {
        for (int i = 0 ; i < AchievementsIterator.Length ; ++i)
        {
            if (AchievementsIterator[i].AchievementState == AchievementState.NotAchieved)
                AchievementsIterator[i].SetComplete(false);
        }
    }

    /// <summary>
    /// Only re-reads the multipliers and does not refresh. An achievement whose target drops below
    /// its saved value completes on the next Refresh or Register call.
    /// </summary>
    public static void UpdateAchievementRemoteVariables()
    {
        for (int i = 0 ; i < AchievementsIterator.Length ; ++i)
            AchievementsIterator[i].UpdateRemoteVariables();
    }
}
