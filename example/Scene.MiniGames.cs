// The mini-game part of the scene: the game list and the character choice on the map panel, the HUD with its pause
// menu, the end-of-round screen, and the whole Aeroplane Cruise game under the world.
using System;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    /// <summary>Each game of the list and the map that unlocks it.</summary>
    static readonly (MiniGameType game, MapType map)[] miniGames =
    {
        (MiniGameType.AeroplaneCruise, MapType.Dumbville), (MiniGameType.SkiAdventure, MapType.Snow),
        (MiniGameType.PyramidRun, MapType.Egypt), (MiniGameType.SpaceDrift, MapType.Space),
    };

    static partial void BuildMiniGamePart(UIMaster _ui, WorldSpaceMaster _world)
    {
        Transform map = _ui.canvasRectTransform.Find("Map");
        UIMiniGameStart start = map.GetComponentInChildren<UIMiniGameStart>(true);
        PanelManager panels = _ui.GetComponentInChildren<PanelManager>(true);
        BuildGameSelect(map, start);
        BuildGameStart(start, panels);
        BuildHUD(_ui.canvasRectTransform.Find(PanelID.HUD_MiniGame.ToString()), panels);
        BuildEOR(_ui.canvasRectTransform.Find(PanelID.EOR.ToString()).GetComponent<UIEOR>(), start, panels);
        BuildAeroplaneCruise(_world);
    }

    /// <summary>
    /// Map/MiniGames opens the list (Map/UIMiniGameSelect); a button a game, named by its MiniGameType, loads the game
    /// and shows the character choice; a locked game shows its {type}_Locked object instead.
    /// </summary>
    static void BuildGameSelect(Transform _map, UIMiniGameStart _start)
    {
        GameObject selectObject = Node(_map, "UIMiniGameSelect", _active: false, _ui: true);
        UIMiniGameSelect select = selectObject.AddComponent<UIMiniGameSelect>();
        UIButton(_map, "MiniGames", () => selectObject.SetActive(true));
        UIButton(selectObject.transform, "Close", () => selectObject.SetActive(false));
        UIMiniGameSelect.MapLockDependancy[] locks = new UIMiniGameSelect.MapLockDependancy[miniGames.Length];
        for (int i = 0; i < miniGames.Length; i++)
        {
            (MiniGameType game, MapType mapType) = miniGames[i];
            Button button = UIButton(selectObject.transform, game.ToString());
            UIMiniGameStartNotifier notifier = button.gameObject.AddComponent<UIMiniGameStartNotifier>();
            Set(notifier, "miniGameType", game);
            Set(notifier, "mapDependancy", mapType);
            button.onClick.AddListener(notifier.LoadMiniGame);
            button.onClick.AddListener(() => selectObject.SetActive(false));
            button.onClick.AddListener(() => _start.gameObject.SetActive(true));
            locks[i] = new UIMiniGameSelect.MapLockDependancy
            {
                dependancy = mapType, iAPKey = "", unlockedObject = button.gameObject, lockedObject = Node(selectObject.transform, game + "_Locked", _ui: true),
            };
        }
        Set(select, "mapLockDependancies", locks);
    }

    /// <summary>
    /// The character choice (Map/UIMiniGameStart): the carousel of owned characters, Play (to the HUD), Back (to the
    /// map), the score boost by rewarded ad for the next round.
    /// </summary>
    static void BuildGameStart(UIMiniGameStart _start, PanelManager _panels)
    {
        UIMiniGameStartNotifier notifier = _start.gameObject.AddComponent<UIMiniGameStartNotifier>();
        GameObject play = UIButton(_start.transform, "Play", notifier.StartMiniGame, () => _panels.SwitchToScreen(PanelID.Map, PanelID.HUD_MiniGame)).gameObject;
        Set(_start, "playButton", play);
        Set(_start, "disabledPlayButton", UIButton(_start.transform, "DisabledPlay", _start.OpenHospitalOnceInMap).gameObject);
        UIButton(_start.transform, "Back", () => _start.gameObject.SetActive(false), _start.ReturnToMap);

        Button boost = UIButton(_start.transform, "ScoreMultiplier");
        AdButton ad = boost.gameObject.AddComponent<AdButton>();
        ad.adType = Analytics.AdType.DefaultVideo;
        ad.videoRewardId = "score_multiplier";
        ad.onAdDismissed = new UnityEvent();
        ad.onAdDismissed.AddListener(_start.RewardScoreMultiplier);
        boost.onClick.AddListener(ad.Watch);
        Child<Text>(boost.transform, "Label");
        Set(_start, "scoreMultiplierButton", boost);

        // The carousel: a ScrollRect whose content holds one container a character, laid out in a row.
        ScrollRect scroll = Child<ScrollRect>(_start.transform, "Scroll");
        scroll.gameObject.AddComponent<RectTransform>();
        HorizontalLayoutGroup row = Child<HorizontalLayoutGroup>(scroll.transform, "Characters");
        RectTransform content = row.gameObject.AddComponent<RectTransform>();
        scroll.content = content;
        _start.scrollSnap = scroll.gameObject.AddComponent<ScrollSnap>();
        _start.scrollSnap.rect = scroll;
        _start.characterContainer = row;
        _start.characterContainerRectTransform = content;
        _start.characterScrollPrefab = CharacterScrollPrefab();
        Set(_start, "characterShadowPrefabs", miniGames.Select(m => ShadowPrefab(m.game)).ToArray());
    }

    static GameObject CharacterScrollPrefab()
    {
        GameObject prefab = EngineHost.NewPrefab("CharacterScrollContainer");
        prefab.AddComponent<RectTransform>();
        UI_CharacterScrollContainer container = prefab.AddComponent<UI_CharacterScrollContainer>();
        container.artContainer = Node(prefab.transform, "Art", _ui: true).transform;
        container.shadow = Node(prefab.transform, "Shadow", _ui: true).transform;
        return prefab;
    }

    static CharacterShadowMap ShadowPrefab(MiniGameType _game)
    {
        CharacterShadowMap shadow = EngineHost.NewPrefab("Shadow_" + _game).AddComponent<CharacterShadowMap>();
        shadow.miniGame = _game;
        return shadow;
    }

    /// <summary>
    /// The HUD (HUD_MiniGame): score, tokens, rings, flags, timer, the Pause button, the pause menu (the darkenator:
    /// Resume with the countdown, Exit back to the character choice) and the countdown.
    /// </summary>
    static void BuildHUD(Transform _hud, PanelManager _panels)
    {
        HUDManager hud = _hud.GetComponent<HUDManager>();
        // The Pause button holds UIGenericPause; Pyramid Run shows and hides it through UIGenericPause.instance, which its
        // Awake sets when the scene loads, before the HUD is first shown.
        Button pauseButton = UIButton(_hud, "Pause");
        UIGenericPause pause = pauseButton.gameObject.AddComponent<UIGenericPause>();
        UIGenericPause.instance = pause;
        pauseButton.onClick.AddListener(pause.Pause);
        Set(hud, "scoreText", Child<Text>(_hud, "Score"));
        Set(hud, "tokensText", Child<Text>(_hud, "Tokens"));
        (string container, string field, Type type)[] groups =
        {
            ("Rings", "ringsText", typeof(Text)), ("Flags", "flagsText", typeof(Text)), ("Timer", "fillBar", typeof(Image)), ("Countdown", "countdownText", typeof(Text)),
        };
        foreach ((string container, string field, Type type) in groups)
        {
            GameObject go = Node(_hud, container, _active: false, _ui: true);
            Set(hud, char.ToLower(container[0]) + container.Substring(1) + "Container", go);
            Set(hud, field, go.AddComponent(type));
        }

        GameObject menu = Node(_hud, "PauseMenu", _active: false, _ui: true);
        Set(hud, "darkenator", menu);
        UIPauseDisplay display = menu.AddComponent<UIPauseDisplay>();
        UIButton(menu.transform, "Resume", pause.TimedUnpause);
        display.myExitButton = UIButton(menu.transform, "Exit", pause.Quit, () => hud.ToggleDarkenator(false), () => _panels.ReturnToScreen(PanelID.Map));
    }

    /// <summary>
    /// The end-of-round screen (EOR). Its opening clip starts the life tally (BeginLifeLoss); the character info clip
    /// takes the life and shows the buttons; a tap or Skip cuts it short. Buttons: Retry, RetryScoreBoost (rewarded
    /// ad), ChangeBean (back to the character choice), Map, Hospital.
    /// </summary>
    static void BuildEOR(UIEOR _eor, UIMiniGameStart _start, PanelManager _panels)
    {
        Animator animator = _eor.gameObject.AddComponent<Animator>();
        Set(_eor, "animator", animator);
        PlayAnimOnEnable intro = _eor.gameObject.AddComponent<PlayAnimOnEnable>();
        Set(intro, "animator", animator);
        Set(intro, "trigger", "Intro");
        Set(intro, "delay", 0.5f);
        EngineHost.AddAnimationEvent(animator, "Intro", "BeginLifeLoss");
        EngineHost.AddAnimationEvent(animator, "BeanInjured", "AmbulaneDriverOff");

        Animator info = Child<Animator>(_eor.transform, "CharacterInfo");
        info.gameObject.AddComponent<UIEORNotifier>();
        Set(_eor, "characterInfoAnim", info);
        EngineHost.AddAnimationEvent(info, "LifeLoss", "AddDeath", "LifeTallyComplete");
        EngineHost.AddAnimationEvent(info, "LifeLoss_Last", "AddDeath", "LifeTallyComplete");
        Set(_eor, "characterLivesText", Child<Text>(info.transform, "Lives"));
        Set(_eor, "characterNameTexts", new[] { Child<Text>(info.transform, "Name") });
        Set(_eor, "scoreText", Child<Text>(_eor.transform, "Score"));
        Set(_eor, "yourBestText", Child<Text>(_eor.transform, "Best"));
        Set(_eor, "scoreBoostedBadge", Node(_eor.transform, "ScoreBoosted", _active: false, _ui: true));

        Set(_eor, "retryButton", UIButton(_eor.transform, "Retry", _eor.Restart, () => _panels.SwitchToScreen(PanelID.EOR, PanelID.HUD_MiniGame)).gameObject);
        Button boost = UIButton(_eor.transform, "RetryScoreBoost", _eor.ScoreMultiplierPressed);
        Child<Text>(boost.transform, "Label");
        Set(_eor, "retryScoreBoostButton", boost.gameObject);
        Set(_eor, "changeBeanButton", UIButton(_eor.transform, "ChangeBean", _eor.ReturnToCharacterSelect, () => _panels.ReturnToScreen(PanelID.Map)).gameObject);
        UIButton(_eor.transform, "Map", () => _start.gameObject.SetActive(false), _eor.ReturnToMap);
        Set(_eor, "hospitalButton", UIButton(_eor.transform, "Hospital", () => _start.gameObject.SetActive(false), _eor.GoToHospital,
            () => _panels.ReturnToScreen(PanelID.Map), () => _panels.SwitchToScreen(PanelID.Map, PanelID.Hospital)).gameObject);
        Set(_eor, "skipButton", UIButton(_eor.transform, "Skip", _eor.SkipToNav));
    }

    /// <summary>A mini-game's game component on its inactive root under the world, with its type, localisation id and highscore key.</summary>
    static T MiniGameRoot<T>(WorldSpaceMaster _world, string _name, MiniGameType _type, string _localisationID, Inventory.CurrencyTypes _highscoreKey) where T : MiniGame
    {
        T game = Node(_world.transform, _name, _active: false).AddComponent<T>();
        game.miniGameType = _type;
        game.localisationID = _localisationID;
        game.highscoreKey = _highscoreKey;
        return game;
    }

    /// <summary>The kits' score bands: 200 points a difficulty from very easy up, the hard one open-ended.</summary>
    static void KitRanges(KitManager _kits)
    {
        string[] difficulties = { "veryEasy", "easy", "medium", "hard" };
        for (int i = 0; i < difficulties.Length; i++)
        {
            Set(_kits, difficulties[i] + "Range", new RangeOfIntegers { Min = i * 200, Max = i == 3 ? int.MaxValue : i * 200 + 199 });
        }
    }

    /// <summary>Aeroplane Cruise flies along +x this high above the map's ground, out of the map's colliders.</summary>
    const float aeroHeight = 100f;

    /// <summary>
    /// The AeroplaneCruise game under the world: the player (plane art, collider, the character's place), its camera,
    /// the death impact with its shake, the ceiling, the score popups, and the KitManager with its obstacle pool, coin
    /// and its kits.
    /// </summary>
    static void BuildAeroplaneCruise(WorldSpaceMaster _world)
    {
        AeroplaneCruiseManager game = MiniGameRoot<AeroplaneCruiseManager>(_world, "AeroplaneCruise", MiniGameType.AeroplaneCruise, "minigame_aeroplanecruise",
            Inventory.CurrencyTypes.AeroplaneCruise_HighScore);
        GameObject root = game.gameObject;
        Set(game, "inputBufferTime", 0.1f);
        Set(game, "inputBufferFrameSkips", 2);
        Set(game, "safeImpactPFXName", "SafeImpact_PFX");
        Set(game, "shadowScale", new RangeOfFloats { Min = 0.5f, Max = 1f });
        Set(game, "cameraOffset", new Vector3(6f, 2f, -40f));
        Set(game, "riseRotCap", 30f);
        Set(game, "fallRotCap", 30f);
        Set(game, "hoopSpeedBoost", 3f);
        Set(game, "hoopDecay", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)));
        Set(game, "startSpeed", 6f);
        Set(game, "startSpeedDecayTime", 1f);

        Transform player = Node(root.transform, "Player").transform;
        player.gameObject.AddComponent<Animator>();
        Set(game, "player", player);
        game.playerArt = Node(player, "PlayerArt").transform;
        BoxCollider collider = Child<BoxCollider>(player, "Collider");
        collider.gameObject.layer = (int)Layer.Player;
        collider.isTrigger = true;
        collider.size = new Vector3(2f, 1f, 1f);
        collider.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        collider.gameObject.AddComponent<PlayerCollisionNotifier>();
        Set(game, "playerCollider", collider);
        Set(game, "defaultPlaneArt", PlaneArt(player, "Plane"));
        Set(game, "bunglePlaneArt", PlaneArt(player, "BunglePlane"));

        Transform rig = Node(root.transform, "CameraRig").transform;
        Transform shake = Node(rig, "Shake").transform;
        Camera camera = Child<Camera>(shake, "Camera");
        camera.fieldOfView = 60f;
        Mapper(camera, CameraTypes.AeroplaneCruiseMiniGame);
        Set(game, "camera", rig);
        Set(game, "mainGameCamera", camera);
        AdditiveScreenShake screenShake = rig.gameObject.AddComponent<AdditiveScreenShake>();
        Set(screenShake, "shakeTransform", shake);
        DeathImpactHandler impact = Child<DeathImpactHandler>(root.transform, "DeathImpact");
        Set(impact, "camera", camera.transform);
        Set(impact, "cameraShake", screenShake);
        Set(impact, "totalTime", 0.5f);
        Set(impact, "shouldShake", true);
        Set(impact, "shakeInfo", new AdditiveScreenShake.ShakeInfo { uniqueID = "Death", shakeSpeed = 40f, totalShakeTime = 0.5f, ShakeMagnitude = new Vector2(0.5f, 0.5f) });
        Set(game, "deathImpactHandler", impact);

        Set(game, "startLocator", Node(root.transform, "StartLocator", new Vector3(0f, aeroHeight + 10f, 0f)).transform);
        Set(game, "heightCap", Node(root.transform, "HeightCap", new Vector3(0f, aeroHeight + 0.5f, 0f)).transform);
        Set(game, "cameraHeightCap", Node(root.transform, "CameraHeightCap", new Vector3(0f, aeroHeight + 10f, 0f)).transform);
        Set(game, "worldCanvas", Node(root.transform, "WorldCanvas").transform);
        GameObject popup = EngineHost.NewPrefab("ScorePopup");
        Set(popup.AddComponent<SkiAdventureUIScorePopup>(), "text", Child<Text>(popup.transform, "Text"));
        Set(game, "scorePopupPrefab", popup);

        game.kitManager = AeroKits(root.transform);
        AddPFX(_world, PFX("SafeImpact_PFX"), PFX("Pyramid_CrateSmash_PFX"), PFX("Aero_BloodSplatter_PFX"));
    }

    static PlaneLocators PlaneArt(Transform _player, string _name)
    {
        Transform root = Node(_player, _name).transform;
        Rigidbody body = Child<Rigidbody>(root, "Body");
        body.isKinematic = true;
        return new PlaneLocators
        {
            root = root, propellerTrans = Node(body.transform, "Propeller", new Vector3(1f, 0f, 0f)).transform, planeRigidbody = body,
            characterLocatorTrans = Node(body.transform, "Seat", new Vector3(0f, 0.5f, 0f)).transform,
        };
    }

    /// <summary>Kits are this long along x.</summary>
    const float aeroKitLength = 60f;

    static KitManager AeroKits(Transform _root)
    {
        KitManager kits = Child<KitManager>(_root, "KitManager");
        Set(kits, "initialKitsToSpawn", 2);
        Set(kits, "kitsToKeepInfront", 2);
        Set(kits, "kitStart", Node(kits.transform, "KitStart", new Vector3(-10f, aeroHeight, 0f)).transform);
        ObstaclePoolManager pool = Child<ObstaclePoolManager>(kits.transform, "ObstaclePool");
        Set(pool, "startingObstacleCount", 2);
        pool.obstaclePrefabs = new[]
        {
            AeroObstacle<MovingObstacleCurve>(ObstacleType.Aeroplane_Kite, Layer.Obstacle, new Vector3(1f, 20f, 2f)),
            AeroObstacle<Obstacle>(ObstacleType.Aeroplane_Ring, Layer.ObstacleTrigger, new Vector3(1f, 4f, 2f)),
            AeroObstacle<WindObstacle>(ObstacleType.Aeroplane_WindField, Layer.ObstacleTrigger, new Vector3(10f, 6f, 2f)),
        };
        kits.obstaclePoolManager = pool;
        GameObject coin = EngineHost.NewPrefab("Coin");
        coin.AddComponent<Rigidbody>().isKinematic = true;
        coin.AddComponent<Pickup>();
        BoxCollider coinCollider = Child<BoxCollider>(coin.transform, "Collider");
        coinCollider.gameObject.layer = (int)Layer.Pickup;
        coinCollider.isTrigger = true;
        coinCollider.size = new Vector3(1f, 4f, 2f);
        Fill.All(coin);
        kits.coinPrefab = coin;

        Set(kits, "startKitPrefab", AeroKit("StartKit"));
        // One kit, so that every run flies the same course: two coins, a ring, a kite, a wind field that lifts.
        GameObject[] prefabs =
        {
            AeroKit("Kit", (ObstacleType.Aeroplane_Ring, new Vector3(8f, 6f, 0f)), (ObstacleType.Aeroplane_Kite, new Vector3(14f, 10f, 0f)),
                (ObstacleType.Aeroplane_WindField, new Vector3(17f, 2f, 0f))),
        };
        // The same kits at every difficulty, each difficulty over its own score range.
        KitRanges(kits);
        foreach (string field in new[] { "veryEasyKitPrefabs", "easyKitPrefabs", "mediumKitPrefabs", "hardKitPrefabs" })
        {
            Set(kits, field, prefabs);
        }
        return kits;
    }

    static Obstacle AeroObstacle<T>(ObstacleType _type, Layer _layer, Vector3 _size) where T : Obstacle
    {
        GameObject prefab = EngineHost.NewPrefab(_type.ToString());
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        T obstacle = prefab.AddComponent<T>();
        obstacle.type = _type;
        obstacle.cameraToUse = CameraTypes.AeroplaneCruiseMiniGame;
        BoxCollider collider = Child<BoxCollider>(prefab.transform, "Collider");
        collider.gameObject.layer = (int)_layer;
        collider.isTrigger = true;
        collider.size = _size;
        Fill.All(prefab);
        return obstacle;
    }

    /// <summary>
    /// A kit prefab: start and end points, the ground (Collidable, for the shadow and the crash), the trigger that
    /// tells the kit manager the player got here, the obstacle locators given, and two coins.
    /// </summary>
    static GameObject AeroKit(string _name, params (ObstacleType type, Vector3 position)[] _obstacles)
    {
        GameObject prefab = EngineHost.NewPrefab(_name);
        AeroplaneCruiseKit kit = prefab.AddComponent<AeroplaneCruiseKit>();
        Set(kit, "startPosition", Node(prefab.transform, "Start").transform);
        Set(kit, "endPosition", Node(prefab.transform, "End", new Vector3(aeroKitLength, 0f, 0f)).transform);
        BoxCollider ground = Child<BoxCollider>(prefab.transform, "Ground");
        ground.gameObject.layer = (int)Layer.Collidable;
        ground.transform.localPosition = new Vector3(aeroKitLength / 2f, -1f, 0f);
        ground.size = new Vector3(aeroKitLength, 2f, 10f);
        BoxCollider reached = Child<BoxCollider>(prefab.transform, "Reached");
        reached.isTrigger = true;
        reached.transform.localPosition = new Vector3(aeroKitLength - 5f, 50f, 0f);
        reached.size = new Vector3(1f, 100f, 10f);
        reached.gameObject.AddComponent<KitReachedNotifier>();
        Set(kit, "obstacleLocators", _obstacles.Select(o =>
        {
            ObstacleLocator locator = Node(prefab.transform, o.type.ToString(), o.position).AddComponent<ObstacleLocator>();
            locator.type = o.type;
            locator.curveData = new MovingObstacleCurveEditorData { movementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f)), curveEvaluationTime = 1f, direction = Vector2.zero };
            locator.windObstacleData = new EditorWindObstacleData { windFacingDirection = Vector2.up, windforce = 10f };
            return locator;
        }).ToArray());
        Set(kit, "pickupLocators", _obstacles.Length == 0 ? new PickupLocator[0] : new[] { 4f, 6f }.Select(x =>
            Node(prefab.transform, "Coin", new Vector3(x, 8.5f, 0f)).AddComponent<PickupLocator>()).ToArray());
        Fill.All(prefab);
        return prefab;
    }
}
