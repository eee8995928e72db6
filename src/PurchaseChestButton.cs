/*
 * Shows a chest's token price and toggles an affordable or unaffordable group as the token balance
 * changes. When a purchase succeeds, it subtracts the tokens and opens the unlock screen for the
 * chest's rarity. The cost is read once from DefaultVariables in Awake, and the currency event
 * subscription taken there is released in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
public class PurchaseChestButton : MonoBehaviour
{
    [SerializeField]
    private string defaultVariablesCostVariable;
    [SerializeField]
    private Text costText;
    [SerializeField]
    protected ChestSystem.ChestRarities chestRarity;
    [SerializeField]
    private GameObject hasEnoughCurrencyGroup;
    [SerializeField]
    private GameObject notEnoughCurrencyGroup;

    private int tokenCost;

    private void Awake()
    {
        this.tokenCost = DefaultVariables.GetInt(this.defaultVariablesCostVariable);
        Inventory.Currencies.AmountChangedEvent += this.OnCurrencyChanged;
        this.costText.text = this.tokenCost.ToString();
        this.UpdateShouldBeEnabled();
    }

    private void OnDestroy()
    {
        Inventory.Currencies.AmountChangedEvent -= this.OnCurrencyChanged;
    }

    private void OnCurrencyChanged(Inventory.CurrencyTypes _type, int _amount, int _oldAmount)
    {
        if (_type == Inventory.CurrencyTypes.Tokens)
        {
            this.UpdateShouldBeEnabled();
        }
    }

    private void OnEnable()
    {
        // The balance may have changed while the object was disabled, so the state is refreshed on
        // every enable.
        this.UpdateShouldBeEnabled();
    }

    private void UpdateShouldBeEnabled()
    {
        bool hasEnough = Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens) >= tokenCost;
        // Either group may be left unassigned, and the Unity object check then skips it.
        if (this.hasEnoughCurrencyGroup) this.hasEnoughCurrencyGroup.SetActive(hasEnough);
        if (this.notEnoughCurrencyGroup) this.notEnoughCurrencyGroup.SetActive(!hasEnough);
    }

    public virtual void Purchase()
    {
        if (Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens) >= tokenCost)
        {
            // If Subtract returns false, nothing is shown or played.
            if (Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Tokens, tokenCost, true))
            {
                ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Unlock);
                ManagersMaster.UIMaster.UIUnlock.InitUnlock(chestRarity);
                AudioController.Play("UI_Purchase");
            }
        }
        else
        {
            ManagersMaster.UIMaster.UIStore.DisplayStorePopup("You don't have enough tokens to purchase this!", false, null, null);
            AudioController.Play("UI_Fail");
        }
    }
}
