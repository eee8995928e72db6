// The Space Drift part of the scene: the game under the world with its camera, the astronaut with the loose helmet
// and the rope, the kits with their debris, rockets, UFO, black hole, vortex, TV and coins, and what it loads by path
// (each character's "_Space" art) or by name (its PFX).
using System.Linq;
using StandIn;
using UnityEngine;

public static partial class Scene
{
    /// <summary>Far below the maps, so that nothing of the town lies in the game's boxes; z stays 0, since obstacles test the
    /// screen with z negated.</summary>
    static readonly Vector3 spaceOrigin = new Vector3(0f, -5000f, 0f);

    /// <summary>Each kit is this tall; kits stack upward from the start kit.</summary>
    const float spaceKitHeight = 10f;

    static partial void BuildSpacePart(UIMaster _ui, WorldSpaceMaster _world)
    {
        SpaceDriftMiniGame game = MiniGameRoot<SpaceDriftMiniGame>(_world, "SpaceDriftMiniGame", MiniGameType.SpaceDrift, "minigame_spacedrift", Inventory.CurrencyTypes.SpaceDrift_HighScore);
        GameObject root = game.gameObject;
        root.transform.position = spaceOrigin;
        AdditiveScreenShake shake = root.AddComponent<AdditiveScreenShake>();
        Set(game, "defaultScoreMultiplier", 10f);
        Set(game, "inputBufferTime", 0.2f);
        Set(game, "inputBufferFrameSkips", 3);

        // The camera looks down +z at the game's plane from 10 units; its mover scrolls up, the camera itself shakes.
        Transform mover = Node(root.transform, "CameraMover", new Vector3(0f, 0f, -10f)).transform;
        Camera camera = Child<Camera>(mover, "SpaceDriftCamera");
        Mapper(camera, CameraTypes.SpaceDriftMiniGame);
        Set(shake, "shakeTransform", camera.transform);
        Set(game, "mainGameCamera", camera);
        Set(game, "cameraToUse", CameraTypes.SpaceDriftMiniGame);
        Set(game, "cameraTransformToMove", mover);
        Set(game, "initialCameraPos", Node(root.transform, "InitialCameraPos", mover.localPosition).transform);
        Set(game, "cameraDifficulty", new[] { new SpaceDriftMiniGame.CameraDifficultyIncrease { score = 0, cameraScrollSpeed = 1f } });

        // The astronaut: the body that flies, with the art container the character's "_Space" art goes in.
        GameObject player = new GameObject("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(PlayerCollisionNotifier));
        player.layer = (int)Layer.Player;
        player.transform.SetParent(root.transform, false);
        player.GetComponent<Rigidbody>().useGravity = false;
        CapsuleCollider body = player.GetComponent<CapsuleCollider>();
        body.radius = 0.5f;
        body.height = 1.5f;
        Set(game, "playerRigibody", player.GetComponent<Rigidbody>());
        Set(game, "capsuleCollider", body);
        game.artContainer = Node(player.transform, "ArtContainer").transform;
        Set(game, "stunPFXPos", Node(player.transform, "StunPFXPos", Vector3.up).transform);
        Set(game, "initialPlayerPos", Node(root.transform, "InitialPlayerPos", new Vector3(0f, -3f, 0f)).transform);
        Set(game, "maxOffsetFromPlayer", 1.5f);
        Set(game, "onHitShake", SpaceShake("Hit", 0.2f, 0.1f));
        Set(game, "helmetOffMinShake", SpaceShake("HelmetOff", 0.5f, 0.02f));
        Set(game, "helmetOffMaxShake", SpaceShake("HelmetOff", 0.5f, 0.15f));
        Set(game, "headPopShake", SpaceShake("HeadPop", 0.5f, 0.3f));

        // The loose helmet: apart from the player, so that it flies on its own once knocked off.
        GameObject helmet = new GameObject("Helmet", typeof(Rigidbody), typeof(SphereCollider));
        helmet.transform.SetParent(root.transform, false);
        Rigidbody helmetBody = helmet.GetComponent<Rigidbody>();
        helmetBody.useGravity = false;
        helmetBody.drag = 2f;
        helmet.GetComponent<SphereCollider>().radius = 0.3f;
        SpaceDriftHelmet loose = helmet.AddComponent<SpaceDriftHelmet>();
        Set(loose, "helmetRigidbody", helmetBody);
        Set(loose, "sphereCollider", helmet.GetComponent<SphereCollider>());
        Set(loose, "helmetArt", Node(helmet.transform, "HelmetArt"));
        Set(loose, "bungleHelmetArt", Node(helmet.transform, "BungleHelmetArt"));
        Set(game, "helmet", loose);

        SpaceDriftRope rope = Child<SpaceDriftRope>(root.transform, "Rope");
        Set(rope, "anchor", Node(player.transform, "RopeAnchor", Vector3.down * 0.5f).transform);
        Set(rope, "lineRenderer", Child<LineRenderer>(rope.transform, "Line"));
        Set(game, "spaceDriftRope", rope);

        game.kitManager = SpaceKits(root.transform);
        AddPFX(_world, PFX("SpaceDrift_Stuned_PFX"), PFX("SpaceDrift_Collision_PFX"), PFX("Bungle_Explode_PFX"));
        SpaceCharacters();
    }

    static AdditiveScreenShake.ShakeInfo SpaceShake(string _id, float _time, float _magnitude)
    {
        return new AdditiveScreenShake.ShakeInfo { uniqueID = _id, shakeSpeed = 20f, totalShakeTime = _time, ShakeMagnitude = Vector2.one * _magnitude };
    }

    /// <summary>
    /// The kit manager: the start kit at the player's feet, then one kit a score band. Obstacles are pooled and
    /// recycle themselves once below the screen, so kits do not take them back.
    /// </summary>
    static KitManager SpaceKits(Transform _root)
    {
        KitManager kits = Child<KitManager>(_root, "KitManager");
        Set(kits, "initialKitsToSpawn", 2);
        Set(kits, "kitsToKeepBehind", 1);
        Set(kits, "kitsToKeepInfront", 3);
        Set(kits, "kitStart", Node(_root, "KitStart", new Vector3(0f, -4f, 0f)).transform);

        ObstaclePoolManager pool = Child<ObstaclePoolManager>(kits.transform, "ObstaclePool");
        pool.recycleObstaclesOnKitDespawn = false;
        Set(pool, "startingObstacleCount", 2);
        pool.obstaclePrefabs = new[]
        {
            SpacePhysicsObstacle(ObstacleType.SpaceDrift_Debris, Layer.Obstacle, false), SpacePhysicsObstacle(ObstacleType.SpaceDrift_TV, Layer.ObstacleTrigger, true),
            SpaceRocket(), SpaceUFO(), SpaceBlackHole(), SpaceVortex(),
        };
        kits.obstaclePoolManager = pool;
        kits.coinPrefab = SpaceCoin();

        // Bands do not overlap, so the kit a score gets is known: 10 points a unit of height.
        KitRanges(kits);
        Set(kits, "startKitPrefab", SpaceKit("Space_Start", (ObstacleType.SpaceDrift_Debris, 2f, 6f)));
        Set(kits, "veryEasyKitPrefabs", new[] { SpaceKit("Space_VeryEasy", (ObstacleType.SpaceDrift_TV, -1.5f, 3f), (ObstacleType.SpaceDrift_Vortex, 1.5f, 7f)) });
        Set(kits, "easyKitPrefabs", new[] { SpaceKit("Space_Easy", (ObstacleType.SpaceDrift_Rocket, -2f, 2f), (ObstacleType.SpaceDrift_Debris, 1.5f, 6f)) });
        Set(kits, "mediumKitPrefabs", new[] { SpaceKit("Space_Medium", (ObstacleType.SpaceDrift_UFO, 0f, 6f)) });
        Set(kits, "hardKitPrefabs", new[] { SpaceKit("Space_Hard", (ObstacleType.SpaceDrift_BlackHole, 0f, 5f)) });
        return kits;
    }

    /// <summary>A kit from its start (bottom) to its end (top), with a trigger that tells it the player has come, its obstacles and two coins up the middle.</summary>
    static GameObject SpaceKit(string _name, params (ObstacleType type, float x, float y)[] _obstacles)
    {
        GameObject prefab = EngineHost.NewPrefab(_name);
        Kit kit = prefab.AddComponent<Kit>();
        Set(kit, "startPosition", Node(prefab.transform, "Start").transform);
        Set(kit, "endPosition", Node(prefab.transform, "End", Vector3.up * spaceKitHeight).transform);
        BoxCollider reached = Node(prefab.transform, "Reached", Vector3.up).AddComponent<BoxCollider>();
        reached.isTrigger = true;
        reached.size = new Vector3(20f, 0.5f, 10f);
        reached.gameObject.AddComponent<KitReachedNotifier>();
        Set(kit, "obstacleLocators", _obstacles.Select(o =>
        {
            ObstacleLocator locator = Node(prefab.transform, o.type.ToString(), new Vector3(o.x, o.y, 0f)).AddComponent<ObstacleLocator>();
            locator.type = o.type;
            return locator;
        }).ToArray());
        Set(kit, "pickupLocators", new[] { 2f, 4f }.Select(y => Node(prefab.transform, "Coin", new Vector3(0f, y, 0f)).AddComponent<PickupLocator>()).ToArray());
        Fill.All(prefab);
        return prefab;
    }

    static GameObject SpaceCoin()
    {
        GameObject prefab = EngineHost.NewPrefab("Space_Coin");
        prefab.layer = (int)Layer.Pickup;
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        Pickup pickup = prefab.AddComponent<Pickup>();
        Set(pickup, "magnetSpeed", new AnimationCurve(new Keyframe(0f, 5f), new Keyframe(1f, 5f)));
        Fill.All(prefab, "Pickup.shadow");
        return prefab;
    }

    /// <summary>An obstacle prefab of the pool: its type, layer and tag on the root with the collider the player meets.</summary>
    static T SpaceObstacle<T>(ObstacleType _type, Layer _layer, string _tag, bool _trigger, float _size) where T : Obstacle
    {
        GameObject prefab = EngineHost.NewPrefab(_type.ToString());
        prefab.layer = (int)_layer;
        prefab.tag = _tag;
        BoxCollider box = prefab.AddComponent<BoxCollider>();
        box.isTrigger = _trigger;
        box.size = Vector3.one * _size;
        T obstacle = prefab.AddComponent<T>();
        obstacle.type = _type;
        return obstacle;
    }

    /// <summary>Drifting debris (solid) or a TV (a trigger that stuns): knocked away when hit, recycled off screen.</summary>
    static Obstacle SpacePhysicsObstacle(ObstacleType _type, Layer _layer, bool _trigger)
    {
        PhysicsObstacle obstacle = SpaceObstacle<PhysicsObstacle>(_type, _layer, "Untagged", _trigger, 1f);
        Rigidbody body = obstacle.gameObject.AddComponent<Rigidbody>();
        body.useGravity = false;
        Set(obstacle, "rigidbody", body);
        Fill.All(obstacle.gameObject);
        return obstacle;
    }

    /// <summary>A rocket that shoots from the locator up to its end point, waits and starts again.</summary>
    static Obstacle SpaceRocket()
    {
        GameObject prefab = EngineHost.NewPrefab(ObstacleType.SpaceDrift_Rocket.ToString());
        GameObject rocket = Node(prefab.transform, "Rocket");
        rocket.layer = (int)Layer.Obstacle;
        rocket.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1.5f, 1f);
        RocketObstacle obstacle = prefab.AddComponent<RocketObstacle>();
        obstacle.type = ObstacleType.SpaceDrift_Rocket;
        Set(obstacle, "moveAbleObject", rocket.transform);
        Set(obstacle, "endLocator", Node(prefab.transform, "End", new Vector3(4f, 6f, 0f)).transform);
        Set(obstacle, "traversalTime", 2f);
        Set(obstacle, "intervalTime", 1f);
        Fill.All(prefab);
        return obstacle;
    }

    /// <summary>A UFO that patrols from side to side: its beam (the trigger) draws the player to its hull (the death collider).</summary>
    static Obstacle SpaceUFO()
    {
        UFOObstacle ufo = SpaceObstacle<UFOObstacle>(ObstacleType.SpaceDrift_UFO, Layer.Obstacle, "UFO", true, 3f);
        BoxCollider hull = ufo.gameObject.AddComponent<BoxCollider>();
        hull.size = new Vector3(1f, 0.5f, 1f);
        Set(ufo, "deathCollider", hull);
        Set(ufo, "movementCurve", new AnimationCurve(new Keyframe(0f, -1.5f), new Keyframe(1.5f, 1.5f), new Keyframe(3f, -1.5f)));
        Set(ufo, "blastOffCurve", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 10f)));
        Set(ufo, "speed", 4f);
        Fill.All(ufo.gameObject);
        return ufo;
    }

    /// <summary>A black hole that pulls the player in while inside its reach (the trigger) and absorbs it at its core.</summary>
    static Obstacle SpaceBlackHole()
    {
        BlackHoleObstacle hole = SpaceObstacle<BlackHoleObstacle>(ObstacleType.SpaceDrift_BlackHole, Layer.Obstacle, "BlackHole", true, 5f);
        BoxCollider core = hole.gameObject.AddComponent<BoxCollider>();
        core.size = Vector3.one * 0.5f;
        Set(hole, "deathCollider", core);
        Fill.All(hole.gameObject);
        return hole;
    }

    /// <summary>A vortex that throws the player up once on entering.</summary>
    static Obstacle SpaceVortex()
    {
        VortexObstacle vortex = SpaceObstacle<VortexObstacle>(ObstacleType.SpaceDrift_Vortex, Layer.Obstacle, "Vortex", true, 2f);
        Set(vortex, "direction", VortexObstacle.Direction.Up);
        Fill.All(vortex.gameObject);
        return vortex;
    }

    /// <summary>
    /// Characters/Prefabs/{id}/{prefab}_Space: the animator, the art with the head, the worn helmet and its locator,
    /// the helmet PFX and, at the locator, the head explosion.
    /// </summary>
    static void SpaceCharacters()
    {
        foreach (string[] row in Rows("Design/CSV/Characters/CharacterParams"))
        {
            GameObject prefab = EngineHost.NewPrefab(row[1] + "_Space");
            SpaceDriftCharacterArt art = prefab.AddComponent<SpaceDriftCharacterArt>();
            art.animator = prefab.AddComponent<Animator>();
            Transform drawn = Node(prefab.transform, "Art").transform;
            Transform head = Node(drawn, "Head", Vector3.up * 0.5f).transform;
            art.helmetLocator = Node(head, "HelmetLocator", Vector3.up * 0.1f).transform;
            Set(art, "art", drawn.gameObject);
            Set(art, "head", head.gameObject);
            Set(art, "helmet", Node(head, "Helmet"));
            Set(art, "helmetPFX", Child<ParticleSystem>(drawn, "HelmetPFX"));
            Set(art, "headExplosionPFX", Child<ParticleSystem>(art.helmetLocator, "HeadExplosionPFX"));
            EngineHost.RegisterPrefab("Characters/Prefabs/" + row[0] + "/" + row[1] + "_Space", prefab);
        }
    }
}
