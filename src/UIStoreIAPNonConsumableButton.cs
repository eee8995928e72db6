/*
 * On each Refresh, shows either the purchased or the not-purchased object for one non-consumable
 * IAP key, never both.
 */
using UnityEngine;

public class UIStoreIAPNonConsumableButton : UIStoreIAPButton
{
    [SerializeField]
    private string iAPKey;
    [SerializeField]
    private GameObject notPurchased;
    [SerializeField]
    private GameObject purchased;


    public override void Refresh()
    {
        bool purchaseState = IAPManager.Instance.HasPurchasedNonConsumable(iAPKey);
        notPurchased.SetActive(!purchaseState);
        purchased.SetActive(purchaseState);
    }
}
