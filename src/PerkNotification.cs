using UnityEngine;

/// <summary>
/// Used to show a HUD notification with a fill progress above a building with an active perk
/// </summary>
public class PerkNotification : BuildingNotification 
{
    [SerializeField]
    UnityEngine.UI.Image fill;

    private void Awake()
    {
        notificationType = BuildingHUDNotificationType.PerkActive;
    }

    /// <summary>
    /// _fillValue goes straight into Image.fillAmount, which Unity clamps to the range 0 to 1.
    /// </summary>
    public override void UpdateFillProgress(float _fillValue)
    {
        fill.fillAmount = _fillValue;
    }

    /// <summary>
    /// Returns this object to the pool under the PerkActive type, so it matches the type set in
    /// Awake.
    /// </summary>
    public override void OnRecycle()
    {
        base.OnRecycle();
        if(ManagersMaster.UIMaster.UIMap)
        {
            ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.PerkActive, gameObject);
        }
    }
}
