using System.Collections;
using Xunit;

/// <summary>Ski Adventure: each tap turns the skier the other way; gates score in combos; obstacles and the screen edge end the run.</summary>
public class SkiAdventureTests
{
    /// <summary>A save where Snow, and with it Ski Adventure, was unlocked, as MapManager.UnlockMap writes it.</summary>
    static GameRun StartSki()
    {
        string prefs = GameRun.Prefs(new[] { ("LockState_SkiAdventure", 1) }, ("Locked_Snow", "UnlockedButNotSeen"));
        GameRun game = new GameRun(prefs);
        game.Do("frames 5", "click Map/MiniGames", "click UIMiniGameSelect/SkiAdventure", "frames 3", "click UIMiniGameStart/Play", "frames 25");
        return game;
    }

    /// <summary>Taps every 45 frames from the start: the skier zigzags through the gates at the middle of the run.</summary>
    static string Zigzag(GameRun _game, int _taps)
    {
        for (int i = 0; i < _taps; i++)
        {
            _game.Do("tap 540 1500", "frames 45");
        }
        return _game.Do("show HUD_MiniGame/Flags", "seconds 5", "show EOR");
    }

    [Fact]
    public void TapsZigzagThroughTheGatesUntilTheFirstWindZoneBlowsTheSkierOffTheScreen()
    {
        using GameRun game = StartSki();
        string shown = Zigzag(game, 22);

        Assert.Empty((IList)game.Static("StandIn.EngineHost", "Errors"));
        Assert.Contains("EOR active", shown);
        // 151 down the slope, near the end of the wind kit that 140 points brought, plus seven gates: 10+20+30+40+50+60+70.
        Assert.Contains("EOR/Score: 431", shown);
    }

    [Fact]
    public void ARockEndsTheRunAndRetryRunsTheSameTrackAgain()
    {
        using GameRun game = StartSki();
        string first = Zigzag(game, 8);
        game.Do("click EOR/Retry", "frames 25");
        string again = Zigzag(game, 8);

        Assert.Empty((IList)game.Static("StandIn.EngineHost", "Errors"));
        // Four gates (10+20+30+40) and 109 down the slope, where the drift after the last tap meets a rock at the side.
        Assert.Contains("Flags: 4", first);
        Assert.Contains("EOR/Score: 209", first);
        Assert.Contains("Flags: 4", again);
        Assert.Contains("EOR/Score: 209", again);
    }

    [Fact]
    public void ARetryAfterADeathAtTheSideOfTheScreenRunsTheSameTrackAgain()
    {
        using GameRun game = StartSki();
        // With no tap the skier runs to the side and falls there; the camera follows the fall.
        string first = game.Do("seconds 25", "show EOR");
        game.Do("click EOR/Retry", "frames 25");
        string again = game.Do("seconds 25", "show EOR");

        Assert.Contains("EOR/Score: 29", first);
        Assert.Contains("EOR/Score: 29", again);
    }

    [Fact]
    public void GatesPayInCombosAndAMissShowsMissAndStartsTheComboAgain()
    {
        using GameRun game = StartSki();
        string first = game.Do("tap 540 1500", "frames 45", "tap 540 1500", "frames 45", "show SkiAdventure/WorldCanvas");
        string second = game.Do("tap 540 1500", "frames 45", "tap 540 1500", "frames 50", "show SkiAdventure/WorldCanvas");
        string missed = game.Do("frames 58", "tap 540 1500", "frames 15", "show SkiAdventure/WorldCanvas");
        string again = game.Do("frames 80", "show SkiAdventure/WorldCanvas", "show HUD_MiniGame/Flags");

        Assert.Contains("ScorePopup(Clone)/Text: +10", first);
        Assert.Contains("ScorePopup(Clone)/Text: +20", second);
        Assert.Contains("MissedCombo(Clone)/Text: Miss", missed);
        Assert.DoesNotContain("+", missed);
        Assert.Contains("ScorePopup(Clone)/Text: +10", again);
        Assert.Contains("Flags: 3", again);
    }
}
