// The Ski Adventure part of the scene: the game under the world with its camera, the skier and skis, the mountain,
// the kits with their gates and obstacles, the wind kits, the score popups, and the animator controllers it loads.
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>Kits run 20 units down the slope (-z); the skier starts 5 units into the start kit.</summary>
    const float skiKitLength = 20f;

    static partial void BuildSkiPart(UIMaster _ui, WorldSpaceMaster _world)
    {
        SkiAdventureMiniGame game = MiniGameRoot<SkiAdventureMiniGame>(_world, "SkiAdventure", MiniGameType.SkiAdventure, "minigame_skiadventure", Inventory.CurrencyTypes.SkiAdventure_Highscore);
        GameObject root = game.gameObject;

        // The camera looks down the slope from behind and above the skier; its screen right is the skier's right (-x).
        Camera camera = Child<Camera>(root.transform, "SkiCamera");
        camera.transform.position = new Vector3(0f, 20f, 6f);
        camera.transform.rotation = Quaternion.Euler(60f, 180f, 0f);
        camera.fieldOfView = 60f;
        Mapper(camera, CameraTypes.SkiAdventureMiniGame);
        Set(game, "mainGameCamera", camera);
        Set(game, "inputBufferTime", 0.2f);
        Set(game, "inputBufferFrameSkips", 2);

        // The skier: a kinematic body on the player layer whose contacts go to the game; it heads down the slope (-z).
        GameObject player = Node(root.transform, "Player");
        player.layer = (int)Layer.Player;
        player.AddComponent<Rigidbody>().isKinematic = true;
        BoxCollider body = player.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 1f, 0f);
        body.size = new Vector3(0.8f, 1.6f, 0.8f);
        player.AddComponent<PlayerCollisionNotifier>();
        Transform rotate = Node(player.transform, "Rotate").transform;
        game.playerArtContainer = Node(rotate, "Art").transform;
        Set(game, "player", player.transform);
        Set(game, "rotateObject", rotate);
        Set(game, "defaultEulerRotation", new Vector3(0f, 180f, 0f));
        Set(game, "maxAngle", 45f);
        Set(game, "inputDelay", 0.1f);
        Set(game, "eorDelay", 2f);
        Set(game, "speedMultiplierOverScore", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(300f, 1.5f)));
        Set(game, "turnCurve", new AnimationCurve(new Keyframe(0f, 0.3f), new Keyframe(0.5f, 1f)));
        Set(game, "scorePerGate", new[] { 10, 20, 30 });
        Set(game, "endlessScoreIncrementForGates", 10);
        Set(game, "skiPrefab", EngineHost.NewPrefab("Ski"));

        // The ground on layer 13 under the skier, where blood lands; the mountain behind.
        GameObject ground = Node(root.transform, "Ground");
        ground.layer = (int)Layer.Ground;
        BoxCollider groundBox = ground.AddComponent<BoxCollider>();
        groundBox.center = new Vector3(0f, -0.5f, 0f);
        groundBox.size = new Vector3(100f, 1f, 100f);
        Set(game, "groundPlane", ground.transform);
        Set(game, "mountainAnimator", Child<Animator>(root.transform, "Mountain"));
        Set(game, "rollingMountainAnimator", Child<Animator>(root.transform, "RollingMountain"));

        Transform worldCanvas = Child<Canvas>(root.transform, "WorldCanvas").transform;
        Set(game, "worldCanvas", worldCanvas);
        Set(game, "scorePopupPrefab", SkiPopupPrefab("ScorePopup"));
        Set(game, "missedComboPrefab", SkiPopupPrefab("MissedCombo"));

        SkiAdventureWindManager wind = Child<SkiAdventureWindManager>(root.transform, "Wind");
        Set(wind, "strengthOverDistance", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(5f, 1f)));
        Set(wind, "pushPerDifficulty", new[] { 0.3f, 0.3f, 0.5f, 0.7f });
        Set(wind, "intoWindFactor", 0.5f);
        Set(game, "windManager", wind);
        DeathImpactHandler deathImpact = Child<DeathImpactHandler>(root.transform, "DeathImpact");
        Set(deathImpact, "totalTime", 0.5f);
        Set(game, "deathImpact", deathImpact);

        BuildSkiKits(game, wind);

        foreach (string[] row in Rows("Design/CSV/Characters/CharacterParams"))
        {
            RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "AC_" + row[0] + "_Ski" };
            EngineHost.RegisterPrefab("Characters/AnimationControllers/" + row[0] + "/AC_" + row[0] + "_Ski", controller);
        }
    }

    /// <summary>
    /// The kit manager and the obstacle pool. After the start kit, very easy kits; from 120 points easy kits with a
    /// wind kit every other kit (the countdown of 1 runs 1, 0); medium and hard reuse them.
    /// </summary>
    static void BuildSkiKits(SkiAdventureMiniGame _game, SkiAdventureWindManager _wind)
    {
        SkiAdventureKitManager kits = Child<SkiAdventureKitManager>(_game.transform, "Kits");
        _game.kitManager = kits;
        Transform kitStart = Node(kits.transform, "KitStart", new Vector3(0f, 0f, 5f)).transform;
        Set(kits, "kitStart", kitStart);
        Set(kits, "initialKitsToSpawn", 3);
        Set(kits, "kitsToKeepBehind", 1);
        Set(kits, "kitsToKeepInfront", 3);
        Set(kits, "windManager", _wind);

        kits.obstaclePoolManager = Child<ObstaclePoolManager>(kits.transform, "Obstacles");
        Set(kits.obstaclePoolManager, "startingObstacleCount", 2);
        kits.obstaclePoolManager.obstaclePrefabs = new[]
        {
            SkiObstacle(ObstacleType.Ski_Tree_Single_Short, new Vector3(1f, 3f, 1f)), SkiObstacle(ObstacleType.Ski_Tree_Single_Tall, new Vector3(1f, 5f, 1f)),
            SkiObstacle(ObstacleType.Ski_Rock, new Vector3(1.5f, 1f, 1.5f)), SkiObstacle(ObstacleType.Ski_Log, new Vector3(3f, 0.6f, 0.6f)),
            SkiObstacle(ObstacleType.Ski_Pond, new Vector3(4f, 0.2f, 3f)), SkiObstacle(ObstacleType.Ski_Obstacle_Penguin_Standing, new Vector3(0.6f, 1f, 0.6f)),
        };

        Set(kits, "veryEasyRange", new RangeOfIntegers { Min = 0, Max = 119 });
        Set(kits, "easyRange", new RangeOfIntegers { Min = 120, Max = 299 });
        Set(kits, "mediumRange", new RangeOfIntegers { Min = 300, Max = 599 });
        Set(kits, "hardRange", new RangeOfIntegers { Min = 600, Max = int.MaxValue });
        foreach (string field in new[] { "easyWindZoneFrequency", "mediumWindZoneFrequency", "hardWindZoneFrequency" })
        {
            Set(kits, field, new RangeOfIntegers { Min = 1, Max = 1 });
        }

        // Gates sit at x = -1, 6 wide, in every kit but the start kit (only kits made by LoadKit get flags); obstacles at the sides.
        GameObject start = SkiKit<SkiAdventureKit>("SkiKit_Start", false);
        GameObject veryEasy = SkiKit<SkiAdventureKit>("SkiKit_VeryEasy", true, ObstacleType.Ski_Tree_Single_Short, new Vector3(5f, 0f, -4f),
            ObstacleType.Ski_Rock, new Vector3(-6f, 0f, -15f), ObstacleType.Ski_Obstacle_Penguin_Standing, new Vector3(4f, 0f, -17f));
        GameObject easy = SkiKit<SkiAdventureKit>("SkiKit_Easy", true, ObstacleType.Ski_Log, new Vector3(-6f, 0f, -5f),
            ObstacleType.Ski_Pond, new Vector3(6f, 0f, -15f));
        GameObject windKit = SkiKit<SkiAdventureWindKit>("SkiKit_Wind", true, ObstacleType.Ski_Tree_Single_Tall, new Vector3(6f, 0f, -12f));
        BoxCollider zone = windKit.AddComponent<BoxCollider>();
        zone.isTrigger = true;
        zone.center = new Vector3(0f, 1f, -skiKitLength / 2f);
        zone.size = new Vector3(40f, 4f, skiKitLength);
        Set(windKit.GetComponent<SkiAdventureWindKit>(), "windDirection", SkiAdventureWindManager.WindDirection.Right);

        Set(kits, "startKitPrefab", start);
        Set(kits, "veryEasyKitPrefabs", new[] { veryEasy });
        foreach (string field in new[] { "easyKitPrefabs", "mediumKitPrefabs", "hardKitPrefabs" })
        {
            Set(kits, field, new[] { easy });
        }
        foreach (string field in new[] { "easyWindKits", "mediumWindKits", "hardWindKits" })
        {
            Set(kits, field, new[] { windKit });
        }
        Set(kits, "flagsPrefab", SkiFlagsPrefab());
    }

    /// <summary>A kit prefab: start and end points, the trigger that tells the kit the skier reached it, a gate locator if asked, and obstacle locators (type, position pairs).</summary>
    static GameObject SkiKit<T>(string _name, bool _gate, params object[] _obstacles) where T : SkiAdventureKit
    {
        GameObject prefab = EngineHost.NewPrefab(_name);
        prefab.layer = (int)Layer.ObstacleTrigger;
        T kit = prefab.AddComponent<T>();
        Transform start = Node(prefab.transform, "Start").transform;
        Transform end = Node(prefab.transform, "End", new Vector3(0f, 0f, -skiKitLength)).transform;
        Set(kit, "startPosition", start);
        Set(kit, "endPosition", end);

        if (_gate)
        {
            SkiAdventureFlagLocator gate = new GameObject("Gate").AddComponent<SkiAdventureFlagLocator>();
            gate.transform.SetParent(prefab.transform, false);
            gate.transform.localPosition = new Vector3(-1f, 0f, -skiKitLength / 2f);
            gate.distance = 6f;
            kit.flagLocators = new[] { gate };
        }

        GameObject reached = Node(prefab.transform, "Reached", new Vector3(0f, 1f, -1f));
        reached.layer = (int)Layer.ObstacleTrigger;
        BoxCollider box = reached.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(40f, 4f, 1f);
        reached.AddComponent<KitReachedNotifier>();

        List<ObstacleLocator> locators = new List<ObstacleLocator>();
        for (int i = 0; i + 1 < _obstacles.Length; i += 2)
        {
            ObstacleLocator locator = new GameObject("Obstacle" + i / 2).AddComponent<ObstacleLocator>();
            locator.transform.SetParent(prefab.transform, false);
            locator.transform.localPosition = (Vector3)_obstacles[i + 1];
            locator.type = (ObstacleType)_obstacles[i];
            locators.Add(locator);
        }
        Set(kit, "obstacleLocators", locators.ToArray());
        Fill.All(prefab);
        return prefab;
    }

    /// <summary>An obstacle prefab: a kinematic body with a trigger box of that size on the obstacle layer; the penguin slides as a bean (standing: no speed); the tall tree bends in the wind.</summary>
    static Obstacle SkiObstacle(ObstacleType _type, Vector3 _size)
    {
        GameObject prefab = EngineHost.NewPrefab(_type.ToString());
        prefab.layer = (int)Layer.Obstacle;
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        Obstacle obstacle = _type == ObstacleType.Ski_Obstacle_Penguin_Standing ? prefab.AddComponent<SkiAdventureBeanObstacle>() : prefab.AddComponent<Obstacle>();
        obstacle.type = _type;
        obstacle.cameraToUse = CameraTypes.SkiAdventureMiniGame;
        BoxCollider box = prefab.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, _size.y / 2f, 0f);
        box.size = _size;
        if (_type == ObstacleType.Ski_Tree_Single_Tall)
        {
            Set(Child<SkiAdventureWindAffectedObstacle>(prefab.transform, "Art"), "leanAngle", 15f);
        }
        Fill.All(prefab);
        return obstacle;
    }

    /// <summary>The gate: two flags and, on the trigger layer, a trigger across the run whose entry asks the game whether the skier passed between them.</summary>
    static SkiAdventureFlags SkiFlagsPrefab()
    {
        GameObject prefab = EngineHost.NewPrefab("Flags");
        SkiAdventureFlags flags = prefab.AddComponent<SkiAdventureFlags>();
        foreach (string flag in new[] { "leftFlag", "rightFlag" })
        {
            Transform art = Node(prefab.transform, char.ToUpper(flag[0]) + flag.Substring(1)).transform;
            Set(flags, flag, art);
        }
        GameObject trigger = Node(prefab.transform, "Trigger");
        trigger.layer = (int)Layer.ObstacleTrigger;
        BoxCollider box = trigger.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = new Vector3(0f, 1f, 0f);
        box.size = new Vector3(1f, 4f, 0.5f);
        trigger.AddComponent<ObstacleTrigger>();
        Set(flags, "trigger", box);
        Fill.All(prefab);
        trigger.GetComponent<ObstacleTrigger>().onTrigger.AddListener(flags.Collect);
        return flags;
    }

    /// <summary>A world-space label prefab that shows a gate's points or "Miss" for a second and a half.</summary>
    static GameObject SkiPopupPrefab(string _name)
    {
        GameObject prefab = EngineHost.NewPrefab(_name);
        SkiAdventureUIScorePopup popup = prefab.AddComponent<SkiAdventureUIScorePopup>();
        Set(popup, "text", Child<Text>(prefab.transform, "Text"));
        Set(popup, "lifeTime", 1.5f);
        return prefab;
    }
}
