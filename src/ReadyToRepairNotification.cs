using UnityEngine;

/// <summary>
/// Used to show a HUD notification above a building that can be repaired now
/// </summary>
public class ReadyToRepairNotification : BuildingNotification
{
    private void Awake()
    {
        notificationType = BuildingHUDNotificationType.ReadyToRepair;
    }

    /// <summary>
    /// Returns this object to the pool under the ReadyToRepair type, but only while the map UI
    /// exists.
    /// </summary>
    public override void OnRecycle()
    {
        base.OnRecycle();
        if (ManagersMaster.UIMaster.UIMap)
        {
            ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.ReadyToRepair, gameObject);
        }
    }
}
