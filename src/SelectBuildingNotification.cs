using UnityEngine;

/// <summary>
/// Used to show a HUD notification above a building when its character is unlocked
/// </summary>
public class SelectBuildingNotification : BuildingNotification
{
    private void Awake()
    {
        notificationType = BuildingHUDNotificationType.CharacterUnlocked;
    }
    
    /// <summary>
    /// Returns this object to the pool under the CharacterUnlocked type, but only while the map UI
    /// exists.
    /// </summary>
    public override void OnRecycle()
    {
        base.OnRecycle();
        if (ManagersMaster.UIMaster.UIMap)
        {
            ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.CharacterUnlocked, gameObject);
        }
    }
}
