using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpaceDriftMiniGame : MiniGame 
{
	//--------------------EXPOSED FIELDS-----------------//
	
	//Player Specific
	[Space(5f), Header("Space Drift Settings"), Header("Player Specific")]
	[SerializeField] private string characterToUse = string.Empty;								//Specific character to spawn and use for debug Purpose. If empty the current character is used.
	[SerializeField] private Rigidbody playerRigibody;											//Reference to the player's Rigibody.	
	[SerializeField] private SpaceDriftHelmet helmet;											//Reference to the player's helmet.
	[SerializeField] private Transform helmetDirectionalArrow;									//Arrow pointing from the player towards the helmet.
	[SerializeField] private CapsuleCollider capsuleCollider;									//The player's collider.
	[SerializeField] private GameObject playerTrail;											//The trail following the player.
	[SerializeField] private Vector3 abductingMinimumScale = UnityUtil.V3Zero;					//Minimum scale to scale down the player to while the player is being abducted.		
	[SerializeField] private float abductingSpeed = 3f; 										//The lerp speed of the player towards the UFO while being abducted.
	[SerializeField] private float blackHoleAbsorbtionSpeed = 2f; 								//The lerp speed of the player towards the BlackHole while being absorbed.
	[SerializeField] private float invincibilityTime = 0.5f; 									//The amount of time after placing the helmet back on the player should be invincible from collisions.
	[SerializeField] private float helmetCooldownAfterLaunch = 0.5f; 							//The amount of cooldown time after launching that the player can place the helmet back on.
	[SerializeField] private float stunnedTime = 1f;											//The amount of time the player should be stunned when colliding against a TV.
	[SerializeField] private float initialForceToApply = 10f;									//The initial force applied to the player at the beginning of the mini game (But skips over the controllable state)
	[SerializeField] private float maxForceToApply = 10f;										//The maxMagnitude when applying force to the player.
	[SerializeField] private float maxPlayerVelocity = 2f;										//The maximum velocity the player can achieve.
	[SerializeField] private float mass = 1f;													//The mass to set on the Player's rigibody. Only used if the CSV doesn't override it.
	[SerializeField] private float drag = 0.5f;													//The drag to set on the Player's rigibody. Only used if the CSV doesn't override it.
	[SerializeField] private float helmetRemovedAllowance = 3f;									//The amount of time a player is allowed to be helmetless before dying.
	[SerializeField] private float helmetForce = 3f;											//The force applied to the helmet when hit.

	[Tooltip("How high up the screen the player can travel before the camera keeps up. 0.75 = 75% of the screen")]
	[SerializeField, Range(0, 1f)] private float topScreenBoundsPercentage = 0.75f;				//How high up the screen the player can travel before the camera keeps up.
	
	[SerializeField] private float cameraDeathBottomBuffer = -0.1f;								//The buffer until the player is dead below the bottom of the screen.
	
	//Debug Balancing
	[Space(5f), Header("Debug Balancing")]
	[SerializeField] private bool godMode;														//Disables the helmet timer, bottom of screen death and UFO abduction.
	[SerializeField] private bool overrideCSVValues;											//Uses the serialized values instead of the CSV ones.
	
	//Camera Specific
	[Space(5f), Header("Camera Specific")]
	[SerializeField] private CameraTypes cameraToUse;											//The camera to move when traveling upwards
	[SerializeField] private Transform cameraTransformToMove;									//Transform to move with the input.
	[SerializeField] private Transform initialCameraPos;										//Initial Position of the cameraMover
	[SerializeField] private Transform stunPFXPos;												//The positon where the stun PFX should be spawned.
	[SerializeField] private DirectionalCameraShake directionalCameraShake;						//The directional camera shake instance.
	[SerializeField] private CameraDifficultyIncrease[] cameraDifficulty;						//Which scores correspond to increased camera speeds.
	
	//Arrow Logic
	[Space(5f), Header("Arrow Logic")]
	[SerializeField]private GameObject arrowHead;												//The arrowHead gameObject
	[SerializeField] private GameObject arrowTail;												//The arrowTail gameObject
	[SerializeField] private LineRenderer lineRenderer;											//Reference to the line renderer consisting the 'tail' of the arrow.
	[SerializeField] private float maxOffsetFromPlayer;											//The maximum offset the player can 'pull' back the rope to.
	
	//Art/PFX/SFX
	public Transform artContainer;																//Transform to parent all the art to.
	[SerializeField] private Transform initialPlayerPos;										//the initial player position transform
	[SerializeField] private Transform collisionPFXContainer;									//Container to cache the position of the collision against an obstacle, A PFX is generated here.
	[SerializeField] private AdditiveScreenShake.ShakeInfo onHitShake;							//The ScreenShake info container when the player gets hit against a gameObject when the helmet is on.
	[SerializeField] private AdditiveScreenShake.ShakeInfo helmetOffMinShake;					//The minimum shake the player should have when the helmet is off.
	[SerializeField] private AdditiveScreenShake.ShakeInfo helmetOffMaxShake;					//The maximum shake the player should have when the helmet is off.
	[SerializeField] private AdditiveScreenShake.ShakeInfo headPopShake;						//The shakeInfo used when the head pops off
	private ParticleSystem stunnedPFX;															//The PFX played while the player is stunned.

	//Rope
	[Space(5f), Header("Rope")]
	[SerializeField] private SpaceDriftRope spaceDriftRope;										//The instance of the SpaceDriftRope
	
	//State Frame
	public enum CharacterState {Launching, Controllable, Abducting, NotControllable, BlackHoleAbsorbtion, Stunned}			//The different states the character can fall under
	private enum TouchState {WaitingForInput, Dragging, Released}															//The different states the input can be handled in
	private enum CameraState {Start, Scrolling}																				//The different states the camera can move in.
	private CharacterState currentCharacterState;																			//The character's current state.
	private TouchState currentTouchState;																					//the player's current touch state
	private CameraState currentCameraState;																					//The Current State of the cameraMover
	
	//Cached Objects
	private HUDManager hudManager;																							//The HUDManager through the LoadingScreen
	private UFOObstacle ufoObstacle;																						//When the player's on a UFO, this is the UFO instance it caches
	private BlackHoleObstacle blackHoleObstacle;																			//When the player's on a BlackHole, this is the BlackHole instance it caches
	private VortexObstacle vortexObstacle;																					//When the player's on a Vortex, this is the Vortex instance it caches
	private CharacterParams_SpaceDrift spaceDriftCharacterParams;															//The Scriptable Object for the character's stats for the space drift mini game
	private GameObject characterArtGameObject;																				//The instantiate player SpaceArt
	private SpaceDriftCharacterArt spaceDriftCharacterArt;																	//The script attached to the characterArtGameObject.
	private OnCharacterDeath characterOnDeath;																				//The Actions triggered with scripted events for Character Death and Character Respawn.
	private Camera cam;																										//The currently used Camera
	private Animator animator;																								//The animator for the character

	//Invincibility
	private bool isInvincible;																								//Whether the player's invincible from collisions

	//Drag
	[HideInInspector] public Transform cachedPlayerTransform;																//a Cached Reference to the player's transform
	private const float dragMagnitudeMultiplier = 8f;																		//A multiplier on top of the drag magnitude to decrease the sensivity of the drag
	private float dragMagnitude;																							//The current magnitude of the drag
	private Transform cachedArrowHeadTransform;																				//A Cached Reference to the Arrow Head's transform
	private Transform cachedArrowTailTransform;																				//A Cached Reference to the Arrow Tail's transform

	//MISC
	private Dictionary<int, float> cameraDifficultyMap = new Dictionary<int, float>();										//A mapping for the cameraScrollSpeed per score.
	private float cameraScrollSpeedTracker;																					//The tracker for the camera's UpSpeed Per second.
	private float screenHeight;																								//the screen height for the device being ran
	private float helmetRemovedTimeTracker;																					//Amount of time player has to wait while helmetless.
	private float playerHelmetRadiusSqr;																					//The sum of the player and the helmet's radius added together, then squared for performance reasons (since sqrtMagnitude has such an overhead)
	private float abductingTracker;																							//How long the player has been abducted for
	private float blackHoleAbsorbtionTracker;																				//How long the player has been absorbed for		
	private float stunnedTracker;																							//How long the player's been stunned for
	private float invincibilityTimeTracker;																					//How long the player's been invincible for.														
	private float helmetToPlayerSeperation;																					//The distance between the player and the helmet when considering the helmet rejoining the player
	private float helmetCooldownAfterLaunchTracker;																			//How long the player's been ona COOLDOWN after launching and HOPEFULLY not have his helmet back on
	private AdditiveScreenShake.ShakeInfo currentShakeAmt;																	//The different shake settings. They will be interpolated through.
	private AdditiveScreenShake additiveScreenShake;																		//Handles the different shake settings based on the helmet's timeleft and collisions.
	private Vector3 directionToApplyForce = UnityUtil.V3Zero;																//The direction the player will be travelling based on the player's touch input.
	private Vector3 screenTopBound = UnityUtil.V3Zero;																		//The Viewport bound of the top of the screen. Used to move the camera up when the player is past this bound.
	private Vector3 startAbductionPosition = UnityUtil.V3Zero;																//The initial position the player is located at for the abduction
	private Vector3 endAbductionPosition = UnityUtil.V3Zero;																//The final position the player is located at for the abduction

	private Vector3 startBlackHoleAbsorbtionPos = UnityUtil.V3Zero;															//the initial position the player is located at for the black hole absorbsion.
	private Vector3 endBlackHoleAbsorbtionPos = UnityUtil.V3Zero;															//the final position the player is located at for the black hole absorbsion.
	private Vector3 startingPlayerScale = UnityUtil.V3One;																	//The player's scale before being abducted or absorbed.
	
	public SpaceDriftMiniGame() 
	{
		
	}

	private Vector3 TouchPos { get { return cam.ScreenToViewportPoint(InputUtil.MousePosition()); } }
	private Vector3 startTouch = UnityUtil.V3Zero;																			//The position that the touch began at
	private Vector3 touchDelta = UnityUtil.V3Zero;																			//The distance it has delta it is currently travelling
	private Vector3 playerVelocity = UnityUtil.V3Zero;																		//The velocity the player should have when placing their helmet back on
	private float ScreenTopYBound { get { return cam.ViewportToWorldPoint(screenTopBound).y; } }
	/// <summary>
	/// Subtracts 90 degrees so that a rotation of 0 points along +y. A straight-up direction (0, 1)
	/// gives 90 - 90 = 0.
	/// </summary>
	private float ArrowZRotation { get { return Mathf.Atan2(directionToApplyForce.y, directionToApplyForce.x) * Mathf.Rad2Deg - 90f; } }

	//Rotations
	private Quaternion leftRotation = UnityUtil.QIdentity;																	//Reference to the left rotation of the instance
	private Quaternion forwardRotation = UnityUtil.QIdentity;																//Reference to the forward rotation of the instance
	private Quaternion rightRotation = UnityUtil.QIdentity;																	//Reference to the right rotation of the instance
	private Vector3 leftRotationEuler = new Vector3(0f, -120f, 5f);															//How rotated the character should be when traveling left upwards
	private Vector3 forwardRotationEuler = new Vector3(0f, 180f, 0f);														//How rotated the character should be when traveling straight up
	private Vector3 rightRotationEuler = new Vector3(0f, 120f, -5f);														//How rotated the character should be when traveling right upwards


	public static int HelmetsRescued 																						//How many times the player's hit back their helmet after it is removed.
	{
		get;
		private set;
	}
	
	#region Init/Set Methods
	
	//Sets the Chracter's State. Used Internally and externally
	private void SetCharacterState(CharacterState _characterState)
	{
		currentCharacterState = _characterState;
	}
	
	//Gets the Character's current State.
	public CharacterState GetCurrentCharacterState()
	{
		return currentCharacterState;
	}
	
	//Sets the Cameras state. Used Internally
	private void SetCameraState(CameraState _cameraState)
	{
		currentCameraState = _cameraState;
	}

	//Sets the player's touch state. Used Internally
	private void SetTouchState(TouchState _touchState)
	{
		currentTouchState = _touchState;
	}

	//Sets the arrow's rotation given a rotation param
	private void SetArrowRot(Quaternion _rot)
	{
		cachedArrowHeadTransform.rotation = cachedArrowTailTransform.rotation = _rot;
	}
	
	private void SetCameraScrollSpeed(float _newSpeed)
	{
		cameraScrollSpeedTracker = _newSpeed;
	}
	
	//Initializes minigame
	public override void Init()
	{
		ReadCSV();
		PopulateCameraDifficultyMap();
		hudManager = ManagersMaster.UIMaster.HUDManager;
		cam = ManagersMaster.GetCamera(cameraToUse);
		cachedPlayerTransform = playerRigibody.transform;
		cachedArrowHeadTransform = arrowHead.transform;
		cachedArrowTailTransform = arrowTail.transform;
		leftRotation = Quaternion.Euler(leftRotationEuler);
		forwardRotation = Quaternion.Euler(forwardRotationEuler);
		rightRotation = Quaternion.Euler(rightRotationEuler);
		
		screenHeight = Screen.height;
		screenTopBound = new Vector3(0f, topScreenBoundsPercentage, 0f);
		lineRenderer.SetPosition(0, cachedArrowTailTransform.position);
		lineRenderer.SetPosition(1, cachedArrowHeadTransform.position);
		
		SpawnCharacterArtIfNecessary();

		var helmetRadius = helmet.Radius;
		// Both radii added together and squared once, for the catch test in UpdateHelmet. Radii
		// 0.5 and 0.3 give 0.64.
		playerHelmetRadiusSqr = (capsuleCollider.radius + helmetRadius) * (capsuleCollider.radius + helmetRadius);	//Caches the square of the radius to get the distance without a square root for performance

		if(stunnedPFX == null)
		{
			// The stun PFX is fetched once and parented to stunPFXPos, then reused on later Init
			// calls.
			ManagersMaster.PFXManager.GetPFX("SpaceDrift_Stuned_PFX", out stunnedPFX);
			stunnedPFX.transform.SetParent(stunPFXPos, false);
		}
		
		// A clone, so interpolating the shake never changes the serialized helmetOffMinShake.
		currentShakeAmt = helmetOffMinShake.Clone();
		additiveScreenShake = GetComponent<AdditiveScreenShake>();
	}

	private Dictionary<string, CharacterParams_SpaceDrift> spaceDriftParamsMap = new Dictionary<string, CharacterParams_SpaceDrift> ();			//Per character sizes
	void ReadCSV()
	{
		spaceDriftParamsMap.Clear();
		TextAsset csvData = Resources.Load<TextAsset>("Design/CSV/Characters/CharacterParams_SpaceDrift");
		if(csvData == null)
		{
			Debug.LogError("No CSV found at path Design/CSV/Characters/CharacterParams_SpaceDrift");
			return;
		}
		
		string[] csvLines = csvData.text.Split('\n');
		//Skip the first line as it holds the field names
		for(int i = 1; i < csvLines.Length; i++)
		{
			// Blank lines, such as a trailing newline at the end of the file, are skipped. TrimEnd
			// removes the '\r' left by CRLF line endings.
			if(string.IsNullOrEmpty(csvLines[i].TrimEnd('\r'))) continue;
			string[] values = csvLines[i].TrimEnd('\r').Split(',');
			CharacterParams_SpaceDrift spaceDriftParams = new CharacterParams_SpaceDrift(values);
			// When an id appears twice, the first row is kept and later ones are logged and
			// dropped.
			if(spaceDriftParamsMap.ContainsKey(spaceDriftParams.id))
			{
				Debug.LogError("Multiple entries with same id found in CharactersParams_SpaceDrift.csv. Duplicate id is " + spaceDriftParams.id);
				continue;
			}
			spaceDriftParamsMap.Add(spaceDriftParams.id, spaceDriftParams);
		}
		
	}
	
	//Spawns, Initializes, and caches default and gameplay values associated with the player's character
	void SpawnCharacterArtIfNecessary()
	{
		// Clearing the container first lets Init and StartGame both call this without stacking two
		// copies of the character.
		artContainer.ClearChildObjects();
		string characterArtPath = string.Empty;
		
		if(string.IsNullOrEmpty(characterToUse))
		{
			characterArtPath = "Characters/Prefabs/" + CharacterManager.CurrentCharacterID + "/" + CharacterManager.CurrentCharacterParams.prefab + "_Space";
		}
		else
		{
			characterArtPath = "Characters/Prefabs/" + characterToUse + "/" + CharacterManager.GetCharacterParams(characterToUse).prefab + "_Space";
		}
		
		characterArtGameObject = Instantiate(GameObjectManager.GetPrefab(characterArtPath), artContainer, false);
		InitializeCharacterValues();

		characterFlash = characterArtGameObject.GetComponent<CharacterFlash>();
		characterOnDeath = characterArtGameObject.GetComponent<OnCharacterDeath>();
		currentCharacterStats = CharacterManager.CurrentCharacterStats;

		CharacterLocators locators = characterArtGameObject.GetComponent<CharacterLocators>();
		if(locators)
		{
			locators.Init();
			locators.EnableCosmetic(currentCharacterStats.currentCostumeID);
		}
		
		spaceDriftCharacterArt.SetArtStatus(true);
	}
	
	string cachedCharacterID = string.Empty;
	void InitializeCharacterValues()
	{	
		cachedCharacterID = string.IsNullOrEmpty(characterToUse) ? CharacterManager.CurrentCharacterID : characterToUse;
		spaceDriftCharacterParams = GetSpaceDriftParams(cachedCharacterID);
		startingPlayerScale = cachedPlayerTransform.localScale;
		spaceDriftCharacterArt = characterArtGameObject.GetComponent<SpaceDriftCharacterArt>();
		if(spaceDriftCharacterArt == null)
		{
			Debug.LogError("No SpaceDriftCharacterArt component attached to " + cachedCharacterID + "'s Space prefab");
		}
		
		animator = spaceDriftCharacterArt.animator;
		
		helmet.Init(spaceDriftCharacterArt.helmetLocator, cachedCharacterID == "Bungle");
		// CSV values win unless overrideCSVValues is set. spaceDriftCharacterParams is null when
		// the character id has no row in the CSV.
		if(!overrideCSVValues)
		{
			playerRigibody.mass = spaceDriftCharacterParams.mass;
			playerRigibody.drag = spaceDriftCharacterParams.drag;
			initialForceToApply = spaceDriftCharacterParams.initialForceToApply;
			maxForceToApply = spaceDriftCharacterParams.maxForceToApply;
			maxPlayerVelocity = spaceDriftCharacterParams.maxVelocity;
			// Only mass and drag are taken from the serialized fields when overriding. The force,
			// velocity and allowance fields keep their Inspector values.
			initialForceToApply = spaceDriftCharacterParams.initialForceToApply;
			helmetRemovedAllowance = spaceDriftCharacterParams.helmetRemovedAllowance;
		}
		else
		{
			playerRigibody.mass = mass;
			playerRigibody.drag = drag;
		}
		
		// float.MaxValue means the helmet timer never runs out. float.MinValue means no viewport y
		// can fall below the death line.
		if(godMode)
		{
			helmetRemovedAllowance = float.MaxValue;
			cameraDeathBottomBuffer = float.MinValue;
		}
	}
	
	public override void HandleGameplayPerks()
	{
		base.HandleGameplayPerks();
		ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.Speed, ref maxForceToApply);
	}
	
	private void PopulateCameraDifficultyMap()
	{
		cameraDifficultyMap.Clear();
		for(int i = 0; i < cameraDifficulty.Length; i++)
		{
			// When a score appears twice, the first entry is kept.
			if(!cameraDifficultyMap.ContainsKey(cameraDifficulty[i].score))
			{
				cameraDifficultyMap.Add(cameraDifficulty[i].score, cameraDifficulty[i].cameraScrollSpeed);
			}
			else
			{
				Debug.LogError("Duplicate Score found in cameraDifficulty on SpaceDriftManager. Duplicated Score is " + cameraDifficulty[i].score);
			}
		}
	}
	
	protected override void InitGame()
	{
		base.InitGame();
		Reset();
		ManagersMaster.UIMaster.UIVignette.gameObject.SetActive(true);
	}
	
	protected override void StartGame()
	{
		base.StartGame();
		SpawnCharacterArtIfNecessary();

		AudioController.UnpauseCategory("Music");
		AudioController.Stop("Music_Temple");
		AudioController.Stop("Music_Space");
		AudioController.Stop("Music_Aero");

		if(!AudioController.IsPlaying("Music_Space"))
		{
			AudioController.Play("Music_Space");
		}
	}

	CharacterParams_SpaceDrift GetSpaceDriftParams(string _id)
	{
		if(!spaceDriftParamsMap.ContainsKey(_id))
		{
			Debug.LogError("No SpaceDrift Character Params found for id " + _id);
			return null;
		}
		
		return spaceDriftParamsMap[_id];
	}

	private void Reset()
	{
		// Runs before the states are reset, so a map entry at the current score (0 after a new
		// run) sets the starting scroll speed.
		UpdateCameraDifficultyIfNecessary(currentScore);
		SetCameraState(CameraState.Start);
		SetTouchState(TouchState.WaitingForInput);
		SetCharacterState(CharacterState.Launching);
		
		ResetPlayer();
		ResetTouch();
		ResetArrow();
		ResetHelmet();
		ResetCamera();
		
		spaceDriftCharacterArt.Reset();
		
		HelmetsRescued = 0; 
	}
	
	private void ResetPlayer()
	{
		cachedPlayerTransform.localScale = startingPlayerScale;
		artContainer.gameObject.SetActive(true);
		spaceDriftRope.ResetPositions();
		spaceDriftRope.ToggleLineRenderer(true);
		playerTrail.SetActive(true);
		playerRigibody.isKinematic = false;
		playerRigibody.velocity = UnityUtil.V3Zero;
		playerRigibody.position = initialPlayerPos.position;
		cachedPlayerTransform.rotation = UnityUtil.QIdentity;
		artContainer.localRotation = forwardRotation;

		if(characterOnDeath)
		{
			characterOnDeath.onCharacterRespawned.Invoke();
		}
	}

	public override void ResetGameplayPerks()
	{
		base.ResetGameplayPerks();
		ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.Speed, ref maxForceToApply);
	}

	private void ResetCamera()
	{
		cameraTransformToMove.position = initialCameraPos.position;
		SetCameraState(CameraState.Start);
	}
	
	private void ResetTouch()
	{
		startTouch = UnityUtil.V3Zero;
		directionToApplyForce = UnityUtil.V3Zero;
		dragMagnitude = 0f;
	}
	
	private void ResetHelmet()
	{
		// The tracker is refilled here. isInvincible itself is raised only by a catch, so a reset
		// alone does not make the player invincible.
		invincibilityTimeTracker = invincibilityTime;
		spaceDriftCharacterArt.ToggleHierarchies(SpaceDriftCharacterArt.Hierarchies.Helmet | SpaceDriftCharacterArt.Hierarchies.Head);
		helmet.Reset();
		helmetRemovedTimeTracker = helmetRemovedAllowance;
		playerRigibody.angularVelocity = UnityUtil.V3Zero;
		cachedPlayerTransform.rotation = UnityUtil.QIdentity;
		hudManager.SetFillBar(0f);
		animator.SetFloat("Death", 0f);
		hudManager.ToggleTimer(false);
		helmetDirectionalArrow.gameObject.SetActive(false);
		ManagersMaster.UIMaster.UIVignette.SetVignetteIntensity(0f);
		additiveScreenShake.StopShake("HelmetOff");
	}
	
	private void ResetArrow()
	{
		SetArrowPos(UnityUtil.V3Zero);
		SetArrowRot(UnityUtil.QIdentity);
	}
	#endregion
	
	#region Death/Abduction Calls
	/// <summary>
	/// UFODeath does not switch to the end-of-round screen itself. It hands the sequence to the UFO
	/// by setting it to BlastingOff.
	/// </summary>
	private void UFODeath()
	{
		Defeated();
		spaceDriftRope.ToggleLineRenderer(false);
		ufoObstacle.SetUpdateState(UFOObstacle.UpdateState.BlastingOff);
	}
	
	private void ImmediateDeath()
	{
		Defeated();
		SwitchToEOR();
		AudioController.Stop("Space_Helmet_Pressure");
		AudioController.PauseCategory("Music", 1f);
	}

	private void DeathScreenEffects()
	{
		ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
		additiveScreenShake.Init(headPopShake, false);
	}

	private void SwitchToEOR()
	{
		ManagersMaster.MinigameManager.CurrentMiniGame.SetState(MiniGameStates.EOR);
		AudioController.Stop("Space_Helmet_Pressure");
	}
	
	private void Defeated()
	{
		playerTrail.SetActive(false);
		SetCharacterState(CharacterState.NotControllable);
		ToggleArrow(false);
		additiveScreenShake.StopShake(helmetOffMaxShake.uniqueID);
		hudManager.ToggleTimer(false);
		if(characterOnDeath)
		{
			characterOnDeath.onCharacterDead.Invoke();
		}
		
		AudioController.Stop("Space_Helmet_Pressure");
	}
	
	private void HeadExplosion()
	{
		Debug.Log("[Death] -> Character Head Explosion");
		AudioController.Play("Space_Death_Helmet");
		AudioController.Stop("Space_Helmet_Pressure");
		// Kinematic freezes the body in place where the head exploded.
		playerRigibody.isKinematic = true;
		Defeated();
		// The slow 0.5 scroll during death keeps the camera drifting gently instead of stopping.
		SetCameraScrollSpeed(0.5f);
		spaceDriftCharacterArt.ExplodeHead(collisionPFXContainer);
		ManagersMaster.UIMaster.UIVignette.SetVignetteIntensity(0f);
		additiveScreenShake.StopShake("HelmetOff");
		DeathScreenEffects();

		if(CharacterManager.CurrentCharacterParams.id == "Numpty")
		{
			if(artContainer.childCount > 0)
			{
				SpawnObjectOnCreate spawnObj = artContainer.GetChild(0).GetComponent<SpawnObjectOnCreate>();
				if(spawnObj && spawnObj.spawnedObject)
				{
					spawnObj.spawnedObject.SetActive(false);
				}
			}
		}
		else if(CharacterManager.CurrentCharacterParams.id == "Bungle")
		{
			ParticleSystem explodePFX;
			if(ManagersMaster.PFXManager.GetPFX("Bungle_Explode_PFX", out explodePFX))
			{
				explodePFX.transform.position = playerRigibody.position;
				explodePFX.Play(true);
			}

			spaceDriftCharacterArt.SetArtStatus(false);
		}
	}
	#endregion
	
	#region FixedUpdate
	private void CheckForBelowScreenDeath()
	{
		Vector3 playerPos = cachedPlayerTransform.position;
		playerPos = cam.WorldToViewportPoint(playerPos);
		// Compared in viewport space, where 0 is the bottom edge. A buffer of -0.1 lets the player
		// drop 10% of a screen below it before dying.
		if(playerPos.y <= cameraDeathBottomBuffer)
		{
			Debug.Log("[Death] -> Character Caught Below Screen");
			ImmediateDeath();
			AudioController.Play("Space_Death_Helmet");
		}
	}

	public override void FixedUpdateGamePlay()
	{
		base.FixedUpdateGamePlay();
		// The cap is applied on every physics step, even outside InPlay, so no force can push the
		// player past maxPlayerVelocity.
		playerRigibody.velocity = Vector3.ClampMagnitude(playerRigibody.velocity, maxPlayerVelocity);
		if(state == MiniGameStates.InPlay)
		{
			switch(currentCharacterState)
			{
				case CharacterState.Launching:
					// VelocityChange ignores mass. The state switches to Controllable right after,
					// so this kick happens once per Reset.
					playerRigibody.AddForce(UnityUtil.V3Up * initialForceToApply, ForceMode.VelocityChange);
					SetCharacterState(CharacterState.Controllable);
					break;
				case CharacterState.Controllable:
				
					if(currentTouchState == TouchState.Released)
					{
						// Clearing the velocity first makes the fling replace the old momentum
						// instead of adding to it.
						playerRigibody.velocity = UnityUtil.V3Zero;
						// ForceMode.Force is applied during a single physics step, so the real
						// change in speed is this force times fixedDeltaTime divided by the mass.
						// Mass and maxForceToApply therefore tune the fling together.
						playerRigibody.AddForce(directionToApplyForce * (dragMagnitude * maxForceToApply), ForceMode.Force);
						UpdateCharacterRotationIfNecessary(directionToApplyForce);
						ResetTouch();
						SetTouchState(TouchState.WaitingForInput);
					}
					
					if(helmet.CurrentState == SpaceDriftHelmet.HelmetState.WaitingForForce)
					{
						spaceDriftCharacterArt.ToggleHierarchies(SpaceDriftCharacterArt.Hierarchies.Head);
						helmetDirectionalArrow.gameObject.SetActive(true);
						helmet.gameObject.SetActive(true);
						ManagersMaster.UIMaster.ScreenFlash.StartFlash(Color.white, 0.2f);
						additiveScreenShake.Init(onHitShake, false);
						spaceDriftCharacterArt.PlayHelmetPFX();
						helmet.Rigidbody.isKinematic = false;
						// The helmet is thrown along the player's movement, mirrored in x. When
						// the player moves left, the helmet goes right.
						playerVelocity = playerRigibody.velocity.normalized;
						playerVelocity.x = -playerVelocity.x;
						
						//Explosion will make it yeet upwards.
						if(playerVelocity.y < 0f)
						{
							playerVelocity = -playerVelocity;
						}
						helmet.Rigidbody.AddForce(playerVelocity * helmetForce, ForceMode.VelocityChange);
						helmet.Rigidbody.AddTorque(playerVelocity * helmetForce, ForceMode.VelocityChange);
						
						// The cooldown begins at launch, so the helmet can't be caught back
						// straight away while it is still next to the player.
						helmetCooldownAfterLaunchTracker = helmetCooldownAfterLaunch;
						// The state is set to Floating and then at once to WaitingForBuffer, so it
						// ends in WaitingForBuffer. It moves back to Floating only when the next
						// fling is released (see HandlePlayerInput), and only Floating checks for
						// a catch.
						helmet.SetState(SpaceDriftHelmet.HelmetState.Floating);
						hudManager.SetFillBar(0f);
						hudManager.ToggleTimer(true);
						helmet.SetState(SpaceDriftHelmet.HelmetState.WaitingForBuffer);
						AudioController.Play("Space_Helmet_Hit");
						AudioController.Play("Space_Helmet_Pressure");
						AudioController.PauseCategory("Music", 0.2f);

						ManagersMaster.FTUEManager.ShowScreenIfNecessary("chapter_lost_helmet_Catching");
					}
				
					break;
				case CharacterState.Stunned:
					stunnedTracker += Time.fixedDeltaTime;
					if(stunnedTracker >= stunnedTime)
					{
						SetCharacterState(CharacterState.Controllable);
						if(stunnedPFX)
						{
							stunnedPFX.Stop(true);
							stunnedPFX.Clear(true);
						}
					}
					break;
			}
			
			UpdateCamera();
		}
	}
	#endregion
	
	#region Update
	public override void UpdateGamePlay()
	{
		base.UpdateGamePlay();
		UpdateScore();
		if(state == MiniGameStates.InPlay)
		{
			CheckForBelowScreenDeath();
			if(isInvincible)
			{
				UpdateInvincibility();
			}
			
			switch(currentCharacterState)
			{
				case CharacterState.Controllable:
					HandlePlayerInput();
					UpdateHelmet();
					break;
				case CharacterState.Abducting:
					UpdateUFOAbduction();
					break;
				case CharacterState.BlackHoleAbsorbtion:
					UpdateBlackHoleAbsorbtion();
					break;
			}
		}

		if(safeImpactPFX)
		{
			safeImpactPFX.transform.position = artContainer.transform.position;
		}
	}
	
	private void HandlePlayerInput()
	{
		// Touches are ignored until both the time buffer and the frame-skip buffer have passed.
		// This stops the tap that started the game from counting as a drag.
		if(inputBufferTimer < inputBufferTime || inputBufferFrameCount < inputBufferFrameSkips)
		{
			return;
		}
		
		switch(currentTouchState)
		{
			case TouchState.WaitingForInput:
				if(InputUtil.MousePressed() && InputUtil.IsWorldHovered())
				{
						ToggleArrow(true);
						startTouch = TouchPos;
						SetTouchState(TouchState.Dragging);
						animator.SetTrigger("Charge");
						AudioController.Play("Space_Tap");
				}
				break;
			case TouchState.Dragging:
				if(InputUtil.MouseDrag())
				{
						touchDelta = (TouchPos - startTouch);
						// touchDelta is in viewport units (0 to 1 across the screen). With the
						// multiplier of 8, a drag of 0.125 of the screen already gives full
						// strength, and Clamp01 keeps longer drags at 1.
						dragMagnitude = Mathf.Clamp01(touchDelta.magnitude * dragMagnitudeMultiplier);
						// Slingshot rule: the player flies opposite to the drag, so pulling down
						// launches upward.
						directionToApplyForce = -touchDelta.normalized;
						// The arrow sits at most maxOffsetFromPlayer from the player, scaled by
						// the same 0 to 1 strength used for the force.
						SetArrowPos(directionToApplyForce * (maxOffsetFromPlayer * dragMagnitude));
						SetArrowRot(Quaternion.Euler(new Vector3(0f, 0f, ArrowZRotation)));
				}
				else if(InputUtil.MouseReleased())
				{
						ToggleArrow(false);
						ResetArrow();
						AudioController.Play("Space_Release");
						SetTouchState(TouchState.Released);
						animator.SetTrigger("Fling");
						// Releasing a fling is what makes a knocked-off helmet catchable. Until
						// then it stays in WaitingForBuffer.
						if(helmet.CurrentState == SpaceDriftHelmet.HelmetState.WaitingForBuffer)
						{
							helmet.SetState(SpaceDriftHelmet.HelmetState.Floating);
						}
				}
				break;
		}
	}
	
	private void UpdateHelmet()
	{
		Vector3 helmetDir = helmet.CachedTransform.position - cachedPlayerTransform.position;
		helmetDir.z = 0f;
		helmetDir.Normalize();
		// Same angle rule as ArrowZRotation, with z flattened so the arrow turns only in the
		// screen plane.
		helmetDirectionalArrow.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(helmetDir.y, helmetDir.x) * Mathf.Rad2Deg - 90f);
		switch(helmet.CurrentState)
		{
			case SpaceDriftHelmet.HelmetState.Floating:
				// The catch is tested only while the head has not exploded (the timer returns
				// true) and the launch cooldown has ended (the cooldown returns false).
				if(UpdateHelmerTimer())
				{
					if(!UpdateHelmetCooldown())
					{
						helmetToPlayerSeperation = (cachedPlayerTransform.position - helmet.CachedTransform.position).sqrMagnitude;
						// Squared distances are compared to avoid a square root. With radii 0.5
						// and 0.3, the threshold is 0.64, so a catch happens within 0.8 units.
						if(helmetToPlayerSeperation <= playerHelmetRadiusSqr)
						{
							animator.SetTrigger("HelmetOn");
							spaceDriftCharacterArt.PlayHelmetPFX();
							// The flag is raised before ResetHelmet, and ResetHelmet refills
							// invincibilityTimeTracker. Together they give invincibilityTime
							// seconds in which collisions can't knock the helmet off again.
							isInvincible = true;
							HelmetsRescued++;
							AchievementManager.RegisterRequirementAchievement(AchievementRequirement.HelmetRescues, HelmetsRescued);
							ResetHelmet();
							AudioController.Play("Space_Helmet_On");
							AudioController.Stop("Space_Helmet_Pressure");
							AudioController.UnpauseCategory("Music");
						}
					}
				}
				break;
			case SpaceDriftHelmet.HelmetState.WaitingForBuffer:
				// The helmet timer keeps running in WaitingForBuffer, so waiting to fling does not
				// pause the countdown to death.
				UpdateHelmerTimer();
				UpdateHelmetCooldown();
				break;
		}
	}
	
	/// <summary>
	/// Returns true while the cooldown is still running and false once it has ended. It counts down
	/// only while the value is above zero.
	/// </summary>
	private bool UpdateHelmetCooldown()
	{
		if(helmetCooldownAfterLaunchTracker <= 0f)
		{
			return false;
		}
		helmetCooldownAfterLaunchTracker -= Time.deltaTime;
		return true;
	}

	private void UpdateUFOAbduction()
	{
		abductingTracker -= Time.deltaTime;
		if(abductingTracker <= 0f)
		{
			Debug.Log("[Death] -> Character Abducted");
			artContainer.gameObject.SetActive(false);
			DeathScreenEffects();
			UFODeath();
		}
		else
		{
			// abductingSpeed works as the abduction length in seconds: abductingTracker counts
			// down from it to 0, so lerpAmt climbs from 0 to 1. With abductingSpeed 3 and 1.5
			// left, lerpAmt is 0.5, so the player is halfway to the UFO and halfway to
			// abductingMinimumScale.
			float lerpAmt = (abductingSpeed - abductingTracker) / abductingSpeed;
			cachedPlayerTransform.localScale = Vector3.Lerp(startingPlayerScale, abductingMinimumScale, lerpAmt);
			cachedPlayerTransform.position = Vector3.Lerp(startAbductionPosition, endAbductionPosition, lerpAmt);
		}
	}
	
	private void UpdateBlackHoleAbsorbtion()
	{
		blackHoleAbsorbtionTracker -= Time.deltaTime;
		if(blackHoleAbsorbtionTracker <= 0f)
		{
			Debug.Log("[DEATH] -> Character Absorbed by BlackHole");
			artContainer.gameObject.SetActive(false);
			ImmediateDeath();
			DeathScreenEffects();
		}
		else
		{
			// Same countdown as the abduction, with blackHoleAbsorbtionSpeed as the length. With 2
			// and 0.5 left, lerpAmt is (2 - 0.5) / 2 = 0.75. The scale shrinks toward
			// abductingMinimumScale here too.
			float lerpAmt = (blackHoleAbsorbtionSpeed - blackHoleAbsorbtionTracker) / blackHoleAbsorbtionSpeed;
			cachedPlayerTransform.position = Vector3.Lerp(startBlackHoleAbsorbtionPos, endBlackHoleAbsorbtionPos, lerpAmt);
			cachedPlayerTransform.localScale = Vector3.Lerp(startingPlayerScale, abductingMinimumScale, lerpAmt);
			cachedPlayerTransform.Rotate(UnityUtil.V3Forward * 10f);
			cachedPlayerTransform.Rotate(UnityUtil.V3Right * 10f);
			cachedPlayerTransform.Rotate(UnityUtil.V3Up * 10f);
		}
	}

	private bool UpdateHelmerTimer()
	{
		helmetRemovedTimeTracker -= Time.deltaTime;
		// Goes from 0 when the helmet comes off to 1 when the allowance runs out. With an
		// allowance of 3 and 0.75 left, it is 0.75. The fill bar, the "Death" animator float, the
		// vignette and the shake strength all follow this value.
		float normalizedHelmetTimer = (helmetRemovedAllowance - helmetRemovedTimeTracker) / helmetRemovedAllowance;
		hudManager.SetFillBar(normalizedHelmetTimer);
		animator.SetFloat("Death", normalizedHelmetTimer);
		ManagersMaster.UIMaster.UIVignette.SetVignetteIntensity(normalizedHelmetTimer);
		currentShakeAmt.shakeSpeed = Mathf.Lerp(helmetOffMinShake.shakeSpeed, helmetOffMaxShake.shakeSpeed, normalizedHelmetTimer);
		currentShakeAmt.totalShakeTime = Mathf.Lerp(helmetOffMinShake.totalShakeTime, helmetOffMaxShake.totalShakeTime, normalizedHelmetTimer);
		currentShakeAmt.ShakeMagnitude = Vector2.Lerp(helmetOffMinShake.ShakeMagnitude, helmetOffMaxShake.ShakeMagnitude, normalizedHelmetTimer);
		// The shake always uses the ID "HelmetOff", which ResetHelmet and HeadExplosion stop by
		// name. The ID is written before each Init because currentShakeAmt is a clone of
		// helmetOffMinShake.
		currentShakeAmt.uniqueID = "HelmetOff";
		additiveScreenShake.Init(currentShakeAmt, false);
		
		// The timer is checked only after the visuals are updated, so the last frame shows the
		// full bar before the head explodes. Returning false tells UpdateHelmet not to test for a
		// pickup in the same frame.
		if(helmetRemovedTimeTracker <= 0f)
		{
			HeadExplosion();
			return false;
		}

		return true;
	}

	private void UpdateInvincibility()
	{
		invincibilityTimeTracker -= Time.deltaTime;
		if(invincibilityTimeTracker <= 0f)
		{
			isInvincible = false;
		}
	}

	public override void PostUpdateGamePlay()
	{
		base.PostUpdateGamePlay();
		if(state == MiniGameStates.InPlay)
		{
			if(helmet.CurrentState == SpaceDriftHelmet.HelmetState.InHand)
			{
				helmet.Track();
			}
			spaceDriftRope.UpdateRope();
		}
	}
	
	private void UpdateCamera()
	{
		switch(currentCameraState)
		{
			case CameraState.Start:
				// While in Start, the camera stays still until the player first reaches the top
				// bound. After that it scrolls for the rest of the run.
				if(playerRigibody.position.y >= ScreenTopYBound)
				{
					SetCameraState(CameraState.Scrolling);
				}
				break;
			case CameraState.Scrolling:
				// The camera stops following during abduction and absorption, so the death
				// animation stays in frame.
				if(currentCharacterState == CharacterState.Abducting || currentCharacterState == CharacterState.BlackHoleAbsorbtion)
				{
					break;
				}
				
				if(playerRigibody.position.y >= ScreenTopYBound)
				{
					// The catch-up speed grows with how far the player is above the bound. At 2
					// units above and a fixedDeltaTime of 0.02, the camera moves 0.04 per step, on
					// top of the constant scroll below.
					cameraTransformToMove.Translate(UnityUtil.V3Up * (playerRigibody.position.y - ScreenTopYBound) * Time.fixedDeltaTime);
				}
				
				cameraTransformToMove.Translate(UnityUtil.V3Up * cameraScrollSpeedTracker * Time.fixedDeltaTime);
				
				break;
		}
	}
	
	private void UpdateScore()
	{
		// The score is the height gained since the start, times scoreMultiplier, truncated. It
		// only ever increases, so falling back costs no points.
		int score = (int)((playerRigibody.position.y - initialPlayerPos.position.y) * scoreMultiplier);
		if(score > currentScore)
		{
			currentScore = score;
			UpdateCameraDifficultyIfNecessary(currentScore);
			Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, currentScore, false);
			ManagersMaster.UIMaster.HUDManager.SetScore(currentScore);
			ScoreUpdated();
		}
	}
	
	private void UpdateCameraDifficultyIfNecessary(int _score)
	{
		// The scroll speed changes only when the score lands exactly on a key of the map.
		// Otherwise the current speed stays.
		if(cameraDifficultyMap.ContainsKey(_score))
		{
			SetCameraScrollSpeed(cameraDifficultyMap[_score]);
		}
	}
	
	private void UpdateCharacterRotationIfNecessary(Vector3 _dir)
	{
		float xDir = _dir.x;
		// A dead zone of ±0.1 on x keeps nearly vertical flings facing forward.
		if(xDir < -0.1 && artContainer.localRotation != leftRotation)
		{
			artContainer.localRotation = leftRotation;
		}
		else if(xDir > 0.1 && artContainer.localRotation != rightRotation)
		{
			artContainer.localRotation = rightRotation;
		}
		else if(Mathf.Abs(xDir) <= 0.1 && artContainer.localRotation != forwardRotation)
		{
			artContainer.localRotation = forwardRotation;
		}
	}
	#endregion

	#region Collision/Trigger Methods
	public override void HandlePlayerTriggerEnter(Collider _other)
	{
		base.HandlePlayerTriggerEnter(_other);
		Layer layer = (Layer)_other.gameObject.layer;
		switch(layer)
		{
			case Layer.Obstacle:
				// In godMode the UFO trigger does nothing, so no abduction begins from it.
				if(_other.CompareTag("UFO") && !godMode)
				{
					ufoObstacle = _other.GetComponent<UFOObstacle>();
					ufoObstacle.ToggleHierarchies(UFOObstacle.Hierarchies.BeamOn);
					ufoObstacle.InitPlayer(cachedPlayerTransform);
					ufoObstacle.SetUpdateState(UFOObstacle.UpdateState.Abducting);
				}
				else if(_other.CompareTag("BlackHole"))
				{
					blackHoleObstacle = _other.GetComponent<BlackHoleObstacle>();
					blackHoleObstacle.Init(playerRigibody);
				}
				else if(_other.CompareTag("Vortex"))
				{
					vortexObstacle = _other.GetComponent<VortexObstacle>();
					vortexObstacle.Init(playerRigibody);
				}
				break;
			case Layer.ObstacleTrigger:
				if(_other.GetComponent<Obstacle>().type == ObstacleType.SpaceDrift_TV)
				{
					// Safe impacts are used up before any stun. Each TV hit while some remain
					// costs one and plays the impact effect instead.
					if(remainingSafeImpacts > 0)
					{
						remainingSafeImpacts--;
						PlaySafeImpactPFX(artContainer.position);
						AudioController.Play("Space_Impact");
					}
					else
					{
						SetCharacterState(CharacterState.Stunned);
						stunnedTracker = 0f;
						if(stunnedPFX)
						{
							stunnedPFX.Play(true);
						}
					}
				}
				break;
			case Layer.Pickup:
				CollectCash(_other.transform.position, CameraTypes.SpaceDriftMiniGame);
				_other.GetComponent<Pickup>().Collect();	
				CoinCollected();
				break;
		}
	}
	
	public override void HandlePlayerTriggerExit(Collider _other)
	{
		Layer layer = (Layer)_other.gameObject.layer;
		switch(layer)
		{
			case Layer.Obstacle:
				if(_other.CompareTag("BlackHole"))
				{
					blackHoleObstacle.OnReset();
				}
				else if(_other.CompareTag("UFO") && currentCharacterState == CharacterState.Controllable && !godMode)
				{
					ufoObstacle.SetUpdateState(UFOObstacle.UpdateState.Idle);
				}
				break;
			default:
				break;
		}
	}

	public override void HandlePlayerCollision(Collision _collision)
	{
		base.HandlePlayerCollision(_collision);
		Collider col = _collision.collider;
		Layer layer = (Layer)col.gameObject.layer;
		switch(layer)
		{
			case Layer.Obstacle:
				if(col.CompareTag("BlackHole"))
				{
					// Safe impacts also absorb black hole, UFO and other obstacle hits, one per
					// collision.
					if(remainingSafeImpacts > 0)
					{
						remainingSafeImpacts--;
						PlaySafeImpactPFX(artContainer.position);
					}
					else if(currentCharacterState != CharacterState.BlackHoleAbsorbtion)
					{
						// Disabling the black hole's collider stops further contacts from
						// restarting the absorption.
						col.enabled = false;
						startBlackHoleAbsorbtionPos = cachedPlayerTransform.position;
						blackHoleAbsorbtionTracker = blackHoleAbsorbtionSpeed;
						endBlackHoleAbsorbtionPos = blackHoleObstacle.transform.position;
						blackHoleObstacle.SetBlackHoleState(BlackHoleObstacle.BlackHoleState.Idle);
						playerRigibody.isKinematic = true;
						playerTrail.SetActive(false);
						SetCameraScrollSpeed(0.5f);
						AudioController.Play("Space_Death_BlackHole");
						AudioController.Stop("Space_Blackhole_Lp");
						AudioController.PauseCategory("Music", 1f);
						ToggleArrow(false);
						SetCharacterState(CharacterState.BlackHoleAbsorbtion);
					}
				}
				else if(col.CompareTag("UFO"))
				{
					if(remainingSafeImpacts > 0)
					{
						remainingSafeImpacts--;
						PlaySafeImpactPFX(artContainer.position);
					}
					else if(currentCharacterState != CharacterState.Abducting && !godMode)
					{
						playerRigibody.isKinematic = true;
						startAbductionPosition = cachedPlayerTransform.position;
						abductingTracker = abductingSpeed;
						// Uses the UFO cached when the trigger was entered. The trigger is
						// expected to fire before the solid collision.
						endAbductionPosition = ufoObstacle.transform.position;
						playerTrail.SetActive(false);
						ToggleArrow(false);
						SetCameraScrollSpeed(0.5f);
						AudioController.Play("Space_Death_UFO");
						AudioController.Stop("Space_UFO_Lp");
						AudioController.PauseCategory("Music", 1f);
						artContainer.localRotation = forwardRotation;
						animator.SetTrigger("Float");
						ufoObstacle.SetUpdateState(UFOObstacle.UpdateState.Idle);
						SetCharacterState(CharacterState.Abducting);
					}
				}
				else
				{
					collisionPFXContainer.position = _collision.contacts[0].point;
					PhysicsObstacle physObs = col.GetComponent<PhysicsObstacle>();
					if(physObs)
					{
						physObs.SetPhysicsObstacleState(PhysicsObstacle.PhysicsObstacleState.WaitingForForce);
					}
					if(remainingSafeImpacts > 0)
					{
						remainingSafeImpacts--;
						PlaySafeImpactPFX(artContainer.position);
					}
					else if(helmet.CurrentState == SpaceDriftHelmet.HelmetState.InHand && !isInvincible)
					{
						helmet.SetState(SpaceDriftHelmet.HelmetState.WaitingForForce);
					}
					PlayCollisionPFX();
					additiveScreenShake.Init(onHitShake, false);
				}
				break;
		}
	}
	
	private void PlayCollisionPFX()
	{
		ParticleSystem spaceDriftCollision;
		if(ManagersMaster.PFXManager.GetPFX("SpaceDrift_Collision_PFX", out spaceDriftCollision))
		{
			spaceDriftCollision.transform.SetParent(collisionPFXContainer, false);
			spaceDriftCollision.Play();
			AudioController.Play("Space_Impact");
		}
	}
	#endregion Collision/Trigger Methods
	
	#region Win/LoseConditions
	protected override void GameCompleted()
	{
		base.GameCompleted();
		ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.HUD_MiniGame, PanelID.EOR);
	}
	
	public override void Unload()
	{
		// Resets on unload, so the next load starts with the helmet on, the camera at its start
		// position and HelmetsRescued at 0.
		Reset();
		ManagersMaster.UIMaster.UIVignette.gameObject.SetActive(false);
		base.Unload();
	}
	
	#endregion Win/LoseConditions

	#region Misc
	private void ToggleArrow(bool _state)
	{
		arrowHead.SetActive(_state);
		arrowTail.SetActive(_state);
		lineRenderer.gameObject.SetActive(_state);
	}
	
	private void SetArrowPos(Vector3 _offset)
	{
		// The head and tail are mirrored about the player, so the drawn line always passes through
		// its centre.
		cachedArrowHeadTransform.position = playerRigibody.position + _offset;
		cachedArrowTailTransform.position = playerRigibody.position - _offset;
		lineRenderer.SetPosition(0, cachedArrowTailTransform.position);
		lineRenderer.SetPosition(1, cachedArrowHeadTransform.position);
	}

	public override void OnPauseActive()
	{
		base.OnPauseActive();
	}

	public override void OnPauseReleased()
	{
		base.OnPauseReleased();
	}
	#endregion

	[System.Serializable]
	public struct CameraDifficultyIncrease
	{
		public int score;
		public float cameraScrollSpeed;
	}
}
