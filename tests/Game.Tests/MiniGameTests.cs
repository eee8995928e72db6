/*
 * Plays the mini-game flow through GameRun sessions from a tutorial-complete save that owns two
 * characters, sending commands and checking the returned text. toStart opens Aeroplane Cruise from
 * the map up to its start screen, and most tests begin with it. Some tests also read static
 * members of the game by name, or call the current round's SetState by reflection, to check
 * counts, lives and score rates that the screens alone do not prove.
 */
using System.Globalization;
using System.Linq;
using Xunit;

/// <summary>The mini-game flow (choose a game and a character, play, pause, the end of round) and Aeroplane Cruise, from a save with the tutorial done.</summary>
public class MiniGameTests
{
    /// <summary>
    /// Ends on the start screen, not in play, so each test can read it or press Play itself.
    /// </summary>
    static readonly string[] toStart = { "frames 5", "click Canvas/Map/MiniGames", "click UIMiniGameSelect/AeroplaneCruise", "frames 5" };

    /// <summary>A save with every tutorial screen shown and chapter complete, as FTUEManager writes them, and the first plane score achievement seen.</summary>
    static string TutorialDone(string _current = "Numpty")
    {
        // {0} is replaced with Replace rather than string.Format, since the JSON's own braces
        // would make Format throw.
        string stats = "{\"id\":\"{0}\",\"currentCostumeID\":\"\",\"timeHospitalizedString\":\"\"}";
        // Both characters are saved; _current picks which one the start screen shows.
        return GameRun.Prefs(GameRun.TutorialDone(), ("ach_score_aero_1", "{\"achievementState\":\"Achieved\",\"savedScore\":3}"), ("CurrentCharacterID", _current),
            ("SerializedCharacters", stats.Replace("{0}", "Numpty") + ";" + stats.Replace("{0}", "Bungle")));
    }

    static object Game(GameRun _game)
    {
        object manager = _game.Static("ManagersMaster", "MinigameManager");
        // The round in progress; the repeated end-of-round test calls SetState on this object.
        return manager.GetType().GetProperty("CurrentMiniGame").GetValue(manager);
    }

    [Fact]
    public void TheListShowsTheUnlockedGamesAndTheStartScreenTheOwnedCharacterThenBackReturnsToTheMap()
    {
        using GameRun game = new GameRun(TutorialDone());
        // With this save, Ski Adventure shows only its locked entry.
        string shown = game.Do("frames 5", "click Canvas/Map/MiniGames", "show UIMiniGameSelect/AeroplaneCruise", "show UIMiniGameSelect/SkiAdventure",
            "show UIMiniGameSelect/SkiAdventure_Locked", "click UIMiniGameSelect/AeroplaneCruise", "frames 5", "show UIMiniGameStart");

        Assert.Contains("UIMiniGameSelect/AeroplaneCruise active", shown);
        Assert.Contains("UIMiniGameSelect/SkiAdventure inactive", shown);
        Assert.Contains("UIMiniGameSelect/SkiAdventure_Locked active", shown);
        Assert.Contains("miniGameTitle: Aeroplane Cruise", shown);
        Assert.Contains("beanName: Numpty", shown);
        Assert.Contains("beanLivesText: 3", shown);
        Assert.Contains("beanPerkText: Speedy", shown);

        // Back also leaves the game's world object inactive, not only the start screen.
        shown = game.Do("click UIMiniGameStart/Back", "frames 2", "show UIMiniGameStart", "show Canvas/Map", "show WorldSpaceMaster/AeroplaneCruise");
        Assert.Contains("UIMiniGameStart inactive", shown);
        Assert.Contains("Canvas/Map active", shown);
        Assert.Contains("WorldSpaceMaster/AeroplaneCruise inactive", shown);
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
    }

    [Fact]
    public void AFlightCollectsCoinsAndTheRingThenTheKiteEndsItOnTheEndOfRoundScreenUnlessASafeImpactTakesIt()
    {
        using GameRun game = new GameRun(TutorialDone());
        // The balance before play, so the round's coins can be counted as a difference.
        int tokens = GameRun.Number(game.Do(toStart.Append("show UICurrency").ToArray()), "tokensDisplayText");
        string shown = game.Do("click UIMiniGameStart/Play", "seconds 15", "show HUD_MiniGame", "show EOR", "show UICurrency");

        Assert.Contains("HUD_MiniGame inactive", shown);
        Assert.Contains("EOR active", shown);
        Assert.Equal(1, game.Static("AeroplaneCruiseManager", "HoopsFlownThrough"));
        // One ring flown through and two coins collected, the +2 tokens.
        Assert.Equal(tokens + 2, GameRun.Number(shown, "tokensDisplayText"));
        // The distance flown plus 50 for the ring.
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 100, 120);
        // The round's score is also the best shown.
        Assert.Equal(GameRun.Number(shown, "EOR/Score"), GameRun.Number(shown, "EOR/Best"));
        // A round costs the character one of its 3 lives.
        Assert.Contains("CharacterInfo/Lives: 2", shown);
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));

        // Bungle's extra hit takes the kite; the wind field lifts the plane, and the ground ends the flight further on.
        using GameRun bungle = new GameRun(TutorialDone("Bungle"));
        shown = bungle.Do(toStart.Concat(new[] { "show UIMiniGameStart", "click UIMiniGameStart/Play", "seconds 20", "show EOR" }).ToArray());
        Assert.Contains("beanName: Bungle", shown);
        // The longer flight past the kite scores 128 to 145, against 100 to 120 for the first
        // character.
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 128, 145);
    }

    [Fact]
    public void OnADeviceThatWritesDecimalsWithACommaThePlaneTableReadsAsWrittenAndTheFlightScoresAlike()
    {
        // Numpty's speed is written 6.0 in the table.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE the '.' is a group separator, so "6.0" read with the current culture would
        // become 60; the usual 100 to 120 shows the table is read as written.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using GameRun game = new GameRun(TutorialDone());
            game.Do(toStart);
            string shown = game.Do("click UIMiniGameStart/Play", "seconds 15", "show EOR");
            Assert.InRange(GameRun.Number(shown, "EOR/Score"), 100, 120);
        }
        finally
        {
            // Restored in finally, so a failed assert does not leave de-DE for the tests that
            // follow.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void HoldingClimbsIntoTheCeilingSoonerThanLevelFlightEnds()
    {
        using GameRun game = new GameRun(TutorialDone());
        game.Do(toStart);
        game.Do("click UIMiniGameStart/Play", "frames 5");
        for (int i = 0; i < 20; i++)
        {
            // Each drag moves one pixel, so the input is a press held in place rather than a
            // swipe.
            game.Do("drag 540 900 541 900");
        }
        string shown = game.Do("seconds 3", "show EOR");

        Assert.Contains("EOR active", shown);
        // 1 to 40 is far below the 100-plus of a level flight, so the ceiling ended it early.
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 1, 40);
    }

    [Fact]
    public void PauseStopsTheFlightResumeCountsDownAndGoesOnWithoutRestartingAndExitReturnsToTheCharacterChoice()
    {
        using GameRun game = new GameRun(TutorialDone());
        game.Do(toStart);
        string shown = game.Do("click UIMiniGameStart/Play", "seconds 2", "click HUD_MiniGame/Pause", "show HUD_MiniGame", "show HUD_MiniGame/PauseMenu");
        int paused = GameRun.Number(shown, "HUD_MiniGame/Score");
        Assert.Contains("HUD_MiniGame/PauseMenu active", shown);

        shown = game.Do("seconds 2", "click PauseMenu/Resume", "show HUD_MiniGame");
        // Two seconds spent paused leave the score unchanged.
        Assert.Equal(paused, GameRun.Number(shown, "HUD_MiniGame/Score"));
        // Resume first counts down from 3 before play goes on.
        Assert.Contains("HUD_MiniGame/Countdown: 3", shown);

        shown = game.Do("seconds 4", "show HUD_MiniGame", "show HUD_MiniGame/PauseMenu");
        Assert.Contains("HUD_MiniGame/PauseMenu inactive", shown);
        // Of the 4 seconds, 3 are countdown, so the score gains only a little and starts from the
        // paused value, not from zero.
        Assert.InRange(GameRun.Number(shown, "HUD_MiniGame/Score"), paused + 3, paused + 15);

        shown = game.Do("click HUD_MiniGame/Pause", "click PauseMenu/Exit", "frames 2", "show UIMiniGameStart", "show HUD_MiniGame");
        Assert.Contains("UIMiniGameStart active", shown);
        Assert.Contains("HUD_MiniGame inactive", shown);
    }

    [Fact]
    public void TheEndOfRoundScreenRetriesWithTheAdBoostChangesCharacterSendsToTheHospitalAndReturnsToTheMap()
    {
        using GameRun game = new GameRun(TutorialDone());
        game.Do(toStart);
        string shown = game.Do("click UIMiniGameStart/Play", "seconds 15", "show EOR", "show EOR/Hospital");
        Assert.Contains("CharacterInfo/Lives: 2", shown);
        // The hospital offer stays hidden while the character has lives left.
        Assert.Contains("EOR/Hospital inactive", shown);

        shown = game.Do("click EOR/RetryScoreBoost", "frames 5", "show HUD_MiniGame", "seconds 15", "show EOR", "show EOR/ScoreBoosted");
        Assert.Contains("HUD_MiniGame active", shown);
        Assert.Contains("EOR/ScoreBoosted active", shown);
        // The ad doubles the distance score; the ring adds its 50.
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 160, 200);
        // Lives fall 3, 2, 1 across the rounds.
        Assert.Contains("CharacterInfo/Lives: 1", shown);

        shown = game.Do("click EOR/ChangeBean", "frames 2", "show UIMiniGameStart", "show EOR");
        Assert.Contains("UIMiniGameStart active", shown);
        Assert.Contains("EOR inactive", shown);
        // Changing character keeps the same one, now with 1 life.
        Assert.Contains("beanLivesText: 1", shown);

        shown = game.Do("click UIMiniGameStart/Play", "seconds 15", "show EOR/Retry", "show EOR/Hospital", "click EOR/Map", "frames 2",
            "show Canvas/Map", "show UIMiniGameStart", "show WorldSpaceMaster/AeroplaneCruise");
        // With no lives left, retry hides and the hospital offer shows instead.
        Assert.Contains("EOR/Retry inactive", shown);
        Assert.Contains("EOR/Hospital active", shown);
        Assert.Contains("Canvas/Map active", shown);
        Assert.Contains("UIMiniGameStart inactive", shown);
        Assert.Contains("WorldSpaceMaster/AeroplaneCruise inactive", shown);
    }

    [Fact]
    public void ARepeatedEndOfRoundCountsOnceAndResumesNeitherRestartTheRoundNorStackItsPerks()
    {
        using GameRun game = new GameRun(TutorialDone());
        game.Do(toStart);
        int first = GameRun.Number(game.Do("click UIMiniGameStart/Play", "seconds 3", "show HUD_MiniGame"), "HUD_MiniGame/Score");
        // The gain over this one second sets the rate the later second is compared with.
        int second = GameRun.Number(game.Do("seconds 1", "show HUD_MiniGame"), "HUD_MiniGame/Score");
        object round = Game(game);
        System.Type states = round.GetType().Assembly.GetType("MiniGameStates");
        System.Reflection.MethodInfo setState = round.GetType().GetMethod("SetState");
        for (int i = 0; i < 5; i++)
        {
            // Five pause and resume pairs in a row; a resume that restarted the round or stacked
            // its perks again would change the next second's gain.
            setState.Invoke(round, new[] { System.Enum.Parse(states, "Paused") });
            setState.Invoke(round, new[] { System.Enum.Parse(states, "InPlay") });
        }
        int third = GameRun.Number(game.Do("seconds 1", "show HUD_MiniGame"), "HUD_MiniGame/Score");
        // e.g. gains of 10 then 10 allow a third gain of 9 to 11.
        Assert.InRange(third - second, second - first - 1, second - first + 1);

        game.Do("seconds 12");
        // Seventeen seconds in, the flight has already ended by itself, so this is a second end of
        // round.
        setState.Invoke(round, new[] { System.Enum.Parse(states, "EOR") });
        string shown = game.Do("frames 2", "show EOR");
        // The game count stays at 1 and lives only drop to 2, so the repeated end of round counted
        // nothing again.
        Assert.Equal(1, game.Static("SaveHandler", "GetInt", "num_games_played", 0));
        Assert.Contains("CharacterInfo/Lives: 2", shown);
    }
}
