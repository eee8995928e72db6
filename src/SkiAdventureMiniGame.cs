/*
 * Runs a one-button skiing mini-game: each accepted press flips the skier's turn direction, and
 * every frame the heading comes from a curve of time spent turning. Movement follows that heading
 * plus a wind push, and score is distance downhill plus gate bonuses. Per-character speed and
 * turning speed come from a CSV read once into a static dictionary shared by every instance, so
 * Init must run before InitGame or StartGame, which rebuild the character art and rebind the
 * animator, ragdoll, meshes and skis. UpdateGamePlay drives input, rotation, translation and
 * bounds while alive, and UpdateDeath after death. Obstacle triggers either use up a safe impact
 * or call PlayerShouldDie, which picks a death presentation by DeathType and ignores repeat calls.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkiAdventureMiniGame : MiniGame
{
	/// <summary>
	/// One CSV row of per-character tuning. speed becomes moveSpeed and turningSpeed becomes
	/// rotationSpeed when the character art is spawned.
	/// </summary>
	new public class CharacterParams_SkiAdventure
	{
		public string id;
		public float speed;
		public float turningSpeed;

		/// <summary>
		/// The columns must be in this order: id, speed, turning speed, read in the invariant culture.
		/// The parse throws on text that is not a number or if a column is missing.
		/// </summary>
		public CharacterParams_SkiAdventure(string[] _csvData)
		{
			// Each ++i advances one column before the read, so columns 0, 1 and 2 are taken in
			// order and any further columns are ignored; e.g. the row "X,4.5,90" gives id "X",
			// speed 4.5 and turningSpeed 90.
			int i = 0;
			string data = _csvData[i];
			id = data;
			data = _csvData[++i];
			speed = (UnityUtil.ParseFloat(data));
			data = _csvData[++i];
			turningSpeed = (UnityUtil.ParseFloat(data));
		}
	}

	/// <summary>
	/// Turning states last while the press is held and Moving states follow its release. Dead stops
	/// input, rotation and translation, and it is the starting value, so nothing moves until
	/// StartGame sets MovingRight.
	/// </summary>
	public enum CharacterState
	{
		TurningLeft,
		MovingLeft,
		TurningRight,
		MovingRight,
		Dead,
	}

	/// <summary>
	/// Recorded by PlayerShouldDie to choose the animation, sound, ragdoll and mesh swap; only Pond
	/// also changes what UpdateDeath does each frame.
	/// </summary>
	private enum DeathType
	{
		Default,
		OffScreen,
		Pond,
		Animal,
		Ragdoll,
		Split,
	}

	[Space(5)]
	[Header("Ski Adventure Settings")]
	[SerializeField] private float maxAngle = 0f;
	/// <summary>
	/// Minimum unscaled seconds between accepted presses, counted only on frames when
	/// HandlePlayerInput runs.
	/// </summary>
	[SerializeField] private float inputDelay = 0f;
	/// <summary>
	/// Unscaled seconds after death before the round moves to EOR, unless a press skips ahead.
	/// </summary>
	[SerializeField] private float eorDelay = 0f;

	[Space(5)]
	[Header("Handy Dandy Curves")]
	[SerializeField] private AnimationCurve speedMultiplierOverScore = null;
	/// <summary>
	/// Maps seconds of holding a turn to a fraction of maxAngle; it must have at least one key,
	/// because Init reads the last one.
	/// </summary>
	[SerializeField] private AnimationCurve turnCurve = null;
	/// <summary>
	/// Time of the curve's last key; HandleTranslation divides timeTurning by it.
	/// </summary>
	private float turnCurveLength = 0f;

	[Space(5)]
	[Header("Gates")]
	[SerializeField] private int[] scorePerGate = null;
	[SerializeField] private int endlessScoreIncrementForGates = 0;
	private int gatesThisCombo = 0;
	/// <summary>
	/// The most recent gate award, kept because endless increments build on it.
	/// </summary>
	private int lastScoreFromGates = 0;

	[Space(5)]
	[Header("Player Specific Settings")]
	[SerializeField] private Transform player = null;
	public Transform playerArtContainer = null;
	[SerializeField] private Transform rotateObject = null;
	private Animator animator = null;
	/// <summary>
	/// Static, so one table keyed by character id serves every instance and is filled only once.
	/// </summary>
	private static Dictionary<string, CharacterParams_SkiAdventure> characterData = new Dictionary<string, CharacterParams_SkiAdventure>();

	[Space(5)]
	[Header("References")]
	[SerializeField] private SkiAdventureWindManager windManager = null;
	public SkiAdventureWindManager WindManager { get { return windManager; } }
	[SerializeField] private DeathImpactHandler deathImpact = null;
	[SerializeField] private GameObject skiPrefab = null;
	[SerializeField] private Transform groundPlane = null;
	[SerializeField] private Animator mountainAnimator = null;
	[SerializeField] private Animator rollingMountainAnimator = null;
	
	[SerializeField] private GameObject scorePopupPrefab = null;
	[SerializeField] private GameObject missedComboPrefab = null;
	[SerializeField] private Transform worldCanvas = null;
	private RecycleStack scorePopupRecycleStack = new RecycleStack();
	private RecycleStack comboLostPopupRecycleStack = new RecycleStack();

	[Header("PFX")]
	[SerializeField] private ParticleSystem leftPressPFX = null;
	[SerializeField] private ParticleSystem rightPressPFX = null;
	[SerializeField] private string stunPFXName = null;

	private Camera cam = null;
	private CharacterState characterState = CharacterState.Dead;
	private CharacterRagdoll ragdoll = null;
	private Transform splitMesh = null;
	private Transform regularMesh = null;
	private GameObject leftSki = null;
	private GameObject rightSki = null;
	private GameObject leftSplitSki = null;
	private GameObject rightSplitSki = null;
	private ParticleSystem bloodPFX = null;
	private ParticleSystem stunPFX = null;
	private Transform stunPFXParent = null;
	private OnCharacterDeath characterOnDeath = null;
	private Quaternion defaultRotation = Quaternion.identity;

	/// <summary>
	/// Base value from the CSV, overwritten on each spawn and then changed in place by the perk
	/// methods.
	/// </summary>
	private float moveSpeed = 0f;
	private float rotationSpeed = 0f;
	/// <summary>
	/// lastRot eases toward targetRot at rotationSpeed degrees per second, and lastRot is what the
	/// model shows.
	/// </summary>
	private float targetRot = 0f;
	private float lastRot = 0f;
	/// <summary>
	/// Running total of gate bonuses, added to the distance score by UpdateScore so the bonus
	/// survives each recompute.
	/// </summary>
	private int scoreFromGates = 0;


	[Space(5)]
	[Header("Death Bounds")]
	[SerializeField] private float leftBound = -0.1f;
	[SerializeField] private float rightBound = 1.1f;

	[SerializeField] private Vector3 defaultEulerRotation = UnityUtil.V3Zero;
	[Space(5)]
	[Header("Camera Specific Settings")]
	[SerializeField] private CameraTypes cameraToUse = CameraTypes.SkiAdventureMiniGame;
	/// <summary>
	/// Camera-to-player offset taken in Init, before anything moves, and reapplied by HandleCamera.
	/// </summary>
	private Vector3 cameraOffset;
	/// <summary>
	/// Set from the pond collider's bounds on a pond death; UpdateDeath drifts the player toward
	/// it.
	/// </summary>
	private Vector3 pondCenter;

	private DeathType currentDeath = DeathType.Default;

	private Vector3 playerStartPos;
	/// <summary>
	/// Reset only when a turn starts, not on release, so the Moving states keep the angle reached
	/// and the mountain animator keeps its speed.
	/// </summary>
	private float timeTurning = 0f;
	private float timeSinceInput = 0f;
	private float timeDead;
	private bool ragdollLanded;
	private string cachedCharacterID = string.Empty;
	public int FlagsCollected { get; set; }
	/// <summary>
	/// HandleTranslation passes the z distance from this point to the wind manager.
	/// </summary>
	private float lastWindTriggerPos;
	private Transform dummkopfsToaster;

	/// <summary>
	/// Outside code can only set it; only this class reads it.
	/// </summary>
	public float LastWindTriggerPos { private get { return lastWindTriggerPos; } set { lastWindTriggerPos = value; } }

	public CharacterState GetCharacterState()
	{
		return characterState;
	}

	/// <summary>
	/// Uses the mini-game camera, not mainGameCamera; the Vector3 result converts implicitly and
	/// its depth is dropped.
	/// </summary>
	public Vector2 ScreenPos
	{
		get
		{
			return cam.WorldToViewportPoint(player.position);
		}
	}

	public override void Init()
	{
		cam = ManagersMaster.GetCamera(cameraToUse);
		defaultRotation = Quaternion.Euler(defaultEulerRotation);
		// Taken before any movement, so it is the layout offset that HandleCamera keeps.
		cameraOffset = mainGameCamera.transform.position - player.position;

		playerStartPos = player.position;

		// Throws if turnCurve has no keys.
		turnCurveLength = turnCurve.keys[turnCurve.length - 1].time;
		LoadPlayerData();
	}

	/// <summary>
	/// Resets HUD flags, wind, character art, pose, ragdoll and mountain animators before a run;
	/// base.InitGame runs between the HUD reset and the art spawn.
	/// </summary>
	protected override void InitGame()
	{
		(kitManager as SkiAdventureKitManager).ResetWindSettings();

		ManagersMaster.UIMaster.HUDManager.ToggleFlags(true);
		ManagersMaster.UIMaster.HUDManager.SetFlags(0);

		base.InitGame();

		SpawnCharacterArtIfNecessary();

		// set solo character parachute active
		if (CharacterManager.CurrentCharacterParams.id == "Numpty")
		{
			if (playerArtContainer.childCount > 0)
			{
				SpawnObjectOnCreate soc = playerArtContainer.GetChild(0).GetComponent<SpawnObjectOnCreate>();
				if (soc && soc.spawnedObject)
				{
					soc.spawnedObject.SetActive(true);
				}
			}
		}


		// Must follow the spawn, because it uses the ski and mesh references found on the new art.
		ResetPlayer();
		deathImpact.RevertToDefaults();

		FlagsCollected = 0;
		scoreFromGates = 0;

		if (ragdoll)
		{
			ragdoll.ResetRagdoll();
			ragdoll.SetFloppyBoneStatus(false);
		}

		ragdollLanded = false;
		mountainAnimator.SetTrigger("Reset");
		rollingMountainAnimator.enabled = true;

		if (characterOnDeath)
		{
			characterOnDeath.onCharacterRespawned.Invoke();
		}
	}

	/// <summary>
	/// Rebuilds the character art again, so every cached reference points at fresh instances, then
	/// starts the skier moving right.
	/// </summary>
	protected override void StartGame()
	{
		base.StartGame();

		ManagersMaster.UIMaster.HUDManager.ToggleFlags(true);
		ManagersMaster.UIMaster.HUDManager.SetFlags(0);

		SpawnCharacterArtIfNecessary();

		AudioController.Play("Ski_Ambience_Lp");
		AudioController.UnpauseCategory("Music");
		AudioController.Stop("Music_Temple");
		AudioController.Stop("Music_Space");
		AudioController.Stop("Music_Aero");
		if (!AudioController.IsPlaying("Music_Ski")) AudioController.Play("Music_Ski");


		timeTurning = 0f;
		targetRot = 0f;
		rotateObject.rotation = defaultRotation;
		// targetRot was just set to 0, so this takes the first-heading branch: with maxAngle 40
		// and turnCurve(0) = 0.25 the skier starts at +10 degrees.
		SetCharacterState(CharacterState.MovingRight);

		gatesThisCombo = 0;
		scoreFromGates = lastScoreFromGates = 0;

		if (dummkopfsToaster)
		{
			dummkopfsToaster.gameObject.SetActive(true);
		}
	}

	protected override void GameCompleted()
	{
		base.GameCompleted();
		ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.HUD_MiniGame, PanelID.EOR);
	}

	/// <summary>
	/// Always clears and rebuilds the art. Prefabs are tried in this order: the "_MiniGame"
	/// variant, then "_Pyramid", then the plain name; e.g. id "A" with prefab "P" first tries
	/// "Characters/Prefabs/A/P_MiniGame".
	/// </summary>
	private void SpawnCharacterArtIfNecessary()
	{
		// destroy any old character art
		UnityUtil.ClearChildObjects(playerArtContainer);

		// instantiate new character art
		cachedCharacterID = CharacterManager.CurrentCharacterID;

		string resourcesPath = "Characters/Prefabs/" + cachedCharacterID + "/" + CharacterManager.CurrentCharacterParams.prefab;
		GameObject newObject = null;
		if(Resources.Load(resourcesPath + "_MiniGame") != null)
		{
			newObject = Instantiate(GameObjectManager.GetPrefab(resourcesPath + "_MiniGame"), playerArtContainer, false);
		}
		else if(Resources.Load(resourcesPath + "_Pyramid") != null)
		{
			newObject = Instantiate(GameObjectManager.GetPrefab(resourcesPath + "_Pyramid"), playerArtContainer, false);
		}
		else
		{
			newObject = Instantiate(GameObjectManager.GetPrefab(resourcesPath), playerArtContainer, false);
		}

		if (CharacterManager.CurrentCharacterID == "Bungle")
		{
			newObject.transform.localRotation = Quaternion.identity;
		}
		animator = newObject.GetComponentInChildren<Animator>();

		// load animation controller
		string path = "Characters/AnimationControllers/" + CharacterManager.CurrentCharacterID + "/AC_" + CharacterManager.CurrentCharacterID + "_Ski";
		animator.runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(path);
		currentCharacterStats = CharacterManager.CurrentCharacterStats;

		// Get data
		CharacterParams_SkiAdventure cpk = characterData[CharacterManager.CurrentCharacterID];
		moveSpeed = cpk.speed;
		rotationSpeed = cpk.turningSpeed;

		// get ragdoll
		ragdoll = newObject.GetComponentInChildren<CharacterRagdoll>(true);
		if (ragdoll)
		{
			ragdoll.Init(this);

			ragdoll.SetFloppyBoneStatus(false);
		}

		characterFlash = newObject.GetComponent<CharacterFlash>();
		characterOnDeath = newObject.GetComponent<OnCharacterDeath>();

		var characterLocators = newObject.GetComponent<CharacterLocators>();
		if (characterLocators)
		{
			characterLocators.Init();

			// The split mesh stays hidden until a Split death shows it.
			if (characterLocators.TryGetLocator(NodeLocator.SplitMesh, out splitMesh))
			{
				splitMesh.gameObject.SetActive(false);
			}
			
			if (characterLocators.TryGetLocator(NodeLocator.RegularMesh, out regularMesh))
			{
				regularMesh.gameObject.SetActive(true);
			}
			
			characterLocators.EnableCosmetic(currentCharacterStats.currentCostumeID);

			characterLocators.TryGetLocator(NodeLocator.LeftSplitNode, out stunPFXParent);

			Transform attachNode;
			// Both foot locators are required and throw if missing; SetParent with false keeps the
			// ski prefab's local pose relative to the foot.
			if (characterLocators.TryGetLocator(NodeLocator.LeftFoot, out attachNode))
			{
				leftSki = Instantiate(skiPrefab);
				leftSki.transform.SetParent(attachNode, false);
			}
			else
			{
				throw new Exception("No Left Foot locator found on character: " + currentCharacterStats.id + ". This will break the game");
			}

			if (characterLocators.TryGetLocator(NodeLocator.RightFoot, out attachNode))
			{
				rightSki = Instantiate(skiPrefab);
				rightSki.transform.SetParent(attachNode, false);
			}
			else
			{
				throw new Exception("No Right Foot locator found on character: " + currentCharacterStats.id + ". This will break the game");
			}

			// Split skis are optional and stay hidden until a Split death.
			if (characterLocators.TryGetLocator(NodeLocator.LeftSplitFoot, out attachNode))
			{
				leftSplitSki = Instantiate(skiPrefab);
				leftSplitSki.transform.SetParent(attachNode, false);
				leftSplitSki.SetActive(false);
			}

			if (characterLocators.TryGetLocator(NodeLocator.RightSplitFoot, out attachNode))
			{
				rightSplitSki = Instantiate(skiPrefab);
				rightSplitSki.transform.SetParent(attachNode, false);
				rightSplitSki.SetActive(false);
			}

			// Stored here and activated in StartGame.
			characterLocators.TryGetLocator(NodeLocator.DummkopfsToaster, out dummkopfsToaster);

			Transform wheels;
			if(characterLocators.TryGetLocator(NodeLocator.BungleWheels, out wheels))
			{
				wheels.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Both perk methods change moveSpeed in place, and the next spawn replaces it with the CSV
	/// value.
	/// </summary>
	public override void HandleGameplayPerks()
	{
		base.HandleGameplayPerks();
		ManagersMaster.PerkManager.ChangeValueByActivePerkAmount(PerkTypes.Speed, ref moveSpeed);
	}

	public override void ResetGameplayPerks()
	{
		base.ResetGameplayPerks();
		ManagersMaster.PerkManager.ResetValueByActivePerkAmount(PerkTypes.Speed, ref moveSpeed);
	}

	/// <summary>
	/// Returns at once if any rows are loaded, so the file is read once per process. Row 0 is
	/// treated as a header, blank lines are skipped, and a repeated id makes Dictionary.Add throw.
	/// A missing file is only logged.
	/// </summary>
	private void LoadPlayerData()
	{
		if (characterData.Count > 0)
			return;

		TextAsset csv = Resources.Load<TextAsset>("Design/CSV/Characters/CharacterParams_SkiAdventure");

		if (csv == null)
		{
			Debug.LogError("CharactersCSV not found at location: " + "Design/CSV/Characters/CharacterParams_SkiAdventure");
			return;
		}

		// Splitting on '\n' and then trimming '\r' reads files with either line ending.
		var rows = csv.text.Split('\n');
		for (int i = 1; i < rows.Length; i++)
		{
			if (string.IsNullOrEmpty(rows[i].TrimEnd('\r')))
				continue;

			// Check to see if the data has a newline on the end of it (normal csv) or NOT (web sheet csv)
			string[] rowData = rows[i].TrimEnd('\r').Split(',');
			CharacterParams_SkiAdventure newP = new CharacterParams_SkiAdventure(rowData);
			characterData.Add(newP.id, newP);
		}
	}

	/// <summary>
	/// Undoes a Split death's mesh and ski swap and returns the player to the start pose and
	/// position.
	/// </summary>
	private void ResetPlayer()
	{
		if(splitMesh)
			splitMesh.gameObject.SetActive(false);

		if(regularMesh)
			regularMesh.gameObject.SetActive(true);

		if (leftSplitSki)
			leftSplitSki.SetActive(false);

		if (rightSplitSki)
			rightSplitSki.SetActive(false);

		leftSki.SetActive(true);
		rightSki.SetActive(true);

		rotateObject.rotation = defaultRotation;
		player.position = playerStartPos;
		// The camera is brought back with the player: it followed the last run's death sideways, and
		// the first bounds check of the next run reads it before HandleCamera moves it.
		HandleCamera();
		// Includes inactive trails because PlayerShouldDie switched them off; clearing stops a
		// streak drawn from the death spot back to the start.
		TrailRenderer[] trails = rotateObject.GetComponentsInChildren<TrailRenderer>(true);
		for(int i = 0; i < trails.Length; ++i)
		{
			trails[i].Clear();
			trails[i].gameObject.SetActive(true);
		}

		if (stunPFX)
			stunPFX.gameObject.SetActive(false);
	}

	/// <summary>
	/// While alive, input runs only once the base class's buffer time and frame count are met, then
	/// rotation, movement and the bounds check run in that order. Score and camera update in every
	/// state.
	/// </summary>
	public override void UpdateGamePlay()
	{
		base.UpdateGamePlay();
		
		if(state == MiniGameStates.InPlay)
		{
			if(characterState != CharacterState.Dead)
			{
				if (inputBufferTimer >= inputBufferTime && inputBufferFrameCount >= inputBufferFrameSkips)
					HandlePlayerInput();
				HandleRotation();
				HandleTranslation();

				// The camera has not moved yet this frame, so the check compares against last
				// frame's camera.
				CheckPlayerBounds();
			}
			else
			{
				UpdateDeath();
			}
		}

		UpdateScore();
		HandleCamera();

		// Keeps the safe-impact effect on the player as it moves.
		if(safeImpactPFX)
		{
			safeImpactPFX.transform.position = playerArtContainer.transform.position;
		}
	}

	public override void PostUpdateGamePlay()
	{
		base.PostUpdateGamePlay();
		// Follows the player in x and z with y pinned at 0.
		groundPlane.position = new Vector3(player.transform.position.x, 0, player.transform.position.z);
	}
	
	/// <summary>
	/// Turning states restart timeTurning, and Moving states pick the tight loop when the curve
	/// value at the held time is over 0.6. The state is assigned last, and Dead only sets the
	/// state.
	/// </summary>
	private void SetCharacterState(CharacterState _state)
	{
		switch(_state)
		{
			case CharacterState.TurningLeft:
				timeTurning = 0;
				AudioController.Play("Ski_Turn");
				AudioController.Play("Ski_Land");
				AudioController.Stop("Ski_Move_Lp");
				AudioController.Stop("Ski_Move_Tight_Lp");
				animator.SetTrigger("TurnLeft");
				if(leftPressPFX) leftPressPFX.Play(true);
				break;
			case CharacterState.TurningRight:
				animator.SetTrigger("TurnRight");
				AudioController.Play("Ski_Turn");
				AudioController.Play("Ski_Land");
				AudioController.Stop("Ski_Move_Lp");
				AudioController.Stop("Ski_Move_Tight_Lp");
				timeTurning = 0;
				if(rightPressPFX) rightPressPFX.Play(true);
				break;
			case CharacterState.MovingLeft:
				// True only when targetRot was zeroed by StartGame or PlayerShouldDie, so only the
				// first move of a run sets a heading here; e.g. maxAngle 40 and turnCurve(0) =
				// 0.25 give -10.
				if(Mathf.Approximately(targetRot, 0))
				{
					targetRot = maxAngle * turnCurve.Evaluate(0) * -1;
					animator.SetTrigger("TurnLeft");
				}
				if (turnCurve.Evaluate(timeTurning) > 0.6f)
				{
					AudioController.Play("Ski_Move_Tight_Lp");
				}
				else
				{
					AudioController.Play("Ski_Move_Lp");
				}
				if(leftPressPFX) leftPressPFX.Stop(true);
				break;
			case CharacterState.MovingRight:
				if(Mathf.Approximately(targetRot, 0))
				{
					targetRot = maxAngle * turnCurve.Evaluate(0);
					animator.SetTrigger("TurnRight");
				}
				if(turnCurve.Evaluate(timeTurning) > 0.6f)
				{
					AudioController.Play("Ski_Move_Tight_Lp");
				}
				else
				{
					AudioController.Play("Ski_Move_Lp");
				}
				if(rightPressPFX) rightPressPFX.Stop(true);
				break;
		}
		characterState = _state;
	}

	/// <summary>
	/// Called only while the game is InPlay, so the pond drift stops once EOR is set. It counts
	/// unscaled time, so the delay is unaffected by the time scale.
	/// </summary>
	private void UpdateDeath()
	{
		if(state != MiniGameStates.EOR)
		{
			timeDead += Time.unscaledDeltaTime;
			if(timeDead >= eorDelay)
			{
				SetState(MiniGameStates.EOR);
			}
			
			if(InputUtil.MousePressed())
			{
				SetState(MiniGameStates.EOR);
			}
		}
		
		switch(currentDeath)
		{
			case DeathType.Pond:
			{
				// Moves one world unit per scaled second along the flat direction to the pond
				// centre.
				player.Translate((pondCenter - player.position).normalized * Time.deltaTime, Space.World);
			}break;
		}
	}

	/// <summary>
	/// A press switches to turning toward the opposite side of the current heading, so Left states
	/// go to TurningRight and Right states to TurningLeft. A release ends the turn in the same
	/// direction.
	/// </summary>
	private void HandlePlayerInput()
	{
		timeSinceInput += Time.unscaledDeltaTime;
		
		if(InputUtil.IsWorldHovered() && InputUtil.MousePressed() && timeSinceInput > inputDelay)
		{
			timeSinceInput = 0f;
			switch(characterState)
			{
				case CharacterState.MovingLeft:
				case CharacterState.TurningLeft:
				{
					SetCharacterState(CharacterState.TurningRight);
				}break;
				
				case CharacterState.MovingRight:
				case CharacterState.TurningRight:
				{
					SetCharacterState(CharacterState.TurningLeft);
				}break;
			}

			AudioController.Play("Aero_Tap");
		}

		// Releases skip the hover and delay checks, so a held turn always ends when the button
		// comes up.
		if(InputUtil.MouseReleased())
		{
			switch (characterState)
			{
				case CharacterState.TurningLeft:
				{
					SetCharacterState(CharacterState.MovingLeft);
				}
				break;

				case CharacterState.TurningRight:
				{
					SetCharacterState(CharacterState.MovingRight);
				}
				break;
			}
			
		}
	}

	/// <summary>
	/// While turning, timeTurning grows with scaled time and sets targetRot from the curve. lastRot
	/// then moves at most rotationSpeed times deltaTime; e.g. 90 at 0.02 seconds is 1.8 degrees per
	/// frame.
	/// </summary>
	private void HandleRotation()
	{
		switch(characterState)
		{
			case CharacterState.TurningLeft:
			{
				timeTurning += Time.deltaTime;
				targetRot = turnCurve.Evaluate(timeTurning) * maxAngle * -1;
			}break;
			case CharacterState.TurningRight:
			{
				timeTurning += Time.deltaTime;
				targetRot = turnCurve.Evaluate(timeTurning) * maxAngle;
			}break;
		}
		// Sent in every live state, so after release the animation holds the angle reached.
		animator.SetFloat("Angle", turnCurve.Evaluate(timeTurning));

		lastRot = Mathf.MoveTowards(lastRot, targetRot, rotationSpeed * Time.deltaTime);
		// Only the y value of defaultEulerRotation is added here; its x and z are dropped.
		rotateObject.localRotation = Quaternion.Euler (new Vector3(0, lastRot + defaultEulerRotation.y, 0));
	}

	/// <summary>
	/// e.g. moveSpeed 5 with a curve value of 1.5 at the current score gives 7.5 units per second.
	/// </summary>
	private float GetSpeed()
	{
		float speedToUse = moveSpeed;

		// Make the character go faster as the player score gets higher
		speedToUse *= speedMultiplierOverScore.Evaluate(Inventory.Currencies.Get(Inventory.CurrencyTypes.CurrentScore));

		return speedToUse;
	}

	private void HandleTranslation()
	{
		// 0 when a turn starts and 1 when timeTurning reaches the curve's last key; e.g. a length
		// of 2 and 1 second turning gives 0.5.
		mountainAnimator.speed = timeTurning / turnCurveLength;

		// Only x and z of the facing are used, with wind added to x; after normalising, wind
		// changes the direction but not the speed. e.g. facing (0.5, 0, -0.87) with wind 0.3
		// becomes (0.8, 0, -0.87) before scaling.
		Vector3 mov = new Vector3(rotateObject.forward.x, 0, 0);
		SkiAdventureWindManager.WindDirection _dir = SkiAdventureWindManager.WindDirection.Left;

		if(characterState == CharacterState.MovingRight || characterState == CharacterState.TurningRight)
		{
			_dir = SkiAdventureWindManager.WindDirection.Right;
		}
		
		mov.x += WindManager.GetWindInfluence(player.position.z - LastWindTriggerPos, _dir);
		mov.y = 0;
		mov.z = rotateObject.forward.z;

		// Normalise the direction and scale it by the current speed
		mov = mov.normalized * GetSpeed();

		player.Translate(mov * Time.deltaTime, Space.World);
	}

	/// <summary>
	/// While alive the camera x stays at 0, so it tracks only downhill and a sideways drift moves
	/// the player toward the death bounds. After death it also follows x.
	/// </summary>
	private void HandleCamera()
	{
		Vector3 camPos = player.position;
		if(characterState != CharacterState.Dead)
		{
			camPos.x = 0;
		}
		camPos += cameraOffset;
		mainGameCamera.transform.position = camPos;
	}

	private void CheckPlayerBounds()
	{
		if(ScreenPos.x < leftBound)
		{
			PlayerShouldDie(DeathType.OffScreen);
		}
		else if(ScreenPos.x > rightBound)
		{
			PlayerShouldDie(DeathType.OffScreen);
		}
	}

	/// <summary>
	/// Returns true only for a live player whose x is strictly within _flagDistance of the flag
	/// centre. A live miss resets the combo and shows "Miss" if the combo was above 0; a dead
	/// player gets nothing. e.g. scorePerGate {10,20,30} with increment 5 awards 10, 20, 30, 35,
	/// 40.
	/// </summary>
	public bool CollectFlags(Vector3 _flagCenter, float _flagDistance)
	{
		if(characterState != CharacterState.Dead)
		{
			if(player.position.x < _flagCenter.x + _flagDistance)
			{
				if(player.position.x > _flagCenter.x - _flagDistance)
				{
					FlagsCollected ++;
					AchievementManager.RegisterRequirementAchievement(AchievementRequirement.Flags, FlagsCollected);

					ManagersMaster.UIMaster.HUDManager.SetFlags(FlagsCollected);
					
					if(gatesThisCombo >= scorePerGate.Length)
					{
						lastScoreFromGates += endlessScoreIncrementForGates;
					}
					else
					{
						lastScoreFromGates = scorePerGate[gatesThisCombo];
					}

					// The immediate score write shows the award at once; the next UpdateScore
					// recomputes distance plus scoreFromGates, which already includes it.
					scoreFromGates += lastScoreFromGates;
					Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, currentScore + lastScoreFromGates);
					ManagersMaster.UIMaster.HUDManager.SetScore(currentScore + lastScoreFromGates);

					GameObject scorePopup = scorePopupRecycleStack.RetrieveOrCreate(scorePopupPrefab, true);
					scorePopup.transform.SetParent(worldCanvas);
					scorePopup.transform.position = _flagCenter;
					scorePopup.GetComponent<SkiAdventureUIScorePopup>().Init("+" + lastScoreFromGates.ToString(), scorePopupRecycleStack);
					// Incremented after the lookup, so the first gate of a combo uses index 0.
					gatesThisCombo ++;

					return true;
				}
			}
			
			// you missed the flag
			if(gatesThisCombo > 0)
			{
				GameObject missedPopup = comboLostPopupRecycleStack.RetrieveOrCreate(missedComboPrefab, true);
				missedPopup.transform.SetParent(worldCanvas);
				missedPopup.transform.position = _flagCenter;
				missedPopup.GetComponent<SkiAdventureUIScorePopup>().Init("Miss", comboLostPopupRecycleStack);
				AudioController.Play("Ski_ComboMiss");
			}
			gatesThisCombo = 0;
		}
		return false;
	}

	private void UpdateScore()
	{
		// Downhill is negative z, so -z grows as the player descends; e.g. z -200, multiplier 0.5
		// and 60 from gates give 160. The cast truncates toward zero.
		int score = (int)(-player.position.z * scoreMultiplier + scoreFromGates);
		
		if(currentScore != score)
		{
			currentScore = score;
			Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, currentScore);
			ManagersMaster.UIMaster.HUDManager.SetScore(currentScore);
			
			ScoreUpdated();
		}
	}

	/// <summary>
	/// Obstacles are found through the collider's attached rigidbody, so colliders without one are
	/// ignored. Each obstacle branch uses up a safe impact before it kills.
	/// </summary>
	public override void HandlePlayerTriggerEnter(Collider _other)
	{
		base.HandlePlayerTriggerEnter(_other);

		switch((Layer) _other.gameObject.layer)
		{
			case Layer.Obstacle:
			{
				if(_other.attachedRigidbody)
				{
					Obstacle obstacle = _other.attachedRigidbody.GetComponent<Obstacle>();
					Animator animator = obstacle.GetComponent<Animator>();
					if (animator != null)
					{
						animator.SetTrigger("Pop");
					}
					obstacle.OnPlayerKill.Invoke ();


					switch (obstacle.type)
					{
						case ObstacleType.Ski_Log:
						case ObstacleType.Ski_Log2:
						case ObstacleType.Ski_Rock:
						{
							if(remainingSafeImpacts > 0)
							{
								remainingSafeImpacts --;
								PlaySafeImpactPFX(playerArtContainer.position);
							}
							else 
							{
								PlayerShouldDie(DeathType.Ragdoll);
							}
						}break;

						case ObstacleType.Ski_Tree_Group_Tall:
						case ObstacleType.Ski_Tree_Group_Short:
						case ObstacleType.Ski_Tree_Single_Short:
						{
							if(remainingSafeImpacts > 0)
							{
								remainingSafeImpacts --;
								PlaySafeImpactPFX(playerArtContainer.position);
							}
							else 
							{
								PlayerShouldDie(DeathType.Split);
							}
						}break;

						// With no safe impact left, these kill by ragdoll inside a wind zone and
						// by split elsewhere.
						case ObstacleType.Ski_Single_Wind:
						case ObstacleType.Ski_Tree_Single_Tall:
						{
							if(remainingSafeImpacts > 0)
							{
								remainingSafeImpacts --;
								PlaySafeImpactPFX(playerArtContainer.position);
							}
							else if(windManager.InWindZone)
							{
								PlayerShouldDie(DeathType.Ragdoll);
							}
							else
							{
								PlayerShouldDie(DeathType.Split);
							}
						}break;

						case ObstacleType.Ski_Pond_Med:
						case ObstacleType.Ski_Pond_Large:
						case ObstacleType.Ski_Pond:
						{
							if(remainingSafeImpacts > 0)
							{
								remainingSafeImpacts --;
								PlaySafeImpactPFX(playerArtContainer.position);
							}
							else 
							{
								pondCenter = _other.bounds.center;
								PlayerShouldDie(DeathType.Pond);
							}

							// set solo character parachute inactive
							if (CharacterManager.CurrentCharacterParams.id == "Numpty")
							{
								if (playerArtContainer.childCount > 0)
								{
									SpawnObjectOnCreate soc = playerArtContainer.GetChild(0).GetComponent<SpawnObjectOnCreate>();
									if (soc && soc.spawnedObject)
									{
										soc.spawnedObject.SetActive(false);
									}
								}
							}
						}break;

						case ObstacleType.Ski_LeftBean:
						case ObstacleType.Ski_RightBean:
						case ObstacleType.Ski_Obstacle_Penguin_Standing:
						{
							// Blood and the bean's hit reaction happen even when a safe impact
							// saves the player. The splatter sits where a one-unit downward ray
							// from half a unit above the obstacle lands, with y set to 0.
							RaycastHit rayInfo;
							if(ManagersMaster.PFXManager.GetPFX("Ski_BloodSplatter_PFX", out bloodPFX)
								&& Physics.Raycast(_other.transform.position + Vector3.up * .5f, Vector3.down, out rayInfo, 1f, 8192))
							{
								bloodPFX.transform.position = rayInfo.point - new Vector3(0, rayInfo.point.y, 0);
								bloodPFX.Play(true);
							}

							SkiAdventureBeanObstacle sbo = obstacle.GetComponent<SkiAdventureBeanObstacle>();
							if(sbo)
							{
								sbo.OnHit();
							}

							if(remainingSafeImpacts > 0)
							{
								remainingSafeImpacts --;
								PlaySafeImpactPFX(playerArtContainer.position);
							}
							else 
							{
								PlayerShouldDie(DeathType.Ragdoll);
							}
						}break;

						default:
						{
							if(remainingSafeImpacts > 0)
							{
								remainingSafeImpacts --;
								PlaySafeImpactPFX(playerArtContainer.position);
							}
							else 
							{
								PlayerShouldDie(DeathType.Default);				
							}
						}break;
					}
				}
			}break;
			// Pickups count only while alive.
			case Layer.Pickup:
			{
				if(characterState != CharacterState.Dead)
				{
					CollectCash(_other.transform.position, CameraTypes.SkiAdventureMiniGame);
					_other.attachedRigidbody.GetComponent<Pickup>().Collect();
					CoinCollected();
				}
			}break;
		}
	}

	/// <summary>
	/// Returns at once if already dead, so repeat hits cannot restart the death. Zeroing the angles
	/// makes the next StartGame re-derive its first heading.
	/// </summary>
	private void PlayerShouldDie(DeathType _deathType = DeathType.Default)
	{
		if(characterState == CharacterState.Dead)
			return;

		mountainAnimator.SetTrigger("Death");
		rollingMountainAnimator.enabled = false;
		AudioController.PauseCategory("Music", 1.5f);

		leftPressPFX.Stop(true);
		rightPressPFX.Stop(true);
		AudioController.Stop("Ski_Move_Lp");
		AudioController.Stop("Ski_Move_Tight_Lp");

		deathImpact.PlayDefaultImpact();
		WindManager.SetState(SkiAdventureWindManager.WindState.Dead);

		rotateObject.localRotation = defaultRotation;
		targetRot = lastRot = 0f;

		SetCharacterState(CharacterState.Dead);
		currentDeath = _deathType;
		
		timeDead = 0f;

		// Without includeInactive only live trails are found; they are hidden here and cleared in
		// ResetPlayer.
		TrailRenderer[] trails = rotateObject.GetComponentsInChildren<TrailRenderer>();
		for(int i = 0; i < trails.Length; ++i)
		{
			trails[i].gameObject.SetActive(false);
		}

		switch(currentDeath)
		{
			case DeathType.Default:
			{
				animator.SetTrigger("SplatDeath");
				AudioController.Play("Ski_Death_Generic");
			}break;
			
			// Uses the same ragdoll impulse as a Ragdoll death, but without the blood splatter.
			case DeathType.OffScreen:
			{
				if(ragdoll)
				{
					ragdoll.ActivateRagdoll((UnityUtil.V3Up - UnityUtil.V3Forward) * 750f);
				}

				AudioController.Play("Ski_Death_Generic");
			}
			break;
			
			case DeathType.Ragdoll:
			{
				if(ragdoll)
				{
					ragdoll.ActivateRagdoll((UnityUtil.V3Up - UnityUtil.V3Forward) * 750f);
				}
				
				RaycastHit rayInfo;
				if(ManagersMaster.PFXManager.GetPFX("Ski_BloodSplatter_PFX", out bloodPFX)
					&& Physics.Raycast(player.position + Vector3.up * .5f, Vector3.down, out rayInfo, 1f, 8192))
				{
					bloodPFX.transform.position = rayInfo.point - new Vector3(0, rayInfo.point.y, 0);
					bloodPFX.Play(true);
				}
				AudioController.Play("Ski_Death_Generic");
			}break;
			
			// The stun effect is parented to the left split node and placed at the regular mesh.
			case DeathType.Pond:
			{
				animator.SetTrigger("Sinking");
				AudioController.Play("Ski_Death_Ice");

				if(!string.IsNullOrEmpty(stunPFXName))
				{
					ManagersMaster.PFXManager.GetPFX(stunPFXName, out stunPFX);
					stunPFX.transform.SetParent(stunPFXParent);
					stunPFX.transform.rotation = Quaternion.identity;
					stunPFX.transform.position = regularMesh.position;
				}
			}break;
			
			// Swaps the normal skis and mesh for the split ones; ResetPlayer swaps them back.
			case DeathType.Split:
			{
				if(leftSplitSki)
				{
					leftSplitSki.SetActive(true);
				}

				if(rightSplitSki)
				{
					rightSplitSki.SetActive(true);
				}

				leftSki.SetActive(false);
				rightSki.SetActive(false);

				AudioController.Play("Ski_Death_Split");
				RaycastHit rayInfo;
				if(ManagersMaster.PFXManager.GetPFX("Ski_BloodSplatter_PFX", out bloodPFX)
					&& Physics.Raycast(player.position + Vector3.up * .5f, Vector3.down, out rayInfo, 1f, 8192))
				{
					bloodPFX.transform.position = rayInfo.point - new Vector3(0, rayInfo.point.y, 0);
					bloodPFX.Play(true);
				}
				animator.SetTrigger("SplitDeath");

				if(splitMesh && regularMesh)
				{
					splitMesh.gameObject.SetActive(true);
					regularMesh.gameObject.SetActive(false);
				}
			}break;
		}

		if(characterOnDeath)
		{
			characterOnDeath.onCharacterDead.Invoke();
		}
	}

	/// <summary>
	/// Ignores landings from the split mesh while it is hidden. The impact and blood play only on
	/// the first landing after InitGame clears ragdollLanded, and the impact is skipped once the
	/// round is at EOR. The landing sound plays on every call.
	/// </summary>
	public override void RagdollLanded(bool _isSplitMesh, Vector3 _impactPoint)
	{
		if(_isSplitMesh && !splitMesh.gameObject.activeInHierarchy)
			return;

		if(!ragdollLanded)
		{
			if(state != MiniGameStates.EOR)
			{
				deathImpact.PlayWithoutZoom();
			}

			if(ManagersMaster.PFXManager.GetPFX("Ski_BloodSplatter_PFX", out bloodPFX))
			{
				_impactPoint.y = 0;
				bloodPFX.transform.position = _impactPoint;
				bloodPFX.Play(true);
			}
		}

		ragdollLanded = true;
		AudioController.Play("Ski_Death_RagdollLand");
	}
}
