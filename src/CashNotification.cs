using UnityEngine;

/// <summary>
/// Used to show a HUD notification above a building when its cash is ready to be collected
/// </summary>
public class CashNotification : BuildingNotification
{
    private void Awake()
    {
        notificationType = BuildingHUDNotificationType.CashActive;
    }

    /// <summary>
    /// Lets the building run its collect action, then plays the coin sound.
    /// </summary>
    public void CollectCash()
    {
        mapItem.TriggerBuildingSpecificAction();

        AudioController.Play("UI_World_CoinCollect");
    }

    /// <summary>
    /// Returns this object to the map's pool under the CashActive type, but only while the map UI
    /// exists.
    /// </summary>
    public override void OnRecycle()
    {
        base.OnRecycle();
        if (ManagersMaster.UIMaster.UIMap)
        {
            ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.CashActive, gameObject);
        }
    }
}
