using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>Space Drift played through the mini-game flow, from a save with the map tutorial done and the Space map unlocked as MapManager.UnlockMap saves it.</summary>
public class SpaceDriftTests
{
    static readonly string[] chapters = { "chapter_one_welcome", "chapter_two_repair_building", "chapter_three_loot_box" };

    /// <summary>Up and to the right, into the debris beside the start kit's coins: the helmet comes off some frames later.</summary>
    static readonly string[] intoTheDebris = { "drag 700 800 614 555", "frames 21" };

    static GameRun Play()
    {
        string prefs = GameRun.NewPrefsFile();
        string ints = string.Join(",", chapters.Select(c => "\"FTUEShown_" + c + "_Start\":1,\"FTUEChapterComplete_" + c + "\":1"));
        File.WriteAllText(prefs, "{\"ints\":{\"FTUECompleted\":1," + ints + ",\"LockState_SpaceDrift\":1},\"floats\":{},\"strings\":{\"Locked_Space\":\"UnlockedButNotSeen\"}}");
        GameRun game = new GameRun(prefs);
        game.Do("frames 5", "click Canvas/Map/MiniGames", "click UIMiniGameSelect/SpaceDrift", "frames 3", "click UIMiniGameStart/Play", "frames 6");
        return game;
    }

    static int Number(string _shown, string _label)
    {
        return int.Parse(Regex.Matches(_shown, Regex.Escape(_label) + ": (-?\\d+)").Last().Groups[1].Value);
    }

    [Fact]
    public void TheLaunchTakesTheCoinsAFlingClimbsHigherAndFallingBelowTheScreenEndsTheRound()
    {
        using GameRun game = Play();
        string shown = game.Do("seconds 2", "show HUD_MiniGame");
        int launched = Number(shown, "HUD_MiniGame/Score");
        Assert.Contains("HUD_MiniGame/Tokens: 2", shown);

        shown = game.Do("drag 540 900 540 600", "seconds 2", "show HUD_MiniGame");
        int flung = Number(shown, "HUD_MiniGame/Score");
        Assert.InRange(flung - launched, 40, 100);

        shown = game.Do("seconds 20", "show HUD_MiniGame", "show EOR");
        Assert.Contains("HUD_MiniGame inactive", shown);
        Assert.Contains("EOR active", shown);
        Assert.InRange(Number(shown, "EOR/Score"), flung, flung + 50);
        Assert.Equal(Number(shown, "EOR/Score"), Number(shown, "EOR/Best"));
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
    }

    [Fact]
    public void AKnockedOffHelmetCaughtAfterAFlingIsARescue()
    {
        using GameRun game = Play();
        Assert.Contains("Timer active", game.Do(intoTheDebris.Append("show HUD_MiniGame/Timer").ToArray()));

        // Back to the left, where the helmet drifts: releasing the fling makes it catchable.
        string shown = game.Do("drag 500 800 740 770", "frames 10", "show HUD_MiniGame/Timer", "seconds 3", "show HUD_MiniGame");
        Assert.Contains("Timer inactive", shown);
        Assert.Contains("HUD_MiniGame active", shown);
        Assert.Equal(1, game.Static("SpaceDriftMiniGame", "HelmetsRescued"));
        object achievement = game.Static("AchievementManager", "GetAchievement", "ach_req_helmet_1");
        Assert.Equal("AchievedButNotSeen", achievement.GetType().GetProperty("AchievementState").GetValue(achievement).ToString());
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
    }

    [Fact]
    public void AHelmetNotCaughtWithinTheCharactersAllowanceExplodesTheHeadAndEndsTheRound()
    {
        using GameRun game = Play();
        game.Do(intoTheDebris);

        // Numpty's row of CharacterParams_SpaceDrift allows 3 seconds; the helmet floats close by but no fling was released.
        string shown = game.Do("seconds 2.5", "show HUD_MiniGame/Timer");
        Assert.Contains("Timer active", shown);
        Assert.DoesNotContain("Head Explosion", shown);
        shown = game.Do("seconds 1", "show HUD_MiniGame/Timer");
        Assert.Contains("[Death] -> Character Head Explosion", shown);
        Assert.Contains("Timer inactive", shown);
        Assert.Equal(0, game.Static("SpaceDriftMiniGame", "HelmetsRescued"));

        Assert.Contains("EOR active", game.Do("seconds 20", "show EOR"));
    }
}
