/*
 * Drives one building through demolished, repairing and built states. AssignParameters sets it up,
 * calling Init first, and ReadSaveData restores saved progress. StartRepair stamps a start time,
 * and Update compares it with the wall clock each frame until OnRepairComplete changes the state,
 * saves, and refreshes the map lock states. StartRepair and OnRepairComplete follow the state
 * change with SpawnArtwork, which asks MapManager for the prefab that matches the state and
 * rebuilds any character art. One activeNotification is shared by every HUD path: GetNotification
 * swaps it and RemoveNotification recycles it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/**
 * Abstract base class for a map item. Subclasses define the UI hierarchy shown once repaired, their built UI, and how they are saved.
 */
public abstract class MapItem : MonoBehaviour {
    /// <summary>
    /// A repair runs in this order: Demolished until StartRepair, then Repairing until the timer
    /// runs out, then Built or BuiltWithCharLocked depending on whether the info names a character.
    /// </summary>
    public enum MapItemState {
        Demolished,
        Repairing,
        BuiltWithCharLocked,
        Built
    }

    private MapItemState mapItemState;
    public string id;

    public Transform artContainer;
    public Transform notificationAnchor;
    public Transform cameraFocusLocation;
    [Header("Optional")]
    public Transform characterSpawnLocation;
    public Transform characterContainer;

    // Times
    public DateTime startBuildTime;
    /// <summary>
    /// Always derived as startBuildTime plus timeToRepairInSeconds. Only startBuildTime is saved,
    /// so the end time is rebuilt after loading or after a speed-up.
    /// </summary>
    public DateTime endBuildTime;
    private TimeSpan timeSpan;
    /// <summary>
    /// Seconds elapsed since startBuildTime, refreshed only while Repairing.
    /// </summary>
    private float buildProgress;
    /// <summary>
    /// The repair duration in seconds, set by AssignParameters from the info's minutes; 2 minutes
    /// gives 120.
    /// </summary>
    private float timeToRepairInSeconds;

    // Misc
    protected BuildingNotification activeNotification;

    // Cached components
    public Transform cachedTransform;

    // Refs to info
    public virtual MapItemInfo Info {
        get { return info; }
    }

    private MapItemInfo info;
    protected UIMap uiMap;
    private Map parentMap;

    private PinchZoom pinchZoom {
        get { return ManagersMaster.WorldSpaceMaster.MapManager.PinchZoom; }
    }

    private Animator animator;

    public bool hasBeenSeenByUIOnRepair = false;

    /// <summary>
    /// Writes the time left until endBuildTime into the label in HH:mm:ss form.
    /// </summary>
    public void SetCountDownText(Text _text) {
        _text.text = TimerUtils.GetTimeDifference(endBuildTime, DateTime.Now, "HH:mm:ss");
    }

    /// <summary>
    /// The fraction of the repair done. With 120 seconds to repair and 30 elapsed it gives 0.25. It
    /// can reach or pass 1 on the frame the timer runs out, before OnRepairComplete changes the
    /// state.
    /// </summary>
    public float BuildProgressFillAmount {
        get { return buildProgress / timeToRepairInSeconds; }
    }

    public MapItemState CurrentMapItemState {
        get { return mapItemState; }
    }

    /// <summary>
    /// Only stores the state. Callers that also need new art must call SpawnArtwork, as StartRepair
    /// and OnRepairComplete do.
    /// </summary>
    public void SetMapItemState(MapItemState _state) {
        mapItemState = _state;
    }

    /// <summary>
    /// True when no repair achievement is still NotAchieved, so both Achieved and
    /// AchievedButNotSeen count. An item with no achievements is always ready.
    /// </summary>
    public bool AchievementsCompleted {
        get {
            for (int i = 0; i < Info.repairAchievements.Length; i++) {
                if (AchievementManager.GetAchievement(Info.repairAchievements[i]).AchievementState == AchievementState.NotAchieved) {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// True when at least one repair achievement is AchievedButNotSeen, and false for an item with
    /// none. ReadSaveData shows the AchievementUnlocked marker from this value, and OnSelect clears
    /// that marker.
    /// </summary>
    private bool AchievementsCompletedButNotSeen {
        get {
            for (int i = 0; i < Info.repairAchievements.Length; i++) {
                if (AchievementManager.GetAchievement(Info.repairAchievements[i]).AchievementState == AchievementState.AchievedButNotSeen) {
                    return true; // At least one achievement is achieved but not seen
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The Info check skips items not yet assigned. The ReadyToRepair marker appears only when the
    /// map is unlocked, all achievements are met and the token balance covers costToRepair.
    /// </summary>
    void OnEnable() {
        if (Info != null
            && CurrentMapItemState == MapItemState.Demolished
            && ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(parentMap.mapType)
            && AchievementsCompleted
            && Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens) >= Info.costToRepair
        ) {
            GetNotification(BuildingHUDNotificationType.ReadyToRepair);
        }
    }

    /// <summary>
    /// Init runs first so that the animator, UIMap and cached transform exist for later calls. This
    /// must precede ReadSaveData, whose end-time calculation needs timeToRepairInSeconds.
    /// </summary>
    public virtual void AssignParameters(Map _parentMap, MapItemInfo _info) {
        Init();

        parentMap = _parentMap;
        info = _info;
        timeToRepairInSeconds = info.timeToRepair * 60;

        // Auto-built items start as Built with no repair, though a later ReadSaveData can
        // overwrite the state.
        if (info.autoBuild) {
            mapItemState = MapItemState.Built;
        }
    }

    /// <summary>
    /// Recycles the HUD marker so a disabled item leaves none on screen; OnEnable decides again on
    /// re-enable.
    /// </summary>
    void OnDisable() {
        RemoveNotification();
    }

    #region UI
    protected void PlayPulse() {
        animator.SetTrigger("Select");
    }

    /// <summary>
    /// Clears the reference even when there is no marker, so GetNotification always starts fresh.
    /// </summary>
    public void RemoveNotification() {
        if (activeNotification) {
            activeNotification.OnRecycle();
        }

        activeNotification = null;
    }

    public abstract UIMap.Hierarchies GetRepairedUIHierarchy();

    /// <summary>
    /// _percentage is a fraction of the current build duration. With 600 seconds and 0.5,
    /// startBuildTime moves 300 seconds earlier and UpdateBuildEndTime moves the end with it.
    /// UpdateRepairTime then sees 300 more seconds of progress.
    /// </summary>
    public void SpeedUpBuildByPercentage(float _percentage) {
        TimeSpan buildDuration = endBuildTime.Subtract(startBuildTime);
        startBuildTime = startBuildTime.AddSeconds(-buildDuration.TotalSeconds * _percentage);

        UpdateBuildEndTime();
    }

    /// <summary>
    /// Pulses the building and hands it to the UIMap as active. It marks seen achievements, moves
    /// the object to the active item's layer and snaps the camera to its focus point.
    /// </summary>
    public virtual void OnSelect(bool _zoomCameraIn) {
        PlayPulse();

        uiMap.RegisterActiveMapItem(this);

        // Remove "AchievementUnlocked" notification after the map item has been selected; its
        // achievements have now been seen
        if (CurrentMapItemState == MapItemState.Demolished && AchievementsCompletedButNotSeen) {
            RemoveNotification();
            for (int i = 0; i < Info.repairAchievements.Length; i++) {
                Achievement achievement = AchievementManager.GetAchievement(Info.repairAchievements[i]);
                if (achievement.AchievementState == AchievementState.AchievedButNotSeen) {
                    achievement.SetAchievementState(AchievementState.Achieved);
                }
            }
        }

        // Set recursively so every child of the art shares the layer; SpawnArtwork reapplies it
        // after the art is replaced.
        UnityUtil.SetLayerRecursive(gameObject, 17);

        // Zooming in snaps to pinchZoom.minZoom and starts the zoomed-in wobble. Otherwise the
        // camera snaps with a zoom argument of 0 and no callback.
        if (_zoomCameraIn) {
            pinchZoom.StartSnappingTo(cameraFocusLocation.position, pinchZoom.minZoom, -1f, pinchZoom.ActivateZoomedInWobble);
        } else {
            pinchZoom.StartSnappingTo(cameraFocusLocation.position, 0f, -1f, null);
        }
    }

    /// <summary>
    /// Puts every child on layer 0, then puts only the root back on layer 14, which undoes
    /// OnSelect.
    /// </summary>
    public virtual void OnDeselect() {
        UnityUtil.SetLayerRecursive(gameObject, 0);
        gameObject.layer = 14;
    }
    #endregion UI

    #region Setup and Save

    /// <summary>
    /// Caches the Animator, UIMap and transform, which PlayPulse and OnSelect rely on.
    /// </summary>
    public virtual void Init() {
        animator = GetComponent<Animator>();
        uiMap = ManagersMaster.UIMaster.UIMap;
        cachedTransform = transform;
    }

    public abstract string Serialize();

    public abstract void ReadSaveData(string _serializedString);

    /// <summary>
    /// Shared loader for subclasses. It restores the state, the start time from ticks and the seen
    /// flag, then rebuilds endBuildTime. Art is not respawned here.
    /// </summary>
    protected void ReadSaveData(MapItemSaveData _saveData) {
        mapItemState = UnityUtil.ParseEnum<MapItemState>(_saveData.mapItemState);
        startBuildTime = new DateTime(_saveData.startBuildTime);
        hasBeenSeenByUIOnRepair = _saveData.hasBeenSeenByUIOnRepair;

        UpdateBuildEndTime();

        // Show "AchievementUnlocked" notification if the map item is locked but has at least one achievement achieved but not yet seen
        if (CurrentMapItemState == MapItemState.Demolished && AchievementsCompletedButNotSeen) {
            GetNotification(BuildingHUDNotificationType.AchievementUnlocked);
        }
    }

    public abstract void TriggerBuildingSpecificAction();

    public abstract void HandleBuiltUI();

    public abstract float UniqueUIFillValue();

    /**
 * Spawns the appropriate silhoutte, building, or repairing artwork object based on where we are in the process.
 **/
    public void SpawnArtwork() {
        // Old art is removed first so one art instance sits under artContainer. Passing false
        // keeps the prefab's local placement under the container.
        artContainer.ClearChildObjects();
        Instantiate<GameObject>(
            GameObjectManager.GetPrefab(ManagersMaster.WorldSpaceMaster.MapManager.GetPrefabPathForMapItem(Info, CurrentMapItemState)),
            artContainer,
            false
        );

        HandleCharacterArt();

        // New art comes in on its prefab's layers, so the active item's layer is applied again.
        if (ManagersMaster.UIMaster.UIMap.IsActiveItem(this)) {
            UnityUtil.SetLayerRecursive(gameObject, 17);
        }
    }

    /// <summary>
    /// Runs only when both character transforms are assigned. The spawn point is switched on and
    /// the container emptied first. Repairing and Built then hide the spawn point, while Demolished
    /// and BuiltWithCharLocked spawn the item's character.
    /// </summary>
    public void HandleCharacterArt() {
        if (characterSpawnLocation != null && characterContainer != null) {
            characterSpawnLocation.gameObject.SetActive(true);
            characterContainer.ClearChildObjects();
            switch (CurrentMapItemState) {
                case MapItemState.Repairing:
                case MapItemState.Built:
                    characterContainer.ClearChildObjects();
                    characterSpawnLocation.gameObject.SetActive(false);
                    break;
                case MapItemState.BuiltWithCharLocked:
                    CharacterManager.CreateCharacter(Info.characterId, characterContainer);
                    break;
                case MapItemState.Demolished:
                    GameObject character = CharacterManager.CreateCharacter(Info.characterId, characterContainer);
                    // While the parent map is locked, every CharacterMapMaterialHandler in the new
                    // character is set to its locked look, inactive ones included.
                    if (!ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(parentMap.mapType)) {
                        CharacterMapMaterialHandler[] charMatHandlers = character.GetComponentsInChildren<CharacterMapMaterialHandler>(true);
                        for (int i = 0; i < charMatHandlers.Length; i++) {
                            if (charMatHandlers[i] != null) {
                                charMatHandlers[i].SetLocked();
                            }
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Asking for the type already shown returns that marker unchanged. Otherwise the old marker is
    /// recycled and one of the four listed types is fetched and bound to this item. Any other type
    /// leaves no marker and returns null.
    /// </summary>
    public virtual BuildingNotification GetNotification(BuildingHUDNotificationType _notificationType) {
        if (HasBuildingNotification(_notificationType)) {
            return activeNotification;
        }

        RemoveNotification();

        switch (_notificationType) {
            case BuildingHUDNotificationType.RepairInProgress:
            case BuildingHUDNotificationType.CharacterUnlocked:
            case BuildingHUDNotificationType.AchievementUnlocked:
            case BuildingHUDNotificationType.ReadyToRepair:
                activeNotification = ManagersMaster.UIMaster.UIMap.GetBuildingHUDNotification(_notificationType);
                activeNotification.Init(this);
                break;
        }

        return activeNotification;
    }

    public bool HasBuildingNotification(BuildingHUDNotificationType _notificationType) {
        return activeNotification && activeNotification.notificationType == _notificationType;
    }

    /// <summary>
    /// Only repairing items do work each frame.
    /// </summary>
    public virtual void Update() {
        if (CurrentMapItemState == MapItemState.Repairing) {
            UpdateRepairTime();
        }
    }

    /// <summary>
    /// Stamps the start from the local clock, computes the end, shows the repair art and saves at
    /// once so the start time survives a restart. No currency is taken here.
    /// </summary>
    public void StartRepair() {
        startBuildTime = DateTime.Now;
        endBuildTime = startBuildTime.AddSeconds(timeToRepairInSeconds);

        // Set the build progress to at the start
        buildProgress = 0;

        SetMapItemState(MapItemState.Repairing);
        SpawnArtwork();
        Save();
    }

    /// <summary>
    /// Logs and counts the repair, picks the built state, and refreshes art, marker and map
    /// destruction. Feedback plays only when this item is selected. Map lock states are refreshed
    /// before saving, since a finished building can raise another map's unlock percentage.
    /// </summary>
    public virtual void OnRepairComplete() {
        string eventName = string.Format(Analytics.kEvBuildingRepaired, parentMap.mapType.ToString().ToLower());
        Dictionary<string, object> param = new Dictionary<string, object>();
        param.Add("id", id);
        param.Add("duration", timeToRepairInSeconds);
        Analytics.LogEvent(eventName, param);
        SaveHandler.IncrementInt("num_buildings_repaired");
        SetMapItemState(string.IsNullOrEmpty(Info.characterId) ? MapItemState.Built : MapItemState.BuiltWithCharLocked);
        SpawnArtwork();
        RemoveNotification();
        parentMap.RefreshMapDestructionState();
        if (uiMap.IsActiveItem(this)) {
            uiMap.PlayFlash();
            uiMap.RegisterSetAppropriateUI();
            AudioController.Play("UI_World_HouseComplete");
        }

        ManagersMaster.WorldSpaceMaster.MapManager.RefreshMapLockStates();

        Save();

        // Find out if the new unlock fires an environment currently.
        ManagersMaster.UIMaster.UIMap.StartEnvironmentIfNecessary();
    }

    /// <summary>
    /// Each item saves under "MapItem_" plus its id, so ids must be unique or saves overwrite one
    /// another.
    /// </summary>
    public void Save() {
        SaveHandler.SetString("MapItem_" + id, Serialize());
    }

    /**
* Updates the repair time, and if done repairing, finished.
**/
    private void UpdateRepairTime() {
        // Progress comes from wall-clock time since startBuildTime, not from frame deltas, so a
        // repair also advances while the game is closed.
        timeSpan = DateTime.Now.Subtract(startBuildTime);
        buildProgress = (float) timeSpan.TotalSeconds;

        // GetNotification returns the RepairInProgress marker already shown, so only the first
        // call creates one.
        GetNotification(BuildingHUDNotificationType.RepairInProgress).UpdateFillProgress(BuildProgressFillAmount);

        // Completion moves the state off Repairing, which stops Update from calling this again.
        if (buildProgress >= timeToRepairInSeconds) {
            OnRepairComplete();
        }
    }

    /**
 * Updates the build end time to the current build start time + the time to repair.
 **/
    private void UpdateBuildEndTime() {
        endBuildTime = startBuildTime.AddSeconds(timeToRepairInSeconds);
    }
    #endregion Save
}
