/*
 * Runs a side-scrolling run-and-jump round: the player body moves along +x at a speed that grows
 * with the score, jumps while the input is held, falls under a curve-driven pull, and dies in one
 * of several staged ways on touching obstacles. Per-character speed and jump height come from a
 * CSV that is parsed once into a static table, then scaled by active perks. FixedUpdateGamePlay
 * drives each physics step in a fixed order: state timers, position, shadow, then camera.
 * HandlePlayerTriggerEnter turns obstacle contacts into a death type or a spent safe impact.
 * PlayerShouldDie stages the death and sets the Dead state; after EORDelay or a tap, the round
 * moves to EOR.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PyramidRunMiniGame : MiniGame
{
    /// <summary>
    /// Every change of state goes through SetPlayerState. Dead lasts until InitGame or StartGame
    /// sets a new state. In this class, Stumbling is left only through FinishStumbling.
    /// </summary>
    public enum PyramidRunPlayerState
    {
        Dead,
        Stopped,
        Running,
        Jumping,
        Falling,
        Stumbling,
    }

    /// <summary>
    /// Most death paths pass (int) of this value to the animator's "DeathType" integer, so
    /// reordering these members changes which animation plays. Fall sends Drown's value instead,
    /// and Fire and Explosion send TripDeath's.
    /// </summary>
    public enum PyramidRunDeathType
    {
        RunIntoObstacle,
        LastSpike,
        Drown,
        Axe,
        Sawblade,
        TripDeath,
        Spikes,
        Fire,
        Fall,
        Explosion,
    }

    /// <summary>
    /// Pairs an animator value with a death type. GetDeathAnimValue searches an array of these.
    /// </summary>
    [Serializable]
    public struct DeathAnimation
    {
        public int animValue;
        public PyramidRunDeathType deathType;
    }
    
    /// <summary>
    /// Written only in SetPlayerState, which also resets timeInCurrentState.
    /// </summary>
    [HideInInspector] public PyramidRunPlayerState currentState = PyramidRunPlayerState.Stopped;
    
    [Header("Pyramid Run Specific")]
    [SerializeField] private bool godMode           = false;
    
    /// <summary>
    /// Sampled by time in the Jumping state. The height gained on each step is the difference
    /// between two neighbouring samples, times jumpHeight. jumpCurvePeak holds the largest key
    /// value, found in InitGame, and scales the shadow and blood raycasts.
    /// </summary>
    [SerializeField] private AnimationCurve jumpCurve       = default;
    public float jumpCurvePeak { get; private set; }
    
    /// <summary>
    /// Longest time a jump can be held. UpdateState clamps the timer to this value and switches to
    /// Falling.
    /// </summary>
    [SerializeField] private float maxJumpTime              = 0f;
    /// <summary>
    /// Distance of the downward sweep that counts as ground, both for a second jump while falling
    /// and for the grounded test.
    /// </summary>
    [SerializeField] private float maxDoubleJumpHeight      = 0f;
    
    /// <summary>
    /// Sampled by time while Jumping. The last value sampled stays in fallSpeed and becomes the
    /// per-second loss of jumpVelocity during Falling.
    /// </summary>
    [SerializeField] private AnimationCurve gravityForceCurve   = default;
    
    public LayerMask groundLayerMask;
    
    /// <summary>
    /// Evaluated with currentScore, not with time, so the speed bonus follows distance scored.
    /// </summary>
    [SerializeField] private AnimationCurve speedIncreaseOverDistance   = default;
    [SerializeField] private float shadowHeight                         = 0f;
    /// <summary>
    /// Seconds a Dead player waits before the round is sent to EOR. A tap ends the wait early.
    /// </summary>
    [SerializeField] private float EORDelay                             = 0f;

    public string splitPFXName              = null;
    [SerializeField] private string landAfterFlyingDeathPFXName = null;
    [SerializeField] private string drownPFXName                = null;

    /// <summary>
    /// Sampled by timeDead for the Explosion death's height above groundHeight. Negative samples
    /// are replaced by a small drop.
    /// </summary>
    [SerializeField] private AnimationCurve deathBounceCurve    = default;

    [Header("Deaths")]
    [SerializeField] private DeathAnimation[] deathAnims        = default;
    
    [Header("Camera")]
    [SerializeField] private Vector3 cameraOffset           = Vector3.zero;
    [SerializeField] private float defaultCameraHeight      = 0f;
    /// <summary>
    /// A landing above this height raises the camera by the excess. A landing at or below it resets
    /// the camera to defaultCameraHeight.
    /// </summary>
    [SerializeField] private float cameraMinHeightToMove    = 0f;
    
    /// <summary>
    /// ZoomIn maps the zoom curve's output into this range and writes the negated result into
    /// idleCameraOffset.z.
    /// </summary>
    [SerializeField, SingleLineClamp("", 0d, double.PositiveInfinity)] private RangeOfFloats cameraDistanceRange = default;
    [SerializeField] private AnimationCurve cameraZoomCurve     = default;
    /// <summary>
    /// Divides the zoom progress rate. Progress rises by 1/timeToZoom per unscaled second and the
    /// loop stops at 2, so a value of 0.5 ends the zoom after about 1 second.
    /// </summary>
    [SerializeField] private float timeToZoom                   = 0f;

    /// <summary>
    /// Sampled with unscaled seconds since the zoom began, and written straight into Time.timeScale
    /// for the slow-motion death.
    /// </summary>
    [SerializeField] private AnimationCurve timeScaleCurve      = default;

    [SerializeField] private DirectionalCameraShake camShake            = null;
    /// <summary>
    /// Entry 0 is used for every death impact. PlayCameraShake indexes this array directly, so any
    /// index it gets must be in range.
    /// </summary>
    [SerializeField] private DirectionalCameraShake.ShakeInfo[] shakes  = default;
    
    /// <summary>
    /// Camera offset used once the player is Dead or Stopped. InitGame restores it from
    /// cameraOffset because ZoomIn changes its z during a death.
    /// </summary>
    private Vector3 idleCameraOffset = Vector3.zero;

    [Header("References")]
    public Rigidbody player                 = null;
    public Transform playerArt              = null;
    [SerializeField] private Transform camera = null;
    [SerializeField] private Transform shadow = null;
    /// <summary>
    /// Found once, in the first InitGame. Alpha changes go to the shared material, so every
    /// renderer that uses that material fades with the shadow.
    /// </summary>
    private MeshRenderer shadowRenderer = null;
    private Color shadowColor = default;
    private const float shadowMaxAlpha = 0.1f;

    [SerializeField] private GameObject runningPFXPrefab   = null;
    [SerializeField] private GameObject jumpPFXPrefab   = null;
    [SerializeField] private GameObject onFirePFXPrefab = null;
    /// <summary>
    /// Null when Init found no FX_Container. SetPlayerState and InitGame check before using these.
    /// </summary>
    private ParticleSystem runningPFX = default;
    private ParticleSystem jumpPFX  = default;
    private ParticleSystem onFirePFX  = default;

    /// <summary>
    /// Min is the scale at the jump peak and Max the scale on the floor. InitGame turns both into
    /// uniform vectors.
    /// </summary>
    [SerializeField, SingleLineClamp("Shadow scale when at jump peak -> scale when on floor", 0d, double.PositiveInfinity)] RangeOfFloats shadowScale = default;

    [SerializeField] private Transform splitPFXLocator          = null;
    
    [SerializeField] private float timeAfterFireDeathToDisableMesh  = 0f;
    
    /// <summary>
    /// Velocity state for the SmoothDamp that follows the player on x after death. It carries over
    /// between steps.
    /// </summary>
    private float cameraVel = 0f;

    //location stuff
    private CharacterStats      currentCharacter    = null;
    /// <summary>
    /// Set from the CSV row in LoadPlayerArt and then changed in place by the perk methods, so
    /// reloading the art discards any perk change.
    /// </summary>
    [HideInInspector] public float  speed             = 0.0f;
    [HideInInspector] public float  jumpHeight        = 0.0f;

    /// <summary>
    /// Reset by each SetPlayerState and advanced by UpdateState. It samples the jump and gravity
    /// curves and times the running grace period.
    /// </summary>
    private float               timeInCurrentState  = 0.0f;
    /// <summary>
    /// Also moves the camera's x, so the camera keeps pace with the run speed instead of the
    /// physics body.
    /// </summary>
    private float               currentSpeed        = 0.0f;
    private Animator            animator            = null;
    private CharacterRagdoll    ragdoll             = null;
    /// <summary>
    /// Height held while Running. Land sets it to the landing height plus 0.05, and water sets it
    /// above the water bounds.
    /// </summary>
    private float               groundHeight        = 0.0f;
    /// <summary>
    /// Base height for the camera target. Land changes it; InitGame resets it.
    /// </summary>
    private float               currentCameraHeight = 0.0f;
    /// <summary>
    /// Seconds since death. It is zeroed in PlayerShouldDie and advanced only while the round is
    /// InPlay.
    /// </summary>
    private float               timeDead            = 0.0f;
    private GameObject splitMesh    = null;
    private GameObject regularMesh  = null;
    /// <summary>
    /// Bodies that Split releases and that DelayedEnableColliders turns back on.
    /// </summary>
    private Rigidbody[] splitBodies = null;
    private Transform snakeAttachPoint  = null;
    private Transform rootNode          = null;

    public Transform SnakeAttachPoint
    {
        get { return snakeAttachPoint; }
        private set { snakeAttachPoint = value; }
    }

    /// <summary>
    /// Vertical displacement per step before scaling by jumpHeight, not a per-second speed. During
    /// Falling it decreases each step and is clamped by maxFallSpeed.
    /// </summary>
    private float jumpVelocity  = 0f;
    private float fallSpeed     = 0f;

    /// <summary>
    /// Counts up to jumpCooldown in UpdatePlayerPosition. SetPlayerState refuses Jumping until it
    /// gets there, so jumps are at least 0.25 seconds apart.
    /// </summary>
    private float jumpTimer = 0f;
    private float jumpCooldown = 0.25f;

    private Vector3 minShadowScale = default;
    private Vector3 maxShadowScale = default;

    [Header("Settings")]
    [SerializeField] private float baseRunSpeed     = 17.5f;
    /// <summary>
    /// Lower bound for jumpVelocity while Falling. With jumpHeight 3, the drop per step is at most
    /// 0.2 × 3 = 0.6 units.
    /// </summary>
    [SerializeField] private float maxFallSpeed     = -0.2f;

    /// <summary>
    /// Split pushes each split body with this force from a point splitForceDistance behind the art
    /// on x, within splitForceRadius, with splitUpwardsModifier lift.
    /// </summary>
    [SerializeField] private float splitForce           = 500.0f;
    [SerializeField] private float splitForceRadius     = 1.0f;
    [SerializeField] private float splitForceDistance   = 1.5f;
    [SerializeField] private float splitUpwardsModifier = 2.0f;

    /// <summary>
    /// Units per second of downward motion after death. Pit falls and run-into-obstacle falls use
    /// twice this value.
    /// </summary>
    [SerializeField] private float deathFallSpeed       = 7.0f;
    
    public bool Running { get { return currentState == PyramidRunPlayerState.Running; } }

    private PyramidRunDeathType currentDeathType    = PyramidRunDeathType.RunIntoObstacle;
    /// <summary>
    /// Character id stored when the art loads. Used during death movement to skip the fall for one
    /// character.
    /// </summary>
    private string              cachedCharacterID   = string.Empty;
    
    /// <summary>
    /// Pulled from the PFX pool by PlayBloodPFX. StartGame hides it, and an Axe death keeps its x
    /// on the art.
    /// </summary>
    [NonSerialized] public ParticleSystem bloodPFx = null;

    public int ObstaclesCleared { get; set; } = 0;

    private OnCharacterDeath characterOnDeath = null;

    /// <summary>
    /// True once the dead body has touched ground. It stops the impact shake and effects from
    /// repeating. PlayerShouldDie clears it, and some trigger paths set it again.
    /// </summary>
    private bool hasHitGround = false;
    /// <summary>
    /// Set by the blade, spike, fire and run-into deaths so later obstacle triggers do nothing.
    /// Only InitGame clears it.
    /// </summary>
    private bool cantDieAgain = false;

    /// <summary>
    /// Optional locator object that PlayerShouldDie hides.
    /// </summary>
    private Transform dummkopfsToaster      = null;

    /// <summary>
    /// Static, so the CSV is parsed once per process and shared by every instance. LoadPlayerData
    /// returns early once it holds any entry.
    /// </summary>
    private static Dictionary<string, CharacterParams_PyramidRun> characterData = new Dictionary<string, CharacterParams_PyramidRun>();

    /// <summary>
    /// Creates the running, jump and fire particle instances only if the player has an FX_Container
    /// child. Passing false keeps their prefab transforms as local offsets under that container.
    /// </summary>
    public override void Init()
    {
        Transform fxContainer = player.transform.Find("FX_Container");
        if(fxContainer)
        {
            runningPFX  = Instantiate(runningPFXPrefab).GetComponent<ParticleSystem>();
            jumpPFX     = Instantiate(jumpPFXPrefab).GetComponent<ParticleSystem>();
            onFirePFX   = Instantiate(onFirePFXPrefab).GetComponent<ParticleSystem>();
            
            runningPFX.transform.SetParent(fxContainer, false);
            jumpPFX.transform.SetParent(fxContainer, false);
            onFirePFX.transform.SetParent(fxContainer, false);
        }
    }
    
    protected override void InitGame()
    {
        // LoadPlayerData must come before LoadPlayerArt, because LoadPlayerArt indexes
        // characterData by the current character id.
        base.InitGame();
        
        LoadPlayerData();
        
        LoadPlayerArt();
        
        UIGenericPause.instance.gameObject.SetActive(true);

        playerArt.gameObject.SetActive(true);
        // A fire death hides the shadow along with the art.
        shadow.gameObject.SetActive(true);
        // Undo what a previous Split did: hide the split mesh and show the regular one again.
        if(splitMesh)
        {
            splitMesh.SetActive(false);
        }
        
        if(regularMesh)
        {
            regularMesh.SetActive(true);
        }
        
        // Because this only ever raises jumpCurvePeak, calling InitGame again with the same curve
        // gives the same peak.
        for(int i = 0; i < jumpCurve.keys.Length; ++i)
        {
            jumpCurvePeak = Mathf.Max(jumpCurvePeak, jumpCurve.keys[i].value);
        }

        minShadowScale = UnityUtil.V3One * shadowScale.Min;
        maxShadowScale = UnityUtil.V3One * shadowScale.Max;
        
        // Puts the body back at the origin and puts the camera at the idle offset before the first
        // step.
        player.transform.position = Vector3.zero;
        
        idleCameraOffset = cameraOffset;
        camera.transform.position = idleCameraOffset;
        
        groundHeight = 0.0f;
        currentCameraHeight = defaultCameraHeight;
        
        camera.transform.localRotation = Quaternion.identity;
        
        SetPlayerState(PyramidRunPlayerState.Stopped);
        // The first call caches the material colour. Later calls restore the alpha, because
        // entering Dead set it to zero on the shared material.
        if(shadowRenderer == null)
        {
            shadowRenderer = shadow.GetComponentInChildren<MeshRenderer>();
            shadowColor = shadowRenderer.sharedMaterial.GetColor("_Color");
        }
        else
        {
            shadowColor.a = shadowMaxAlpha;
            shadowRenderer.sharedMaterial.SetColor("_Color", shadowColor);
        }
        
        UpdateShadowPosition();

        // The drown death and Split hide this character's spawned object, so a new round shows it
        // again.
        if(CharacterManager.CurrentCharacterParams.id == "Numpty" && playerArt.childCount > 0)
        {
            SpawnObjectOnCreate numpty = playerArt.GetChild(0).GetComponent<SpawnObjectOnCreate>();
            if(numpty && numpty.spawnedObject)
            {
                numpty.spawnedObject.SetActive(true);
            }
        }

        if(onFirePFX)
        {
            onFirePFX.gameObject.SetActive(false);
        }

        if(!Debug.isDebugBuild)
        {
            godMode = false;
        }

        // Clears any slow motion that a death zoom left running.
        Time.timeScale = 1.0f;

        hasHitGround = false;
        cantDieAgain = false;
        
        // Lets the character's death listener undo what onCharacterDead did.
        if(characterOnDeath)
        {
            characterOnDeath.onCharacterRespawned.Invoke();
        }
    }

    /// <summary>
    /// Replaces the art under playerArt with a new instance of the current character and binds the
    /// meshes, locators, animator and stats from that instance. It is called by both InitGame and
    /// StartGame, so each round starts with fresh art.
    /// </summary>
    private void LoadPlayerArt()
    {
        playerArt.ClearChildObjects();
        
        currentCharacterStats   = CharacterManager.CurrentCharacterStats;
        cachedCharacterID = CharacterManager.CurrentCharacterID;

        // Example: id "A" and prefab "B" try "Characters/Prefabs/A/B_MiniGame" first and fall back
        // to "Characters/Prefabs/A/B".
        string path = "Characters/Prefabs/" + cachedCharacterID + "/" + CharacterManager.CurrentCharacterParams.prefab;

        GameObject playerArtGO;
        if(Resources.Load(path + "_MiniGame") != null)
        {
            playerArtGO = Instantiate(GameObjectManager.GetPrefab(path + "_MiniGame"), playerArt, worldPositionStays:false);
        }
        else
        {
            playerArtGO = Instantiate(GameObjectManager.GetPrefab(path), playerArt, worldPositionStays:false);
        }

        // The ragdoll is optional. Death paths that use it check it first.
        ragdoll = playerArtGO.GetComponentInChildren<CharacterRagdoll>();
        if(ragdoll)
        {
            ragdoll.Init(this, true, RigidbodyInterpolation.None);
        }
        animator = playerArtGO.GetComponentInChildren<Animator>(true);
        animator.enabled = true;
        
        // The notifier is added at runtime and given this game instance.
        playerArtGO.AddComponent<PyramidRunPlayerAnimNotifier>().Init(this);
        characterFlash = playerArtGO.GetComponent<CharacterFlash>();
        characterOnDeath = playerArtGO.GetComponent<OnCharacterDeath>();
        
        CharacterLocators charLocators = playerArtGO.GetComponent<CharacterLocators>();
        if(charLocators)
        {
            charLocators.Init();
            charLocators.EnableCosmetic(currentCharacterStats.currentCostumeID);
            
            List<Rigidbody> _splitBodies = new List<Rigidbody>();
            
            if(charLocators.HasLocator(NodeLocator.EyeLocator))
            {
                snakeAttachPoint = charLocators.GetLocator(NodeLocator.EyeLocator);
            }

            if(charLocators.HasLocator(NodeLocator.RegularMesh))
            {
                regularMesh = charLocators.GetLocator(NodeLocator.RegularMesh).gameObject;
            }
            
            if(charLocators.HasLocator(NodeLocator.SplitMesh))
            {
                splitMesh = charLocators.GetLocator(NodeLocator.SplitMesh).gameObject;
                splitMesh.SetActive(false);
                splitBodies = splitMesh.GetComponentsInChildren<Rigidbody>();
            }

            if(charLocators.HasLocator(NodeLocator.RootNode))
            {
                rootNode = charLocators.GetLocator(NodeLocator.RootNode);
            }
            
            if(charLocators.HasLocator(NodeLocator.LeftSplitNode))
            {
                _splitBodies.Add(charLocators.GetLocator(NodeLocator.LeftSplitNode).GetComponent<Rigidbody>());
            }

            if(charLocators.HasLocator(NodeLocator.RightSplitNode))
            {
                _splitBodies.Add(charLocators.GetLocator(NodeLocator.RightSplitNode).GetComponent<Rigidbody>());
            }

            // Replaces any array taken from the split mesh: Split and DelayedEnableColliders act
            // only on the left and right split-node bodies found here, and this may be none.
            splitBodies = _splitBodies.ToArray();
            charLocators.TryGetLocator(NodeLocator.DummkopfsToaster, out dummkopfsToaster);
        }
        else
        {
            Debug.LogError("No Character Locators found in player: " + CharacterManager.CurrentCharacterID);
        }
        
        // The Dictionary indexer throws KeyNotFoundException if the CSV has no row for the current
        // id.
        CharacterParams_PyramidRun characterParams = PyramidRunMiniGame.characterData[CharacterManager.CurrentCharacterID];

        // The controller path is built from the CSV id, for example
        // "Characters/AnimationControllers/A/AC_A_Pyramid".
        animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>("Characters/AnimationControllers/" + characterParams.id + "/AC_" + characterParams.id + "_Pyramid");

        speed = characterParams.speed;
        jumpHeight = characterParams.jumpHeight;
    }
    
    /// <summary>
    /// Scales speed and jumpHeight in place by the active perk amounts. ResetGameplayPerks applies
    /// the reverse change to the same fields.
    /// </summary>
    public override void HandleGameplayPerks()
    {
        base.HandleGameplayPerks();
        ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.Speed, ref speed);
        ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.JumpHeight, ref jumpHeight);
    }

    public override void ResetGameplayPerks()
    {
        base.ResetGameplayPerks();
        ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.Speed, ref speed);
        ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.JumpHeight, ref jumpHeight);
    }

    /// <summary>
    /// Fills the static table once. Row 0 is treated as a header and skipped, blank lines are
    /// ignored, and Dictionary.Add throws on a duplicate id. A missing asset logs an error and
    /// leaves the table empty.
    /// </summary>
    private void LoadPlayerData()
    {
        if(characterData.Count > 0)
        {
            return;
        }
        
        TextAsset characterCSV = Resources.Load<TextAsset>("Design/CSV/Characters/CharacterParams_PyramidRun");

        if(characterCSV == null)
        {
            Debug.LogError("CharactersCSV not found at location: Design/CSV/Characters/CharacterParams_PyramidRun");
            return;
        }
        
        string[] data = characterCSV.text.Split(new char[] { '\n' });
        
        for (int i = 1; i < data.Length; i++)
        {
            if (string.IsNullOrEmpty(data[i].TrimEnd('\r')))
                continue; // Skip blank lines, with Windows line endings too

            // Columns are split on plain commas with no quoting, and read as id, speed and jump
            // height.
            string[] row = data[i].TrimEnd('\r').Split(new char[] { ',' });
            
            CharacterParams_PyramidRun characterParams = new CharacterParams_PyramidRun(row);
            characterData.Add(characterParams.id, characterParams);
        }
    }
    
    /// <summary>
    /// One CSV row. A row with fewer than three columns throws IndexOutOfRangeException in the
    /// constructor.
    /// </summary>
    public class CharacterParams_PyramidRun
    {
        public string           id              = null;
        public float            speed           = 0;
        public float            jumpHeight      = 0;
        
        public CharacterParams_PyramidRun(string[] _csvData)
        {
            id                  = _csvData[0];
            // Numbers are read with the invariant culture, as the CSV writes them with dots,
            // whatever the device locale. A malformed number throws.
            speed               = UnityUtil.ParseFloat(_csvData[1]);
            jumpHeight          = UnityUtil.ParseFloat(_csvData[2]);
        }
    }
    
    /// <summary>
    /// Starts the run: it loads fresh art again, resets the ragdoll, sets Running, restores the
    /// shadow alpha, and switches the music to the temple track without restarting it if it is
    /// already playing.
    /// </summary>
    protected override void StartGame()
    {
        base.StartGame();

        LoadPlayerArt();
        
        if(ragdoll)
        {
            ragdoll.ResetRagdoll();
            ragdoll.SetFloppyBoneStatus(false);
        }

        animator.enabled = true;

        hasHitGround = false;
        
        SetPlayerState(PyramidRunPlayerState.Running);

        ObstaclesCleared = 0;

        shadowColor.a = shadowMaxAlpha;
        shadowRenderer.sharedMaterial.SetColor("_Color", shadowColor);
        
        AudioController.UnpauseCategory("Music", 0.0f);

        AudioController.Stop("Music_Ski");
        AudioController.Stop("Music_Space");
        AudioController.Stop("Music_Aero");

        AudioController.Play("Temple_Amb_Lp");

        if(!AudioController.IsPlaying("Music_Temple"))
        {
            AudioController.Play("Music_Temple");
        }

        if(bloodPFx)
        {
            bloodPFx.gameObject.SetActive(false);
        }
        
        // The camera's x tracker starts at the body and then moves by currentSpeed on its own.
        camPosition = player.transform.position;
    }

    /// <summary>
    /// Runs once per physics step. Inside FixedUpdate, Unity's Time.deltaTime returns the fixed
    /// step, so all the per-step maths here uses that interval.
    /// </summary>
    public override void FixedUpdateGamePlay()
    {
        base.FixedUpdateGamePlay();
        
        if(state == MiniGameStates.InPlay)
        {
            if(currentState != PyramidRunPlayerState.Dead)
            {
                // A body below y = -10 counts as fallen out of the level, whatever state it is in.
                if(player.position.y < -10.0f)
                {
                    PlayerShouldDie();
                }
                
                UpdateScore();
            }
            else
            {
                timeDead += Time.deltaTime;
            }
            
            // The order matters: UpdateState may change the state before UpdatePlayerPosition
            // reads it, and the shadow then uses the new position.
            UpdateState();
            UpdatePlayerPosition();
            UpdateShadowPosition();
        }

        // Death presentation runs even after the round has left InPlay, but timeDead only grows
        // while InPlay.
        if(currentState == PyramidRunPlayerState.Dead)
        {
            if(currentDeathType == PyramidRunDeathType.Axe && bloodPFx)
            {
                bloodPFx.transform.position = new Vector3(playerArt.transform.position.x, bloodPFx.transform.position.y, bloodPFx.transform.position.z);
            }
            
            if(safeImpactPFX)
            {
                safeImpactPFX.transform.position = playerArt.transform.position;
            }

            // The activeInHierarchy test makes the hide and its sound happen once.
            if(currentDeathType == PyramidRunDeathType.Fire && timeDead > timeAfterFireDeathToDisableMesh)
            {
                if(playerArt.gameObject.activeInHierarchy)
                {
                    playerArt.gameObject.SetActive(false);
                    shadow.gameObject.SetActive(false);
                    AudioController.Play("Temple_Death_Fire_End");
                }
            }
            
            // Time.timeScale is restored here because ZoomIn may still be slowing time when EOR
            // starts.
            if(timeDead > EORDelay || InputUtil.MousePressed())
            {
                Time.timeScale = 1.0f;
                SetState(MiniGameStates.EOR);
            }
        }
        
        UpdateCamera();
    }

    public override void UpdateGamePlay()
    {
        base.UpdateGamePlay();

        // Input is read only after the base class's buffer time and frame-skip counts are met.
        // This keeps a tap that started the round from also making a jump.
        if(state == MiniGameStates.InPlay
            && currentState != PyramidRunPlayerState.Dead
            && inputBufferTimer >= inputBufferTime
            && inputBufferFrameCount >= inputBufferFrameSkips)
        {
            UpdateInput();
        }
    }
    
    /// <summary>
    /// Zooms the death camera and plays the slow-motion curve on unscaled time, so the zoom keeps
    /// its pace while time is slowed. It ends when progress reaches 2 or the round reaches EOR,
    /// then restores the time scale to 1.
    /// </summary>
    private IEnumerator ZoomIn()
    {
        float timeZooming = 0.0f;
        float timeScalePerc = 0.0f;
        // The zoom ends with the round, so the end-of-round screen keeps the normal time scale.
        while(timeZooming < 2f && state != MiniGameStates.EOR)
        {
            timeZooming += Time.unscaledDeltaTime * (1.0f / timeToZoom);
            timeScalePerc += Time.unscaledDeltaTime;
            
            idleCameraOffset.z = -cameraDistanceRange.Lerp(cameraZoomCurve.Evaluate(timeZooming));
            Time.timeScale = timeScaleCurve.Evaluate(timeScalePerc);
            
            yield return null;
        }
        
        Time.timeScale = 1f;
        
        yield return null;
    }

    /// <summary>
    /// Counts each cleared obstacle and reports the running total to the achievement system.
    /// </summary>
    public void ObstacleCleared()
    {
        ObstaclesCleared++;
        AchievementManager.RegisterRequirementAchievement(AchievementRequirement.Obstacles, ObstaclesCleared);
    }
    
    public override void PostUpdateGamePlay()
    {
        base.PostUpdateGamePlay();
    }
    
    /// <summary>
    /// Moves the body by setting its transform directly. Living players advance on x by the current
    /// speed and move on y by their state. Dead players move by the animator's "DeathVelocity" plus
    /// a fall or bounce that depends on the death type.
    /// </summary>
    private void UpdatePlayerPosition()
    {
        if(jumpTimer < jumpCooldown)
        {
            jumpTimer += Time.deltaTime;
        }
        
        if(state == MiniGameStates.InPlay && currentState != PyramidRunPlayerState.Dead)
        {
            currentSpeed = GetCurrentSpeed();
            Vector3 newPos = player.transform.position;
            newPos.x += currentSpeed * Time.deltaTime;

            if(currentState == PyramidRunPlayerState.Jumping)
            {
                // Example: samples of 0.8 now and 0.7 one step earlier give 0.1, which rises 0.3
                // units when jumpHeight is 3. Once the curve passes its peak the difference turns
                // negative and the body drops.
                jumpVelocity = jumpCurve.Evaluate(timeInCurrentState) - jumpCurve.Evaluate(timeInCurrentState - Time.deltaTime);
                fallSpeed = gravityForceCurve.Evaluate(timeInCurrentState);
                
                newPos += Vector3.up * jumpVelocity * jumpHeight;
            }
            else if(currentState == PyramidRunPlayerState.Falling)
            {
                jumpVelocity -= Time.deltaTime * fallSpeed;
                jumpVelocity = Mathf.Clamp(jumpVelocity, maxFallSpeed, float.PositiveInfinity);
                newPos += Vector3.up * jumpVelocity * jumpHeight;
                
                // Sweeps the full step of movement so that a fast fall cannot pass through thin
                // ground between steps.
                Vector3 direction = newPos - player.position;

                Vector3 dir = direction.normalized;
                
                RaycastHit[] hits = player.SweepTestAll(dir, direction.magnitude);

                if(hits.Length > 0)
                {
                    // Hits are taken nearest first, and the first ground hit ends the fall.
                    System.Array.Sort(hits, (_a, _b) => _a.distance.CompareTo(_b.distance));
                    for(int i = 0; i < hits.Length; ++i)
                    {
                        // Layer mask test. For example, a collider on layer 8 checks bit 1 << 8 =
                        // 256 of the mask.
                        if((groundLayerMask.value & (1 << hits[i].collider.gameObject.layer)) != 0)
                        {
                            // Stops the body at the distance of the ground hit along the sweep
                            // direction and lands it there.
                            newPos.y = player.position.y + (dir.y * hits[i].distance);
                            Land(newPos.y);
                            break;
                        }
                    }
                }
            }
            else if(currentState == PyramidRunPlayerState.Running)
            {
                // Running keeps the body at groundHeight. Ledges are left through UpdateState's
                // grounded test, not through this line.
                newPos.y = groundHeight;
            }
            
            player.transform.position = newPos;
        }
        else if(state != MiniGameStates.Paused
                && currentState == PyramidRunPlayerState.Dead)
        {
            Vector3 position = player.transform.position;
            // The x push comes from an animator float, so the death animation decides how far the
            // body slides.
            position.x += animator.GetFloat("DeathVelocity");
                        
            switch(currentDeathType)
            {
                case PyramidRunDeathType.Axe:
                case PyramidRunDeathType.Sawblade:
                
                    // A split body or the Bungle character stays in place. The ray looks from 0.2
                    // above the art down to 0.5, and the body sinks only if nothing is there.
                    if(splitMesh && splitMesh.activeSelf || cachedCharacterID == "Bungle")
                    {
                        break;
                    }

                    if(!Physics.Raycast(playerArt.position + (Vector3.up * 0.2f), Vector3.down, 0.5f, groundLayerMask))
                    {
                        position += -Vector3.up * deathFallSpeed * Time.deltaTime;
                        player.position = position;
                    }
                    else
                    {
                        player.position = position;
                    }
                    break;
                
                case PyramidRunDeathType.RunIntoObstacle:
                
                    // The shorter 0.2 ray means this death keeps falling until the art is almost
                    // on the ground. The first touch shakes the camera once.
                    if(!Physics.Raycast(playerArt.position + (Vector3.up * 0.2f), Vector3.down, 0.2f, groundLayerMask))
                    {
                        position += -Vector3.up * deathFallSpeed * 2f * Time.deltaTime;

                        player.position = position;
                    }
                    else if(!hasHitGround)
                    {
                        hasHitGround = true;
                        camShake.Init(shakes[0]);
                    }
                    break;
                
                case PyramidRunDeathType.LastSpike:
                case PyramidRunDeathType.Spikes:
                    break;
                
                case PyramidRunDeathType.Drown:
                    
                    position.y = groundHeight;
                    player.position = position;
                    
                    break;
                
                case PyramidRunDeathType.Fall:
                    position += -Vector3.up * deathFallSpeed * 2f * Time.deltaTime;
                    player.position = position;
                    break;
                
                case PyramidRunDeathType.Explosion:
                
                    if(ragdoll)
                    {
                        // Example: a curve value of 1.5 puts the body 1.5 above groundHeight. A
                        // value of -0.3 becomes -deltaTime, a small sink that does not depend on
                        // the curve.
                        float bounce = deathBounceCurve.Evaluate(timeDead);
                        if(bounce < 0)
                        {
                            bounce = -Time.deltaTime;
                        }

                        // The body drifts forward at 5 units per second until RagdollLanded sets
                        // hasHitGround.
                        if(!hasHitGround)
                        {
                            position.x += Time.deltaTime * 5f;
                        }
                        
                        position.y = groundHeight + bounce;

                        player.position = position;
                    }
                            
                    break;
                
                default:
                    if(!Physics.Raycast(playerArt.position + (Vector3.up * 0.2f), Vector3.down, 0.5f, groundLayerMask))
                    {
                        position += -Vector3.up * deathFallSpeed * Time.deltaTime;
                        player.position = position;
                    }
                    else
                    {
                        player.position = position;
                    }
                    break;
            }
        }
    }

    Vector3 camTargetPos = Vector3.zero;
    Vector3 camPosition = Vector3.zero;
    
    /// <summary>
    /// While living and moving, the camera follows its own x tracker and eases its height at 5
    /// units per second. After death or when stopped, it follows the ragdoll or the art with
    /// SmoothDamp on x and a slower height ease, and turns toward the target for Axe and Explosion.
    /// </summary>
    private void UpdateCamera()
    {
        if(state == MiniGameStates.InPlay && currentState != PyramidRunPlayerState.Dead && currentState != PyramidRunPlayerState.Stopped)
        {
            camPosition.x += currentSpeed * Time.deltaTime;
            
            camTargetPos = new Vector3(camPosition.x, currentCameraHeight, player.transform.position.z);
            
            camTargetPos += cameraOffset;
            
            camTargetPos.y = Mathf.MoveTowards(camera.position.y, camTargetPos.y, 5f * Time.deltaTime);
            camera.position = camTargetPos;
            
            if(camera.localRotation != UnityUtil.QIdentity)
            {
                camera.localRotation = UnityUtil.QIdentity;
            }
        }
        else if(state != MiniGameStates.Paused)
        {
            Vector3 targetCamPos;
            // Ragdoll targets below -10 are ignored and the body is used instead, matching the
            // fall-out limit in FixedUpdateGamePlay.
            if(ragdoll && ragdoll.GetCameraTarget().y > -10)
            {
                if(currentDeathType == PyramidRunDeathType.Explosion || currentDeathType == PyramidRunDeathType.Axe)
                {
                    Vector3 camTarget = ragdoll.GetCameraTarget();
                    targetCamPos = new Vector3(camTarget.x + idleCameraOffset.x, currentCameraHeight + idleCameraOffset.y, camTarget.z +  idleCameraOffset.z);
                    
                    // The camera turns at most 20 degrees per unscaled second, so the turn keeps
                    // its pace during slow motion.
                    camera.rotation = Quaternion.RotateTowards(camera.rotation, Quaternion.LookRotation((new Vector3(camTarget.x, currentCameraHeight + 2f, camTarget.z)) - camera.position), 20f * Time.unscaledDeltaTime);
                }
                else
                {
                    targetCamPos = new Vector3(playerArt.position.x, currentCameraHeight + idleCameraOffset.y, playerArt.position.z +  idleCameraOffset.z);
                }
            }
            else
            {
                if(currentDeathType == PyramidRunDeathType.Explosion || currentDeathType == PyramidRunDeathType.Axe)
                {
                    targetCamPos = new Vector3(player.position.x + idleCameraOffset.x, currentCameraHeight + idleCameraOffset.y, player.position.z +  idleCameraOffset.z);
                    
                    camera.rotation = Quaternion.RotateTowards(camera.rotation, Quaternion.LookRotation((new Vector3(player.position.x, currentCameraHeight + 2f, player.position.z)) - camera.position), 20f * Time.unscaledDeltaTime);
                }
                else
                {
                    targetCamPos = new Vector3(playerArt.position.x, currentCameraHeight + idleCameraOffset.y, playerArt.position.z +  idleCameraOffset.z);
                }
            }

            targetCamPos.x = Mathf.SmoothDamp(camera.position.x, targetCamPos.x, ref cameraVel, 0.2f);
            targetCamPos.y = Mathf.MoveTowards(camera.position.y, targetCamPos.y, Time.deltaTime);
            
            camera.position = targetCamPos;
        }
    }
    
    /// <summary>
    /// A press over the world starts a jump from Running, or a second jump from Falling if ground
    /// is within maxDoubleJumpHeight below. A release ends a held jump by switching to Falling.
    /// </summary>
    private void UpdateInput()
    {
        if(InputUtil.MousePressed() && InputUtil.IsWorldHovered())
        {
            if(currentState == PyramidRunPlayerState.Running)
            {
                SetPlayerState(PyramidRunPlayerState.Jumping);
            }
            else if(currentState == PyramidRunPlayerState.Falling)
            {
                RaycastHit[] allHits = player.SweepTestAll(Vector3.down, maxDoubleJumpHeight);

                if(allHits.Length > 0)
                {
                    for(int i = 0; i < allHits.Length; ++i)
                    {
                        if((groundLayerMask.value & (1 << allHits[i].collider.gameObject.layer)) != 0)
                        {
                            // This may run once per ground hit. After the first call the state is
                            // Jumping, so the next calls are refused by SetPlayerState.
                            SetPlayerState(PyramidRunPlayerState.Jumping);
                        }
                    }
                }
            }
        }
        else if(InputUtil.MouseReleased() && currentState == PyramidRunPlayerState.Jumping)
        {
            SetPlayerState(PyramidRunPlayerState.Falling);
        }
    }

    /// <summary>
    /// Casts two rays, 0.2 ahead and 0.2 behind, from 0.5 above the body down 1 unit. This finds
    /// ground up to 0.5 below the feet. If both miss, it falls back to a downward sweep of
    /// maxDoubleJumpHeight.
    /// </summary>
    private bool IsPlayerGrounded()
    {
        if(Physics.Raycast(player.position + (Vector3.up * 0.5f) + (Vector3.right * 0.2f), Vector3.down, 1f, groundLayerMask))
        {
            return true;
        }
        
        if(Physics.Raycast(player.position + (Vector3.up * 0.5f) - (Vector3.right * 0.2f), Vector3.down, 1f, groundLayerMask))
        {
            return true;
        }
        
        RaycastHit[] allHits = player.SweepTestAll(Vector3.down, maxDoubleJumpHeight);
        if(allHits.Length > 0)
        {
            for(int i = 0; i < allHits.Length; ++i)
            {
                if((groundLayerMask.value & (1 << allHits[i].collider.gameObject.layer)) != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// Advances the state timer and applies the automatic transitions: Running becomes Falling off
    /// a ledge, and a Jumping hold becomes Falling at maxJumpTime.
    /// </summary>
    private void UpdateState()
    {
        timeInCurrentState += Time.deltaTime;

        switch(currentState)
        {
            case PyramidRunPlayerState.Running:
                
                // The 0.1-second grace stops a fresh landing or start from being read as a ledge
                // before the body has settled.
                if(timeInCurrentState > 0.1f)
                {
                    if(!IsPlayerGrounded())
                    {
                        // Starts the fall with a small downward step and a low gravity, instead of
                        // taking the values from the last jump.
                        jumpVelocity    = -0.05f;
                        SetPlayerState(PyramidRunPlayerState.Falling);
                        animator.SetTrigger("Fall");
                        fallSpeed       = 0.1f;
                    }
                }
                break;
            
            case PyramidRunPlayerState.Dead:
            case PyramidRunPlayerState.Stumbling:
                // With no ground within 0.1 below the art, the body moves by the jump curve's
                // last-step change at t = 1, times jumpHeight. The direction depends on the
                // curve's slope there.
                if(!Physics.Raycast(playerArt.position + (Vector3.up * 0.1f), Vector3.down, 0.2f, groundLayerMask))
                {
                    float jump = jumpCurve.Evaluate(1f) - jumpCurve.Evaluate(1f - Time.deltaTime);
                    player.MovePosition(player.position + (Vector3.up * jump * jumpHeight));
                }
                break;
            
            case PyramidRunPlayerState.Jumping:
                if(timeInCurrentState >= maxJumpTime)
                {
                    // Clamps the timer before the change. SetPlayerState then resets it to zero
                    // anyway.
                    timeInCurrentState = maxJumpTime;

                    SetPlayerState(PyramidRunPlayerState.Falling);
                }
                break;
            
            case PyramidRunPlayerState.Falling:
                break;
        }
    }
    
    /// <summary>
    /// Puts the shadow on the ground under a living player. It shrinks from Max to Min as the
    /// ground distance nears the jump height, fades in at 0.2 alpha per second, and fades out at
    /// 2.5 per second when no ground is within 5 units.
    /// </summary>
    private void UpdateShadowPosition()
    {
        if(currentState != PyramidRunPlayerState.Dead)
        {
            if(Physics.Raycast(player.position + UnityUtil.V3Up * 0.5f, UnityUtil.V3Up * -jumpCurvePeak * jumpHeight, out RaycastHit hitInfo, 5f, groundLayerMask))
            {
                shadow.position = new Vector3(shadow.position.x, hitInfo.point.y + 0.05f, shadow.position.z);
                // Example: with a peak of 1 and jumpHeight 2, a hit 1 unit below gives t = 0.5, a
                // scale halfway between the floor and peak scales.
                shadow.localScale = Vector3.Lerp(maxShadowScale, minShadowScale, hitInfo.distance / (jumpCurvePeak * jumpHeight));
                
                shadowColor.a = Mathf.MoveTowards(shadowColor.a, shadowMaxAlpha, 0.2f * Time.deltaTime);
            }
            else
            {
                shadowColor.a = Mathf.MoveTowards(shadowColor.a, 0f, 2.5f * Time.deltaTime);
            }
            
            shadowRenderer.sharedMaterial.SetColor("_Color", shadowColor);
        }
    }
    
    private float GetCurrentSpeed()
    {
        // Base speed plus the curve's bonus at the current score.
        return speed + speedIncreaseOverDistance.Evaluate(currentScore);
    }
    
    private void UpdateScore()
    {
        // The score is the distance on x times the multiplier, truncated. Example: x 12.7 with
        // multiplier 10 gives 127. Currency, HUD and ScoreUpdated run only when this value
        // changes.
        int newScore = (int)(player.position.x * scoreMultiplier);
        
        if(currentScore != newScore)
        {
            currentScore = newScore;
            
            Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, currentScore, false);
            ManagersMaster.UIMaster.HUDManager.SetScore(currentScore);

            ScoreUpdated();
        }
    }

    public override void OutroUpdate()
    {
        base.OutroUpdate();
    }
    
    protected override void GameCompleted()
    {
        base.GameCompleted();
        
        ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.HUD_MiniGame, PanelID.EOR);
    }
    
    /// <summary>
    /// Obstacle contacts pick a death from the obstacle type. A collider listed in
    /// otherDeathTypeColliders overrides that type. Most types first spend a safe impact if any are
    /// left. Pickups are collected while alive. Any ground-layer contact while Falling lands the
    /// player on the top of that collider's bounds.
    /// </summary>
    public override void HandlePlayerTriggerEnter(Collider _other)
    {
        base.HandlePlayerTriggerEnter(_other);
        
        switch((Layer)_other.gameObject.layer)
        {
            case Layer.Obstacle:
                if(!godMode && !cantDieAgain)
                {
                    if(_other.attachedRigidbody)
                    {
                        Obstacle obstacle = _other.attachedRigidbody.GetComponent<Obstacle>();
                        ObstacleType obstacleType = obstacle.type;
                        for(int i = 0; i < obstacle.otherDeathTypeColliders.Length; ++i)
                        {
                            if(obstacle.otherDeathTypeColliders[i].collider == _other)
                            {
                                obstacleType = obstacle.otherDeathTypeColliders[i].type;
                                break;
                            }
                        }

                        // Non-collidable obstacles exit before OnPlayerKill, so they neither fire
                        // it nor cost a safe impact.
                        if(obstacle.nonCollidable)
                        {
                            break;
                        }
                        
                        obstacle.OnPlayerKill.Invoke();
                        
                        switch(obstacleType)
                        {
                            case ObstacleType.Pyramid_Crate:
                            case ObstacleType.Pyramid_Obstacle_CrateMED:
                            case ObstacleType.Pyramid_Obstacle_CrateLG:
                            case ObstacleType.Pyramid_Obstacle_CrateTALL:
                            case ObstacleType.Pyramid_Obstacle_CrateTALLEST:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.Explosion);
                                }
                                break;
                            
                            case ObstacleType.Pyramid_Axe:
                            case ObstacleType.Pyramid_AxeHard:
                            case ObstacleType.Pyramid_AxeMedium:
                            case ObstacleType.Pyramid_LowAxe:
                            case ObstacleType.Pyramid_Moving_Y:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.Axe);
                                    if(ManagersMaster.PFXManager.GetPFX("SpaceDrift_Collision_PFX", out ParticleSystem spaceDriftImpact))
                                    {
                                        spaceDriftImpact.transform.position = _other.ClosestPoint(player.position);
                                        spaceDriftImpact.Play(true);
                                    }
                                }
                                break;

                            case ObstacleType.Pyramid_Obstacle_WallBlade:
                            case ObstacleType.Pyramid_Obstacle_FloorBlade:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    if(currentState != PyramidRunPlayerState.Dead)
                                    {
                                        PlayerShouldDie(PyramidRunDeathType.Sawblade);
                                    }
                                    
                                    if(splitMesh && !splitMesh.activeInHierarchy)
                                    {
                                        ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
                                        if(ManagersMaster.PFXManager.GetPFX("SpaceDrift_Collision_PFX", out ParticleSystem spaceDriftImpact))
                                        {
                                            spaceDriftImpact.transform.position = _other.ClosestPoint(player.position);
                                            spaceDriftImpact.Play(true);
                                        }
                                    }
                                }
                                break;
                            
                            case ObstacleType.Pyramid_Snake:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.TripDeath);
                                    ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
                                }
                                break;
                            
                            case ObstacleType.Pyramid_Water:
                                
                                Vector3 playerPos = player.position;
                                // The water path ignores safe impacts. It sets groundHeight to 0.5
                                // above the water's bounds, so the drowning body floats at that
                                // height.
                                playerPos.y = groundHeight = _other.bounds.max.y + 0.5f;
                                if(currentState != PyramidRunPlayerState.Dead && ManagersMaster.PFXManager.GetPFX(drownPFXName, out ParticleSystem drownPFX))
                                {
                                    drownPFX.transform.position = new Vector3(playerArt.position.x, 0.0f, playerArt.position.z);
                                    drownPFX.Play(true);
                                }
                                
                                PlayerShouldDie(PyramidRunDeathType.Drown);
                                player.MovePosition(playerPos);
                                player.velocity = Vector3.zero;
                                break;
                            
                            case ObstacleType.Pyramid_Obstacle_SpikesSM:
                            case ObstacleType.Pyramid_LastSpike:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.LastSpike);
                                    player.velocity = Vector3.zero;
                                    
                                    // Moves the body so the art, which sits at an x offset under
                                    // it, ends at the spike's closest point.
                                    Vector3 closestPoint = _other.ClosestPoint(player.position);
                                    closestPoint -= new Vector3(playerArt.localPosition.x, 0f, 0f);
                                    
                                    player.MovePosition(closestPoint);
                                }
                                break;
                            
                            case ObstacleType.Pyramid_Wall:
                            case ObstacleType.Pyramid_Mummy:
                                
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    // Only these obstacle types are disabled on a safe impact, so
                                    // the same wall cannot trigger again right away.
                                    obstacle.DisableUntilReset();
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.RunIntoObstacle);

                                    if(currentState == PyramidRunPlayerState.Falling
                                       || currentState == PyramidRunPlayerState.Jumping)
                                    {
                                        hasHitGround = false;
                                    }
                                }
                                break;
                            
                            // A pit ignores safe impacts and always kills.
                            case ObstacleType.Pyramid_Pit:
                                player.velocity = Vector3.zero;
                                PlayerShouldDie(PyramidRunDeathType.Fall);
                                break;
                            
                            case ObstacleType.Pyramid_Obstacle_SpikesMED:
                            case ObstacleType.Pyramid_Obstacle_SpikesLG:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    // Airborne contact gives the spike death. Running into the
                                    // spikes counts as hitting an obstacle.
                                    if(currentState == PyramidRunPlayerState.Falling
                                       || currentState == PyramidRunPlayerState.Jumping)
                                    {
                                        PlayerShouldDie(PyramidRunDeathType.Spikes);
                                    }
                                    else
                                    {
                                        PlayerShouldDie(PyramidRunDeathType.RunIntoObstacle);
                                    }
                                }
                                break;
                            
                            case ObstacleType.Pyramid_Obstacle_FireTrapSM:
                            case ObstacleType.Pyramid_Obstacle_FireTrapMED:
                            case ObstacleType.Pyramid_Obstacle_FireTrapLG:
                            case ObstacleType.Pyramid_Obstacle_FireTrapLGFLAME:
                                // Fire immunity counts only when the perk amount is exactly 1.
                                // Immunity shows the safe effect but does not spend a safe impact.
                                if(ManagersMaster.PerkManager.GetActivePerkAmount(PerkTypes.FireImmune) == 1.0f)
                                {
                                    PlaySafeImpactPFX(playerArt.position);
                                    break;
                                }
                                
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.Fire);
                                    if(ManagersMaster.PFXManager.GetPFX("Pyramid_FireImpact_PFX",
                                           out ParticleSystem fireImpactPFX))
                                    {
                                        fireImpactPFX.transform.position = player.position;
                                        fireImpactPFX.Play(true);
                                    }
                            
                                    if(onFirePFX)
                                    {
                                        onFirePFX.gameObject.SetActive(true);
                                    }
                                }
                                break;
                            case ObstacleType.Pyramid_Obstacle_FireTrapMEDFLAME:
                                // These flames burn only an airborne player. A grounded player
                                // meets them as a solid obstacle.
                                if(currentState == PyramidRunPlayerState.Falling
                                   || currentState == PyramidRunPlayerState.Jumping)
                                {
                                    if (ManagersMaster.PerkManager.GetActivePerkAmount(PerkTypes.FireImmune) == 1.0f)
                                    {
                                        PlaySafeImpactPFX(playerArt.position);
                                        break;
                                    }
                                
                                    if(remainingSafeImpacts > 0)
                                    {
                                        remainingSafeImpacts--;
                                        PlaySafeImpactPFX(playerArt.position);
                                    }
                                    else
                                    {
                                        PlayerShouldDie(PyramidRunDeathType.Fire);
                                        if(ManagersMaster.PFXManager.GetPFX("Pyramid_FireImpact_PFX",
                                               out ParticleSystem fireImpactPFX))
                                        {
                                            fireImpactPFX.transform.position = player.position;
                                            fireImpactPFX.Play(true);
                                        }

                                        if (onFirePFX)
                                        {
                                            onFirePFX.gameObject.SetActive(true);
                                        }
                                    }
                                }
                                else
                                {
                                    if(remainingSafeImpacts > 0)
                                    {
                                        remainingSafeImpacts--;
                                        PlaySafeImpactPFX(playerArt.position);
                                    }
                                    else
                                    {
                                        PlayerShouldDie(PyramidRunDeathType.RunIntoObstacle);
                                    }
                                }
                                break;
                            
                            default:
                                if(remainingSafeImpacts > 0)
                                {
                                    remainingSafeImpacts--;
                                    PlaySafeImpactPFX(playerArt.position);
                                }
                                else
                                {
                                    PlayerShouldDie(PyramidRunDeathType.TripDeath);    
                                }
                                break;
                        }
                    }
                    else
                    {
                        PlayerShouldDie(PyramidRunDeathType.TripDeath);
                    }
                }
                
                break;
            
            case Layer.Pickup:
                if(currentState != PyramidRunPlayerState.Dead)
                {
                    CollectCash(_other.transform.position, CameraTypes.PyramidMiniGame);
                    _other.attachedRigidbody.GetComponent<Pickup>().Collect();
                    CoinCollected();
                }
                break;
        }
        
        // Landing uses the bounds point nearest to one unit above the art, so the body lands on
        // the collider's top surface.
        if((groundLayerMask.value & (1 << _other.gameObject.layer)) != 0
           && state == MiniGameStates.InPlay
           && currentState == PyramidRunPlayerState.Falling)
        {
            Land(_other.ClosestPointOnBounds(playerArt.position + Vector3.up).y);
        }
    }

    public override void OnPauseActive()
    {
        base.OnPauseActive();
        
        if(runningPFX.isPlaying)
        {
            runningPFX.Stop();
        }
    }
    
    public override void OnPauseReleased()
    {
        base.OnPauseReleased();
        
        if(currentState == PyramidRunPlayerState.Running)
        {
            runningPFX.Play(true);
        }
    }
    
    /// <summary>
    /// Puts a falling body on the ground. It is ignored during Jumping so that an upward pass
    /// through a ground trigger does not end the jump. It sets groundHeight 0.05 above the target.
    /// Example: landing at 5 with cameraMinHeightToMove 2 raises the camera height to 3.
    /// </summary>
    private void Land(float _targetHeight)
    {
        if(currentState == PyramidRunPlayerState.Jumping)
        {
            return;
        }
        
        player.MovePosition(new Vector3(player.position.x, _targetHeight, player.position.z));
        
        SetPlayerState(PyramidRunPlayerState.Running);
        
        animator.SetTrigger("Land"); 
        
        groundHeight = _targetHeight + 0.05f;

        AudioController.Play("Temple_Land");

        if(_targetHeight > cameraMinHeightToMove)
        {
            currentCameraHeight = _targetHeight - cameraMinHeightToMove;
        }
        else
        {
            currentCameraHeight = defaultCameraHeight;
        }
    }

    /// <summary>
    /// Returns the animValue of the first entry with a matching type, or 0 if there is none.
    /// </summary>
    private float GetDeathAnimValue(PyramidRunDeathType _deathType)
    {
        for(int i = 0; i < deathAnims.Length; ++i)
        {
            if(deathAnims[i].deathType == _deathType)
            {
                return deathAnims[i].animValue;
            }
        }

        return 0f;
    }
    
    /// <summary>
    /// Stages a death once: it shakes, flashes and fades the music, then sets the animator, sound,
    /// effects and ragdoll for the death type, and sets Dead last. It returns at once in god mode
    /// or if already Dead.
    /// </summary>
    public void PlayerShouldDie(PyramidRunDeathType _deathType = PyramidRunDeathType.TripDeath)
    {
        if(godMode || currentState == PyramidRunPlayerState.Dead)
        {
            return;
        }

        camShake.Init(shakes[0]);
        ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
        AudioController.PauseCategory("Music", 1.0f);
        
        hasHitGround = false;

        currentDeathType = _deathType;
        
        if(dummkopfsToaster)
        {
            dummkopfsToaster.gameObject.SetActive(false);
        }
        
        // The types that set cantDieAgain ignore all later obstacle triggers. Drown, Fall and
        // Explosion still accept triggers, but the Dead check above stops a second death.
        switch(_deathType)
        {
            case PyramidRunDeathType.Axe:
                PlayBloodPFX();
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                cantDieAgain = true;

                AudioController.Play("Temple_Death_Blade");

                if(CharacterManager.CurrentCharacterParams.id == "Bungle")
                {
                    if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out ParticleSystem bungleExplosion))
                    {
                        bungleExplosion.transform.position = player.position;
                        bungleExplosion.Play(true);
                    }
                    regularMesh.SetActive(false);
                }
                break;
            
            case PyramidRunDeathType.Sawblade:
                PlayBloodPFX();
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                cantDieAgain = true;

                AudioController.Play("Temple_Death_Blade");
                
                if(CharacterManager.CurrentCharacterParams.id == "Bungle")
                {
                    if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out ParticleSystem bungleExplosion))
                    {
                        bungleExplosion.transform.position = player.position;
                        bungleExplosion.Play(true);
                    }
                    regularMesh.SetActive(false);
                }
                break;
            
            case PyramidRunDeathType.Fall:
                timeDead = 0.0f;
                // Fall sets Dead here already. The shared code below sets it again and zeroes
                // timeDead again.
                SetPlayerState(PyramidRunPlayerState.Dead);
                animator.SetInteger("DeathType", (int)PyramidRunDeathType.Drown);
                animator.SetTrigger("Death");

                AudioController.Play("Temple_Death_Pit");
                break;
            
            case PyramidRunDeathType.Fire:
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)PyramidRunDeathType.TripDeath);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                cantDieAgain = true;

                AudioController.Play("Temple_Death_Fire");
                
                if(CharacterManager.CurrentCharacterParams.id == "Bungle")
                {
                    if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out ParticleSystem bungleExplosion))
                    {
                        bungleExplosion.transform.position = player.position;
                        bungleExplosion.Play(true);
                    }
                    regularMesh.SetActive(false);
                }
                break;
            
            case PyramidRunDeathType.Spikes:
                PlayBloodPFX();
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                cantDieAgain = true;

                AudioController.Play("Temple_Death_Spike");
                
                if(CharacterManager.CurrentCharacterParams.id == "Bungle")
                {
                    if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out ParticleSystem bungleExplosion))
                    {
                        bungleExplosion.transform.position = player.position;
                        bungleExplosion.Play(true);
                    }
                    regularMesh.SetActive(false);
                }
                break;
            
            case PyramidRunDeathType.LastSpike:
                PlayBloodPFX();
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                cantDieAgain = true;

                AudioController.Play("Temple_Death_Spike");
                
                if(CharacterManager.CurrentCharacterParams.id == "Bungle")
                {
                    if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out ParticleSystem bungleExplosion))
                    {
                        bungleExplosion.transform.position = player.position;
                        bungleExplosion.Play(true);
                    }
                    regularMesh.SetActive(false);
                }
                break;
            
            case PyramidRunDeathType.RunIntoObstacle:
                PlayBloodPFX();
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
                cantDieAgain = true;
                
                if(ragdoll)
                {
                    // Throws the ragdoll back and up, against the run. The explosion below throws
                    // it forward instead.
                    ragdoll.ActivateRagdoll((-Vector3.right + Vector3.up) * 500f);
                }

                AudioController.Play("Temple_Death_Ragdoll_Hit");
                break;
            
            case PyramidRunDeathType.Explosion:
                PlayBloodPFX();
                animator.SetTrigger("Land");
                // The explosion plays the same animation as a trip.
                animator.SetInteger("DeathType", (int)PyramidRunDeathType.TripDeath);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
                
                if(ragdoll)
                {
                    ragdoll.ActivateRagdoll((Vector3.right + Vector3.up) * 500f);
                }
                
                AudioController.Play("Temple_Death_Explo");
                
                if(CharacterManager.CurrentCharacterParams.id == "Bungle")
                {
                    if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out ParticleSystem bungleExplosion))
                    {
                        bungleExplosion.transform.position = player.position;
                        bungleExplosion.Play(true);
                    }
                    regularMesh.SetActive(false);
                }
                break;
            
            case PyramidRunDeathType.Drown:
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                hasHitGround = false;

                if(CharacterManager.CurrentCharacterParams.id == "Numpty" && playerArt.childCount > 0)
                {
                    SpawnObjectOnCreate numpty = playerArt.GetChild(0).GetComponent<SpawnObjectOnCreate>();
                    if(numpty && numpty.spawnedObject)
                    {
                        numpty.spawnedObject.SetActive(false);
                    }
                }

                AudioController.Play("Temple_Death_Water");
                break;
            
            default:
                animator.SetTrigger("Land");
                animator.SetInteger("DeathType", (int)_deathType);
                animator.SetTrigger("Death");
                StartCoroutine(ZoomIn());
                hasHitGround = false;
                break;
        }
        
        if(characterOnDeath)
        {
            characterOnDeath.onCharacterDead.Invoke();
        }

        // Called without a null check, unlike the other uses of runningPFX.
        runningPFX.Stop(true);
        
        timeDead = 0.0f;
        SetPlayerState(PyramidRunPlayerState.Dead);
    }

    /// <summary>
    /// Takes a blood effect from the pool and places it 0.05 above the ground below the body. If no
    /// ground is within 5 units, bloodPFx may still hold the pooled effect, but it is not moved or
    /// played.
    /// </summary>
    private void PlayBloodPFX()
    {
        if(ManagersMaster.PFXManager.GetPFX(splitPFXName, out bloodPFx)
           && Physics.Raycast(player.position + (Vector3.up * 0.5f),
               Vector3.up * -jumpCurvePeak * jumpHeight, out RaycastHit hitInfo, 5f, groundLayerMask))
        {
            bloodPFx.transform.position = hitInfo.point;
            bloodPFx.transform.position += Vector3.up * 0.05f;
            bloodPFx.Play(true);
        }
    }
    
    /// <summary>
    /// Applies the entry effects of the new state and then stores it. A refused jump keeps the
    /// current state but still resets timeInCurrentState.
    /// </summary>
    private void SetPlayerState(PyramidRunPlayerState _newState)
    {
        if(runningPFX)
        {
            // Dust stops when a jump starts or ends. Running restarts it below.
            if(currentState == PyramidRunPlayerState.Jumping || _newState == PyramidRunPlayerState.Jumping)
            {
                runningPFX.Stop(true);
            }
        }

        switch(_newState)
        {
            case PyramidRunPlayerState.Running:
                animator.SetTrigger("Run");
                if(runningPFX)
                {
                    runningPFX.Play(true);
                }
                break;
            
            case PyramidRunPlayerState.Stopped:
                currentSpeed = 0.0f;
                animator.SetTrigger("Idle");
                break;
            
            case PyramidRunPlayerState.Jumping:
                // A jump needs the cooldown to have passed and must not already be Jumping.
                // jumpVelocity starts at 0 because the jump's height comes from the curve.
                if(currentState != PyramidRunPlayerState.Jumping && jumpTimer >= jumpCooldown)
                {
                    jumpVelocity = 0f;
                    animator.SetTrigger("Jump");
                    AudioController.Play("Temple_Jump");

                    if(jumpPFX)
                    {
                        jumpPFX.Play(true);
                    }
                    
                    jumpTimer = 0f;
                }
                else
                {
                    _newState = currentState;
                }
                break;
            
            case PyramidRunPlayerState.Falling:
                break;
            
            // Entering Dead hides the pause button and makes the shared shadow material fully
            // transparent at once.
            case PyramidRunPlayerState.Dead:
                UIGenericPause.instance.gameObject.SetActive(false);
                shadowColor.a = 0;
                shadowRenderer.sharedMaterial.SetColor("_Color", shadowColor);
                break;
        }
        
        currentState = _newState;
        timeInCurrentState = 0.0f;
    }
    /// <summary>
    /// Moves the body through the physics interpolation path by a given offset.
    /// </summary>
    public void TranslatePlayer(Vector3 _translation)
    {
        player.MovePosition(player.position + _translation);
    }

    /// <summary>
    /// Swaps the regular mesh for the split one and pushes each split body apart with an explosion
    /// force. Their colliders stay off for two frames, the animator is disabled, and a slice sound
    /// plays.
    /// </summary>
    public void Split()
    {
        if(CharacterManager.CurrentCharacterParams.id == "Numpty" && playerArt.childCount > 0)
        {
            SpawnObjectOnCreate numpty = playerArt.GetChild(0).GetComponent<SpawnObjectOnCreate>();
            if(numpty && numpty.spawnedObject)
            {
                numpty.spawnedObject.SetActive(false);
            }
        }
        
        if(regularMesh)
        {
            regularMesh.SetActive(false);
        }
        
        if(splitMesh)
        {
            splitMesh.SetActive(true);
        }
        
        foreach(Rigidbody rb in splitBodies)
        {
            rb.isKinematic = false;
            rb.AddExplosionForce(splitForce, playerArt.position - (Vector3.right * splitForceDistance), splitForceRadius, splitUpwardsModifier);

            Collider[] cols = rb.GetComponents<Collider>();
            foreach(Collider col in cols)
            {
                col.enabled = false;
            }
        }
        
        AudioController.Play("Temple_Death_Slice");
        
        StartCoroutine(DelayedEnableColliders());
        animator.enabled = false;
    }

    /// <summary>
    /// Waits two frames, so the split halves spread before their colliders can push against each
    /// other.
    /// </summary>
    private IEnumerator DelayedEnableColliders()
    {
        yield return null;
        yield return null;
        
        foreach (Rigidbody rb in splitBodies)
        {
            Collider[] cols = rb.GetComponents<Collider>();
            foreach (Collider col in cols)
            {
                col.enabled = true;
            }
        }
    }

    /// <summary>
    /// Ends a stumble by returning to Running, which restarts the run trigger and the dust.
    /// </summary>
    public void FinishStumbling()
    {
        SetPlayerState(PyramidRunPlayerState.Running);
    }

    public void PlayCameraShake(int _index = 0)
    {
        camShake.Init(shakes[_index]);
    }

    /// <summary>
    /// Handles the ragdoll's first ground contact after death. It needs at least 0.1 seconds dead
    /// and no earlier contact, and it ignores split-mesh reports while the split mesh is inactive.
    /// The contact gets a shake, blood, an optional landing effect and a sound. The flash is
    /// skipped once the round is at EOR.
    /// </summary>
    public override void RagdollLanded(bool _isSplitMesh, Vector3 _impactPos)
    {
        if(currentState == PyramidRunPlayerState.Dead)
        {
            if(timeDead > 0.1f 
               && !hasHitGround)
            {
                if(_isSplitMesh && !splitMesh.activeInHierarchy)
                {
                    return;
                }
                
                hasHitGround = true;
                animator.SetTrigger("HitGround"); 
                camShake.Init(shakes[0]);
                
                if(state != MiniGameStates.EOR)
                {
                    ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);    
                }
                
                PlayBloodPFX();
                if (!string.IsNullOrEmpty(landAfterFlyingDeathPFXName)
                    && ManagersMaster.PFXManager.GetPFX(landAfterFlyingDeathPFXName, out ParticleSystem _deathPFX))
                {
                    _deathPFX.transform.position = _impactPos;
                    _deathPFX.Play(true);
                }

                AudioController.Play("Temple_Death_Ragdoll_Hit");
            }
        }
    }
}
