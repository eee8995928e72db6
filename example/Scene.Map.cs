// The map screen of the scene: the HUD with the building badges, the building panel with its repair, speed-up,
// collect, boost and claim buttons, the badge and coin label prefabs, the coin flyout, and the travel screens.
using System.Linq;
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

        GameObject hud = Node(map.transform, "HUD");
        map.hudAnimController = MapToggle(hud);
        Set(map, "buildingNotificationContainer", Node(hud.transform, "Badges").transform);
        foreach (string badge in new[] { "newMapNotification", "newMiniGameNotification" })
        {
            GameObject go = Node(hud.transform, badge);
            go.SetActive(false);
            Set(map, badge, go);
        }

        // The building panel; its "Transitioning" clip runs the registered action and the completion flash.
        GameObject info = Node(map.transform, "BuildingInfo");
        map.buildingInfoAnimController = MapToggle(info);
        info.AddComponent<UIMapNotifier>();
        EngineHost.AddAnimationEvent(map.buildingInfoAnimController.animator, "Transitioning", "CallAction", "PlayFlashIfNecessary");
        Set(map, "buildingNameTxt", Child<Text>(info.transform, "Name"));
        Set(map, "buildingAttributeTxt", Child<Text>(info.transform, "Description"));

        Transform demolished = Node(info.transform, "Demolished").transform;
        Set(map, "demolishedHierarchiesToEnable", new[] { demolished.gameObject });
        Set(map, "costToRepairTxt", new[] { Child<Text>(demolished, "Cost") });
        Set(map, "timeToRepairTxt", Child<Text>(demolished, "Time"));
        Set(map, "buildingHUDAchievements", Enumerable.Range(1, 3).Select(i => Child<BuildingHUDAchievement>(demolished, "Mission" + i)).ToArray());
        Set(map, "repairButtonActive", UIButton(demolished, "Repair", map.RegisterRepair).gameObject);
        Set(map, "repairButtonLocked", UIButton(demolished, "RepairLocked", map.BuildingRepairLockedPressed).gameObject);

        Transform repairing = Node(info.transform, "InConstruction").transform;
        Set(map, "inConstructionHierarchiesToEnable", new[] { repairing.gameObject });
        Set(map, "buildingProgressFillBar", Child<Slider>(repairing, "Progress"));
        Set(map, "buildingProgressCountdownTxt", Child<Text>(repairing, "Countdown"));
        Set(map, "speedUpButton", UIButton(repairing, "SpeedUp", map.RegisterSpeedUp).gameObject);

        Transform coins = Node(info.transform, "CoinCollection").transform;
        Set(map, "coinCollectionHierarchiesToEnable", new[] { coins.gameObject });
        map.tokensAvailable = UIButton(coins, "Collect", map.TriggerBuildingSpecificAction).gameObject;
        map.tokensEmpty = Node(coins, "Empty");
        map.collectedTokensTxt = Child<Text>(coins, "Amount");

        Transform perk = Node(info.transform, "PerkActivation").transform;
        Set(map, "perkActivationHierarciesToEnable", new[] { perk.gameObject });
        map.boostAvailable = UIButton(perk, "Boost", map.TriggerBuildingSpecificAction).gameObject;
        map.boostLocked = Node(perk, "Active");
        map.boostDurationFill = Child<Slider>(perk, "Duration");
        map.boostDescriptionTxt = Child<Text>(perk, "Description");
        map.perkActiveCountdownTxt = Child<Text>(perk, "Countdown");

        Transform character = Node(info.transform, "CharacterUnlocked").transform;
        Set(map, "characterUnlockedHierarchiesToEnable", new[] { character.gameObject });
        Set(map, "characterUnlockedNameTxt", Child<Text>(character, "Name"));
        UIButton(character, "Claim", map.ClaimCharacter);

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
        GameObject flyout = PFX("PFX_CashFlyout");
        HUDPickupFlyout pickup = flyout.AddComponent<HUDPickupFlyout>();
        Transform[] pickups = { Node(flyout.transform, "Coin").transform };
        Set(pickup, "transformsToMove", pickups);
        Set(pickup, "shrinkTargets", pickups);
        Set(pickup, "randomVelocity", 0f);
        Fill.All(flyout);
        AddPFX(_world, flyout);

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
            Set(button, "unlockedState", UIButton(button.transform, "Go", button.Navigate, () => _panels.EnableScreen(PanelID.TravelTransition)).gameObject);
            Set(button, "lockedState", Node(button.transform, "Locked"));
        }
        UIButton(travel.transform, "Back", travel.OnBackPressed, travel.Switch);

        GameObject transition = _ui.canvasRectTransform.Find("TravelTransition").gameObject;
        Animator animator = transition.AddComponent<Animator>();
        transition.AddComponent<UITravelNotifier>();
        transition.AddComponent<UIMapNotifier>();
        EngineHost.SetDefaultState(animator, "Travel");
        EngineHost.AddAnimationEvent(animator, "Travel", "Navigate", "ReturnToMap");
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
