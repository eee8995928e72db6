/*
 * Runs a flying mini-game in which the plane moves forward along x while the player holds a press
 * to pitch up and releases it to pitch down. Init loads the shared character table and records
 * both planes' start poses. InitGame and StartGame rebuild the character prefab and reset round
 * state. Each frame, UpdateGamePlay reads input, advances the pitch state, moves the plane, shadow
 * and propeller, and PostUpdateGamePlay then smooths the camera height and drives parallax and
 * sand effects from it. Trigger callbacks handle obstacles, pickups, rings and wind fields, and a
 * fatal hit calls PlayerShouldDie, which switches to a death state that ends the round.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each override calls its MiniGame base method before running the plane-specific steps.
/// </summary>
public class AeroplaneCruiseManager : MiniGame
{
    [HeaderAttribute("Aeroplane Cruise Specific")]
    [SerializeField]
    bool godMode = false;

    [SerializeField]
    [SingleLineClamp]
    RangeOfFloats shadowScale;

    [HeaderAttribute("Curves")]
    [SerializeField]
    AnimationCurve speedOverDistance;

    [HeaderAttribute("Camera")]
    [SerializeField]
    Vector3 cameraOffset;
    Vector3 idleCameraOffset;

    [HeaderAttribute("References")]

    [SerializeField]
    DeathImpactHandler deathImpactHandler;

    [SerializeField]
    Transform player;
    /// <summary>
    /// Local start poses of both plane rigidbodies, captured in Init before any crash can move
    /// them.
    /// </summary>
    Vector3 planeStartPos, bunglePlaneStartPos;
    Quaternion planeStartRot, bunglePlaneStartRot;

    public Transform playerArt;

    [SerializeField]
    new Transform camera;
    [SerializeField]
    Transform heightCap, cameraHeightCap;

    [SerializeField]
    Collider playerCollider;

    [SerializeField]
    Transform shadow;

    [SerializeField]
    Transform startLocator;

    [SerializeField]
    Transform[] parallaxingTransforms;
    [SerializeField]
    AnimationCurve sandPFXAlphaCurve;

    [SerializeField]
    AnimationCurve ringPFXAlpha;
    [SerializeField]
    AeroplanePFX[] damagePFX;

    /// <summary>
    /// Animator found on the loaded character prefab. It is replaced each time LoadPlayerArt
    /// instantiates a new prefab, and LoadCurrentCharacter then sets its controller from the
    /// character id.
    /// </summary>
    new Animator animator;
    /// <summary>
    /// Animator on the player root. PlayerShouldDie disables it so it stops animating the player
    /// during a death, and InitGame enables it again.
    /// </summary>
    Animator rotationAnimator;

    /// <summary>
    /// Degrees per second that currentRotation moves toward riseRotCap while climbing.
    /// LoadCurrentCharacter sets it from the CSV row or from debugParams, and FlySkill perks then
    /// scale it.
    /// </summary>
    float riseRotSpeed;
    [SerializeField]
    float riseRotCap;
    /// <summary>
    /// Vertical speed used while the nose points up. It is multiplied by player.right.y, so the
    /// full value is reached only at 90 degrees of pitch.
    /// </summary>
    float riseSpeed;

    float fallRotSpeed;
    [SerializeField]
    float fallRotCap;
    float fallSpeed;

    [SerializeField]
    float hoopSpeedBoost;
    /// <summary>
    /// Evaluated at the seconds since the last ring and scaled by hoopSpeedBoost, so its shape sets
    /// how a ring's speed boost fades.
    /// </summary>
    [SerializeField]
    AnimationCurve hoopDecay;

    [SerializeField]
    float startSpeed, startSpeedDecayTime;

    [SerializeField]
    Transform worldCanvas;
    [SerializeField]
    GameObject scorePopupPrefab;

    /// <summary>
    /// Advanced only in UpdateState, so it stops while UpdateGamePlay is paused or the game is not
    /// InPlay.
    /// </summary>
    float timeSinceRoundStart;

    /// <summary>
    /// Pitch in degrees about the z axis. A positive value raises the nose.
    /// </summary>
    float currentRotation, currentRotationSpeed;
    float yVelocity;
    /// <summary>
    /// Integrated plane position. While the plane is alive the player transform is set from it
    /// every frame, so any other change to player.position is overwritten.
    /// </summary>
    Vector3 currentPosition;

    CharacterParams_AeroplaneCruise currentLoadedCharacter;
    Vector3 cameraVel;

    CharacterStats currentCharacter;
    GameObject loadedPrefab;
    [HideInInspector]
    public float speed;

    AeroplaneCruisePlayerState currentState = AeroplaneCruisePlayerState.Idle;
    float timeInCurrentState = 0f;
    float currentSpeed;

    /// <summary>
    /// Read on the timeSinceRoundStart clock. InitGame sets it to -100 so that the ring curve is
    /// sampled far from zero at the start of a round.
    /// </summary>
    float lastHoopFlownThroughTime;

    /// <summary>
    /// Latches a held press. MovingUp is entered only on a fresh press over the world, and
    /// MovingDown only when that press is released.
    /// </summary>
    bool mouseDown;

    /// <summary>
    /// Points from rings, added to the distance-based score in UpdateScore.
    /// </summary>
    int bonusScore;

    /// <summary>
    /// Sum of the active wind zones' forces for the current frame. Its x adds to forward speed and
    /// its y steers the pitch.
    /// </summary>
    Vector2 windZoneForce;

    CharacterLocators characterLocators;

    float cameraYMax;
    /// <summary>
    /// Smoothed camera height. PostUpdateGamePlay sets the camera's y to exactly this value.
    /// </summary>
    float currentCamYPos;

    Vector3 aeroplaneHeadLocalStart;
    Vector3? aeroplaneHeadGlobalDeathPos = null;

    Transform headLocator;

    /// <summary>
    /// Recorded by SetPlayerState when the Dead state is entered.
    /// </summary>
    Vector3 crashPos, crashRot;

    /// <summary>
    /// Propeller spin in degrees per second, ramped toward targetPropellerSpeed or toward zero in
    /// UpdatePropeller.
    /// </summary>
    float propellerSpeed;

    [SerializeField]
    float kitYParallaxAmount;

    [SerializeField]
    float kitYParallaxOffset;

    /// <summary>
    /// When set, LoadCurrentCharacter takes all five movement values from debugParams instead of
    /// the character's CSV row.
    /// </summary>
    [SerializeField]
    bool paramsOverride = false;

    [SerializeField]
    Transform sandPFXTrans;

    [SerializeField]
    ParticleSystem[] sandPFX;

    [SerializeField]
    CharacterParams_AeroplaneCruise debugParams;

    [SerializeField]
    ParticleSystem[] ringPFX;
    ParticleSystem explosionPFX;

    CharacterRagdoll ragdoll;
    OnCharacterDeath characterOnDeath;

    float defaultCameraFOV;
    Camera aeroplaneCruiseCam;

    ParticleSystem bloodSplatterPFX;

    CharacterFlash planeFlash;

    Vector3 minShadowScale, maxShadowScale;

    /// <summary>
    /// Seconds spent in a death state, counted with unscaled time so that a changed time scale does
    /// not stretch the two-second limit.
    /// </summary>
    float timeDead;

    /// <summary>
    /// Ensures only one blood splatter per round. StartGame clears it.
    /// </summary>
    bool ragdollHit;

    [SerializeField]
    PlaneLocators defaultPlaneArt;
    [SerializeField]
    PlaneLocators bunglePlaneArt;
    PlaneLocators currentPlaneArt;

    [SerializeField]
    int pointsForFlyingThroughRing = 50;

    [SerializeField]
    float hoopCameraFOVTime = 0.1f;
    [SerializeField]
    float hoopCameraFOVOffset = 1f;

    [SerializeField]
    float cameraFollowSpeedMult = 1f;

    RecycleStack scorePopupRecycleStack = new RecycleStack();

    /// <summary>
    /// Static, so it is shared by every instance and kept between rounds. LoadPlayerData fills it
    /// only while it is empty.
    /// </summary>
    static Dictionary<string, CharacterParams_AeroplaneCruise> characterData = new Dictionary<string, CharacterParams_AeroplaneCruise>();

    /// <summary>
    /// PlayerShouldDie only separates Default, which leads to the Dead state, from every other
    /// value, which leads to RagdollDeath.
    /// </summary>
    public enum AeroplaneCruiseDeathType
    {
        Default,
        HitPalmTree,
        HitPlane,
        HitBird,
        HitCeiling,
        HitTurbine,
        HitBomb
    }

    [System.Serializable]
    public class CharacterParams_AeroplaneCruise
    {
        public string id;

        public float speed;
        public float riseRotationSpeed;
        public float fallRotationSpeed;

        public float riseSpeed;
        public float fallSpeed;

        /// <summary>
        /// Column order is id, speed, rise rotation speed, fall rotation speed, rise speed, fall
        /// speed. Numbers are read with the invariant culture, as the CSV writes them with dots.
        /// </summary>
        public CharacterParams_AeroplaneCruise(string[] _csvData)
        {
            // The array needs at least six fields, or an IndexOutOfRangeException is thrown. Extra
            // fields are ignored.
            int arrayIndex = 0;
            this.id = _csvData[arrayIndex++];

            this.speed = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
            this.riseRotationSpeed = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
            this.fallRotationSpeed = UnityUtil.ParseFloat(_csvData[arrayIndex++]);

            this.riseSpeed = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
            this.fallSpeed = UnityUtil.ParseFloat(_csvData[arrayIndex++]);
        }
    }

    /// <summary>
    /// UpdateState acts on Idle, MovingUp and MovingDown only. Dead and RagdollDeath stop input,
    /// scoring and normal movement.
    /// </summary>
    public enum AeroplaneCruisePlayerState
    {
        Dead,
        Idle,
        MovingUp,
        MovingDown,
        InWindZone,
        Dying,
        Stunned,
        RagdollDeath,
    }

    enum DeathSequence
    {
        LevelOut = 0,
        BarrelRoll,
        Slide
    }

    public AeroplaneCruisePlayerState GetCurrentState()
    {
        return currentState;
    }

    /// <summary>
    /// Static so it can be read without an instance. InitGame resets it, and every ring raises it
    /// and passes it to the Hoops achievement.
    /// </summary>
    public static int HoopsFlownThrough { get; private set; }

    #region Unity Functions
    /// <summary>
    /// Must run before InitGame, which relies on the loaded character table, the shadow scale range
    /// and the recorded plane start poses.
    /// </summary>
    public override void Init()
    {
        currentPlaneArt = defaultPlaneArt;

        LoadPlayerData();

        kitManager.OnKitSpawned += AddActiveKit;
        kitManager.OnKitDespawn += RemoveActiveKit;

        // Example: a local scale of (2,1,2) with a range of 0.5 to 1.5 gives a minimum of
        // (1,0.5,1) and a maximum of (3,1.5,3).
        minShadowScale = shadow.localScale * shadowScale.Min;
        maxShadowScale = shadow.localScale * shadowScale.Max;

        planeFlash = player.GetComponent<CharacterFlash>();
        rotationAnimator = player.GetComponent<Animator>();
        // Recorded once for each plane so InitGame can undo any physics drift from a crash.
        planeStartPos = defaultPlaneArt.planeRigidbody.transform.localPosition;
        planeStartRot = defaultPlaneArt.planeRigidbody.transform.localRotation;
        bunglePlaneStartPos = bunglePlaneArt.planeRigidbody.transform.localPosition;
        bunglePlaneStartRot = bunglePlaneArt.planeRigidbody.transform.localRotation;
    }

    void AddActiveKit(Kit kit)
    {
        // The type comparison is exact, so a subclass of AeroplaneCruiseKit is not added to
        // activeKits and its parallax objects are not moved.
        if ((kit.GetType() == typeof(AeroplaneCruiseKit)))
        {
            activeKits.Add(kit as AeroplaneCruiseKit);
        }
    }

    void RemoveActiveKit(Kit kit)
    {
        if ((kit.GetType() == typeof(AeroplaneCruiseKit)))
        {
            activeKits.Remove(kit as AeroplaneCruiseKit);
        }
    }

    protected override void InitGame()
    {
        // The plane body may have been made non-kinematic by a crash; it is frozen and returned to
        // its own start before the round is rebuilt.
        bool isBunglePlane = currentPlaneArt == bunglePlaneArt;
        currentPlaneArt.planeRigidbody.isKinematic = true;
        currentPlaneArt.planeRigidbody.transform.localPosition = isBunglePlane ? bunglePlaneStartPos : planeStartPos;
        currentPlaneArt.planeRigidbody.transform.localRotation = isBunglePlane ? bunglePlaneStartRot : planeStartRot;

        // The plane pose is restored before the base reset, so the base state change already sees
        // the plane back at its start.
        base.InitGame();

        playerArt.gameObject.SetActive(true);

        // Rebuilds the character prefab and reloads the movement values. StartGame does this a
        // second time.
        LoadCurrentCharacter();
        deathImpactHandler.RevertToDefaults();
        player.transform.position = startLocator.position;

        idleCameraOffset = cameraOffset;
        idleCameraOffset.x = 0f;

        // The camera's smoothed height starts at the offset's y instead of following from wherever
        // the previous round ended.
        currentCamYPos = idleCameraOffset.y;

        camera.transform.position = idleCameraOffset;

        SetPlayerState(AeroplaneCruisePlayerState.Idle);

        currentPosition = player.transform.position;

        yVelocity = 0f;
        currentRotation = 0f;
        HoopsFlownThrough = 0;
        bonusScore = 0;
        ManagersMaster.UIMaster.HUDManager.ToggleRings(true);
        ManagersMaster.UIMaster.HUDManager.SetRings(0);
        player.rotation = Quaternion.identity;

        mouseDown = false;

        aeroplaneHeadGlobalDeathPos = null;
        propellerSpeed = 0f;
        camera.position = player.position + cameraOffset;

        // Vertical offset from the camera to the bottom-left screen corner, projected at the depth
        // of the camera-to-player z gap. Added to heightCap, it gives the ceiling for the death
        // check and the height range for the shadow scale.
        cameraYMax = camera.GetComponentInChildren<Camera>().ScreenToWorldPoint(new Vector3(0f, 0f, camera.position.z - player.position.z)).y - camera.position.y;

        if (!Debug.isDebugBuild)
        {
            godMode = false;
        }

        timeSinceRoundStart = 0f;
        lastHoopFlownThroughTime = -100f;

        // Explosion and blood effects left from the previous round go back to the pool here, so
        // the death code can fetch fresh ones.
        if (explosionPFX != null)
        {
            ManagersMaster.PFXManager.RecyclePFX(explosionPFX);
            explosionPFX = null;
        }

        if (bloodSplatterPFX)
        {
            ManagersMaster.PFXManager.RecyclePFX(bloodSplatterPFX);
            bloodSplatterPFX = null;
        }

        // The WindZone slots are created lazily here. UpdatePositionAndRotation calls Update on
        // every slot, so InitGame must run before the first gameplay frame or those calls meet
        // null entries.
        for (int i = 0; i < activeWindZones.Length; i++)
        {
            if (activeWindZones[i] == null)
            {
                activeWindZones[i] = new WindZone();
            }

            activeWindZones[i].active = false;
        }

        aeroplaneCruiseCam = ManagersMaster.GetCamera(CameraTypes.AeroplaneCruiseMiniGame);
        // CameraPulse always settles back to this field of view.
        defaultCameraFOV = aeroplaneCruiseCam.fieldOfView;

        for (int i = 0, iLength = damagePFX.Length; i < iLength; i++)
        {
            damagePFX[i].pfx.Stop(true);

            // Only effects flagged for clearing lose their live particles; the others stop
            // emitting and let existing particles finish.
            if (damagePFX[i].shouldClearOnStop)
            {
                damagePFX[i].pfx.Clear(true);
            }
        }

        if (ragdoll)
        {
            // Clears the ragdoll left from a previous crash and restores its floppy bones for
            // normal flight.
            ragdoll.ResetRagdoll();
            ragdoll.SetFloppyBoneStatus(true);
        }

        //Cache the sandPFX mods
        int pfxCount = sandPFX.Length;
        sandPFXModule = new ParticleSystem.MainModule[pfxCount];

        for (int i = 0; i < pfxCount; i++)
        {
            sandPFXModule[i] = sandPFX[i].main;
        }

        // Taken from the new prefab because LoadCurrentCharacter has just replaced it.
        characterFlash = loadedPrefab.GetComponent<CharacterFlash>();
        characterOnDeath = loadedPrefab.GetComponent<OnCharacterDeath>();

        if (characterOnDeath)
        {
            characterOnDeath.onCharacterRespawned.Invoke();
        }

        rotationAnimator.enabled = true;
    }

    /// <summary>
    /// Applies perks by reference to speed and both rotation speeds, and adds the
    /// ExtraAeroplaneHits amount to the safe impacts.
    /// </summary>
    public override void HandleGameplayPerks()
    {
        base.HandleGameplayPerks();

        ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.Speed, ref speed);

        ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.FlySkill, ref riseRotSpeed);
        ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.FlySkill, ref fallRotSpeed);

        // The float amount is truncated, so a perk amount of 2.7 gives two extra hits.
        remainingSafeImpacts += (int)ManagersMaster.PerkManager.GetActivePerkAmount(PerkTypes.ExtraAeroplaneHits);
    }

    /// <summary>
    /// Reverses the speed and rotation perk changes. The safe impacts added in HandleGameplayPerks
    /// are not removed here.
    /// </summary>
    public override void ResetGameplayPerks()
    {
        base.ResetGameplayPerks();

        ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.Speed, ref speed);

        ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.FlySkill, ref riseRotSpeed);
        ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.FlySkill, ref fallRotSpeed);
    }
    #endregion


    #region INIT Functions
    void LoadCurrentCharacter()
    {
        LoadPlayerArt();

        // Example: the id "Bungle" loads "Characters/AnimationControllers/AC_BUNGLE_Pyramid". If
        // no such asset exists, Resources.Load returns null and the animator is left without a
        // controller.
        animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Characters/AnimationControllers/AC_" + currentLoadedCharacter.id.ToUpper() + "_Pyramid");


        // All five values are set together, so a round never mixes debug and CSV numbers.
        if (paramsOverride)
        {
            speed = debugParams.speed;

            riseRotSpeed = debugParams.riseRotationSpeed;
            fallRotSpeed = debugParams.fallRotationSpeed;

            riseSpeed = debugParams.riseSpeed;
            fallSpeed = debugParams.fallSpeed;
        }
        else
        {
            speed = currentLoadedCharacter.speed;
            riseRotSpeed = currentLoadedCharacter.riseRotationSpeed;
            fallRotSpeed = currentLoadedCharacter.fallRotationSpeed;

            riseSpeed = currentLoadedCharacter.riseSpeed;
            fallSpeed = currentLoadedCharacter.fallSpeed;
        }
    }

    void LoadPlayerArt()
    {
        //Switch off the plane that we previously enabled
        if (currentPlaneArt != null)
        {
            currentPlaneArt.root.gameObject.SetActive(false);
        }

        //Enable the newly selected plane
        if (CharacterManager.CurrentCharacterID == "Bungle")
        {
            currentPlaneArt = bunglePlaneArt;
        }
        else
        {
            currentPlaneArt = defaultPlaneArt;
        }

        currentPlaneArt.root.gameObject.SetActive(true);

        // The previous character and its head locator are destroyed, so repeated calls from
        // InitGame and StartGame do not stack copies.
        if (loadedPrefab != null)
        {
            Destroy(loadedPrefab);
        }

        if (headLocator != null)
        {
            Destroy(headLocator.gameObject);
        }

        currentLoadedCharacter = null;

        currentCharacterStats = CharacterManager.CurrentCharacterStats;
        // The indexer throws KeyNotFoundException if the current character id has no row in the
        // CSV.
        currentLoadedCharacter = characterData[CharacterManager.CurrentCharacterID];

        string path = "Characters/Prefabs/" + CharacterManager.CurrentCharacterID + "/" + CharacterManager.CurrentCharacterParams.prefab;

        // A prefab with the "_MiniGame" suffix is used when one exists; otherwise the regular
        // character prefab is used.
        if (Resources.Load(path + "_MiniGame") != null)
        {
            loadedPrefab = Instantiate(GameObjectManager.GetPrefab(path + "_MiniGame"), playerArt, false);
        }
        else
        {
            loadedPrefab = Instantiate(GameObjectManager.GetPrefab(path), playerArt, false);
        }

        // Places the character in the seat marked by the current plane's locator, in world space.
        loadedPrefab.transform.position = currentPlaneArt.characterLocatorTrans.position;
        loadedPrefab.transform.rotation = currentPlaneArt.characterLocatorTrans.rotation;

        animator = loadedPrefab.GetComponentInChildren<Animator>();

        //Set outfit
        characterLocators = loadedPrefab.GetComponentInChildren<CharacterLocators>();
        characterLocators.Init();

        // The current costume is applied before any meshes are switched below, so the
        // plane-specific toggles act on the chosen outfit.
        characterLocators.EnableCosmetic(currentCharacterStats.currentCostumeID);

        Transform locator;

        // Runs only when the prefab has a plane mesh. Non-Bungle characters hide their regular
        // mesh, the plane mesh is shown, and the frown and Bungle-only parts are hidden.
        if (characterLocators.HasLocator(NodeLocator.PlaneMesh))
        {
            if (currentLoadedCharacter.id != "Bungle")
            {
                if (characterLocators.TryGetLocator(NodeLocator.RegularMesh, out locator))
                {
                    locator.gameObject.SetActive(false);
                }
            }

            if (characterLocators.TryGetLocator(NodeLocator.PlaneMesh, out locator))
            {
                locator.gameObject.SetActive(true);
            }

            if (characterLocators.TryGetLocator(NodeLocator.PlaneFrown, out locator))
            {
                locator.gameObject.SetActive(false);
            }

            if (characterLocators.TryGetLocator(NodeLocator.BungleDoor, out locator))
            {
                locator.gameObject.SetActive(false);
            }

            if (characterLocators.TryGetLocator(NodeLocator.BungleMachine, out locator))
            {
                locator.gameObject.SetActive(false);
            }

            if (characterLocators.TryGetLocator(NodeLocator.BungleWheels, out locator))
            {
                locator.gameObject.SetActive(false);
            }

            // The camera height and the ring popups read headLocator. A prefab without a PlaneHead
            // locator falls back to the plane mesh transform.
            if (characterLocators.TryGetLocator(NodeLocator.PlaneHead, out headLocator))
            {
                aeroplaneHeadLocalStart = headLocator.localPosition;
            }
            else if (characterLocators.TryGetLocator(NodeLocator.PlaneMesh, out headLocator))
            {
                aeroplaneHeadLocalStart = headLocator.localPosition;
            }
        }

        ragdoll = loadedPrefab.GetComponentInChildren<CharacterRagdoll>();

        if (ragdoll)
        {
            // The ragdoll is set up with interpolation turned off for its rigidbodies.
            ragdoll.Init(this, true, RigidbodyInterpolation.None);
        }
    }

    /// <summary>
    /// Runs only while the static cache is empty. If the file is missing, the error is logged and
    /// the cache stays empty, so a later Init tries again.
    /// </summary>
    void LoadPlayerData()
    {
        if (characterData.Count > 0)
        {
            return;
        }

        TextAsset charactersCSV = Resources.Load<TextAsset>("Design/CSV/Characters/CharacterParams_AeroplaneCruise");

        if (charactersCSV == null)
        {
            Debug.LogError("CharactersCSV not found at location: Design/CSV/Characters/CharacterParams_AeroplaneCruise");

            return;
        }

        string[] linesInCSV = charactersCSV.text.Split('\n');

        // Starts at 1 to skip the header row.
        for (int i = 1; i < linesInCSV.Length; i++)
        {
            // Trimming '\r' handles files with Windows line endings, and lines left blank after
            // the trim, such as a trailing newline, are skipped.
            if (string.IsNullOrEmpty(linesInCSV[i].TrimEnd('\r'))) { continue; }

            string[] splitLineData = linesInCSV[i].TrimEnd('\r').Split(',');

            CharacterParams_AeroplaneCruise newPlayerParams = new CharacterParams_AeroplaneCruise(splitLineData);

            // Dictionary.Add throws ArgumentException if two rows share an id.
            characterData.Add(newPlayerParams.id, newPlayerParams);
        }
    }

    #endregion INIT Functions

    #region Gameplay Functions

    /// <summary>
    /// Resets the pitch state and the character again at the moment play begins, then swaps the
    /// music over to the plane theme.
    /// </summary>
    protected override void StartGame()
    {
        base.StartGame();

        SetPlayerState(AeroplaneCruisePlayerState.Idle);
        // Clears any offset left on the character art from a previous crash.
        playerArt.localPosition = UnityUtil.V3Zero;

        LoadCurrentCharacter();
        ManagersMaster.UIMaster.HUDManager.ToggleRings(true);
        ManagersMaster.UIMaster.HUDManager.SetRings(0);

        AudioController.Play("Aero_Plane_Idle_Lp");
        // The same reset runs in UpdateCoinComboAudio when a ring combo lapses, so each round
        // starts the ring sound in that reset state.
        AudioController.GetAudioItem("Aero_Ring")._lastChosen = -1;

        AudioController.Play("Aero_Ambience_Lp");
        AudioController.UnpauseCategory("Music_Aero", 0f);
        AudioController.Stop("Music_Ski");
        AudioController.Stop("Music_Space");
        AudioController.Stop("Music_Temple");

        if (!AudioController.IsPlaying("Music_Aero"))
            AudioController.Play("Music_Aero");

        // Allows the blood splatter in RagdollLanded to play again this round.
        ragdollHit = false;
    }

    public override void FixedUpdateGamePlay()
    {
        if (isPaused)
        {
            return;
        }

        base.FixedUpdateGamePlay();
    }

    public override void UpdateGamePlay()
    {
        if (isPaused)
        {
            return;
        }

        base.UpdateGamePlay();

        // The plane-specific updates run only InPlay. The order matters: the state sets the pitch
        // before UpdatePositionAndRotation turns it into movement.
        if (state == MiniGameStates.InPlay)
        {
            if (currentState != AeroplaneCruisePlayerState.Dead && currentState != AeroplaneCruisePlayerState.RagdollDeath)
            {
                // Input is read only after the base class's buffer time and frame count have both
                // passed, so a tap that started the round is not taken as a climb.
                if (inputBufferTimer >= inputBufferTime && inputBufferFrameCount >= inputBufferFrameSkips)
                {
                    UpdateInput();
                }

                // The score stops changing at death, because only living states reach this call.
                UpdateScore();
            }

            UpdateState();

            UpdateShadowPos();
            UpdatePropeller();
            UpdatePositionAndRotation();
            UpdateCoinComboAudio();
        }

        // Keeps the safe-impact effect attached to the plane as it moves.
        if (safeImpactPFX)
        {
            safeImpactPFX.transform.position = playerArt.transform.position;
        }
    }

    /// <summary>
    /// Runs after movement, so the camera follows the position from this frame. The camera height,
    /// not the plane height, drives all the parallax below.
    /// </summary>
    public override void PostUpdateGamePlay()
    {
        if (isPaused)
        {
            return;
        }

        base.PostUpdateGamePlay();

        Vector3 camPos;
        // x and z come from the plane. y comes from the character's head when a head locator
        // exists, so the camera tracks the head height.
        if (headLocator != null)
        {
            camPos = player.position;
            camPos.y = headLocator.position.y;
        }
        else
        {
            camPos = player.position;
        }

        // During a death, the camera and the blood splatter follow the ragdoll's target instead of
        // the plane.
        if (currentState == AeroplaneCruisePlayerState.RagdollDeath || currentState == AeroplaneCruisePlayerState.Dead)
        {
            if (ragdoll)
            {
                camPos = ragdoll.GetCameraTarget();

                if (bloodSplatterPFX)
                {
                    bloodSplatterPFX.transform.position = camPos;
                }
            }
        }

        // The vertical gap between target and camera, used below as a
        // follow speed.
        float distanceToCam = Mathf.Abs(camPos.y - camera.position.y);

        if (distanceToCam < cameraOffset.y)
        {
            // Stops movement speed being calculated on as small amount when cmaera is directly on top of plane
            distanceToCam = 0f;
        }

        // The target is clamped to cameraHeightCap. Example: with cameraOffset.y = 2, a gap of 5
        // and a multiplier of 1, the camera moves 3 units per second; any gap below 2 leaves it
        // still.
        currentCamYPos = Mathf.MoveTowards(currentCamYPos, Mathf.Clamp(camPos.y, float.NegativeInfinity, cameraHeightCap.position.y), (Mathf.Max(0f, distanceToCam - cameraOffset.y)) * cameraFollowSpeedMult * Time.deltaTime);

        // Parallax, kit offsets and sand are frozen during a death.
        if (currentState != AeroplaneCruisePlayerState.RagdollDeath && currentState != AeroplaneCruisePlayerState.Dead)
        {
            Transform[] kitObjects;

            // Example: a camera height of 12, an offset of 2 and an amount of 0.5 put every
            // parallax layer at y = 5.
            float newPfxYPos = (currentCamYPos - kitYParallaxOffset) * kitYParallaxAmount;

            for (int i = 0; i < activeKits.Count; i++)
            {
                kitObjects = activeKits[i].parallaxingKitObjects;

                for (int j = 0, jLength = kitObjects.Length; j < jLength; j++)
                {
                    Vector3 pos = kitObjects[j].localPosition;

                    pos.y = newPfxYPos;

                    kitObjects[j].localPosition = pos;
                }
            }

            //Update pfx pos
            for (int i = 0; i < parallaxingTransforms.Length; i++)
            {
                Vector3 pos = parallaxingTransforms[i].position;

                pos.y = newPfxYPos;

                parallaxingTransforms[i].position = pos;
            }

            //Update sandPFX pos
            if (sandPFXTrans)
            {
                Vector3 pos = camPos;
                pos.y = newPfxYPos;
                sandPFXTrans.position = pos;

                //Update sandPFX transparency
                float playerOffset = player.position.y - pos.y;

                // Each cached MainModule writes through to its particle system, so assigning
                // startColor changes the live system.
                for (int i = 0, iLength = sandPFXModule.Length; i < iLength; i++)
                {
                    ParticleSystem.MinMaxGradient grad = sandPFXModule[i].startColor;

                    // The same alpha goes into color, colorMin and colorMax, so it holds whichever
                    // gradient mode the system uses.
                    float newVal = sandPFXAlphaCurve.Evaluate(playerOffset);

                    Color col = grad.color;
                    col.a = newVal;

                    grad.color = col;

                    col = grad.colorMin;
                    col.a = newVal;

                    grad.colorMin = col;

                    col = grad.colorMax;
                    col.a = newVal;

                    grad.colorMax = col;

                    sandPFXModule[i].startColor = grad;
                }
            }
        }

        // The y term cancels camPos.y, so the camera's height becomes exactly currentCamYPos while
        // x and z take the offset.
        camera.position = camPos + new Vector3(cameraOffset.x, (currentCamYPos - camPos.y), cameraOffset.z);
    }

    /// <summary>
    /// Ends the ring combo once the window set by the last ring has passed, on the fixed-time
    /// clock.
    /// </summary>
    void UpdateCoinComboAudio()
    {
        if (isInCoinCombo && Time.fixedTime > endCoinComboTime)
        {
            AudioController.GetAudioItem("Aero_Ring")._lastChosen = -1;
            isInCoinCombo = false;
        }
    }

    /// <summary>
    /// If the ray hits nothing, the shadow keeps its last position and visibility.
    /// </summary>
    void UpdateShadowPos()
    {
        RaycastHit hit;

        // Casts 50 units down from the plane and hits only the Collidable layer.
        if (Physics.Raycast(player.position, -UnityUtil.V3Up, out hit, 50f, 1 << LayerMask.NameToLayer("Collidable")))
        {
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Collidable"))
            {
                shadow.gameObject.SetActive(true);

                shadow.position = hit.point + UnityUtil.V3Up * 0.1f;
                // Example: with heightCap plus cameraYMax equal to 20, a hit 5 units below gives t
                // = 0.25, so the scale is a quarter of the way from maximum to minimum.
                // Vector3.Lerp clamps t above that height.
                shadow.localScale = Vector3.Lerp(maxShadowScale, minShadowScale, (hit.distance / (heightCap.position.y + cameraYMax)));
            }
            else
            {
                shadow.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The propeller changes speed by targetPropellerSpeed each second, so it spins up from zero in
    /// one second. Only the Dead state slows it down; in RagdollDeath it keeps spinning.
    /// </summary>
    void UpdatePropeller()
    {
        if (currentState == AeroplaneCruisePlayerState.Dead)
        {
            propellerSpeed = Mathf.MoveTowards(propellerSpeed, 0f, targetPropellerSpeed * Time.deltaTime);
        }
        else
        {
            propellerSpeed = Mathf.MoveTowards(propellerSpeed, targetPropellerSpeed, targetPropellerSpeed * Time.deltaTime);
        }

        currentPlaneArt.propellerTrans.Rotate(0f, 0f, propellerSpeed * Time.deltaTime);
    }

    /// <summary>
    /// Switches between MovingUp and MovingDown on press and release and plays the matching sounds.
    /// </summary>
    void UpdateInput()
    {
        if (mouseDown)
        {
            if (!InputUtil.IsMouseDown())
            {
                mouseDown = false;
                SetPlayerState(AeroplaneCruisePlayerState.MovingDown);

                AudioController.Stop("Aero_Plane_PitchUp");
                AudioController.Play("Aero_Tap_Off");
            }
        }
        else if (InputUtil.MousePressed() && InputUtil.IsWorldHovered())
        {
            mouseDown = true;
            SetPlayerState(AeroplaneCruisePlayerState.MovingUp);

            if (!AudioController.IsPlaying("Aero_Plane_PitchUp"))
            {
                AudioController.Play("Aero_Plane_PitchUp");
            }

            AudioController.Play("Aero_Tap");
        }

        if (Debug.isDebugBuild)
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                godMode = !godMode;
            }
        }
    }

    /// <summary>
    /// Also advances the round clock that GetCurrentSpeed and the ring boost read.
    /// </summary>
    void UpdateState()
    {
        timeInCurrentState += Time.deltaTime;
        timeSinceRoundStart += Time.deltaTime;

        switch (currentState)
        {
            case AeroplaneCruisePlayerState.Idle:
                // The plane flies level until the kit manager reports it has passed the start kit,
                // and then it starts falling.
                if (kitManager.HasPassedStartKit)
                {
                    SetPlayerState(AeroplaneCruisePlayerState.MovingDown);
                }

                break;
            case AeroplaneCruisePlayerState.MovingUp:
                // Example: with riseRotCap = 30 and riseRotSpeed = 120, a level plane reaches the
                // cap in 0.25 seconds.
                currentRotation = Mathf.MoveTowards(currentRotation, riseRotCap, riseRotSpeed * Time.deltaTime);
                yVelocity = riseSpeed;

                break;
            case AeroplaneCruisePlayerState.MovingDown:
                currentRotation = Mathf.MoveTowards(currentRotation, -fallRotCap, fallRotSpeed * Time.deltaTime);
                yVelocity = fallSpeed;

                break;
        }
    }

    /// <summary>
    /// The first switch has no effect. Only entering Dead stores a crash pose, and every call
    /// restarts timeInCurrentState.
    /// </summary>
    void SetPlayerState(AeroplaneCruisePlayerState _newState)
    {
        switch (currentState)
        {
            case AeroplaneCruisePlayerState.Idle:
                break;
            case AeroplaneCruisePlayerState.MovingUp:
                break;
            case AeroplaneCruisePlayerState.MovingDown:
                break;
            default:
                break;
        }

        switch (_newState)
        {
            case AeroplaneCruisePlayerState.Dead:
                crashPos = player.position;
                // The crash height is taken from the collider's lowest point plus 0.15.
                crashPos.y = playerCollider.bounds.min.y + 0.15f;
                crashRot = player.rotation.eulerAngles;

                break;
            default:
                break;
        }

        currentState = _newState;
        timeInCurrentState = 0f;
    }

    /// <summary>
    /// While the plane is alive this integrates movement and applies wind. Once it is dead it runs
    /// the timer that ends the round.
    /// </summary>
    void UpdatePositionAndRotation()
    {
        if (currentState != AeroplaneCruisePlayerState.Dead && currentState != AeroplaneCruisePlayerState.RagdollDeath)
        {
            // The speed is picked from the current nose direction, so it follows the actual pitch
            // and not the input state.
            yVelocity = (player.right.y < 0f) ? fallSpeed : riseSpeed;

            int windCount = 0;

            windZoneForce.x = 0f;
            windZoneForce.y = 0f;

            // Every one of the eight slots is updated, so slots whose trigger has been left switch
            // off here.
            for (int i = 0; i < activeWindZones.Length; i++)
            {
                if (activeWindZones[i].Update(Time.deltaTime))
                {
                    windZoneForce += activeWindZones[i].GetForce();
                    windCount += 1;
                }
            }

            // Example: at 30 degrees of pitch, player.right.y is 0.5, so with riseSpeed = 6 the
            // plane climbs 3 units per second while x takes the full speed plus the wind.
            Vector3 movementVal = new Vector3
            {
                x = GetCurrentSpeed() + windZoneForce.x,
                y = player.right.y * yVelocity,
            };

            movementVal *= Time.deltaTime;

            currentPosition += movementVal;

            Vector3 planeBoundsPos = playerCollider.bounds.min;
            // The plane dies when the bottom of its collider rises above heightCap plus
            // cameraYMax.
            if (planeBoundsPos.y > heightCap.position.y + cameraYMax)
            {
                PlayerShouldDie(AeroplaneCruiseDeathType.HitCeiling);

                AudioController.Play("Aero_Impact");
            }

            Vector2 windZoneForceNormalized = windZoneForce.normalized;

            if (windCount > 0)
            {
                // Normalize the value retrieved from the wind zone to be contained between the max times the wind zone could set it to, being 0 or 1
                float rotationNormal = (windZoneForce.y + Mathf.Abs(fallSpeed)) / (riseSpeed + Mathf.Abs(fallSpeed));

                // Get the target rotation
                float targetRotation = Mathf.Lerp(-fallRotCap, riseRotCap, rotationNormal);

                // Move towards the target rotation at the speed between the rotation rate of falling and rising
                float nextRotation = Mathf.MoveTowards(currentRotation, targetRotation, Mathf.LerpUnclamped(0f, Mathf.Max(fallRotSpeed, riseRotSpeed), rotationNormal) * Time.deltaTime);

                // Depending on the direction being moved, clamp to only the direction of the old values
                if (windZoneForce.y > 0f)
                {
                    // Upward wind can only raise the pitch, so a plane already above the target
                    // keeps its angle. Downward wind can only lower it.
                    currentRotation = Mathf.Max(currentRotation, nextRotation);
                }
                else if (windZoneForce.y < 0f)
                {
                    currentRotation = Mathf.Min(currentRotation, nextRotation);
                }
            }

            player.SetPositionAndRotation(currentPosition, Quaternion.AngleAxis(currentRotation, rotationAxis));
        }
        else
        {
            // Both the two-second limit and a tap end the round. This branch stops once the state
            // leaves InPlay, because UpdateGamePlay calls it only InPlay.
            timeDead += Time.unscaledDeltaTime;

            if (timeDead >= 2f)
            {
                SetState(MiniGameStates.EOR);
            }

            if (InputUtil.MousePressed())
            {
                SetState(MiniGameStates.EOR);
            }
        }
    }

    /// <summary>
    /// Example: with startSpeed = 20, speed = 10 and a decay time of 5, at 2.5 seconds the start
    /// bonus is 15 - 10 = 5. After 5 seconds it is zero, because Lerp clamps t.
    /// </summary>
    float GetCurrentSpeed()
    {
        float extraSpeed = Mathf.Lerp(startSpeed, speed, timeSinceRoundStart / startSpeedDecayTime);
        extraSpeed -= speed;
        extraSpeed = Mathf.Max(0f, extraSpeed);

        float hoopSpeed = extraSpeed;
        hoopSpeed += hoopDecay.Evaluate(timeSinceRoundStart - lastHoopFlownThroughTime) * hoopSpeedBoost;

        return (speed + hoopSpeed + speedOverDistance.Evaluate(player.position.x)) * (godMode ? 5 : 1);
    }

    void UpdateScore()
    {
        // The value is truncated toward zero. Example: x = 123.7, multiplier 2 and a bonus of 50
        // give 297.4, so the score is 297.
        int newScore = (int)((player.position.x * scoreMultiplier) + bonusScore);

        // The currency, the HUD and ScoreUpdated are touched only when the whole-number score
        // changes.
        if (currentScore != newScore)
        {
            currentScore = newScore;

            Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, currentScore, false);
            ManagersMaster.UIMaster.HUDManager.SetScore(currentScore);
            ScoreUpdated();
        }
    }
    #endregion

    #region OUTRO Functions

    public override void OutroUpdate()
    {
        base.OutroUpdate();
    }

    /// <summary>
    /// Moves from the gameplay HUD to the end-of-round screen and fires the character's Death
    /// animation trigger.
    /// </summary>
    protected override void GameCompleted()
    {
        base.GameCompleted();

        ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.HUD_MiniGame, PanelID.EOR, null);
        animator.SetTrigger("Death");
    }
    #endregion OUTRO Functions

    #region Player Collisions
    public override void HandlePlayerTriggerEnter(Collider _other)
    {
        base.HandlePlayerTriggerEnter(_other);

        // Only Dead blocks collisions. In RagdollDeath a falling plane that hits the ground calls
        // PlayerShouldDie with Default, which moves it to Dead.
        if (currentState == AeroplaneCruisePlayerState.Dead)
        {
            return;
        }

        switch ((Layer)_other.gameObject.layer)
        {
            case Layer.Obstacle:
                // Count marks an obstacle without an Obstacle component, which falls to the
                // default branch.
                ObstacleType thisType = ObstacleType.Count;

                if (_other.attachedRigidbody != null)
                {
                    Obstacle obstacle = _other.attachedRigidbody.GetComponent<Obstacle>();

                    if (obstacle != null)
                    {
                        thisType = obstacle.type;

                        // The obstacle's kill event fires on every hit, even when a safe impact
                        // absorbs it.
                        obstacle.OnPlayerKill.Invoke();
                    }
                }

                switch (thisType)
                {
                    // These branches do not check godMode themselves. A hit still spends a safe
                    // impact, and only PlayerShouldDie returns early in godMode.
                    case ObstacleType.Aeroplane_Kite:
                        if (remainingSafeImpacts > 0)
                        {
                            remainingSafeImpacts--;
                            PlaySafeImpactPFX(playerArt.position);
                        }
                        else
                        {
                            PlayerShouldDie(AeroplaneCruiseDeathType.HitBird);
                            AudioController.Play("Aero_Impact");
                        }
                        break;
                    case ObstacleType.Aeroplane_Turbine:
                    case ObstacleType.Aeroplane_Bomb:
                        if (remainingSafeImpacts > 0)
                        {
                            remainingSafeImpacts--;
                            PlaySafeImpactPFX(playerArt.position);
                        }
                        else
                        {
                            PlayerShouldDie(AeroplaneCruiseDeathType.HitTurbine);
                            AudioController.Play("Aero_Impact_PooBomb");
                        }
                        break;
                    case ObstacleType.Aeroplane_FastPlane:
                    case ObstacleType.Aeroplane_Plane:
                    case ObstacleType.Aeroplane_Balloon:
                        if (remainingSafeImpacts > 0)
                        {
                            remainingSafeImpacts--;
                            PlaySafeImpactPFX(playerArt.position);
                        }
                        else
                        {
                            PlayerShouldDie(AeroplaneCruiseDeathType.HitBird);
                            AudioController.Play("Aero_Impact");
                        }
                        break;
                    // Bomber birds check godMode before spending a safe impact.
                    case ObstacleType.Aeroplane_BomberBird:
                        if (!godMode)
                        {
                            if (remainingSafeImpacts > 0)
                            {
                                remainingSafeImpacts--;
                                PlaySafeImpactPFX(playerArt.position);
                            }
                            else
                            {
                                PlayerShouldDie(AeroplaneCruiseDeathType.HitBird);
                                AudioController.Play("Aero_Impact_LargeBird");
                            }
                        }
                        break;
                    // The ground ignores safe impacts and always calls PlayerShouldDie.
                    case ObstacleType.Aeroplane_Ground:
                        PlayerShouldDie();

                        AudioController.Play("Aero_Impact");

                        break;
                    // A seagull always plays its sound. A saved hit spends an impact without the
                    // safe-impact effect.
                    case ObstacleType.Aeroplane_Seagull:

                        AudioController.Play("Aero_Impact_LargeBird");

                        if (remainingSafeImpacts > 0)
                        {
                            remainingSafeImpacts--;
                        }
                        else
                        {
                            PlayerShouldDie();
                        }
                        break;
                    default:
                        if (!godMode)
                        {
                            if (remainingSafeImpacts > 0)
                            {
                                remainingSafeImpacts--;
                            }
                            else
                            {
                                PlayerShouldDie();
                            }

                            AudioController.Play("Aero_Impact");
                        }
                        break;
                }

                break;
            // The pickup is collected and the coin counted as soon as the trigger is touched.
            case Layer.Pickup:
                CollectCash(_other.transform.position, CameraTypes.AeroplaneCruiseMiniGame);
                _other.attachedRigidbody.GetComponent<Pickup>().Collect();

                CoinCollected();

                break;
            case Layer.ObstacleTrigger:
                Obstacle testObstacle = _other.attachedRigidbody.GetComponent<Obstacle>();

                if (testObstacle != null)
                {
                    ObstacleType type = testObstacle.type;

                    switch (type)
                    {
                        // Takes the first free slot out of eight. If all eight are in use, the
                        // wind field has no effect.
                        case ObstacleType.Aeroplane_WindField:
                            WindObstacle windObstacle = testObstacle as WindObstacle;

                            if (windObstacle != null)
                            {
                                for (int i = 0; i < activeWindZones.Length; i++)
                                {
                                    if (!activeWindZones[i].active)
                                    {
                                        activeWindZones[i].SetForce = windObstacle.data.windFacingDirection * windObstacle.data.windforce;
                                        activeWindZones[i].currentDecayTime = activeWindZones[i].decayTime;
                                        activeWindZones[i].isColliding = true;
                                        activeWindZones[i].windZoneCollider = _other;
                                        activeWindZones[i].active = true;
                                        break;
                                    }
                                }
                            }

                            // Do nothing, as no more logic is required here
                            break;

                        case ObstacleType.Aeroplane_Ring:
                            // Each ring extends the ring combo window by coinPickupResetTime from
                            // now.
                            endCoinComboTime = Time.fixedTime + coinPickupResetTime;
                            isInCoinCombo = true;

                            bonusScore += pointsForFlyingThroughRing;

                            HoopsFlownThrough++;
                            // Restarts the decay of the ring speed boost in GetCurrentSpeed.
                            lastHoopFlownThroughTime = timeSinceRoundStart;

                            AchievementManager.RegisterRequirementAchievement(AchievementRequirement.Hoops, HoopsFlownThrough);

                            // Stops every coroutine on this component, which cuts off a running
                            // pulse. The new pulse starts from whatever field of view the old one
                            // reached.
                            StopAllCoroutines();
                            StartCoroutine(CameraPulse(hoopCameraFOVTime, hoopCameraFOVOffset));

                            // The ring sound plays once for each ring effect.
                            for (int i = 0; i < ringPFX.Length; i++)
                            {
                                ringPFX[i].Play();
                                AudioController.Play("Aero_Ring");
                            }

                            ManagersMaster.UIMaster.HUDManager.SetRings(HoopsFlownThrough);

                            GameObject popup = scorePopupRecycleStack.RetrieveOrCreate(scorePopupPrefab, true);
                            popup.transform.SetParent(worldCanvas);
                            // The popup appears one unit above the character's head, using a
                            // recycled instance when one is available.
                            popup.transform.position = headLocator.position + UnityUtil.V3Up;
                            popup.GetComponent<SkiAdventureUIScorePopup>().Init("+" + pointsForFlyingThroughRing, scorePopupRecycleStack);
                            break;
                    }
                }
                break;
            // Anything on the Collidable layer kills without using safe impacts.
            case Layer.Collidable:
                PlayerShouldDie();

                AudioController.Play("Aero_Impact");
                break;
        }
    }

    /// <summary>
    /// Only marks the slot as no longer touching. WindZone.Update frees the slot on the next
    /// movement frame.
    /// </summary>
    public override void HandlePlayerTriggerExit(Collider _other)
    {
        Layer layer = (Layer)_other.gameObject.layer;

        switch (layer)
        {
            case Layer.ObstacleTrigger:
                Obstacle testObstacle = _other.attachedRigidbody.GetComponent<Obstacle>();

                if (testObstacle != null)
                {
                    ObstacleType type = testObstacle.type;

                    switch (type)
                    {
                        case ObstacleType.Aeroplane_WindField:
                            WindObstacle windObstacle = testObstacle as WindObstacle;

                            if (windObstacle != null)
                            {
                                for (int i = 0; i < activeWindZones.Length; i++)
                                {
                                    // The match is by collider, so leaving one wind field does not
                                    // clear a slot taken by another.
                                    if (activeWindZones[i].active && activeWindZones[i].windZoneCollider == _other)
                                    {
                                        activeWindZones[i].isColliding = false;
                                        break;
                                    }
                                }
                            }

                            // Do nothing, as no more logic is required here
                            break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// False hides the plane mesh and shows the character's regular mesh. For Bungle the regular
    /// mesh is always shown, and the door and machine are shown only when no costume is worn.
    /// </summary>
    void SwitchAeroplaneMesh(bool status)
    {
        Transform locator;

        if (characterLocators.TryGetLocator(NodeLocator.PlaneMesh, out locator))
        {
            locator.gameObject.SetActive(status);

            if (currentLoadedCharacter.id != "Bungle")
            {
                if (characterLocators.TryGetLocator(NodeLocator.RegularMesh, out locator))
                {
                    locator.gameObject.SetActive(!status);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(CharacterManager.CurrentCharacterStats.currentCostumeID))
                {
                    if (characterLocators.TryGetLocator(NodeLocator.BungleDoor, out locator))
                    {
                        locator.gameObject.SetActive(!status);
                    }

                    if (characterLocators.TryGetLocator(NodeLocator.BungleMachine, out locator))
                    {
                        locator.gameObject.SetActive(!status);
                    }
                }

                if (characterLocators.TryGetLocator(NodeLocator.RegularMesh, out locator))
                {
                    locator.gameObject.SetActive(true);
                }
            }
        }
    }
    #endregion

    #region Player Actions
    /// <summary>
    /// Any death type leads here. Ragdoll setup and mesh switching happen only on the first death;
    /// a later call just changes the state and the effects.
    /// </summary>
    public void PlayerShouldDie(AeroplaneCruiseDeathType _deathType = AeroplaneCruiseDeathType.Default)
    {
        if (godMode)
        {
            return;
        }

        AudioController.Stop("Aero_Plane_Idle_Lp");
        AudioController.Stop("Aero_Plane_PitchUp");
        AudioController.PauseCategory("Music", 2f);

        // Lets the plane body fall under physics. InitGame makes it kinematic again and restores
        // its pose.
        currentPlaneArt.planeRigidbody.isKinematic = false;

        if (ragdoll)
        {
            if (currentState != AeroplaneCruisePlayerState.Dead && currentState != AeroplaneCruisePlayerState.RagdollDeath)
            {
                SwitchAeroplaneMesh(false);

                // Launches the ragdoll with a fixed force of 800 up and 800 along x.
                ragdoll.ActivateRagdoll(new Vector3(800f, 800f, 0f), false);
                ragdoll.SetFloppyBoneStatus(false);
            }
        }

        switch (_deathType)
        {
            case AeroplaneCruiseDeathType.Default:
                SetPlayerState(AeroplaneCruisePlayerState.Dead);
                deathImpactHandler.PlayDefaultImpact();

                break;
            default:
                SetPlayerState(AeroplaneCruisePlayerState.RagdollDeath);
                deathImpactHandler.PlayDefaultImpact();

                break;
        }

        // A later death, such as the falling plane touching something else, first returns the
        // previous explosion to the pool.
        if (explosionPFX != null)
        {
            ManagersMaster.PFXManager.RecyclePFX(explosionPFX);
        }

        ManagersMaster.PFXManager.GetPFX("Pyramid_CrateSmash_PFX", out explosionPFX);
        // The explosion is placed 2 units along negative z from the plane.
        explosionPFX.transform.position = player.position + -UnityUtil.V3Forward * 2f;
        explosionPFX.Play(true);

        rotationAnimator.enabled = false;

        // Restarts the two-second limit that ends the round after the death.
        timeDead = 0f;

        if (characterOnDeath)
        {
            characterOnDeath.onCharacterDead.Invoke();
        }
    }

    /// <summary>
    /// Only a landing that is not a split mesh counts. The first landing while InPlay ends the
    /// round, and the blood splatter plays at most once per round.
    /// </summary>
    public override void RagdollLanded(bool _isSplitMesh, Vector3 _impactPos)
    {
        if (!_isSplitMesh)
        {
            if (state == MiniGameStates.InPlay)
            {
                SetState(MiniGameStates.EOR);
                deathImpactHandler.PlayWithoutZoom();

                AudioController.Play("Player_Gib");
            }

            if (!ragdollHit)
            {
                ragdollHit = true;

                if (ManagersMaster.PFXManager.GetPFX("Aero_BloodSplatter_PFX", out bloodSplatterPFX))
                {
                    bloodSplatterPFX.transform.position = _impactPos;
                    bloodSplatterPFX.Play(true);

                    AudioController.Play("Player_Gib");
                }
            }
        }
    }

    /// <summary>
    /// Adds an impact sound and a flash on the plane to the base effect.
    /// </summary>
    protected override void PlaySafeImpactPFX(Vector3 _position)
    {
        base.PlaySafeImpactPFX(_position);

        AudioController.Play("Space_Impact");

        if (planeFlash)
        {
            planeFlash.OnSafeHit();
        }
    }
    #endregion

    #region Camera Functions

    /// <summary>
    /// Example: with a time of 0.1, an offset of 1 and a field of view of 60, the view widens to 61
    /// by 0.05 seconds, eases back, and is set to defaultCameraFOV at the end.
    /// </summary>
    IEnumerator CameraPulse(float time, float FOVOffset)
    {
        float startingFOV = aeroplaneCruiseCam.fieldOfView;
        float timer = 0.0f;

        while (timer < time)
        {
            timer += Time.deltaTime;
            float t = timer / time;

            if (t < 0.5f)
            {
                //Top half, moving up
                aeroplaneCruiseCam.fieldOfView = Mathf.Lerp(startingFOV, startingFOV + FOVOffset, t * 2f);
            }
            else
            {
                //Bottom half, moving down
                aeroplaneCruiseCam.fieldOfView = Mathf.Lerp(startingFOV + FOVOffset, defaultCameraFOV, (t * 2f) - 1f);
            }
            yield return null;
        }

        aeroplaneCruiseCam.fieldOfView = defaultCameraFOV;
        yield return null;
    }
    #endregion

    #region KIT Functions
    /// <summary>
    /// The pitch turns about world z, so currentRotation tilts the plane's right vector up or down.
    /// </summary>
    Vector3 rotationAxis = new Vector3(0f, 0f, 1f);

    /// <summary>
    /// Degrees per second at full spin. This is also the rate at which the propeller speed changes
    /// each second.
    /// </summary>
    float targetPropellerSpeed = 3600f;

    /// <summary>
    /// Starts empty so that the sand loop in PostUpdateGamePlay does nothing until InitGame caches
    /// the modules.
    /// </summary>
    ParticleSystem.MainModule[] sandPFXModule = new ParticleSystem.MainModule[0];

    [SerializeField]
    float coinPickupResetTime = 2f;

    bool isInCoinCombo = false;

    float endCoinComboTime = 0f;

    /// <summary>
    /// Filled and emptied by the kit manager events subscribed in Init.
    /// </summary>
    List<AeroplaneCruiseKit> activeKits = new List<AeroplaneCruiseKit>(8);

    /// <summary>
    /// One wind force slot. While its trigger is touched it adds a force that ramps in over
    /// decayTime, and on the first Update after the trigger is left it turns off.
    /// </summary>
    public class WindZone
    {
        public Vector2 SetForce;
        /// <summary>
        /// With this default, the first Update drives currentDecayTime to zero, so the full force
        /// applies at once.
        /// </summary>
        public float decayTime = 0.00000001f;

        public bool active;
        public bool isColliding;

        public float currentDecayTime;

        public Collider windZoneCollider;

        /// <summary>
        /// Returns true while the zone still adds force. When the trigger has been left, the slot
        /// resets and frees itself instead.
        /// </summary>
        public bool Update(float dt)
        {
            if (!active)
            {
                return false;
            }

            if (!isColliding)
            {
                currentDecayTime = decayTime;
                active = false;
                return false;
            }

            currentDecayTime -= dt;

            if (currentDecayTime < 0f)
            {
                currentDecayTime = 0f;
            }

            return true;
        }

        public Vector2 GetForce()
        {
            // Example: with a decayTime of 1 and 0.25 remaining, the result is three quarters of
            // SetForce.
            return Vector3.Lerp(SetForce, UnityUtil.V3Zero, currentDecayTime / decayTime);
        }
    }
    /// <summary>
    /// Eight fixed slots, created in InitGame and reused by the trigger callbacks.
    /// </summary>
    WindZone[] activeWindZones = new WindZone[8];
    #endregion
}
