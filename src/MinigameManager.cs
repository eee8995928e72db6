/*
 * Keeps the minigames listed on WorldSpaceMaster in a table by type. It forwards FixedUpdate,
 * Update, LateUpdate and player trigger and collision events to the current one. LoadMiniGame
 * unloads the current game before activating the requested one in NotStarted, and StartMiniGame
 * moves it to InPlay. Init must run before any load, because it fills the table.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinigameManager : MonoBehaviour 
{
	private MiniGame[] minigames;

	private MiniGame currentMiniGame;

	private Dictionary<MiniGameType, MiniGame> miniGameDictionary = new Dictionary<MiniGameType, MiniGame>();
	#region Public Properties
	public MiniGame CurrentMiniGame { get { return currentMiniGame; } }

	public bool PlayedThisSession { get; private set; }
	#endregion
	#region Public Methods
	public void Init()
	{
		minigames = ManagersMaster.WorldSpaceMaster.minigames;
		
		PlayedThisSession = false;

		// Every listed minigame is initialised, duplicates included, before the table is built; a
		// duplicate type keeps its first entry.
		for (int i = 0; i < minigames.Length; i++)
		{
			minigames[i].Init();
		}

		for (int i = 0; i < minigames.Length; i++)
		{
			if(!miniGameDictionary.ContainsKey(minigames[i].miniGameType))
			{
				miniGameDictionary.Add(minigames[i].miniGameType, minigames[i]);
			}
			else
			{
				Debug.LogError("Duplicate minigames found with same type " + minigames[i].miniGameType + " in WorldSpaceMaster.");
			}
		}
	}

	/// <summary>
	/// The current game is unloaded even when the requested type is unknown, which then throws. HUD
	/// rings show only for AeroplaneCruise and flags only for SkiAdventure.
	/// </summary>
	public void LoadMiniGame(MiniGameType _miniGame)
	{
		UnloadMiniGame();

		if(miniGameDictionary.ContainsKey(_miniGame))
		{
			currentMiniGame = miniGameDictionary[_miniGame];

			currentMiniGame.gameObject.SetActive(true);

			currentMiniGame.SetState(MiniGameStates.NotStarted);

			ManagersMaster.UIMaster.HUDManager.ToggleRings(_miniGame == MiniGameType.AeroplaneCruise);
			ManagersMaster.UIMaster.HUDManager.ToggleFlags(_miniGame == MiniGameType.SkiAdventure);
		}
		else
		{
			throw new UnityException("Could not find Mini Game prefab of type '" + _miniGame + "'");
		}
	}
	
	/// <summary>
	/// Does nothing without a loaded game. Otherwise it marks the session as played and pauses the
	/// Music_Map audio category.
	/// </summary>
	public void StartMiniGame()
	{
		if(currentMiniGame)
		{
			PlayedThisSession = true;

			currentMiniGame.SetState(MiniGameStates.InPlay);

			AudioController.PauseCategory("Music_Map", 0.0f);
		}
	}
	
	/// <summary>
	/// True when any minigame other than AeroplaneCruise has its "LockState_" save value at 1.
	/// MapManager.UnlockMap writes that value when a map first unlocks its minigame.
	/// </summary>
	public bool HasNewMinigame()
	{
		for(int i = 0; i < minigames.Length; ++i)
		{
			MiniGame minigame = minigames[i];
			
			if(minigame.miniGameType == MiniGameType.AeroplaneCruise)
			{
				continue;
			}
			
			string minigameLockSaveKey = "LockState_" + minigame.miniGameType;
			
			if(SaveHandler.GetInt(minigameLockSaveKey, 0) == 1)
			{
				return true;
			}
		}
		
		return false;
	}
	
	private void FixedUpdate()
	{
		if (currentMiniGame)
		{
			currentMiniGame.FixedUpdateGamePlay();
		}
	}

	private void Update()
	{
		if(currentMiniGame)
		{
			currentMiniGame.UpdateGamePlay();
		}
	}

	private void LateUpdate()
	{
		if(currentMiniGame)
		{
			currentMiniGame.PostUpdateGamePlay();
		}
	}
	
	public void UnloadMiniGame()
	{
		if(currentMiniGame != null)
		{
			currentMiniGame.Unload();
		}
	}

	/// <summary>
	/// Requires a loaded minigame; like the two forwarders below, it passes the event straight
	/// through.
	/// </summary>
	public void RegisterCollider(Collider _other)
	{
		currentMiniGame.HandlePlayerTriggerEnter(_other);
	}
	
	public void RegisterCollision(Collision _collision)
	{
		currentMiniGame.HandlePlayerCollision(_collision);
	}
	
	public void RegisterTriggerExit(Collider _other)
	{
		currentMiniGame.HandlePlayerTriggerExit(_other);
	}

	/// <summary>
	/// Restarts by loading the same type again, which unloads it and returns it to NotStarted.
	/// </summary>
	public void ResetCurrentMiniGame()
	{
		if(currentMiniGame)
		{
			LoadMiniGame(currentMiniGame.miniGameType);
		}
	}
	#endregion
	#region private Methods
	/// <summary>
	/// Returns the localised name, or a placeholder naming the type when the type has no case.
	/// </summary>
	public string GetNameFromMiniGame(MiniGameType _gameType)
	{
		string out_name = "";

		switch(_gameType)
		{
			case MiniGameType.PyramidRun: out_name = LocManager.Translate("minigame_pyramidrun"); break;
			case MiniGameType.SpaceDrift: out_name = LocManager.Translate("minigame_spacedrift"); break;
			case MiniGameType.AeroplaneCruise: out_name = LocManager.Translate("minigame_aeroplanecruise"); break;
			case MiniGameType.SkiAdventure: out_name = LocManager.Translate("minigame_skiadventure"); break;
			default: out_name = "<minigame name not found with mini game type '" + _gameType + "'>"; break;
		}

		return out_name;
	}
	#endregion
}
