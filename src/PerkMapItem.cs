/*
 * A map building that lets the player start a timed building perk by watching a rewarded ad, and
 * shows that perk's state in the map UI and a HUD notification. Init takes the shared
 * BuildingPerkManager and AssignParameters stores the PerkMapItemInfo, and both must run before
 * Update, HandleBuiltUI or UniqueUIFillValue, which use them. Perk state is not cached: each call
 * asks the manager for the perk of info.perkType, and null means no perk is active. Saving and
 * loading round-trip a MapItemSaveData through JSON, and loading then runs Update so the
 * notification matches the restored state.
 */
using System;
using UnityEngine;

public class PerkMapItem : MapItem {

	/// <summary>
	/// Left null if AssignParameters receives a MapItemInfo of another type, because the cast uses
	/// "as".
	/// </summary>
	private PerkMapItemInfo info;
	private BuildingPerkManager perkManager;

	private MapItemSaveData saveData = new MapItemSaveData();

	// We need to override this so we know where to navigate the UI when selecting this type of MapItem
	public override UIMap.Hierarchies GetRepairedUIHierarchy() {
		return UIMap.Hierarchies.PerkActivation;
	}

	public override float UniqueUIFillValue() {
		// No active perk gives a fill of 0, so the bar shows empty rather than failing.
		if (perkManager.GetPerk(info.perkType) != null) {
			return perkManager.GetPerk(info.perkType).PerkProgressFillAmount;
		}

		return 0;
	}

	public override void TriggerBuildingSpecificAction() {
		// The ad is offered only when watching is allowed and the video is loaded; otherwise the
		// player gets a one-button popup and no perk.
		if (Analytics.CanWatchRewardedAd() && Analytics.IsAdReady(Analytics.kAdVideo)) {
            Analytics.ShowOfflineRewardedAd(
                Analytics.kAdVideo,
                true,
                BuildingPerkManager.GetAnalyticsPerkRewardId(info.perkType),
                1,
                null,
                delegate(string scope, UpsightReward reward, bool timedOut) {
                    // A timed-out ad grants nothing; the perk is created only when the callback
                    // reports no timeout.
                    if (!timedOut) {
                        perkManager.CreatePerk(info.perkType);
                    }
                }
            );
		} else {
            PopupWindowUI popupWindowUI = ManagersMaster.UIMaster.UIWindowPopup;
            var popupInfo = new PopupMessageBase.PopupInfo(
                "Ads not ready", 
                null, 
                "Ads are not ready right now, please make sure you're connected to the internet", 
                "OK", 
                PopupWindowContainer.PopupIDs.GenericSingleButton, 
                string.Empty, 
                null, 
                null);
            popupWindowUI.PopupOrQueue(popupInfo);
		}
	}

	public override BuildingNotification GetNotification(BuildingHUDNotificationType _notificationType) {
		// A notification from the base class wins; only when it returns null is the PerkActive
		// type handled here, and any other type ends as null with an error logged.
		BuildingNotification buildingNotification = base.GetNotification(_notificationType);

        if (buildingNotification != null) {
            return buildingNotification;
        }

		switch (_notificationType) {
			case BuildingHUDNotificationType.PerkActive:
				// Stored in the inherited activeNotification field and bound to this building
				// before being returned.
				activeNotification = ManagersMaster.UIMaster.UIMap.GetBuildingHUDNotification(_notificationType);
                activeNotification.Init(this);
				buildingNotification = activeNotification;
				break;
		}

        if (buildingNotification == null) {
            Debug.LogError("GetNotification is returning null for notification type " + _notificationType);
        }

		return buildingNotification;
	}

	public override void HandleBuiltUI() {
        // Shows the remaining time to the perk's end time, or all zeros when no perk is active.
        uiMap.perkActiveCountdownTxt.text = perkManager.GetPerk(info.perkType) != null
            ? TimerUtils.GetTimeDifference(perkManager.GetPerk(info.perkType).endTime, DateTime.Now, "HH:mm:ss")
            : "00:00:00";

		uiMap.boostDurationFill.value = UniqueUIFillValue();
		uiMap.boostAvailable.SetActive(perkManager.GetPerk(info.perkType) == null);
		uiMap.boostDescriptionTxt.text = perkManager.GetPerkDescription(info.perkType);
		// Must follow the line above, since it reads boostAvailable's new state, so exactly one of
		// the two objects is shown.
		uiMap.boostLocked.SetActive(!uiMap.boostAvailable.activeSelf);
	}

    public override void Init() {
        base.Init();

        perkManager = ManagersMaster.BuildingPerkManager;
    }

	public override void AssignParameters(Map _parentMap, MapItemInfo _info) {
		base.AssignParameters(_parentMap, _info);

		info = _info as PerkMapItemInfo;
	}

	public override string Serialize() {
		saveData.RegisterSaveData(this);
		string json = JsonUtility.ToJson(saveData);

        return json;
	}

	public override void ReadSaveData(string _serializedString) {
		saveData = JsonUtility.FromJson<MapItemSaveData>(_serializedString);
		ReadSaveData(saveData);
        // Refreshes the notification right after loading instead of waiting for the next update.
        Update();
	}

    public override void Update() {
        base.Update();

        // Update perk activation notification progress bar
        if (CurrentMapItemState == MapItemState.Built) {
            // While built, an active perk keeps the PerkActive bar in step with its progress; once
            // the perk is gone, the notification is removed.
            if (perkManager.GetPerk(info.perkType) != null) {
                GetNotification(BuildingHUDNotificationType.PerkActive).UpdateFillProgress(UniqueUIFillValue());
            } else {
                RemoveNotification();
            }
        }
    }
}
