/*
 * Runs the store screen. It refreshes each UIStoreIAPButton under it, switches the coins and gifts
 * tabs, shows a confirm/cancel popup with stored callbacks, and raises the not-enough-tokens and
 * FPP popups. RefreshButtons does nothing until Init has filled the button array. GoIntoGifts sets
 * a static flag that the next OnEnable uses to open on the gifts page; every enable clears the
 * flag. The currency button is hidden while the store is enabled and restored on disable.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIStore : MonoBehaviour
{
    /// <summary>
    /// None is 1 rather than 0, so it is a bit of its own. ToggleButtons tests only Coins and
    /// Gifts; for example, Coins | Gifts (6) makes both tabs interactable.
    /// </summary>
    [Flags]
    public enum ButtonsToToggle
    {
        None = 1,
        Coins = 2,
        Gifts = 4,
        FPP = 8
    }

    [Header("Popup")]
    [SerializeField]
    private GameObject storePopup = null;
    [SerializeField]
    private Animator storePopupAnimator = null;
    [SerializeField]
    private Text popupDescription = null;
    [SerializeField]
    private GameObject popupCancelButton = null;
    [SerializeField]
    private GameObject fppButton = null;

    [SerializeField]
    private Button coinsButton = null;
    [SerializeField]
    private Button giftsButton = null;

    [Header("Gifts Page")]
    [SerializeField]
    private Animator baseContentAnimator = null;
    [SerializeField]
    private Animator tabsAnimator = null;
    [SerializeField]
    private GameObject iapBase = null;
    [SerializeField]
    private GameObject giftsBase = null;

    [SerializeField]
    private Sprite notEnoughCoinsSprite = null;

    private Action confirmPopup;
    private Action cancelPopup;
    private UIStoreIAPButton[] allChildButtons = null;
    /// <summary>
    /// Static, so it can be set while the store is inactive and still be seen by the next OnEnable.
    /// </summary>
    private static bool openGift = false;

    [Header("Not Enough Tokens Popup")]
    [SerializeField]
    private string notEnoughCoinsTitle = "Not Enough Tokens";
    [SerializeField]
    private string notEnoughCoinsMessage = "You need more tokens to purchase this.";

    public static void GoIntoGifts()
    {
        openGift = true;
    }

    public void Init()
    {
        // Passing true also collects buttons on inactive children.
        allChildButtons = GetComponentsInChildren<UIStoreIAPButton>(true);
        RefreshButtons();
    }

    private void OnEnable()
    {
        RefreshButtons();
        EnableGiftsButton();
        ManagersMaster.UIMaster.UICurrency.ToggleCurrencyBtn(false);
        SaveHandler.SetBool("store_accessed", true);
        if (openGift)
        {
            // The states are played directly, and any pending Gifts or "2" trigger is reset so it
            // cannot start a further transition.
            baseContentAnimator.Play("Gifts_Idle");
            tabsAnimator.Play("2");
            baseContentAnimator.ResetTrigger("Gifts");
            tabsAnimator.ResetTrigger("2");
            // Overrides the EnableGiftsButton state set above: on the gifts page, the coins tab is
            // the clickable one.
            coinsButton.interactable = true;
            giftsButton.interactable = false;
            iapBase.SetActive(false);
            giftsBase.SetActive(true);
        }
        openGift = false;
    }

    public void RefreshButtons()
    {
        if (allChildButtons != null)
        {
            for (int i = 0; i < allChildButtons.Length; i++)
            {
                allChildButtons[i].Refresh();
            }
            // The FPP button shows only when FPP is not purchased and the StartFPPTime save key
            // exists.
            fppButton.SetActive(!IAPManager.Instance.HasPurchasedFPP() && SaveHandler.HasKey("StartFPPTime"));
        }
    }

    private void OnDisable()
    {
        ManagersMaster.UIMaster.UICurrency.ToggleCurrencyBtn(true);
    }

    public void DisplayStorePopup(string _descriptionText, bool _displayCancelButton, Action _onConfirm, Action _onCancel)
    {
        storePopup.SetActive(true);

        popupCancelButton.SetActive(_displayCancelButton);
        storePopupAnimator.SetTrigger("In");
        popupDescription.text = _descriptionText;
        // The callbacks stay until the next DisplayStorePopup. ConfirmPopup and CancelPopup
        // neither clear them nor hide the popup.
        confirmPopup = _onConfirm;
        cancelPopup = _onCancel;
    }

    public void ConfirmPopup()
    {
        if (confirmPopup != null)
        {
            confirmPopup();
        }
    }

    public void CancelPopup()
    {
        if (cancelPopup != null)
        {
            cancelPopup();
        }
    }

    public void EnableGiftsButton()
    {
        ToggleButtons(ButtonsToToggle.Gifts);
    }

    public void EnableCoinsButton()
    {
        ToggleButtons(ButtonsToToggle.Coins);
    }

    private void ToggleButtons(ButtonsToToggle _buttonsToToggle)
    {
        // For example, Gifts (4) & Coins (2) gives 0, so coins is disabled and gifts is enabled.
        coinsButton.interactable = (_buttonsToToggle & ButtonsToToggle.Coins) != 0;
        giftsButton.interactable = (_buttonsToToggle & ButtonsToToggle.Gifts) != 0;
    }

    public void ShowNotEnoughCoinsPopupAndOpen(Action _onStoreLoaded = null)
    {
        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(
            notEnoughCoinsTitle,
            notEnoughCoinsSprite,
            notEnoughCoinsMessage,
            "Okay",
            PopupWindowContainer.PopupIDs.Default,
            string.Empty,
            () => 
            {
                //Open the store
                ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Store);
                // The optional callback runs after the Store screen is enabled, when the player
                // accepts the popup.
                if (_onStoreLoaded != null)
                    _onStoreLoaded();
            },
            null);

        ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue(popup);
        AudioController.Play("UI_Fail");
    }

    private static void OnConfirmNeedMoreCoins()
    {
    }

    public void FPPPressed()
    {
        PopupMessageBase.PopupInfo popup = new PopupMessageBase.PopupInfo(
            string.Empty,
            null,
            string.Empty,
            string.Empty,
            PopupWindowContainer.PopupIDs.Popup_FPP,
            string.Empty,
            null,
            null);

        ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue(popup);
    }
}
