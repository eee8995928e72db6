/*
 * Builds a lookup from popup ID to the container children of this object, and turns IAPManager
 * purchase, failure and restore results into single-button popups passed to PopupOrQueue.
 * ShowContainer activates exactly the requested container among the children and deactivates the
 * rest. Show, Hide and IsShowing tie the popup layer to the Popups panel of the panel manager.
 * Init must run before any popup is shown, because ShowContainer reads the container array and
 * GetPopupWindow reads the map, and both are filled there.
 */
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// This class lets you trigger a popup window by its ID and manages all PopupWindowContainers in the scene to only show the window requested.
/// Any pop-up windows presented while the PopupWindowUi is showing another will be queued and then displayed once the active popup has been dismissed.
/// </summary>
public class PopupWindowUI : PopupMessageBase
{
	private PopupWindowContainer[] popups;
    private System.Collections.Generic.Dictionary<PopupWindowContainer.PopupIDs, PopupWindowContainer> popupMap = new System.Collections.Generic.Dictionary<PopupWindowContainer.PopupIDs, PopupWindowContainer>();

    public void Init()
    {
        // The child list, including inactive children, is gathered only once, but the map is
        // rebuilt on every call.
        if (popups == null)
            popups = GetComponentsInChildren<PopupWindowContainer>(true);

        popupMap.Clear();
        for (int i = 0; i < popups.Length; i++)
        {
            PopupWindowContainer popup = popups[i];
            // This counts containers left at None too, so two containers with None throw here.
            if (popupMap.ContainsKey(popup.popupId))
                throw new UnityException("Popups found with duplicate PopupIDs. PopupID is " + popup.popupId);
            popupMap.Add(popup.popupId, popup);
        }

        IAPManager.Instance.onPurchaseComplete += ShowPurchaseSuccessPopup;
        IAPManager.Instance.onPurchaseFailed += ShowPurchaseFailedPopup;
        IAPManager.Instance.onRestorePurchasesComplete += ShowRestorePurchasesPopup;
    }

    private void ShowPurchaseSuccessPopup(Product product)
    {
        // Restores fire this event per product, so success popups are suppressed and the single
        // restore popup covers them.
        if (IAPManager.Instance.IsRestoringPurchases)
            return;

        string message = "Purchase successful!";
        // Product IDs not listed here keep the generic success message.
        switch (product.definition.id)
        {
            case "currencypack_1":
                // Coin amounts come from Config, so the message always matches the configured pack
                // size.
                message = string.Format("Thank you! You now have {0} extra coins", Config.GetInt("iap.currencypack_1_coins"));
                break;

            case "currencypack_2":
                message = string.Format("Thank you! You now have {0} extra coins", Config.GetInt("iap.currencypack_2_coins"));
                break;

            case "currencypack_3":
                message = string.Format("Congratulations! You now have a massive {0} extra coins", Config.GetInt("iap.currencypack_3_coins"));
                break;

            case "currencypack_4":
                message = string.Format("Congratulations! You now have an absolutely massive {0} extra coins", Config.GetInt("iap.currencypack_4_coins"));
                break;

            case "minigame2":
                message = "Congratulations! You've unlocked Pyramid Run!";
                break;

            case "minigame3":
                message = "Congratulations! You've unlocked Space Drift!";
                break;

            case "noads":
                message = "Congratulations! You will never see ads again.";
                break;

            case "doublexp":
                message = "Congratulations! You will now earn 2x the amount of coins";
                break;
        }

        PopupInfo info = new PopupInfo("Success", null, message, "OK", PopupWindowContainer.PopupIDs.GenericSingleButton);
        PopupOrQueue(info);
    }

    private void ShowPurchaseFailedPopup(Product product, PurchaseFailureReason reason)
    {
        // A user cancelling produces no popup at all.
        if (reason == PurchaseFailureReason.UserCancelled)
            return;

        // Failure reasons not matched below keep this generic text.
        string message = "We're sorry, an unknown purchase error occurred";
        switch (reason)
        {
            case PurchaseFailureReason.ExistingPurchasePending:
                message = "You've already purchased this item!";
                break;

            case PurchaseFailureReason.PaymentDeclined:
                message = "Sorry, your payment was declined!";
                break;

            case PurchaseFailureReason.DuplicateTransaction:
                message = "You've already purchased this!";
                break;
        }

        PopupInfo info = new PopupInfo("Failed", null, message, "OK", PopupWindowContainer.PopupIDs.GenericSingleButton);
        PopupOrQueue(info);
    }

    private void ShowRestorePurchasesPopup(bool success)
    {
        string message = success ? "Restore purchases completed successfully!" : "Restore purchase failed!";

        PopupInfo info = new PopupInfo(success ? "Success" : "Failed", null, message, "OK", PopupWindowContainer.PopupIDs.GenericSingleButton);
        PopupOrQueue(info);
    }

	/// <summary>
	/// Every container is switched, so at most the requested one stays active. If the requested one
	/// is already showing, for example GenericSingleButton twice in a row, its Animator gets the
	/// Change trigger, and SetActive(true) then leaves it active.
	/// </summary>
	protected override PopupWindowContainer ShowContainer(PopupWindowContainer.PopupIDs _popupId)
	{
		PopupWindowContainer container = GetPopupWindow(_popupId);

		for (int i = 0; i < popups.Length; i++)
		{
			if (popups[i] == container && popups[i].gameObject.activeSelf)
			{
				Animator anim = popups[i].GetComponent<Animator>();
				if (anim)
				{
					anim.SetTrigger("Change");
				}
			}
			popups[i].gameObject.SetActive(popups[i] == container);
		}
		return container;
	}

	public PopupWindowContainer GetPopupWindow(PopupWindowContainer.PopupIDs _popupId)
	{
		// A missing ID throws rather than returning null, so callers never get an empty container.
		if (!popupMap.ContainsKey(_popupId))
			throw new UnityException("No PopupWindowContainer found in Scene with PopupID " + _popupId + ". Check that one isn't marked as 'None' by default.");

		return popupMap[_popupId];
	}

    protected override void Show()
    {
        ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Popups);
    }

    protected override void Hide()
    {
        ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.Popups);
    }

    protected override bool IsShowing()
    {
        return ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.Popups);
    }
}
