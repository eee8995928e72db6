using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Pyramid Run, from a save where Egypt is unlocked and the chapter two tutorial screen (which the achievements wait for) has been shown.</summary>
public class PyramidRunTests
{
    static readonly string[] toRun = { "frames 5", "click Canvas/Map/MiniGames", "click UIMiniGameSelect/PyramidRun", "click UIMiniGameStart/Play", "frames 5" };

    static string EgyptUnlocked()
    {
        return GameRun.Prefs(new[] { ("FTUEShown_chapter_two_repair_building_Start", 1) }, ("Locked_Egypt", "Unlocked"));
    }

    /// <summary>The kits on the track, in the order they were laid, by the sign each carries.</summary>
    static string[] Kits(string _shown)
    {
        return Regex.Matches(_shown, "Sign: (\\w+)").Select(m => m.Groups[1].Value).ToArray();
    }

    static FieldInfo SafeImpacts(GameRun _game, out object _run)
    {
        object manager = _game.Static("ManagersMaster", "MinigameManager");
        _run = manager.GetType().GetProperty("CurrentMiniGame").GetValue(manager);
        return _run.GetType().BaseType.GetField("remainingSafeImpacts", BindingFlags.Instance | BindingFlags.NonPublic);
    }

    [Fact]
    public void ARunHopsThreeCratesForCoinsAndTheAchievementLaysKitsByScoreThenFallsInThePitToTheEndOfRound()
    {
        using GameRun game = new GameRun(EgyptUnlocked());
        string shown = game.Do(toRun.Append("show PyramidRun/KitManager").ToArray());
        Assert.Equal(new[] { "Start", "VeryEasy", "VeryEasy", "VeryEasy" }, Kits(shown));

        // A tap before each crate (at x 27, 47 and 67) hops it.
        shown = game.Do("frames 95", "tap 540 960", "frames 74", "tap 540 960", "frames 62", "tap 540 960", "frames 30", "show HUD_MiniGame");
        Assert.Contains("HUD_MiniGame active", shown);
        Assert.InRange(GameRun.Number(shown, "HUD_MiniGame/Score"), 700, 790);
        Assert.Equal(9, GameRun.Number(shown, "HUD_MiniGame/Tokens"));
        object achievement = game.Static("AchievementManager", "GetAchievement", "ach_req_obstacles_1");
        Assert.Equal("AchievedButNotSeen", achievement.GetType().GetProperty("AchievementState").GetValue(achievement).ToString());

        // The pit beyond the easy kit's first ledge (x 79 to 84) ends the run.
        shown = game.Do("frames 150", "show HUD_MiniGame", "show EOR", "show UICurrency", "show PyramidRun/KitManager");
        Assert.Contains("HUD_MiniGame inactive", shown);
        Assert.Contains("EOR active", shown);
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 790, 840);
        Assert.Equal(GameRun.Number(shown, "EOR/Score"), GameRun.Number(shown, "EOR/Best"));
        // A token a coin: three on the start kit, two on each very easy kit and the one on the easy kit's first ledge.
        Assert.Equal(150 + 10, GameRun.Number(shown, "tokensDisplayText"));
        // Each kit was chosen by the score when it was laid, three kits ahead (at 0, 350, 550 and 750); the start kit and
        // the first very easy one were recycled behind.
        Assert.Equal(new[] { "VeryEasy", "VeryEasy", "Easy", "Medium", "Hard" }, Kits(shown));
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
    }

    [Fact]
    public void ASafeImpactIsSpentOnTheFirstCrateWithoutDeathAndTheSecondCrateKills()
    {
        using GameRun game = new GameRun(EgyptUnlocked());
        game.Do(toRun);
        FieldInfo safeImpacts = SafeImpacts(game, out object run);
        safeImpacts.SetValue(run, 1);

        // The first crate stands at x 27.
        string shown = game.Do("frames 130", "show HUD_MiniGame");
        Assert.Equal(0, safeImpacts.GetValue(run));
        Assert.Contains("HUD_MiniGame active", shown);
        Assert.InRange(GameRun.Number(shown, "HUD_MiniGame/Score"), 300, 340);

        shown = game.Do("frames 250", "show EOR");
        Assert.Contains("EOR active", shown);
        // The second crate stands at x 47.
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 455, 470);
    }
}
