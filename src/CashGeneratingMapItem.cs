/*
 * Building that earns tokens once it is built. On each Update while Built or BuiltWithCharLocked,
 * it turns the whole seconds since cashProductionTracker into one increment each, capped at the
 * info's cashCap. It then raises the CashActive HUD when the floored pool equals the cap, or the
 * CharacterUnlocked HUD while the character is locked. Collecting plays a flyout particle toward
 * the currency UI, resets the pool to zero and passes CollectCash to the flyout as its callback,
 * with the floored amount. Save data holds the pool and the tracker's ticks alongside the base
 * fields.
 */
using UnityEngine;
using System;

public class CashGeneratingMapItem : MapItem
{
    #region Private variables
    private CashMapItemInfo info = null;
    private TimeSpan timeSpan;
    private ParticleSystem flyoutCashPFX;
    private float cashToAdd;
    private int cashThresholdBeforeNotification;
    #endregion

    #region Public variables
    public float currentCashAmount;
    public DateTime cashProductionTracker;
    #endregion

    #region Public properties
    public CashMapItemInfo CashInfo
    {
        get
        {
            return info;
        }
    }
    #endregion

    #region Public methods
    public override UIMap.Hierarchies GetRepairedUIHierarchy()
    {
        return UIMap.Hierarchies.CoinCollection;
    }

    public override float UniqueUIFillValue()
    {
        // Fraction of the cap: for example, 25 of a cap of 100 gives 0.25.
        return (currentCashAmount / info.cashCap);
    }

    public override void AssignParameters(Map _parentMap, MapItemInfo _info)
    {
        base.AssignParameters(_parentMap, _info);
        info = _info as CashMapItemInfo;
        // Per-second rate; for example, 30 per minute adds 0.5 for each elapsed second.
        cashToAdd = info.cashGenerationPerMinute / 60f;
        cashThresholdBeforeNotification = DefaultVariables.GetInt("CashAmountBeforeNotification");
    }

    public override void ReadSaveData(string _serializedString)
    {
        CashGeneratingMapItemSaveData deSerializedData = JsonUtility.FromJson<CashGeneratingMapItemSaveData>(_serializedString);

        currentCashAmount = deSerializedData.currentCashAmount;
        // The tracker comes back from its saved ticks, so the time since the last save counts
        // toward production.
        cashProductionTracker = new DateTime(deSerializedData.currentProductionTime);

        ReadSaveData((MapItemSaveData)deSerializedData);
        // Runs production straight after loading, crediting the time since the saved tracker
        // before anything else reads the pool.
        Update();
    }

    public override void Update()
    {
        base.Update();
        switch (CurrentMapItemState)
        {
            case MapItemState.Built:
            case MapItemState.BuiltWithCharLocked:
                UpdateCashProduction();
                ShowNotification();
                break;
        }
    }

    public override BuildingNotification GetNotification(BuildingHUDNotificationType _notificationType)
    {
        // The base type handles the types it knows; this class adds only CashActive, and any other
        // unhandled type logs an error and returns null.
        BuildingNotification returnedNotified = base.GetNotification(_notificationType);
        if(returnedNotified != null)
        {
            return returnedNotified;
        }

        switch (_notificationType)
        {
            case BuildingHUDNotificationType.CashActive:
                // Takes a HUD of this type from the map UI and anchors it to this building so that
                // it follows it on screen.
                activeNotification = ManagersMaster.UIMaster.UIMap.GetBuildingHUDNotification(_notificationType);
                activeNotification.Init(this);
                returnedNotified = activeNotification;
                break;
        }
        if(returnedNotified == null)
        {
            Debug.LogError("GetNotification is returning null for notification type " + _notificationType);
        }
        return returnedNotified;
    }

    public override string Serialize()
    {
        CashGeneratingMapItemSaveData savedData = new CashGeneratingMapItemSaveData();
        savedData.RegisterSaveData(this);
        string serialziedData = JsonUtility.ToJson(savedData);
        return serialziedData;
    }

    public override void OnRepairComplete()
    {
        base.OnRepairComplete();
        // Starts the production clock, so elapsed time is measured from the moment the repair
        // completes.
        cashProductionTracker = DateTime.Now;
    }

    public override void TriggerBuildingSpecificAction()
    {
        // Any positive pool triggers collection, even one below 1: 0.4 floors to 0 tokens, yet the
        // pool is still set to 0.
        if(currentCashAmount > 0f)
        {
            int integerCashCash = Mathf.FloorToInt(currentCashAmount);
            // If no flyout particle can be obtained, the pool is left as it is and nothing is
            // collected.
            if (ManagersMaster.PFXManager.GetPFX("PFX_CashFlyout", out flyoutCashPFX))
            {
                PlayPulse();
                GameObject iconGO = flyoutCashPFX.gameObject;
                iconGO.transform.SetParent(ManagersMaster.UIMaster.UICurrency.transform, false);
                // When this building is the selected item, the flyout starts from the map UI's
                // fixed anchor. Otherwise it starts at this building's cash HUD, which
                // GetNotification fetches or creates, and a collected-amount popup is spawned.
                if (ManagersMaster.UIMaster.UIMap.IsActiveItem(this))
                {
                    iconGO.transform.position = ManagersMaster.UIMaster.UIMap.flyoutCoinPFXStartLocation.position;
                }
                else
                {
                    iconGO.transform.position = GetNotification(BuildingHUDNotificationType.CashActive).CachedTransform.position;
                    ManagersMaster.UIMaster.UIMap.SpawnCoinCollectedNotification(this, Mathf.FloorToInt(integerCashCash));
                }

                RemoveNotification();

                AudioController.Play("UI_World_CoinCollect");

                iconGO.GetComponent<HUDPickupFlyout>().Animate(ManagersMaster.UIMaster.UICurrency.tokenFlyoutTarget.position, CollectCash, integerCashCash);

                // The pool is cleared right away; the tokens are only added later, when
                // CollectCash is called back with the floored amount.
                currentCashAmount = 0f;
            }
        }
    }

    /// <summary>
    /// Handle the UI for built state
    /// </summary>
    public override void HandleBuiltUI()
    {
        uiMap.collectedTokensTxt.text = Mathf.FloorToInt(currentCashAmount).ToString();
        // Below 1 token the empty state shows, matching a floored count of 0.
        uiMap.tokensAvailable.SetActive(currentCashAmount >= 1f);
        uiMap.tokensEmpty.SetActive(!uiMap.tokensAvailable.activeSelf);
    }
    #endregion

    #region Private methods
    private void AddCashToLocalPool(int _iterations)
    {
        // Each iteration is one second of production, and the loop stops early once the cap is
        // reached.
        for (int i = 0; i < _iterations; i++)
        {
            if (currentCashAmount < info.cashCap)
            {
                currentCashAmount += cashToAdd;
                // Clamping keeps the last step from overshooting: with a cap of 100, 99.8 + 0.5
                // becomes 100.
                currentCashAmount = Mathf.Clamp(currentCashAmount, 0f, (float)info.cashCap);
            }
            else
            {
                return;
            }


        }
    }

    private void UpdateCashProduction()
    {
        timeSpan = DateTime.Now.Subtract(cashProductionTracker);
        // Only whole seconds are used. Under one second the tracker is kept, so time keeps
        // building up. Once at least one second is credited the tracker resets to now, dropping
        // the remainder: 2.7 s credits 2. A clock set backwards gives a negative count, which adds
        // nothing but still resets the tracker.
        int secondsElapsed = Mathf.FloorToInt((float)timeSpan.TotalSeconds);

        AddCashToLocalPool(secondsElapsed);

        if (secondsElapsed != 0)
        {
            cashProductionTracker = DateTime.Now;
        }
    }

    private void ShowNotification()
    {
        switch (CurrentMapItemState)
        {
            case MapItemState.Built:
                // only show a notification once the cash cap is reached, we use a floor
                // because cash isn't whole values
                if (Mathf.FloorToInt(currentCashAmount) == info.cashCap)
                {
                    GetNotification(BuildingHUDNotificationType.CashActive);
                }
                break;
            case MapItemState.BuiltWithCharLocked:
                GetNotification(BuildingHUDNotificationType.CharacterUnlocked);
                break;
        }
    }

    public void CollectCash(GameObject _pfx = null, int _amountToAdd = 0)
    {
        // Flyout callback that credits the amount as Tokens; with the default arguments it credits
        // 0, and either way it clears the cached flyout reference.
        Inventory.Currencies.Add(Inventory.CurrencyTypes.Tokens, _amountToAdd, false);
        flyoutCashPFX = null;
    }
    #endregion
}
