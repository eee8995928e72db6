/*
 * Owns one map's MapItems and keeps them in step with save data, lock state and visuals. Init must
 * run first: it gathers every child MapItem, including inactive ones, and assigns each its
 * database info. It then loads and writes back saved state, spawns artwork, caches the mesh
 * renderers and reads the lock state, all of which OnEnable uses. Each enable reloads the items,
 * swaps destruction meshes by built fraction, applies locked or unlocked materials, snaps the
 * camera, may queue popups and starts map music. Each disable saves every item under a MapItem_
 * key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class Map : MonoBehaviour 
{
	public enum LockState
	{
		Locked,
		UnlockedButNotSeen,
		Unlocked
	}

    #region Private variables
    /// <summary>
    /// Stored by SaveMapLockState as its name, under "Locked_" plus mapType.
    /// </summary>
    private LockState lockState;

    /// <summary>
    /// Destruction meshes are spaced by half of the built fraction: mesh 0 covers 0 to 0.5, mesh 1
    /// covers 0.5 to 1, and a third mesh would start at 1.
    /// </summary>
    private const float mapDestructionSwapIncrement = 0.5f;
    #endregion

    #region Inspector variables
    public MapType mapType = MapType.Tier1_Map1;
    public MiniGameType minigameUnlockedWithMap = MiniGameType.Unset;

	public GameObject[] mapDestructionMeshes;

    public GameObject[] trainStationObjectsToDisable;
    public GameObject train;
    #endregion

    #region Public variables
    [HideInInspector]
    public MapItem[] mapItems;
	#endregion

	#region Public properties
	public LockState CurrentLockState
	{
		get
		{
			return lockState;
		}
	}

	private MeshRenderer[] allSubMeshes;
	#endregion

	public MapInfo mapInfo;

	public float BuiltPercentage
	{
		get
		{
			// Built items divided by the total, both skipping autoBuild items; 3 of 4 gives 0.75.
			// With no counted items this is 0/0, which is NaN, and every comparison in
			// RefreshMapDestructionState is then false.
			return GetNumberOfBuiltMapItems()/GetTotalNumberOfMapItems ();
		}
	}

	#region Public methods
	public void Init()
	{
		mapInfo = ManagersMaster.WorldSpaceMaster.MapManager.GetMapInfo (mapType);
		//get all MapItems, also while the map is inactive, as every map but the first starts
		mapItems = GetComponentsInChildren<MapItem>(true);
		// init all MapItems
		for (int i = 0; i < mapItems.Length; i++)
		{
			MapItemInfo mapItemInfo = ManagersMaster.WorldSpaceMaster.MapManager.GetMapItemInfo (mapItems [i].id);
			if(mapItemInfo != null)
			{
				// Items whose id has no database entry are only logged and receive no parameters.
				mapItems [i].AssignParameters (this, mapItemInfo);
			}
			else
			{
				Debug.LogError ("No MapItemInfo found in database with id "+mapItems [i].id);
			}
		}
		// Saved state is read before it is written back, so items without a saved key get their
		// freshly assigned state stored.
		RefreshMapItemsFromSave ();
        SaveMapItems();
        SpawnMapArtwork();
		// Collected after SpawnArtwork, so any renderers it adds under this map are included in
		// material swaps.
		allSubMeshes = GetComponentsInChildren<MeshRenderer>(true);
        RefreshMapLockState();
	}

    void OnEnable()
    {
        // Reloads items on every enable, so state saved while the map was inactive is applied
        // before the visuals refresh.
        RefreshMapItemsFromSave();
        RefreshMapDestructionState();
        ToggleMapMaterials();

		// First view after an unlock hides the new-map badge and marks the map seen; this is only
		// persisted when SaveMapLockState is called.
		if (lockState == LockState.UnlockedButNotSeen) 
		{
			ManagersMaster.UIMaster.UIMap.ToggleNewMapNotification (false);
			lockState = LockState.Unlocked;
		}

        // With int arguments the upper bound is excluded, so the index is valid, but this needs at
        // least one MapItem.
        int rand = UnityEngine.Random.Range(0, mapItems.Length);
        PinchZoom pinchZoom = ManagersMaster.WorldSpaceMaster.MapManager.PinchZoom;
        // Jumps instantly, at time 0, to a random building at minimum zoom; DelaySnap then eases
        // back to the default view.
        pinchZoom.StartSnappingTo(mapItems[rand].cameraFocusLocation.position, pinchZoom.minZoom, 0f);

        StartCoroutine(DelaySnap());

		if (ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown ("chapter_three_loot_box_Select_Done") && 
			ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown ("chapter_environments_Danger")) 
		{
			// The first Popup_FPP showing waits until the play counter reaches
			// GamesPlayedBeforeFPP. Showing it records a start time and resets the counter, so the
			// second showing counts from zero.
			if (PlayerPrefs.GetInt ("HasSeenFPP") == 0) 
			{
				if (PlayerPrefs.GetInt ("GamesPlayedForFPP") >= DefaultVariables.GetInt ("GamesPlayedBeforeFPP")) 
				{
					PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo (string.Empty, null, string.Empty, string.Empty, PopupWindowContainer.PopupIDs.Popup_FPP, string.Empty, null, null);
					ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue (popupInfo);

					ManagersMaster.FPPManager.SetStartFPPTime (DateTime.Now);
					PlayerPrefs.SetInt ("HasSeenFPP", 1);
					PlayerPrefs.SetInt ("GamesPlayedForFPP", 0);
				}
			} 
			else if (PlayerPrefs.GetInt ("HasSeenFPPAgain") == 0 && 
				PlayerPrefs.GetInt ("GamesPlayedForFPP") >= DefaultVariables.GetInt ("GamesPlayedBeforeFPPSecondViewing") &&
				ManagersMaster.FPPManager.IsFPPActive() &&
				IAPManager.Instance.HasPurchasedFPP() == false) 
			{
				PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo (string.Empty, null, string.Empty, string.Empty, PopupWindowContainer.PopupIDs.Popup_FPP, string.Empty, null, null);
				ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue (popupInfo);

				PlayerPrefs.SetInt ("HasSeenFPPAgain", 1);
			}

			// No flag is set here, so every enable that passes these checks queues the prompt
			// again.
			bool hasResolvedRateMe = PlayerPrefs.GetInt ("HasResolvedRateMe") == 1;
			int timesPlayed = PlayerPrefs.GetInt ("GamesPlayedForRateMe");
			if (ManagersMaster.MinigameManager.PlayedThisSession && !hasResolvedRateMe && timesPlayed >= DefaultVariables.GetInt ("GamesPlayedBeforeRateMe")) 
			{
				PopupMessageBase.PopupInfo popupInfo = new PopupMessageBase.PopupInfo (string.Empty, null, string.Empty, string.Empty, PopupWindowContainer.PopupIDs.AreYouEnjoyingPopup, string.Empty, null, null);
				ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue (popupInfo);
			}
		}

        List<AudioObject> getMusic = AudioController.GetPlayingAudioObjectsInCategory("Music_Map", true);
        // Starts map music only when nothing in that category is already playing, so re-enabling
        // does not restart it.
        if (getMusic.Count == 0)
        {
            AudioController.Play("Music_Map");
        }

        Resources.UnloadUnusedAssets();
        for (int i = 0; i < 8; i++)
        {
            GC.Collect();
        }
    }

	public void SetLockState(LockState newState)
	{
		lockState = newState;
	}
	
	public void RefreshMapLockState()
	{
		// A missing key defaults to Unlocked only for the map whose enum value is 0; every other
		// map starts Locked.
		lockState = UnityUtil.ParseEnum<LockState>(SaveHandler.GetString("Locked_" + mapType, (int)mapType == 0 ? "Unlocked" : "Locked"));
	}

	public void CheckForLockStateUpdate()		
	{
		// A locked map that the manager now reports as unlocked moves to UnlockedButNotSeen; a map
		// already waiting to be seen just shows the new-map badge again.
		if(CurrentLockState ==  LockState.Locked && ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(mapType))
		{
			ManagersMaster.WorldSpaceMaster.MapManager.UnlockMap (mapType);
			lockState = LockState.UnlockedButNotSeen;
		}
		else if(CurrentLockState == LockState.UnlockedButNotSeen)
		{
			ManagersMaster.UIMaster.UIMap.ToggleNewMapNotification (true);
		}
	}

    IEnumerator DelaySnap()
    {
        // Wait two frames so that the focus camera has a chance to set the map chain to true before we make the snap call
        yield return null;
        yield return null;
        PinchZoom pinchZoom = ManagersMaster.WorldSpaceMaster.MapManager.PinchZoom;
        // Eases over one second to the default position at maximum zoom.
        pinchZoom.StartSnappingTo(pinchZoom.defaultPos, pinchZoom.maxZoom, 1f);
    }

    void OnDisable()
    {
        // Pairs with the reload in OnEnable, so changes made while the map was shown survive the
        // next enable.
        SaveMapItems();
    }

	public void SaveMapLockState()
	{
		SaveHandler.SetString ("Locked_" + mapType, CurrentLockState.ToString ());
        SaveHandler.Flush(false);
    }

    void RefreshMapItemsFromSave()
    {
        for (int i = 0; i < mapItems.Length; i++)
        {
            MapItem mapItem = mapItems[i];
            // Same key format that SaveMapItems writes.
            string getSaveDataKey = "MapItem_" + mapItem.id;
            if (!SaveHandler.HasKey(getSaveDataKey))
            {
                continue;
            }
            mapItems[i].ReadSaveData(SaveHandler.GetString(getSaveDataKey, string.Empty));
        }
    }

    void SpawnMapArtwork()
    {
        for (int i = 0; i < mapItems.Length; i++)
        {
            mapItems[i].SpawnArtwork();
        }
    }

    public void SaveMapItems()
    {
        for (int i = 0; i < mapItems.Length; i++)
        {
            SaveHandler.SetString("MapItem_" + mapItems[i].id, mapItems[i].Serialize());
        }
        SaveHandler.Flush(false);
    }

    public float GetNumberOfBuiltMapItems()
    {
        int numBuilt = 0;
        for (int i = 0; i < mapItems.Length; i++)
        {
            MapItem mapItem = mapItems[i];
            // autoBuild items count neither as built nor in the total.
            if (mapItem.Info.autoBuild)
            {
                continue;
            }
            if (mapItem.CurrentMapItemState == MapItem.MapItemState.Built ||
                mapItem.CurrentMapItemState == MapItem.MapItemState.BuiltWithCharLocked)
            {
                numBuilt++;
            }
        }
        return numBuilt;
    }

    public int GetTotalNumberOfMapItems()
    {
        int numItems = 0;
        for (int i = 0; i < mapItems.Length; i++)
        {
            if (mapItems[i].Info.autoBuild)
            {
                continue;
            }
            numItems++;
        }
        return numItems;
    }

    public void RefreshMapDestructionState()
    {
        // At 0.6, mesh 0 fails 0.6 < 0.5 and hides, while mesh 1 passes 0.6 >= 0.5 and 0.6 < 1.0
        // and shows. At 1.0 mesh 1 hides as well.
        float percentFinished = BuiltPercentage;
        for (int i = 0; i < mapDestructionMeshes.Length; i++)
        {
            // If the built percentage has reached this mesh's threshold, show this mesh
            bool conditionMet = percentFinished >= (i * mapDestructionSwapIncrement);

            // Hide it again once the threshold of the next mesh is reached
            bool activeNext = percentFinished < ((i + 1) * mapDestructionSwapIncrement);

            mapDestructionMeshes[i].SetActive(conditionMet && activeNext);
        }
    }

    /// <summary>
    /// This function swaps out material for the entire map and refreshes the character art on the map
    /// </summary>
    public void ToggleMapMaterials()
    {
        bool mapUnlocked = ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(mapType);

		for (int i = 0, cached = allSubMeshes.Length; i < cached; i++) 
		{
			if (allSubMeshes [i] != null) 
			{
				// Every cached renderer gets the same shared material, one of the manager's two,
				// and null entries are skipped.
				allSubMeshes [i].sharedMaterial = mapUnlocked ? ManagersMaster.WorldSpaceMaster.MapManager.unlockedMaterial : ManagersMaster.WorldSpaceMaster.MapManager.lockedMaterial;
			}
		}

		//handle materials for characters on the map
		for (int i = 0; i < mapItems.Length; i++) 
		{
			mapItems [i].HandleCharacterArt ();
		}
    }

    public void ToggleTrainStation(bool _state)
    {
        for (int i = 0, cached = trainStationObjectsToDisable.Length; i < cached; i++)
        {
            trainStationObjectsToDisable[i].SetActive(_state);
        }
        if (train)
        {
            train.layer = _state ? 0 : 17; //0 is default, 17 is ignorePC
        }
    }
	#endregion
}
