using UnityEngine;

/// <summary>
/// Used to show a HUD notification above a building when an achievement is unlocked
/// </summary>
public class AchievementUnlockedNotification : BuildingNotification
{
    private void Awake()
    {
        notificationType = BuildingHUDNotificationType.AchievementUnlocked;
    }

    /// <summary>
    /// Unlike the base SelectBuilding, this registers the item with false as the second argument.
    /// </summary>
    public void SelectBuilding()
    {
        ManagersMaster.WorldSpaceMaster.MapManager.RegisterActiveMapItem(mapItem, false);
    }

    /// <summary>
    /// Clears the anchor first, then returns this object to the map's pool under the
    /// AchievementUnlocked type, if the map UI still exists.
    /// </summary>
    public override void OnRecycle()
    {
        base.OnRecycle();
        if(ManagersMaster.UIMaster.UIMap)
        {
            ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.AchievementUnlocked, gameObject);
        }
    }
}
