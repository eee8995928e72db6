using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>Space Drift played through the mini-game flow, from a save with the map tutorial done and the Space map unlocked as MapManager.UnlockMap saves it.</summary>
public class SpaceDriftTests
{
    static readonly string[] chapters = { "chapter_one_welcome", "chapter_two_repair_building", "chapter_three_loot_box" };

    /// <summary>Up and to the right, into the debris beside the start kit's coins: the helmet comes off some frames later.</summary>
    static readonly string[] intoTheDebris = { "drag 700 800 614 555", "frames 21" };

    static GameRun Play()
    {
        IEnumerable<(string, int)> ints = GameRun.TutorialDone(chapters.Select(c => c + "_Start").ToArray()).Append(("FTUECompleted", 1)).Append(("LockState_SpaceDrift", 1));
        string prefs = GameRun.Prefs(ints, ("Locked_Space", "UnlockedButNotSeen"));
        GameRun game = new GameRun(prefs);
        game.Do("frames 5", "click Canvas/Map/MiniGames", "click UIMiniGameSelect/SpaceDrift", "frames 3", "click UIMiniGameStart/Play", "frames 6");
        return game;
    }

    [Fact]
    public void TheLaunchTakesTheCoinsAFlingClimbsHigherAndFallingBelowTheScreenEndsTheRound()
    {
        using GameRun game = Play();
        string shown = game.Do("seconds 2", "show HUD_MiniGame");
        int launched = GameRun.Number(shown, "HUD_MiniGame/Score");
        Assert.Contains("HUD_MiniGame/Tokens: 2", shown);

        shown = game.Do("drag 540 900 540 600", "seconds 2", "show HUD_MiniGame");
        int flung = GameRun.Number(shown, "HUD_MiniGame/Score");
        Assert.InRange(flung - launched, 40, 100);

        shown = game.Do("seconds 20", "show HUD_MiniGame", "show EOR");
        Assert.Contains("HUD_MiniGame inactive", shown);
        Assert.Contains("EOR active", shown);
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), flung, flung + 50);
        Assert.Equal(GameRun.Number(shown, "EOR/Score"), GameRun.Number(shown, "EOR/Best"));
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

    [Fact]
    public void ACharacterTableSavedWithWindowsLineEndsAndABlankLineLoadsWhenTheDebugMenuResetsTheGame()
    {
        using GameRun game = Play();
        // The shipped table with CRLF line ends and a blank line at its end, where the scene reload reads it.
        string csv = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Design/CSV/Characters/CharacterParams_SpaceDrift.csv")).Replace("\n", "\r\n") + "\r\n";
        Type textAsset = game.Static("ManagersMaster", "MinigameManager").GetType().BaseType.Assembly.GetType("UnityEngine.TextAsset");
        game.Static("StandIn.EngineHost", "RegisterPrefab", "Design/CSV/Characters/CharacterParams_SpaceDrift", Activator.CreateInstance(textAsset, csv));

        string shown = game.Do("click DebugMenu/Toggle", "click DebugMenu/Panel/Reset", "frames 5", "show Popups/Default_FTUE/Title");
        Assert.Contains("Welcome to Dumbville!", shown);
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
    }
}
