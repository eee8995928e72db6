/*
 * Starts the game on fresh or prepared prefs and checks the first frames. The first test checks
 * that no error was logged, the map and 150 tokens, the welcome tutorial screen, and which map
 * clones are active. The second writes a muted setting into the prefs before the game starts.
 */
using System.IO;
using Xunit;

/// <summary>The start: ManagersMaster wakes every manager, the map shows with the tokens and the first tutorial screen, the saved mute setting holds.</summary>
public class StartTests
{
    [Fact]
    public void StartShowsTheFirstMapTheTokensAndTheWelcomeScreenWithNoError()
    {
        using GameRun game = new GameRun(GameRun.NewPrefsFile());
        string shown = game.Do("frames 5", "show Canvas/Map", "show UICurrency", "show FTUE/chapter_one_welcome_Start", "show Popups", "show Maps/Dumbville(Clone)", "show Maps/Snow(Clone)");

        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
        Assert.Contains("Canvas/Map active", shown);
        Assert.Contains("UICurrency/tokensDisplayText: 150", shown);
        Assert.Contains("chapter_one_welcome_Start active", shown);
        Assert.Contains("Welcome to Dumbville!", shown);
        // Matches takes a regular expression, so the parentheses of "(Clone)" are escaped.
        Assert.Matches("Maps/Dumbville\\(Clone\\) active", shown);
        Assert.Matches("Maps/Snow\\(Clone\\) inactive", shown);
    }

    [Fact]
    public void SavedMuteIsAppliedAtTheStart()
    {
        string prefs = GameRun.NewPrefsFile();
        // Written before GameRun is constructed, so the game reads the setting as it starts; ints,
        // floats and strings each have their own object.
        File.WriteAllText(prefs, "{\"ints\":{\"AudioMuted\":1},\"floats\":{},\"strings\":{}}");
        using GameRun game = new GameRun(prefs);

        Assert.Equal(0f, game.Static("AudioController", "GetGlobalVolume"));
    }
}
