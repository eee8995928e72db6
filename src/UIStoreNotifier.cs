/*
 * UI-event forwarders to the store's tab toggles and to the static flag that opens the gifts page
 * on the next store enable.
 */
using UnityEngine;

public class UIStoreNotifier : MonoBehaviour
{
    public void EnableCoins()
    {
        ManagersMaster.UIMaster.UIStore.EnableCoinsButton();
    }

    public void EnableGifts()
    {
        ManagersMaster.UIMaster.UIStore.EnableGiftsButton();
    }

    public void OpenGiftsPage()
    {
        UIStore.GoIntoGifts();
    }
}
