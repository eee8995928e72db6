/*
 * Drives the map screen's building panel and HUD. Selecting a map item through
 * RegisterActiveMapItem swaps the HUD for the building-info panel. The item's state then decides
 * which groups of UI objects are shown, and Update refreshes them each frame for repairing and
 * built items. Buttons that must wait for a panel animation go through RegisterAction, which
 * stores a callback and fires the animator's Transitioning trigger; CallAction later runs that
 * callback once and clears it. Building notifications are pooled per type in static dictionaries
 * that Init rebuilds, so Init must run before any notification is requested.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIMap : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance. Init clears it and refills it with one stack per non-zero
    /// notification type, so indexing it before Init throws KeyNotFoundException.
    /// </summary>
    static Dictionary<BuildingHUDNotificationType, RecycleStack> notificationRecycleStacks = new Dictionary<BuildingHUDNotificationType, RecycleStack>();
    /// <summary>
    /// Only the seven types added in Init have a prefab; a request for any other type logs an error
    /// and returns null.
    /// </summary>
    static Dictionary<BuildingHUDNotificationType, GameObject> notificationPrefabs = new Dictionary<BuildingHUDNotificationType, GameObject>();
    /// <summary>
    /// One-shot flag: StartEnvironmentIfNecessary resets it to false and skips its screen changes
    /// that single time.
    /// </summary>
    public static bool IsEnteringHospitalFromEOR = false;
    /// <summary>
    /// Each value is its own bit, so states can be combined. None is bit 0 rather than zero, and no
    /// group in ToggleHierarchies reads that bit, so passing None hides every group.
    /// </summary>
    [Flags]
    public enum Hierarchies
    {
        None = 1 << 0,
        Demolished = 1 << 1,
        InConstruction = 1 << 2,
        CoinCollection = 1 << 3,
        PerkActivation = 1 << 4,
        CharacterUnlocked = 1 << 5,
    }

    /// <summary>
    /// Same bit layout. HUD drives the HUD animation and the notification container, and
    /// BuildingInfo drives the building-info animation; None matches neither, so it hides all
    /// three.
    /// </summary>
    [Flags]
    public enum ParentHierarchies
    {
        None = 1 << 0,
        HUD = 1 << 1,
        BuildingInfo = 1 << 2,
    }

    [Header("Anims")]
    public AnimToggle hudAnimController;
    public AnimToggle buildingInfoAnimController;
    public Animator buildingCompleteFlash;

    /// <summary>
    /// Each array is one group that ToggleHierarchies shows or hides together, according to the
    /// group's matching Hierarchies bit.
    /// </summary>
    [Header("Hierarchies To Toggle")]
    [SerializeField]
    GameObject[] demolishedHierarchiesToEnable;
    [SerializeField]
    GameObject[] inConstructionHierarchiesToEnable;
    [SerializeField]
    GameObject[] coinCollectionHierarchiesToEnable;
    [SerializeField]
    GameObject[] perkActivationHierarciesToEnable;
    [SerializeField]
    GameObject[] characterUnlockedHierarchiesToEnable;

    [Header("Building Info")]
    [SerializeField]
    private Transform uiBuildingsContainer;
    [SerializeField]
    private Slider buildingProgressFillBar;
    [SerializeField]
    private GameObject repairButtonActive;
    [SerializeField]
    private GameObject repairButtonLocked;

    [Header("Notifications")]
    [SerializeField]
    private Transform buildingNotificationContainer;
    /// <summary>
    /// Set from buildingNotificationContainer in Init, and empty until then.
    /// </summary>
    [HideInInspector]
    public GameObject buildingNotificationContainerGO;
    [SerializeField]
    private GameObject repairNotificationPrefab;
    [SerializeField]
    private GameObject cashNotificationPrefab;
    [SerializeField]
    private GameObject perkNotificationPrefab;
    [SerializeField]
    private GameObject characterToUnlockNotificationPrefab;
    [SerializeField]
    private GameObject achUnlockedNotSeenNotificationPrefab;
    [SerializeField]
    private GameObject cosmeticNewNotification;
    [SerializeField]
    private GameObject coinCollectedNotificationPrefab;
    [SerializeField]
    private GameObject storeNotification;
    [SerializeField]
    private GameObject readyToRepairNotification;
    [SerializeField]
    private GameObject newMapNotification;
    [SerializeField]
    private GameObject newMiniGameNotification;

    [Header("Repaired Specific")]
    public GameObject tokensAvailable;
    public GameObject tokensEmpty;
    public GameObject boostAvailable;
    public GameObject boostLocked;
    public Slider boostDurationFill;
    public Transform flyoutCoinPFXStartLocation;
    [SerializeField]
    private GameObject speedUpButton;

    [Header("Achievements")]
    [SerializeField]
    private BuildingHUDAchievement[] buildingHUDAchievements;

    [Header("Text")]
    [SerializeField]
    private Text mapTitle;
    [SerializeField]
    private Text buildingNameTxt;
    [SerializeField]
    private Text buildingAttributeTxt;
    [SerializeField]
    private Text buildingProgressCountdownTxt;
    /// <summary>
    /// Every entry receives the same repair cost.
    /// </summary>
    [SerializeField]
    private Text[] costToRepairTxt;
    [SerializeField]
    private Text timeToRepairTxt;
    [SerializeField]
    private Text characterUnlockedNameTxt;
    public Text boostDescriptionTxt;
    public Text collectedTokensTxt;
    public Text perkActiveCountdownTxt;

    [Header("Shop")]
    [SerializeField]
    private GameObject shopButton;
    [SerializeField]
    private GameObject shopButtonInactive;

    [SerializeField]
    private GameObject mapLockIcon;
    
    // MapItem data
    private MapItem activeMapItem;
    public MapItem CurrentMapItem{ get { return activeMapItem; } }

    /// <summary>
    /// Pending callback set by RegisterAction; CallAction and DeRegisterActiveMapItem both clear
    /// it.
    /// </summary>
    private System.Action uiSpecificAction;
    /// <summary>
    /// Fraction passed to SpeedUpBuildByPercentage after a rewarded ad, limited to 0..1 in the
    /// inspector.
    /// </summary>
    [Range(0.0f, 1.0f)]
    [SerializeField]
    private float speedUpRewardPercent = 0.3f;

    public bool IsActiveItem(MapItem _mapItem)
    {
        return activeMapItem == _mapItem;
    }

    /// <summary>
    /// Initialise the UI map
    /// </summary>
    public void Init()
    {
        // Clearing first lets Init run again without Add throwing on duplicate keys.
        notificationRecycleStacks.Clear();
        notificationPrefabs.Clear();

        foreach (BuildingHUDNotificationType type in Enum.GetValues(typeof(BuildingHUDNotificationType)))
        {
            // The enum's zero value gets no stack, so notifications of that type can't be pooled.
            if (type == 0)
                continue;

            notificationRecycleStacks.Add(type, new RecycleStack());
        }

        notificationPrefabs.Add(BuildingHUDNotificationType.CashActive, cashNotificationPrefab);
        notificationPrefabs.Add(BuildingHUDNotificationType.PerkActive, perkNotificationPrefab);
        notificationPrefabs.Add(BuildingHUDNotificationType.RepairInProgress, repairNotificationPrefab);
        notificationPrefabs.Add(BuildingHUDNotificationType.CharacterUnlocked, characterToUnlockNotificationPrefab);
        notificationPrefabs.Add(BuildingHUDNotificationType.AchievementUnlocked, achUnlockedNotSeenNotificationPrefab);
        notificationPrefabs.Add(BuildingHUDNotificationType.CoinCollected, coinCollectedNotificationPrefab);
        notificationPrefabs.Add(BuildingHUDNotificationType.ReadyToRepair, readyToRepairNotification);

        buildingNotificationContainerGO = buildingNotificationContainer.gameObject;
    }

    void Start()
    {
        // Readies interstitial and video ad content. The map music starts only if it isn't already
        // playing, so returning to the map doesn't restart the track.
        Analytics.PrepareBillboardContent(Analytics.kAdInterstitial);
        Analytics.PrepareBillboardContent(Analytics.kAdVideo);

        if (!AudioController.IsPlaying("Music_Map"))
        {
            AudioController.Play("Music_Map");
        }
    }

    public void ToggleNewMiniGameNotification(bool _state)
    {
        newMiniGameNotification.SetActive(_state);
    }

    public void ToggleNewMapNotification(bool _state)
    {
        newMapNotification.SetActive(_state);
    }

    public void OnEnable()
    {
        // With a map manager present, the world map is shown along with the cosmetic badge and the
        // currency button.
        if (ManagersMaster.WorldSpaceMaster.MapManager)
        {
            ManagersMaster.WorldSpaceMaster.MapManager.gameObject.SetActive(true);

            cosmeticNewNotification.SetActive(HasNewCosmetic());
            ManagersMaster.UIMaster.UICurrency.ToggleCurrencyBtn(true);
        }

        // While the hospital Go_To tutorial screen is up, the chapter, environment and hospital
        // tutorial checks are skipped.
        if (!ManagersMaster.FTUEManager.GetScreen("chapter_hospital_three_Go_To").gameObject.activeSelf)
        {
            ManagersMaster.FTUEManager.ShowAppropriateChapter();

            StartEnvironmentIfNecessary();

            ManagersMaster.FTUEManager.ShowHospitalFtueIfNecessary("chapter_hospital_two_Start");
        }

        // Starting tokens are added on every enable until the welcome chapter screen is recorded
        // as shown.
        if (!ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown("chapter_one_welcome_Start"))
        {
            Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, DefaultVariables.GetInt("StartingTokens"), false);
        }

        // The shop button stays inactive until the loot box tutorial screen has been shown.
        bool ftueShown = ManagersMaster.FTUEManager.HasScreenAlreadyBeenShown("chapter_three_loot_box_Start");
        ShowShop(ftueShown);

        ToggleNewMiniGameNotification(ManagersMaster.MinigameManager.HasNewMinigame());

        ManagersMaster.PFXManager.ClearCachedPFX();
    }

    public void ShowShop(bool toggle)
    {
        shopButton.SetActive(toggle);
        shopButtonInactive.SetActive(!toggle);

        if (toggle)
        {
            CheckForFreeChest();
        }
    }

    void CheckForFreeChest()
    {
        // The saved value is a DateTime in ToBinary form. The default "0" maps to the earliest
        // DateTime, so a player with no stored time sees the badge. Example: a time stored 90
        // minutes ago with a 60-minute gap gives 90 >= 60, so the badge is on.
        TimeSpan remainingTime = DateTime.Now - DateTime.FromBinary(Convert.ToInt64(SaveHandler.GetString("FreeChestTime", "0")));
        storeNotification.SetActive(remainingTime.TotalMinutes >= DefaultVariables.GetInt("MinutesBetweenFreeChests"));
    }

    public void PlayFlash()
    {
        if (activeMapItem == null)
        {
            return;
        }

        // The completion flash plays once per item: only for the built states, and only while
        // hasBeenSeenByUIOnRepair is still false; the flag is then set.
        switch (activeMapItem.CurrentMapItemState)
        {
            case MapItem.MapItemState.Built:
            case MapItem.MapItemState.BuiltWithCharLocked:
            {
                if (!activeMapItem.hasBeenSeenByUIOnRepair)
                {
                    buildingCompleteFlash.SetTrigger("On");
                    activeMapItem.hasBeenSeenByUIOnRepair = true;
                }
            }
            break;
        }
    }

    /// <summary>
    /// Rebuilds the preview of the active item inside uiBuildingsContainer. The container is
    /// emptied and the prefab for the item's current state is instantiated. SetLayerRecursive moves
    /// it to layer 5, Unity's UI layer. It is placed at the art container's world position with the
    /// item's rotation and scale. Requires an active item.
    /// </summary>
    public void SpawnUIBuilding()
    {
        uiBuildingsContainer.ClearChildObjects();

        string prefabPath = ManagersMaster.WorldSpaceMaster.MapManager.GetPrefabPathForMapItem(activeMapItem.Info, activeMapItem.CurrentMapItemState);
        GameObject prefab = GameObjectManager.GetPrefab(prefabPath);

        GameObject uiBuilding = Instantiate(prefab, uiBuildingsContainer, false);
        uiBuilding.SetLayerRecursive(5);
        uiBuilding.transform.position = activeMapItem.artContainer.position;
        uiBuilding.transform.rotation = activeMapItem.transform.rotation;
        uiBuilding.transform.localScale = activeMapItem.transform.localScale;
    }

    public void OnDisable()
    {
        // Mirrors OnEnable by hiding the world map manager when the screen closes.
        if (ManagersMaster.WorldSpaceMaster.MapManager)
        {
            ManagersMaster.WorldSpaceMaster.MapManager.gameObject.SetActive(false);
        }
    }

	public void RegisterActiveMapItem(MapItem _mapItem)
	{
        // Only the first selection swaps the HUD for the building panel. Moving from one item to
        // another keeps the panel up and only refreshes its contents.
        if (activeMapItem == null)
        {
            ToggleParentHierarchies(UIMap.ParentHierarchies.BuildingInfo);
        }

		activeMapItem = _mapItem;
		SetAppropriateUI();
		SetText(activeMapItem);

        AudioController.Play("UI_World_HouseSelect");
	}

	public void DeRegisterActiveMapItem(bool _toggleHierarchies = false)
	{
        // The pending action is always dropped. The item is cleared and the HUD restored only when
        // _toggleHierarchies is true; otherwise activeMapItem stays set and
        // StartEnvironmentIfNecessary returns at once.
        uiSpecificAction = null;

        if (_toggleHierarchies)
        {
		    activeMapItem = null;
            ToggleParentHierarchies(UIMap.ParentHierarchies.HUD);
        }

        ManagersMaster.FTUEManager.CompleteFTUEScreenIfNecessary();

        StartEnvironmentIfNecessary();
	}

    public void StartEnvironmentIfNecessary()
    {
        // Runs only when no item is selected.
        if (activeMapItem != null)
            return;

        // Returns while the FTUE panel is open, unless the hospital end screen is the one showing.
        if (!ManagersMaster.FTUEManager.GetScreen("chapter_hospital_End").gameObject.activeSelf
            && ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE))
            return;

        if (IsEnteringHospitalFromEOR)
        {
            IsEnteringHospitalFromEOR = false;
            return;
        }

        ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.Travel);
        ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.FreeCharacters);
 
        // Example: Dumbville at 0.3 built shows the environments tutorial; at exactly 0.25 it
        // doesn't.
        if (ManagersMaster.WorldSpaceMaster.MapManager.GetMap(MapType.Dumbville).BuiltPercentage > 0.25f)
        {
            ManagersMaster.FTUEManager.ShowScreenIfNecessary("chapter_environments_Start");
        }
    }

	public void SetMapTitle(string _title)
	{
		mapTitle.text = _title;
	}

	public void SetAppropriateUI()
	{
		// Maps the item's state to UI groups and requires an active item. Built takes whatever
		// flags the item returns from GetRepairedUIHierarchy.
		switch (activeMapItem.CurrentMapItemState)
		{
			case MapItem.MapItemState.Demolished:
			{
				ToggleHierarchies(Hierarchies.Demolished);
                // Demolished also fills in the cost, achievements, timer and repair buttons, then
                // queues the achievement animations.
                InitDemolishedSpecificUI();
                UpdateAchievementAnims();
                break;
			}
			case MapItem.MapItemState.Repairing:
			{
				ToggleHierarchies(Hierarchies.InConstruction);
                break;
			}
			case MapItem.MapItemState.Built:
			{
                ToggleHierarchies(activeMapItem.GetRepairedUIHierarchy());
                break;
			}
			case MapItem.MapItemState.BuiltWithCharLocked:
			{
				characterUnlockedNameTxt.text = CharacterManager.GetCharacterParams(activeMapItem.Info.characterId).LocalisedName;
				ToggleHierarchies(Hierarchies.CharacterUnlocked);
				break;
			}
		}

        // During the tutorial the speed-up button is hidden whatever the state, and nothing in
        // this method turns it back on.
        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE))
        {
            speedUpButton.SetActive(false);
        }
	}

    public void ClaimCharacter()
    {
        // Does nothing unless the item has a character ID and is in BuiltWithCharLocked. The
        // unlock screen opens with the character's rarity. The item is then set to Built before
        // SetAppropriateUI, so the panel switches to the built layout. Only after that are its
        // notification removed and its character art updated.
        if (!string.IsNullOrEmpty(activeMapItem.Info.characterId)
              && activeMapItem.CurrentMapItemState == MapItem.MapItemState.BuiltWithCharLocked)
        {
            // The character's rarity value is cast directly to ChestRarities, so both must use the
            // same numbering.
            ChestSystem.ChestRarities rarity = (ChestSystem.ChestRarities)CharacterManager.GetCharacterParams(activeMapItem.Info.characterId).rarity;
            string eventName = string.Format(Analytics.kEvClaimedBuildingCharacter, activeMapItem.Info.characterId.ToLower());
            var data = new Dictionary<string, object>() {{"rarity", rarity.ToString()}};
            Analytics.LogEvent(eventName, data);
            ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Unlock);
            ManagersMaster.UIMaster.UIUnlock.InitUnlock(true, activeMapItem.Info.characterId, rarity);

            activeMapItem.SetMapItemState(MapItem.MapItemState.Built);
            SetAppropriateUI();
            activeMapItem.RemoveNotification();
            activeMapItem.HandleCharacterArt();
        }
    }

    void SetText(MapItem _mapItem)
    {
		buildingNameTxt.text = LocManager.Translate(_mapItem.Info.titleId);
		buildingAttributeTxt.text = LocManager.Translate(_mapItem.Info.descriptionId);
    }

    void Update()
    {
        // Each frame, a repairing item updates the progress bar and countdown text, and built
        // items handle their own UI. Demolished items get no per-frame work.
        if (activeMapItem)
        {
            switch (activeMapItem.CurrentMapItemState)
            {
                case MapItem.MapItemState.Repairing:
                {
                    buildingProgressFillBar.value = activeMapItem.BuildProgressFillAmount;
                    activeMapItem.SetCountDownText(buildingProgressCountdownTxt);
                    break;
                }
                case MapItem.MapItemState.Built:
                case MapItem.MapItemState.BuiltWithCharLocked:
                {
                    activeMapItem.HandleBuiltUI();
                    break;
                }
            }

            // In debug builds, pressing S rebuilds the UI building preview.
            if (Debug.isDebugBuild)
            {
                if (Input.GetKeyDown(KeyCode.S))
                    SpawnUIBuilding();
            }
        }
    }

    public void SpawnCoinCollectedNotification(MapItem _item, int _amountCollected)
    {
        GameObject coinCollectedNotification;

        // Reuses a pooled object when one is available. SetParent with false keeps the object's
        // local layout rather than its world position.
        coinCollectedNotification = notificationRecycleStacks[BuildingHUDNotificationType.CoinCollected].RetrieveOrCreate(coinCollectedNotificationPrefab);
        coinCollectedNotification.transform.SetParent(buildingNotificationContainer, false);
        coinCollectedNotification.GetComponent<UIBuildingHUDCoinCollected>().Init(_item, _amountCollected);
    }

    public void ToggleHierarchies(Hierarchies _hierarchiesToEnable)
    {
        // Each group is active exactly when its bit is set, so one call also hides every group not
        // named. Example: CoinCollection | PerkActivation shows those two groups and hides the
        // demolished, in-construction and character-unlocked ones.
        int i = 0;

        for (i = 0; i < demolishedHierarchiesToEnable.Length; ++i)
        {
            demolishedHierarchiesToEnable[i].SetActive(!((_hierarchiesToEnable & Hierarchies.Demolished) == 0));
        }

        for (i = 0; i < inConstructionHierarchiesToEnable.Length; ++i)
        {
            inConstructionHierarchiesToEnable[i].SetActive(!((_hierarchiesToEnable & Hierarchies.InConstruction) == 0));
        }

        for (i = 0; i < coinCollectionHierarchiesToEnable.Length; ++i)
        {
            coinCollectionHierarchiesToEnable[i].SetActive(!((_hierarchiesToEnable & Hierarchies.CoinCollection) == 0));
        }

        for (i = 0; i < perkActivationHierarciesToEnable.Length; ++i)
        {
            perkActivationHierarciesToEnable[i].SetActive(!((_hierarchiesToEnable & Hierarchies.PerkActivation) == 0));
        }

        for (i = 0; i < characterUnlockedHierarchiesToEnable.Length; ++i)
        {
            characterUnlockedHierarchiesToEnable[i].SetActive(!((_hierarchiesToEnable & Hierarchies.CharacterUnlocked) == 0));
        }
    }

    public void ToggleParentHierarchies(ParentHierarchies _hierarchiesToEnable)
    {
        // The HUD bit controls both the HUD animation and the notification container. Passing HUD
        // alone hides the building-info panel; passing BuildingInfo alone hides the HUD and the
        // notifications.
        hudAnimController.Toggle(!((_hierarchiesToEnable & ParentHierarchies.HUD) == 0));
        buildingNotificationContainer.gameObject.SetActive(!((_hierarchiesToEnable & ParentHierarchies.HUD) == 0));
        buildingInfoAnimController.Toggle(!((_hierarchiesToEnable & ParentHierarchies.BuildingInfo) == 0));
    }

    public void TriggerBuildingSpecificAction()
    {
        activeMapItem.TriggerBuildingSpecificAction();
    }

    void StartRepair()
    {
        // Repeats the repair-button check from InitDemolishedSpecificUI. Either failure logs an
        // error, plays a fail sound and leaves tokens untouched. Example: 5 tokens against a cost
        // of 8 stops here.
        int tokens = Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens);

        // make sure they really have enough tokens to repair
        if (tokens < activeMapItem.Info.costToRepair)
        {
            Debug.LogError("Player doesn't have enough tokens to repair building, yet is able to. This should not be happening.");
            AudioController.Play("UI_Fail");
            return;
        }

        // make sure they've completed the achievements
        if (!activeMapItem.AchievementsCompleted)
        {
            Debug.LogError("Player hasn't done the required achievements to repair building, yet is able to. This should not be happening.");
            AudioController.Play("UI_Fail");
            return;
        }

        // Tokens are taken before the item starts repairing, and SetAppropriateUI then shows the
        // in-construction layout.
        Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Tokens, activeMapItem.Info.costToRepair, false);

        activeMapItem.StartRepair();
        SetAppropriateUI();

        AudioController.Play("UI_World_Repair");
        AudioController.Play("UI_Purchase");
    }

    void InitDemolishedSpecificUI()
    {
        // cost to repair
        for (int i = 0; i < costToRepairTxt.Length; ++i)
        {
            costToRepairTxt[i].text = activeMapItem.Info.costToRepair.ToString();
        }

        // build achivements
        for (int i = 0; i < buildingHUDAchievements.Length; ++i)
        {
            // All slots are hidden first, so a building with fewer achievements than the previous
            // one leaves no stale slots visible.
            buildingHUDAchievements[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < activeMapItem.Info.repairAchievements.Length; ++i)
        {
            // Slot i shows achievement i, so the slot array must be at least as long as
            // repairAchievements or indexing throws.
            buildingHUDAchievements[i].gameObject.SetActive(true);
            buildingHUDAchievements[i].Init(activeMapItem.Info.repairAchievements[i]);
        }

        // time to repair
        timeToRepairTxt.text = TimerUtils.FormatCountdownClock(activeMapItem.Info.timeToRepair);

        // repair buttons
        bool canRepair = activeMapItem.AchievementsCompleted
                           && Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens) >= activeMapItem.Info.costToRepair;
        // Exactly one of the two repair buttons is shown. The active one appears only when the
        // achievements are done and the tokens cover the cost.
        repairButtonActive.SetActive(canRepair);
        repairButtonLocked.SetActive(!canRepair);
    }

    void UpdateAchievementAnims()
    {
        // Only items with at least one repair achievement start the delayed animation refresh.
        if (activeMapItem.Info.repairAchievements.Length > 0)
        {
            StartCoroutine(DelayAchievementAnimUpdate());
        }
    }

    IEnumerator DelayAchievementAnimUpdate()
    {
        // Waits two frames after the slots were activated and initialised. It then updates the
        // animations of every slot, including hidden ones.
        yield return null;
        yield return null;

        for (int i = 0; i < buildingHUDAchievements.Length; ++i)
        {
            buildingHUDAchievements[i].UpdateAnims();
        }
    }

    public void TrySpeedUp()
    {
        // A rewarded ad is shown only when one is allowed and loaded, and the speed-up applies in
        // the callback unless the ad timed out. Otherwise a single-button popup asks the player to
        // check their connection.
        if (Analytics.CanWatchRewardedAd() && Analytics.IsAdReady(Analytics.kAdVideo))
        {
            Analytics.ShowOfflineRewardedAd(Analytics.kAdVideo, true, Analytics.kRewardSpeedUpRepair, 1, null, (s, reward, timedOut) =>
            {
                if (!timedOut)
                {
                    SpeedUp();
                }
            });
        }
        else
        {
            PopupWindowUI popup = ManagersMaster.UIMaster.UIWindowPopup;
            PopupMessageBase.PopupInfo infoPopup = new PopupMessageBase.PopupInfo("Ads not ready", null, "Ads are not ready right now, please make sure you're connected to the internet", "OK", PopupWindowContainer.PopupIDs.GenericSingleButton, string.Empty, null);
            popup.PopupOrQueue(infoPopup);
        }
    }

    void SpeedUp()
    {
        activeMapItem.SpeedUpBuildByPercentage(speedUpRewardPercent);
    }

    public void OnRepairComplete()
    {
        activeMapItem.OnRepairComplete();

        AudioController.Play("UI_World_HouseComplete");
    }

    public void RegisterAction(System.Action _action)
    {
        // Overwrites any callback still pending. The error text in CallAction expects an animation
        // event to call CallAction after this trigger.
        uiSpecificAction = _action;
        buildingInfoAnimController.animator.SetTrigger("Transitioning");
    }

    public void CallAction()
    {
        // Runs the stored callback at most once, then clears it, so a repeated call only logs an
        // error.
        if (uiSpecificAction != null)
        {
            uiSpecificAction();
        }
        else
        {
            Debug.LogError("uiSpecificAction is null but the animation event is being run. Check that RegisterAction(Action _action) is being called");
        }

        uiSpecificAction = null;
    }

    /// <summary>
    /// This wrapper and the two below queue StartRepair, SetAppropriateUI or TrySpeedUp behind the
    /// Transitioning animation via RegisterAction.
    /// </summary>
    public void RegisterRepair()
    {
        RegisterAction(StartRepair);
    }

    public void RegisterSetAppropriateUI()
    {
        RegisterAction(SetAppropriateUI);
    }

    public void RegisterSpeedUp()
    {
        RegisterAction(TrySpeedUp);
    }

    public BuildingNotification GetBuildingHUDNotification(BuildingHUDNotificationType _type)
    {
        GameObject prefab = null;

        // Types without a prefab log an error and return null, so callers must handle a null
        // result. Otherwise the object comes from that type's pool and is parented to the
        // notification container.
        if (notificationPrefabs.ContainsKey(_type))
        {
            prefab = notificationPrefabs[_type];
        }
        else
        {
            Debug.LogError("No Prefab found in notificationPrefabs with type " + _type);
            return null;
        }

        GameObject notification = notificationRecycleStacks[_type].RetrieveOrCreate(prefab);
        notification.transform.SetParent(buildingNotificationContainer, false);
        return notification.GetComponent<BuildingNotification>();
    }

    public void RecycleBuildingNotification(BuildingHUDNotificationType _type, GameObject notification)
    {
        // Returns the object to its type's pool. For an unknown type it only logs an error and
        // leaves the object as it is.
        if (notificationRecycleStacks.ContainsKey(_type))
        {
            notificationRecycleStacks[_type].Recycle(notification);
        }
        else
        {
            Debug.LogError("No Recycle Stack found for notification with type " + _type);
        }
    }

    public bool HasNewCosmetic()
    {
        var collectedCharacterList = CharacterManager.CollectedCharactersIterator;
        int charCount = collectedCharacterList.Count;
        bool hasNewCosmetic = false;

        // ORs the flag over every collected character without stopping early, so HasNewCosmetic is
        // called on each one. An empty collection gives false.
        for (int i = 0; i < charCount; ++i)
        {
            CharacterStats charStats = collectedCharacterList[i];
            hasNewCosmetic |= charStats.HasNewCosmetic();
        }

        return hasNewCosmetic;
    }

    public void BuildingRepairLockedPressed()
    {
        // Reads the map manager's ActiveItem rather than activeMapItem. Missing missions get a
        // locked popup; otherwise the store's not-enough-coins popup opens.
        if (!ManagersMaster.WorldSpaceMaster.MapManager.ActiveItem.AchievementsCompleted)
        {
            PopupMessageBase.PopupInfo popupMessage = new PopupMessageBase.PopupInfo("Locked", null, "You haven't completed the missions to purchase this!", "Okay", PopupWindowContainer.PopupIDs.Default, string.Empty, null);
            ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue(popupMessage);
        }
        else
        {
            ManagersMaster.UIMaster.UIStore.ShowNotEnoughCoinsPopupAndOpen();
        }
    }

    public void RegisterSafetyPledge(bool _pledged)
    {
        string eventName = Analytics.kEvSafetyPledge;
        // Logs the safety pledge analytics event with the player's pledged choice.
        var data = new Dictionary<string, object>() { { "pledged", _pledged } };
        Analytics.LogEvent(eventName, data);
    }

    public void SetMapLockStatus(bool _enabled)
    {
        // Does nothing when no lock icon is assigned.
        if (mapLockIcon)
        {
            mapLockIcon.SetActive(_enabled);
        }
    }
}
