using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the four mini-games. MinigameManager drives it through SetState and the per-frame
/// calls; the subclasses fill in the hooks and call the base first.
/// </summary>
public abstract class MiniGame : MonoBehaviour
{
	#region Inspector variables
	public MiniGameType miniGameType;
	public KitManager kitManager;
	public string localisationID;
	public Inventory.CurrencyTypes highscoreKey;

	[SerializeField] protected Camera mainGameCamera;
	[SerializeField] protected float inputBufferTime;
	[SerializeField] protected int inputBufferFrameSkips;

	/// <summary>
	/// Distance to score factor of this game; the ad boost multiplies it for one round.
	/// </summary>
	[SerializeField] private float defaultScoreMultiplier = 1f;
	[SerializeField] private string safeImpactPFXName;
	#endregion

	#region Round state
	protected bool isPaused;
	protected float inputBufferTimer;
	protected int inputBufferFrameCount;
	protected ParticleSystem safeImpactPFX;
	protected int remainingSafeImpacts;
	protected int currentScore;
	protected float scoreMultiplier;
	protected int currentTokens;
	protected CharacterStats currentCharacterStats;
	protected CharacterFlash characterFlash;

	private List<Perk> addedPerks = new List<Perk>();
	private bool perksApplied;
	private int registeredScore;
	private float coinTokens;
	private float timeScaleBeforePause = 1f;
	#endregion

	#region Public properties
	public MiniGameStates state { get; private set; }

	/// <summary>
	/// Set by a watched ad before a round; the next StartGame applies it and it stays set until
	/// GameCompleted has handed it to the end-of-round screen.
	/// </summary>
	public bool WatchAdScoreMultiplier { get; set; }
	#endregion

	#region Public methods
	public virtual void Init()
	{
	}

	/// <summary>
	/// NotStarted always rebuilds the round. InPlay starts it from NotStarted or resumes it from
	/// Paused; Paused and EOR are taken only from InPlay, so a repeated EOR does nothing.
	/// </summary>
	public void SetState(MiniGameStates _state)
	{
		switch (_state)
		{
			case MiniGameStates.NotStarted:
				RemoveGameplayPerks();
				ReleasePause();
				state = MiniGameStates.NotStarted;
				InitGame();
				break;

			case MiniGameStates.InPlay:
				if (state == MiniGameStates.NotStarted)
				{
					state = MiniGameStates.InPlay;
					StartGame();
					ApplyGameplayPerks();
				}
				else if (state == MiniGameStates.Paused)
				{
					state = MiniGameStates.InPlay;
					ReleasePause();
					ResetInputBuffer();
					OnPauseReleased();
				}
				break;

			case MiniGameStates.Paused:
				if (state == MiniGameStates.InPlay)
				{
					state = MiniGameStates.Paused;
					isPaused = true;
					timeScaleBeforePause = Time.timeScale;
					Time.timeScale = 0f;
					OnPauseActive();
				}
				break;

			case MiniGameStates.EOR:
				if (state == MiniGameStates.InPlay)
				{
					state = MiniGameStates.EOR;
					GameCompleted();
				}
				break;
		}
	}

	public virtual void FixedUpdateGamePlay()
	{
	}

	/// <summary>
	/// Counts the input buffer while in play and runs the outro once the round has ended.
	/// </summary>
	public virtual void UpdateGamePlay()
	{
		if (state == MiniGameStates.InPlay)
		{
			inputBufferTimer += Time.unscaledDeltaTime;
			inputBufferFrameCount++;
		}
		else if (state == MiniGameStates.EOR)
		{
			OutroUpdate();
		}
	}

	public virtual void PostUpdateGamePlay()
	{
	}

	public virtual void OutroUpdate()
	{
	}

	/// <summary>
	/// Deactivating the object unloads the kits and obstacle pools; the next SetState(NotStarted)
	/// builds everything again.
	/// </summary>
	public virtual void Unload()
	{
		RemoveGameplayPerks();
		ReleasePause();
		state = MiniGameStates.NotStarted;
		gameObject.SetActive(false);
	}

	public virtual void HandlePlayerTriggerEnter(Collider _other)
	{
	}

	public virtual void HandlePlayerTriggerExit(Collider _other)
	{
	}

	public virtual void HandlePlayerCollision(Collision _collision)
	{
	}

	public virtual void RagdollLanded(bool _isSplitMesh, Vector3 _impactPos)
	{
	}

	/// <summary>
	/// Adds the character's perk and its costume's perk; the subclasses apply the active amounts
	/// after this.
	/// </summary>
	public virtual void HandleGameplayPerks()
	{
		CharacterParams characterParams = currentCharacterStats.characterParams;
		AddGameplayPerk(characterParams.perkType, characterParams.perkValue);

		CosmeticSystem.CosmeticItemStats costume;
		if (!string.IsNullOrEmpty(currentCharacterStats.currentCostumeID)
			&& CosmeticSystem.allOwnedItems.TryGetValue(currentCharacterStats.currentCostumeID, out costume)
			&& costume.Params.perkType.HasValue)
		{
			AddGameplayPerk(costume.Params.perkType.Value, costume.Params.perkAmount);
		}
	}

	/// <summary>
	/// The subclasses undo their perk amounts here while the perks are still active; the base
	/// removes them afterwards.
	/// </summary>
	public virtual void ResetGameplayPerks()
	{
	}

	public virtual void OnPauseActive()
	{
	}

	public virtual void OnPauseReleased()
	{
	}
	#endregion

	#region Protected methods
	/// <summary>
	/// Resets the round and builds the track from the start kit.
	/// </summary>
	protected virtual void InitGame()
	{
		Time.timeScale = 1f;

		currentScore = 0;
		registeredScore = 0;
		currentTokens = 0;
		coinTokens = 0f;
		remainingSafeImpacts = 0;
		scoreMultiplier = defaultScoreMultiplier;
		ResetInputBuffer();

		Inventory.Currencies.Set(Inventory.CurrencyTypes.CurrentScore, 0, false);
		ManagersMaster.UIMaster.HUDManager.SetScore(0);
		ManagersMaster.UIMaster.HUDManager.SetTokens(0);

		kitManager.LoadFirstKits();
	}

	protected virtual void StartGame()
	{
		ResetInputBuffer();

		scoreMultiplier = defaultScoreMultiplier;
		if (WatchAdScoreMultiplier)
		{
			scoreMultiplier *= Config.GetFloat(Config.kAdScoreMultiplier);
		}
		if (Inventory.BuildingPerks.Get(Inventory.BuildingPerkTypes.ScoreIncrease) > 0)
		{
			scoreMultiplier *= DefaultVariables.Get("PerkScore");
		}
	}

	/// <summary>
	/// End-of-round bookkeeping. It runs before the subclass switches to the EOR screen, so the
	/// death is counted and UIEOR is set up first.
	/// </summary>
	protected virtual void GameCompleted()
	{
		currentCharacterStats.AddDeath();
		currentCharacterStats.gamesPlayed++;

		if (currentScore > Inventory.Currencies.Get(highscoreKey))
		{
			Inventory.Currencies.Set(highscoreKey, currentScore, true);
		}

		if (currentScore > Inventory.Currencies.Get(Inventory.CurrencyTypes.AllMinigamesHighscore))
		{
			Inventory.Currencies.Set(Inventory.CurrencyTypes.AllMinigamesHighscore, currentScore, true);
		}

		RegisterScore();
		AchievementManager.RegisterCoinAchievement(miniGameType, currentTokens);

		SaveHandler.IncrementInt(SaveHandler.kNumGamesPlayed);
		PlayerPrefs.SetInt("GamesPlayedForFPP", PlayerPrefs.GetInt("GamesPlayedForFPP") + 1);
		PlayerPrefs.SetInt("GamesPlayedForRateMe", PlayerPrefs.GetInt("GamesPlayedForRateMe") + 1);

		Dictionary<string, object> props = new Dictionary<string, object>();
		props["score"] = currentScore;
		props["tokens"] = currentTokens;
		Analytics.LogEvent(string.Format(Analytics.kEvMinigameComplete, miniGameType, currentCharacterStats.id), props);

		ManagersMaster.UIMaster.UIEOR.Init(currentCharacterStats);
		WatchAdScoreMultiplier = false;
	}

	/// <summary>
	/// Spawns the safe-impact effect at the position and flashes the character.
	/// </summary>
	protected virtual void PlaySafeImpactPFX(Vector3 _position)
	{
		if (ManagersMaster.PFXManager.GetPFX(safeImpactPFXName, out safeImpactPFX))
		{
			safeImpactPFX.transform.position = _position;
			safeImpactPFX.Play(true);
		}

		if (characterFlash)
		{
			characterFlash.OnSafeHit();
		}
	}

	/// <summary>
	/// Called after currentScore changed; the score achievements follow it during the round.
	/// </summary>
	protected void ScoreUpdated()
	{
		RegisterScore();
	}

	protected void CoinCollected()
	{
		AchievementManager.RegisterCoinAchievement(miniGameType, currentTokens);
	}

	/// <summary>
	/// One token per coin, times PerkTokens in whole tokens while a tokens building perk runs, kept
	/// in the round count, the character's count and the HUD.
	/// </summary>
	protected void CollectCash(Vector3 _worldPos, CameraTypes _camera)
	{
		bool perk = Inventory.BuildingPerks.Get(Inventory.BuildingPerkTypes.TokensIncrease) > 0 || Inventory.BuildingPerks.Get(Inventory.BuildingPerkTypes.TokensIncrease2) > 0;
		coinTokens += perk ? DefaultVariables.Get("PerkTokens") : 1f;
		int tokens = Mathf.FloorToInt(coinTokens) - currentTokens;

		Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, tokens, false);
		currentTokens += tokens;
		currentCharacterStats.tokensCollected += tokens;
		ManagersMaster.UIMaster.HUDManager.SetTokens(currentTokens);
	}
	#endregion

	#region Private methods
	private void ResetInputBuffer()
	{
		inputBufferTimer = 0f;
		inputBufferFrameCount = 0;
	}

	private void ReleasePause()
	{
		if (isPaused)
		{
			isPaused = false;
			Time.timeScale = timeScaleBeforePause;
		}
	}

	/// <summary>
	/// Accumulative achievements get the score gained since the last call.
	/// </summary>
	private void RegisterScore()
	{
		int delta = currentScore - registeredScore;
		registeredScore = currentScore;

		AchievementManager.RegisterMiniGameScoreAchievement(miniGameType, currentScore, delta);
		AchievementManager.RegisterCharacterScoreAchievement(miniGameType, currentCharacterStats.id, currentScore, delta);
	}

	private void ApplyGameplayPerks()
	{
		perksApplied = true;
		HandleGameplayPerks();
	}

	private void AddGameplayPerk(PerkTypes _type, float _amount)
	{
		// Extra lives are read from the character directly, never from added perks.
		if (_type == PerkTypes.ExtraLives)
		{
			return;
		}

		ManagersMaster.PerkManager.AddPerk(_type, _amount);
		addedPerks.Add(new Perk(_type, _amount));
	}

	private void RemoveGameplayPerks()
	{
		if (!perksApplied)
		{
			return;
		}

		perksApplied = false;
		ResetGameplayPerks();

		for (int i = 0; i < addedPerks.Count; i++)
		{
			ManagersMaster.PerkManager.RemovePerk(addedPerks[i].type, addedPerks[i].amount);
		}

		addedPerks.Clear();
	}
	#endregion
}
