/*
 * Each test runs the game twice on one prefs file, disposing the first run before the second opens
 * it, so the second run sees only what the first wrote. The first test completes the repair step
 * of the tutorial, then adds characters and quits; the restart must show the same tokens,
 * building, character count and achievement state. The second test stops after the first tutorial
 * popup, so its debug grants, pause and quit must leave no tokens in the file, and the restart
 * shows fresh-save values.
 */
using System.Collections;
using System.Linq;
using Xunit;

/// <summary>Save and restore: quit and pause write the save once the tutorial's first repair screen was shown, and not before.</summary>
public class SaveTests
{
    /// <summary>
    /// Takes the first achievement the iterator yields and returns its state's name as a string, so
    /// the tests compare names like "NotAchieved" without referring to the game's types.
    /// </summary>
    static string FirstAchievement(GameRun _game)
    {
        object achievement = ((IEnumerable)_game.Static("AchievementManager", "AchievementsIterator")).Cast<object>().First();
        return achievement.GetType().GetProperty("AchievementState").GetValue(achievement).ToString();
    }

    static int Characters(GameRun _game)
    {
        return ((IEnumerable)_game.Static("CharacterManager", "CollectedCharactersIterator")).Cast<object>().Count();
    }

    [Fact]
    public void QuitPastTheTutorialGateSavesAndARestartFindsTokensBuildingsCharactersAndAchievements()
    {
        // One file name shared by both runs, so the second run reads the save the first one wrote.
        string prefs = GameRun.NewPrefsFile();
        int characters;
        using (GameRun game = new GameRun(prefs))
        {
            game.Do("frames 5", "click Popups/Default_FTUE/Confirm", "click Popups/Default_FTUE_2/Confirm", "frames 60", "tap 786 1153", "frames 40", "click Popups/Default_FTUE_2/Confirm",
                "click Demolished/Repair", "frames 3", "key Alpha1", "click DebugMenu/Toggle", "click DebugMenu/Panel/UnlockAllCharacters");
            // Taken before the quit, so the restart's count can be compared with it.
            characters = Characters(game);
            // After the repair the display reads 100, where a fresh start shows 150.
            Assert.Contains("tokensDisplayText: 100", game.Do("show UICurrency", "quit"));
        }
        using (GameRun game = new GameRun(prefs))
        {
            string shown = game.Do("frames 60", "show UICurrency", "click Popups/Default_FTUE/Confirm", "click Popups/Default_FTUE_2/Confirm", "tap 786 1153", "frames 40", "show BuildingInfo/Name", "show BuildingInfo/InConstruction");

            Assert.Contains("tokensDisplayText: 100", shown);
            Assert.Contains("Name: Bakery", shown);
            Assert.Contains("BuildingInfo/InConstruction active", shown);
            Assert.Equal(characters, Characters(game));
            // Guards the equality above: the unlock must really have added characters, or 1 equal
            // to 1 would pass.
            Assert.True(characters > 1);
            Assert.Equal("AchievedButNotSeen", FirstAchievement(game));
        }
    }

    [Fact]
    public void BeforeTheTutorialGatePauseAndQuitWriteNothing()
    {
        string prefs = GameRun.NewPrefsFile();
        using (GameRun game = new GameRun(prefs))
        {
            // Only the first tutorial popup is confirmed, so the repair screen the save waits for
            // is never reached.
            game.Do("frames 5", "click Popups/Default_FTUE/Confirm", "key Alpha1", "click DebugMenu/Toggle", "click DebugMenu/Panel/AddTokens", "click DebugMenu/Panel/UnlockAllCharacters", "pause", "quit");
        }
        // Reads the raw file, so a write of any key containing "Tokens" would fail the test.
        Assert.DoesNotContain("Tokens", System.IO.File.ReadAllText(prefs));
        using (GameRun game = new GameRun(prefs))
        {
            string shown = game.Do("frames 5", "show UICurrency", "show Popups");

            Assert.Contains("tokensDisplayText: 150", shown);
            Assert.Contains("Welcome to Dumbville!", shown);
            Assert.Equal(1, Characters(game));
            Assert.Equal("NotAchieved", FirstAchievement(game));
        }
    }
}
