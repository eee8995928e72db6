// The map screen of the scene: the HUD with the building badges, the building panel with its repair, speed-up,
// collect, boost and claim buttons, the badge and coin label prefabs, the coin flyout, and the travel screens.
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scene
{
    static partial void BuildMapPart(UIMaster _ui, WorldSpaceMaster _world)
    {
        UIMap map = _ui.GetComponentInChildren<UIMap>(true);
        PanelManager panels = _ui.GetComponentInChildren<PanelManager>(true);

        GameObject hud = MapNode(map.transform, "HUD");
        map.hudAnimController = MapToggle(hud);
        Set(map, "buildingNotificationContainer", MapNode(hud.transform, "Badges").transform);
        foreach (string badge in new[] { "newMapNotification", "newMiniGameNotification" })
        {
            GameObject go = MapNode(hud.transform, badge);
            go.SetActive(false);
            Set(map, badge, go);
        }

        // The building panel; its "Transitioning" clip runs the registered action and the completion flash.
        GameObject info = MapNode(map.transform, "BuildingInfo");
        map.buildingInfoAnimController = MapToggle(info);
        info.AddComponent<UIMapNotifier>();
        EngineHost.AddAnimationEvent(map.buildingInfoAnimController.animator, "Transitioning", "CallAction", "PlayFlashIfNecessary");
        Set(map, "buildingNameTxt", Child<Text>(info.transform, "Name"));
        Set(map, "buildingAttributeTxt", Child<Text>(info.transform, "Description"));

        Transform demolished = MapNode(info.transform, "Demolished").transform;
        Set(map, "demolishedHierarchiesToEnable", new[] { demolished.gameObject });
        Set(map, "costToRepairTxt", new[] { Child<Text>(demolished, "Cost") });
        Set(map, "timeToRepairTxt", Child<Text>(demolished, "Time"));
        Set(map, "buildingHUDAchievements", Enumerable.Range(1, 3).Select(i => Child<BuildingHUDAchievement>(demolished, "Mission" + i)).ToArray());
        Set(map, "repairButtonActive", MapButton(demolished, "Repair", map.RegisterRepair));
        Set(map, "repairButtonLocked", MapButton(demolished, "RepairLocked", map.BuildingRepairLockedPressed));

        Transform repairing = MapNode(info.transform, "InConstruction").transform;
        Set(map, "inConstructionHierarchiesToEnable", new[] { repairing.gameObject });
        Set(map, "buildingProgressFillBar", Child<Slider>(repairing, "Progress"));
        Set(map, "buildingProgressCountdownTxt", Child<Text>(repairing, "Countdown"));
        Set(map, "speedUpButton", MapButton(repairing, "SpeedUp", map.RegisterSpeedUp));

        Transform coins = MapNode(info.transform, "CoinCollection").transform;
        Set(map, "coinCollectionHierarchiesToEnable", new[] { coins.gameObject });
        map.tokensAvailable = MapButton(coins, "Collect", map.TriggerBuildingSpecificAction);
        map.tokensEmpty = MapNode(coins, "Empty");
        map.collectedTokensTxt = Child<Text>(coins, "Amount");

        Transform perk = MapNode(info.transform, "PerkActivation").transform;
        Set(map, "perkActivationHierarciesToEnable", new[] { perk.gameObject });
        map.boostAvailable = MapButton(perk, "Boost", map.TriggerBuildingSpecificAction);
        map.boostLocked = MapNode(perk, "Active");
        map.boostDurationFill = Child<Slider>(perk, "Duration");
        map.boostDescriptionTxt = Child<Text>(perk, "Description");
        map.perkActiveCountdownTxt = Child<Text>(perk, "Countdown");

        Transform character = MapNode(info.transform, "CharacterUnlocked").transform;
        Set(map, "characterUnlockedHierarchiesToEnable", new[] { character.gameObject });
        Set(map, "characterUnlockedNameTxt", Child<Text>(character, "Name"));
        MapButton(character, "Claim", map.ClaimCharacter);

        Set(map, "repairNotificationPrefab", MapBadge<RepairInProgressNotification>("RepairInProgress", null));
        Set(map, "cashNotificationPrefab", MapBadge<CashNotification>("CashActive", b => b.CollectCash));
        Set(map, "perkNotificationPrefab", MapBadge<PerkNotification>("PerkActive", null));
        Set(map, "characterToUnlockNotificationPrefab", MapBadge<SelectBuildingNotification>("CharacterUnlocked", b => b.SelectBuilding));
        Set(map, "achUnlockedNotSeenNotificationPrefab", MapBadge<AchievementUnlockedNotification>("AchievementUnlocked", b => b.SelectBuilding));
        Set(map, "readyToRepairNotification", MapBadge<ReadyToRepairNotification>("ReadyToRepair", b => b.SelectBuilding));

        // The "+n" label of collected coins, recycled by the event of the clip it plays when shown.
        GameObject label = EngineHost.NewPrefab("CoinCollected");
        label.AddComponent<UIBuildingHUDCoinCollected>();
        Animator labelAnimator = Child<Animator>(label.transform, "Anim");
        labelAnimator.gameObject.AddComponent<UIBuildingHUDCoinCollectedNotifier>();
        EngineHost.SetDefaultState(labelAnimator, "Show");
        EngineHost.AddAnimationEvent(labelAnimator, "Show", "Recycle");
        Fill.All(label);
        Set(map, "coinCollectedNotificationPrefab", label);

        // The coin that flies straight from a cash building to the token counter.
        GameObject flyout = EngineHost.NewPrefab("PFX_CashFlyout");
        flyout.AddComponent<ParticleSystem>();
        HUDPickupFlyout pickup = flyout.AddComponent<HUDPickupFlyout>();
        Transform[] pickups = { MapNode(flyout.transform, "Coin").transform };
        Set(pickup, "transformsToMove", pickups);
        Set(pickup, "shrinkTargets", pickups);
        Set(pickup, "randomVelocity", 0f);
        Fill.All(flyout);
        PFXManager pfx = _ui.transform.parent.GetComponentInChildren<PFXManager>(true);
        FieldInfo pfxPrefabs = typeof(PFXManager).GetField("pfxPrefabs", BindingFlags.Instance | BindingFlags.NonPublic);
        pfxPrefabs.SetValue(pfx, ((GameObject[])pfxPrefabs.GetValue(pfx) ?? new GameObject[0]).Append(flyout).ToArray());

        BuildTravel(_ui, panels);
    }

    /// <summary>
    /// The station's travel screen with a button a map (its progress, and Go while it is unlocked) and Back, and the
    /// transition screen whose clip, played when it opens, moves to the chosen map and returns to the map screen.
    /// </summary>
    static void BuildTravel(UIMaster _ui, PanelManager _panels)
    {
        UITravel travel = _ui.GetComponentInChildren<UITravel>(true);
        foreach (MapType type in maps.Select(m => m.map))
        {
            UITravelButton button = Child<UITravelButton>(travel.transform, type.ToString());
            Set(button, "mapType", type);
            Set(button, "builtCountTxt", Child<Text>(button.transform, "Built"));
            Set(button, "totalCountTxt", Child<Text>(button.transform, "Total"));
            Set(button, "fillBar", Child<Image>(button.transform, "Fill"));
            GameObject go = MapButton(button.transform, "Go", button.Navigate);
            go.GetComponent<Button>().onClick.AddListener(() => _panels.EnableScreen(PanelID.TravelTransition));
            Set(button, "unlockedState", go);
            Set(button, "lockedState", MapNode(button.transform, "Locked"));
        }
        GameObject back = MapButton(travel.transform, "Back", travel.OnBackPressed);
        back.GetComponent<Button>().onClick.AddListener(travel.Switch);

        GameObject transition = _ui.canvasRectTransform.Find("TravelTransition").gameObject;
        Animator animator = transition.AddComponent<Animator>();
        transition.AddComponent<UITravelNotifier>();
        transition.AddComponent<UIMapNotifier>();
        EngineHost.SetDefaultState(animator, "Travel");
        EngineHost.AddAnimationEvent(animator, "Travel", "Navigate", "ReturnToMap");
    }

    static GameObject MapNode(Transform _parent, string _name)
    {
        GameObject go = new GameObject(_name);
        go.transform.SetParent(_parent, false);
        return go;
    }

    static GameObject MapButton(Transform _parent, string _name, UnityAction _onClick)
    {
        Button button = Child<Button>(_parent, _name);
        button.onClick.AddListener(_onClick);
        return button.gameObject;
    }

    /// <summary>A panel shown and hidden by its animator's "On" bool.</summary>
    static AnimToggle MapToggle(GameObject _panel)
    {
        AnimToggle toggle = _panel.AddComponent<AnimToggle>();
        toggle.animator = _panel.AddComponent<Animator>();
        return toggle;
    }

    /// <summary>A badge prefab that follows its building, with a button when tapping it does something.</summary>
    static GameObject MapBadge<T>(string _name, System.Func<T, UnityAction> _onClick) where T : BuildingNotification
    {
        GameObject prefab = EngineHost.NewPrefab(_name);
        T badge = prefab.AddComponent<T>();
        if (_onClick != null)
        {
            prefab.AddComponent<Button>().onClick.AddListener(_onClick(badge));
        }
        Fill.All(prefab);
        return prefab;
    }
}
