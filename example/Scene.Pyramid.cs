// The Pyramid Run part of the scene: the game under the world with its runner, camera and track (a start kit and a
// kit a difficulty, the obstacle and coin prefabs), and the character variants and animator controllers it loads by path.
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>Each kit runs this far along x; its ground top is at y = 0.</summary>
    const float pyramidKitLength = 20f;

    static partial void BuildPyramidPart(UIMaster _ui, WorldSpaceMaster _world)
    {
        PyramidRunMiniGame game = MiniGameRoot<PyramidRunMiniGame>(_world, "PyramidRun", MiniGameType.PyramidRun, "minigame_pyramidrun", Inventory.CurrencyTypes.PyramidRun_HighScore);
        GameObject root = game.gameObject;
        game.groundLayerMask = 1 << (int)Layer.Ground;
        Set(game, "defaultScoreMultiplier", 10f);
        Set(game, "inputBufferTime", 0.1f);
        Set(game, "inputBufferFrameSkips", 2);
        // A tap hops about 1.3 high over 4 to 6 along; holding rises to 3 over maxJumpTime; a tap within 1 of the ground while falling jumps again.
        Set(game, "jumpCurve", PyramidLine(0f, 0f, 0.4f, 1f));
        Set(game, "maxJumpTime", 0.4f);
        Set(game, "maxDoubleJumpHeight", 1f);
        Set(game, "gravityForceCurve", new AnimationCurve(new Keyframe(0f, 0.15f)));
        Set(game, "speedIncreaseOverDistance", PyramidLine(0f, 0f, 1000f, 4f));
        Set(game, "EORDelay", 2f);
        Set(game, "cameraOffset", new Vector3(3f, 2f, -12f));
        Set(game, "defaultCameraHeight", 1f);
        Set(game, "cameraMinHeightToMove", 2f);
        Set(game, "cameraDistanceRange", new RangeOfFloats { Min = 6f, Max = 12f });
        Set(game, "cameraZoomCurve", PyramidLine(0f, 1f, 1f, 0f));
        Set(game, "timeToZoom", 0.5f);
        Set(game, "timeScaleCurve", PyramidLine(0f, 0.3f, 1f, 1f));
        Set(game, "shadowScale", new RangeOfFloats { Min = 0.5f, Max = 1f });
        Set(game, "shakes", new[] { new DirectionalCameraShake.ShakeInfo { uniqueID = "PyramidRun", shakeSpeed = 40f, totalShakeTime = 0.3f, ShakeMagnitude = new Vector2(0.2f, 0.3f) } });
        Set(game, "runningPFXPrefab", PFX("Pyramid_Running_PFX"));
        Set(game, "jumpPFXPrefab", PFX("Pyramid_Jump_PFX"));
        Set(game, "onFirePFXPrefab", PFX("Pyramid_OnFire_PFX"));

        // The runner: a kinematic body on the player layer whose trigger box meets the track; the art goes under PlayerArt.
        Rigidbody player = Child<Rigidbody>(root.transform, "Player");
        player.isKinematic = true;
        player.useGravity = false;
        player.gameObject.layer = (int)Layer.Player;
        player.gameObject.AddComponent<PlayerCollisionNotifier>();
        PyramidBox(player.gameObject, new Vector3(0.6f, 1.5f, 0.6f), true);
        Node(player.transform, "FX_Container");
        game.player = player;
        game.playerArt = Node(player.transform, "PlayerArt").transform;
        Transform shadow = Node(root.transform, "Shadow").transform;
        Child<MeshRenderer>(shadow, "Blob").sharedMaterial = new Material((Shader)null) { name = "Shadow" };
        Set(game, "shadow", shadow);

        // The camera rig the game moves, and under it the camera that shakes.
        Transform rig = Node(root.transform, "CameraRig").transform;
        Camera camera = Child<Camera>(rig, "PyramidCamera");
        Mapper(camera, CameraTypes.PyramidMiniGame);
        DirectionalCameraShake shake = camera.gameObject.AddComponent<DirectionalCameraShake>();
        Set(shake, "shakeTransform", camera.transform);
        Set(game, "camera", rig);
        Set(game, "mainGameCamera", camera);
        Set(game, "camShake", shake);

        BuildPyramidTrack(game);
        BuildPyramidCharacters();
    }

    /// <summary>
    /// The kit manager: the start kit, then one kit a difficulty whose score bands follow each other; each kit is
    /// loaded three kits ahead of the runner. The obstacle pool holds each trap the kits name.
    /// </summary>
    static void BuildPyramidTrack(PyramidRunMiniGame _game)
    {
        PyramidRunKitManager kits = Child<PyramidRunKitManager>(_game.transform, "KitManager");
        _game.kitManager = kits;
        Transform kitStart = Node(kits.transform, "KitStart", new Vector3(-5f, 0f, 0f)).transform;
        Set(kits, "kitStart", kitStart);
        Set(kits, "initialKitsToSpawn", 3);
        Set(kits, "kitsToKeepInfront", 3);
        KitRanges(kits);

        ObstaclePoolManager pool = Child<ObstaclePoolManager>(kits.transform, "ObstaclePool");
        kits.obstaclePoolManager = pool;
        Set(pool, "startingObstacleCount", 2);
        pool.obstaclePrefabs = new[]
        {
            PyramidObstacle(ObstacleType.Pyramid_Crate, new Vector3(1f, 0.8f, 1f)), PyramidObstacle(ObstacleType.Pyramid_Pit, new Vector3(5f, 1f, 4f)),
            PyramidObstacle(ObstacleType.Pyramid_Water, new Vector3(5f, 1f, 4f)), PyramidObstacle(ObstacleType.Pyramid_Obstacle_SpikesSM, new Vector3(1f, 0.4f, 1f)),
            PyramidObstacle(ObstacleType.Pyramid_Obstacle_FireTrapSM, new Vector3(1f, 0.5f, 1f)), PyramidObstacle(ObstacleType.Pyramid_Obstacle_FloorBlade, new Vector3(1f, 0.6f, 1f)),
            PyramidObstacle(ObstacleType.Pyramid_Wall, new Vector3(1f, 3f, 4f)), PyramidObstacle(ObstacleType.Pyramid_Mummy, new Vector3(0.8f, 1.8f, 1f)),
            PyramidSnake(),
        };
        kits.coinPrefab = PyramidCoin();

        // Ground runs from..to along the kit; obstacles stand at x (pits and water down in their gap); coins hover at x.
        Set(kits, "startKitPrefab", PyramidKit("Start", new[] { (0f, 20f) }, new (ObstacleType, float, float)[0], 6f, 8f, 10f));
        Set(kits, "veryEasyKitPrefabs", new[] { PyramidKit("VeryEasy", new[] { (0f, 20f) }, new[] { (ObstacleType.Pyramid_Crate, 12f, 0f) }, 4f, 6f) });
        Set(kits, "easyKitPrefabs", new[]
        {
            PyramidKit("Easy", new[] { (0f, 4f), (9f, 11f), (16f, 20f) }, new[] { (ObstacleType.Pyramid_Pit, 6.5f, -3f), (ObstacleType.Pyramid_Water, 13.5f, -1.5f) }, 2f, 10f),
        });
        Set(kits, "mediumKitPrefabs", new[]
        {
            PyramidKit("Medium", new[] { (0f, 20f) }, new[] { (ObstacleType.Pyramid_Obstacle_SpikesSM, 6f, 0f), (ObstacleType.Pyramid_Obstacle_FireTrapSM, 14f, 0f) }, 10f),
        });
        Set(kits, "hardKitPrefabs", new[]
        {
            PyramidKit("Hard", new[] { (0f, 20f) }, new[]
            {
                (ObstacleType.Pyramid_Obstacle_FloorBlade, 4f, 0f), (ObstacleType.Pyramid_Snake, 9f, 0f), (ObstacleType.Pyramid_Mummy, 13f, 0f), (ObstacleType.Pyramid_Wall, 18f, 0f),
            }, 7f),
        });
    }

    /// <summary>A kit prefab: its start and end points, ground boxes, the trigger that tells it the runner arrived, the locators and a sign with its name.</summary>
    static GameObject PyramidKit(string _name, (float from, float to)[] _ground, (ObstacleType type, float x, float y)[] _obstacles, params float[] _coins)
    {
        GameObject prefab = EngineHost.NewPrefab("Kit_" + _name);
        Kit kit = prefab.AddComponent<Kit>();
        Set(kit, "startPosition", Node(prefab.transform, "Start").transform);
        Set(kit, "endPosition", Node(prefab.transform, "End", new Vector3(pyramidKitLength, 0f, 0f)).transform);
        foreach ((float from, float to) in _ground)
        {
            GameObject ground = Node(prefab.transform, "Ground", new Vector3((from + to) / 2f, -1f, 0f));
            ground.layer = (int)Layer.Ground;
            PyramidBox(ground, new Vector3(to - from, 1f, 4f), false);
        }
        GameObject reached = Node(prefab.transform, "Reached", new Vector3(0.5f, -1f, 0f));
        reached.AddComponent<KitReachedNotifier>();
        PyramidBox(reached, new Vector3(1f, 8f, 4f), true);
        Set(kit, "obstacleLocators", _obstacles.Select(o =>
        {
            ObstacleLocator locator = Node(prefab.transform, o.type.ToString(), new Vector3(o.x, o.y, 0f)).AddComponent<ObstacleLocator>();
            locator.type = o.type;
            return locator;
        }).ToArray());
        Set(kit, "pickupLocators", _coins.Select(x => Node(prefab.transform, "Coin", new Vector3(x, 0.75f, 0f)).AddComponent<PickupLocator>()).ToArray());
        Child<Text>(prefab.transform, "Sign").text = _name;
        Fill.All(prefab);
        return prefab;
    }

    /// <summary>A box collider standing on the object's origin.</summary>
    static void PyramidBox(GameObject _go, Vector3 _size, bool _trigger)
    {
        BoxCollider box = _go.AddComponent<BoxCollider>();
        box.size = _size;
        box.center = new Vector3(0f, _size.y / 2f, 0f);
        box.isTrigger = _trigger;
    }

    /// <summary>A trap: a kinematic body holding the Obstacle, with its trigger box on the obstacle layer.</summary>
    static Obstacle PyramidObstacle(ObstacleType _type, Vector3 _size)
    {
        GameObject prefab = EngineHost.NewPrefab(_type.ToString());
        Rigidbody body = prefab.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        Obstacle obstacle = prefab.AddComponent<Obstacle>();
        obstacle.type = _type;
        obstacle.cameraToUse = CameraTypes.PyramidMiniGame;
        GameObject collider = Node(prefab.transform, "Collider");
        collider.layer = (int)Layer.Obstacle;
        PyramidBox(collider, _size, true);
        Fill.All(prefab);
        return obstacle;
    }

    /// <summary>The snake leaps onto the runner's eye locator when it strikes and goes back when the obstacle resets.</summary>
    static Obstacle PyramidSnake()
    {
        Obstacle obstacle = PyramidObstacle(ObstacleType.Pyramid_Snake, new Vector3(0.8f, 0.5f, 1f));
        PyramidRunSnake snake = obstacle.gameObject.AddComponent<PyramidRunSnake>();
        Set(snake, "jumpTime", 0.2f);
        Set(snake, "animator", obstacle.gameObject.AddComponent<Animator>());
        Fill.All(obstacle.gameObject);
        obstacle.OnPlayerKill.AddListener(snake.StartAttacking);
        ((UnityEvent)typeof(Obstacle).GetField("onReset", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(obstacle)).AddListener(snake.ResetSnake);
        return obstacle;
    }

    static GameObject PyramidCoin()
    {
        GameObject prefab = EngineHost.NewPrefab("Coin");
        Rigidbody body = prefab.AddComponent<Rigidbody>();
        body.isKinematic = true;
        body.useGravity = false;
        prefab.layer = (int)Layer.Pickup;
        Pickup pickup = prefab.AddComponent<Pickup>();
        Set(pickup, "shadowRayMask", (LayerMask)(1 << (int)Layer.Ground));
        PyramidBox(prefab, new Vector3(0.5f, 0.5f, 0.5f), true);
        Fill.All(prefab);
        return prefab;
    }

    /// <summary>A straight curve through two keys.</summary>
    static AnimationCurve PyramidLine(float _t0, float _v0, float _t1, float _v1)
    {
        float slope = (_v1 - _v0) / (_t1 - _t0);
        return new AnimationCurve(new Keyframe(_t0, _v0, slope, slope), new Keyframe(_t1, _v1, slope, slope));
    }

    /// <summary>
    /// Characters/Prefabs/{id}/{prefab}_MiniGame: the character with bodies on its split halves, and the clips' events:
    /// the blade deaths (DeathType Axe and Sawblade) split it, the stumble clip ends the stumble. Each character's
    /// Pyramid animator controller is at Characters/AnimationControllers/{id}/AC_{id}_Pyramid.
    /// </summary>
    static void BuildPyramidCharacters()
    {
        GameObject holder = EngineHost.NewPrefab("PyramidVariants");
        foreach (string[] row in Rows("Design/CSV/Characters/CharacterParams"))
        {
            string path = "Characters/Prefabs/" + row[0] + "/" + row[1];
            GameObject variant = Object.Instantiate(Resources.Load<GameObject>(path), holder.transform, false);
            variant.name = row[1] + "_MiniGame";
            EngineHost.RegisterPrefab(path + "_MiniGame", variant);
            variant.transform.SetParent(null, false);
            foreach (CharacterLocatorNotifier node in variant.GetComponentsInChildren<CharacterLocatorNotifier>(true)
                .Where(n => n.locatorID == NodeLocator.LeftSplitNode || n.locatorID == NodeLocator.RightSplitNode))
            {
                node.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            }
            Animator animator = variant.GetComponent<Animator>();
            EngineHost.AddAnimationEvent(animator, "Death DeathType=" + (int)PyramidRunMiniGame.PyramidRunDeathType.Axe, "Split");
            EngineHost.AddAnimationEvent(animator, "Death DeathType=" + (int)PyramidRunMiniGame.PyramidRunDeathType.Sawblade, "Split");
            EngineHost.AddAnimationEvent(animator, "Stumble", "StumbleCompleted");
            EngineHost.RegisterPrefab("Characters/AnimationControllers/" + row[0] + "/AC_" + row[0] + "_Pyramid", new RuntimeAnimatorController { name = "AC_" + row[0] + "_Pyramid" });
        }
    }
}
