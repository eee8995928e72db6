using System.Collections;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Token counter that can count up over tickDuration seconds instead of jumping to the new value.
/// </summary>
public class UICurrency : MonoBehaviour
{
    // -- Public Variables -- //
    [SerializeField] private Text tokensDisplayText;
    [SerializeField] private GameObject currencyPlusBtn;

    public Transform currencyContainer;
    
    [SerializeField] private bool tickTextUp;

    [SerializeField] private float tickDuration;

    [SerializeField] private Animator onTickAnimator;
    [SerializeField] private string onTickAnimationName;

    public Transform tokenFlyoutTarget;

    // -- Private Variables -- //
    private Coroutine tickTextCoroutine;
	
    // -- UICurrency Methods -- //
    public void UpdateTokenDisplay<T>(T type, int newVal, int oldVal)
    {
        // Only token changes update this display; other currency types are ignored.
        if (type is Inventory.CurrencyTypes && (Inventory.CurrencyTypes)(object)type == Inventory.CurrencyTypes.Tokens)
        {
            // Token value has ticked up
            if (tickTextUp && newVal > oldVal && gameObject.activeInHierarchy)
            {
                if (tickTextCoroutine != null)
                {
                    // A new gain restarts counting from whatever value is shown now, so quick
                    // gains never run two counters at once.
                    StopCoroutine(tickTextCoroutine);
                }

                tickTextCoroutine = StartCoroutine(DelayedUpdateText(newVal));
            }
            // Token value has ticked down, no ticking is required or the display is inactive
            else
            {
                tokensDisplayText.text = newVal.ToString();
            }
        }
    }

    void Awake()
    {
        // Subscribed in Awake and released in OnDestroy, so it keeps receiving changes while
        // disabled.
        Inventory.Currencies.AmountChangedEvent += UpdateTokenDisplay;
    }

    void OnDestroy()
    {
        Inventory.Currencies.AmountChangedEvent -= UpdateTokenDisplay;
    }

    void OnEnable()
    {
        tokensDisplayText.text = Inventory.Currencies.Get(Inventory.CurrencyTypes.Tokens).ToString();
    }

    /// <summary>
    /// Temp function to switch to IAP shop
    /// </summary>
    public void Switch()
    {
        ManagersMaster.UIMaster.PanelManager.SwitchToScreen(ManagersMaster.UIMaster.PanelManager.PeekLastScreen(), PanelID.Store, null);
    }

    public void ToggleCurrencyBtn(bool _state)
    {
        currencyPlusBtn.SetActive(_state);
    }

    /// <summary>
    /// Coroutine that changes the display text after a certain amount of time
    /// This allows the visual effect of the text changing like some kind of ticky clock
    /// </summary>
    IEnumerator DelayedUpdateText(int _newAmount)
    {
        // Counting starts from the shown text, so it must hold a plain integer.
        int startAmount = int.Parse(tokensDisplayText.text);

        if (_newAmount == startAmount)
        {
            yield break; // Equivalent of a return for coroutines
        }

        for (float lerpDuration = 0; lerpDuration < tickDuration; lerpDuration += Time.deltaTime)
        {
            // Lerping to new+1 lets the truncated value reach the target before the end; e.g. 10
            // to 20 gives 15 halfway and 20 by 91% elapsed. The checks below cap overshoot.
            int lerpedAmount = (int)Mathf.Lerp(startAmount, _newAmount + 1, lerpDuration / tickDuration);

            if (_newAmount > startAmount && lerpedAmount > _newAmount)
            {
                lerpedAmount = _newAmount;
            }
            else if (_newAmount < startAmount && lerpedAmount < _newAmount)
            {
                lerpedAmount = _newAmount;
            }

            // Don't replace the animation if it's the same string displayed
            string newString = lerpedAmount.ToString();
            // Animation and sound fire only when the shown number changes, not every frame.
            if (newString != tokensDisplayText.text)
            {
                tokensDisplayText.text = newString;
                
                if (onTickAnimator)
                {
                    onTickAnimator.Play(onTickAnimationName);

                    if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.Map))
                    {
                        AudioController.Play("UI_World_CoinCollect_Add");
                    }
                }
            }

            yield return null;
        }

        // Set to final value
        tokensDisplayText.text = _newAmount.ToString();
    }
}
