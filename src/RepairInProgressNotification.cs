/*
 * Follows a building with a fill bar for repair progress. On recycle it drops its anchor and hands
 * its GameObject back to the map UI under RepairInProgress.
 */
using UnityEngine;

public class RepairInProgressNotification : BuildingNotification
{
    [SerializeField]
    UnityEngine.UI.Image fill;

    private void Awake()
    {
        notificationType = BuildingHUDNotificationType.RepairInProgress;
    }

    public override void UpdateFillProgress(float _fillValue)
    {
        // Unity's Image clamps fillAmount to 0–1, so callers pass a fraction.
        fill.fillAmount = _fillValue;
    }

    public override void OnRecycle()
    {
        base.OnRecycle();
        if(ManagersMaster.UIMaster.UIMap)
        {
            ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.RepairInProgress, gameObject);
        }
    }
}
