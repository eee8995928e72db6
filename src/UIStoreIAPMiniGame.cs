/*
 * Store entry for a mini-game unlock. It is visible only while its map dependency is locked and
 * its IAP key is not bought.
 */
using UnityEngine;

public class UIStoreIAPMiniGame : UIStoreIAPButton
{
    [SerializeField]
    private MapType mapDependency = MapType.None;
    [SerializeField]
    private MiniGameType miniGame;

    [SerializeField]
    private string iAPKey;

    public override void Refresh()
    {
        gameObject.SetActive(!ManagersMaster.WorldSpaceMaster.MapManager.IsMapUnlocked(mapDependency)
            && !IAPManager.Instance.HasPurchasedNonConsumable(iAPKey));
    }

    public void PurchaseSuccessful()
    {
        // On purchase, LockState_ plus the mini-game type name is set to 1 and flushed, but only
        // if it is still 0.
        string keyName = "LockState_" + miniGame.ToString();
        if (SaveHandler.GetInt(keyName, 0) == 0)
        {
            SaveHandler.SetInt(keyName, 1);
            SaveHandler.Flush(false);
        }
    }
}
