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

    /// <summary>A field of the object or of a class it derives from.</summary>
    static FieldInfo Field(object _of, string _name)
    {
        System.Type type = _of.GetType();
        while (type.GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) == null)
        {
            type = type.BaseType;
        }
        return type.GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    }

    /// <summary>The game's Pyramid Run, loaded or not, and its kit manager.</summary>
    static object KitManager(GameRun _game, out object _run)
    {
        object world = _game.Static("ManagersMaster", "WorldSpaceMaster");
        _run = ((System.Array)world.GetType().GetField("minigames").GetValue(world)).Cast<object>().Single(m => m.GetType().Name == "PyramidRunMiniGame");
        return Field(_run, "kitManager").GetValue(_run);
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

    [Fact]
    public void APoolThatListsATypeTwiceStillPoolsTheTypesListedAfterIt()
    {
        using GameRun game = new GameRun(EgyptUnlocked());
        // The crate listed twice, before the game first wakes the pool.
        object kits = KitManager(game, out _);
        object pool = Field(kits, "obstaclePoolManager").GetValue(kits);
        FieldInfo prefabs = Field(pool, "obstaclePrefabs");
        System.Array listed = (System.Array)prefabs.GetValue(pool);
        System.Array twice = System.Array.CreateInstance(listed.GetType().GetElementType(), listed.Length + 1);
        listed.CopyTo(twice, 1);
        twice.SetValue(listed.GetValue(0), 0);
        prefabs.SetValue(pool, twice);

        game.Do(toRun);
        FieldInfo safeImpacts = SafeImpacts(game, out object run);
        safeImpacts.SetValue(run, 3);
        // The three crates are spent; the easy kit's pit and water, listed after the crate, are laid and the pit ends the run.
        string shown = game.Do("frames 400", "show EOR", "show PyramidRun/KitManager");
        Assert.Contains("EOR active", shown);
        Assert.Contains("Easy", Kits(shown));
        Assert.Empty((System.Collections.IList)game.Static("StandIn.EngineHost", "Errors"));
    }

    [Fact]
    public void AFireDeathHidesTheShadowAndTheNextRunShowsItAgain()
    {
        using GameRun game = new GameRun(EgyptUnlocked());
        // Only medium kits are laid: the safe impact is spent on their spikes (x 21) and their fire trap (x 29) burns the runner.
        object kits = KitManager(game, out _);
        Field(kits, "debugKit").SetValue(kits, ((System.Array)Field(kits, "mediumKitPrefabs").GetValue(kits)).GetValue(0));
        game.Do(toRun);
        FieldInfo safeImpacts = SafeImpacts(game, out object run);
        safeImpacts.SetValue(run, 1);

        string shown = game.Do("frames 200", "show PyramidRun/Shadow", "seconds 4", "show EOR");
        Assert.Contains("PyramidRun/Shadow inactive", shown);
        Assert.Contains("EOR active", shown);
        Assert.InRange(GameRun.Number(shown, "EOR/Score"), 280, 300);

        shown = game.Do("click EOR/Retry", "frames 5", "show PyramidRun/Shadow");
        Assert.Contains("PyramidRun/Shadow active", shown);
    }

    [Fact]
    public void ASnakeResetAfterItsLeapLeapsAgainOverItsJumpTime()
    {
        using GameRun game = new GameRun(EgyptUnlocked());
        game.Do(toRun);
        object kits = KitManager(game, out object run);
        object pool = Field(kits, "obstaclePoolManager").GetValue(kits);
        object snakeType = System.Enum.Parse(run.GetType().Assembly.GetType("ObstacleType"), "Pyramid_Snake");
        MethodInfo get = pool.GetType().GetMethod("GetObstacle");
        object obstacle = get.Invoke(pool, new[] { snakeType });
        object snake = obstacle.GetType().GetMethod("GetComponent", System.Type.EmptyTypes).MakeGenericMethod(run.GetType().Assembly.GetType("PyramidRunSnake")).Invoke(obstacle, null);
        object bone = Field(snake, "boneToMove").GetValue(snake);
        PropertyInfo boneAt = bone.GetType().GetProperty("localPosition");
        object onAttachPoint = System.Activator.CreateInstance(boneAt.PropertyType);
        // The kill that the runner's trigger sends, then the reset that recycling the obstacle sends, and the kill again.
        object kill = Field(obstacle, "OnPlayerKill").GetValue(obstacle);
        MethodInfo invoke = kill.GetType().GetMethod("Invoke", System.Type.EmptyTypes);

        game.Do("frames 1");
        invoke.Invoke(kill, null);
        game.Do("frames 10");
        Assert.Equal(onAttachPoint, boneAt.GetValue(bone));

        pool.GetType().GetMethod("RecycleObstacle").Invoke(pool, new[] { obstacle });
        Assert.Same(obstacle, get.Invoke(pool, new[] { snakeType }));
        game.Do("frames 1");
        invoke.Invoke(kill, null);
        game.Do("frames 1");
        // One frame into the 0.2 s leap the bone is still on its way.
        Assert.NotEqual(onAttachPoint, boneAt.GetValue(bone));
        game.Do("frames 10");
        Assert.Equal(onAttachPoint, boneAt.GetValue(bone));
    }
}
