/*
 * Tracks a saved count of watched rewarded ads and unlocks free characters as that count reaches
 * each entry's adCount. The code treats each adCount as a cumulative threshold, with entries in
 * ascending order. WatchAdForCharacter raises the count after an ad that did not time out and
 * opens the unlock screen on an exact match. GetAdCount and GetAdsRequired turn the count into
 * per-entry progress for UIFreeCharacterButton.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFreeCharacter : MonoBehaviour 
{
    [System.Serializable]
    public class FreCharacter
    {
        public string id;
        public int adCount;
    }

    /// <summary>
    /// Kept in ascending adCount order; the unlock and progress loops stop at the first entry whose
    /// threshold is above the count.
    /// </summary>
    public List<FreCharacter> freeCharacters = new List<FreCharacter>();

    private int numOfAdsWatched = 0;

    void Awake()
    {
        numOfAdsWatched = SaveHandler.GetInt("WatchedAdsCount");
    }

    void OnEnable()
    {
        // Skips entries whose character is already unlocked by raising the count to their
        // threshold, stopping at the first locked one. Example: thresholds 3 and 6, count 1, first
        // character owned, second not: the count becomes 3. The raised value stays in memory and
        // is saved with the next watched ad.
        for (int i = 0; i < freeCharacters.Count; ++i)
        {
            if (numOfAdsWatched < freeCharacters[i].adCount)
            {
                if (CharacterManager.IsCharacterUnlocked (freeCharacters [i].id))
                    numOfAdsWatched = freeCharacters [i].adCount;
                else
                    break;
            }
        }
        
    }

    void Update()
    {

    }

    /// <summary>
    /// Watchs the ad for character.
    /// </summary>
    public void WatchAdForCharacter (UIFreeCharacterButton _button)
    {
        if (Analytics.CanWatchRewardedAd() && Analytics.IsAdReady(Analytics.kAdVideo, false))
        {
            Analytics.ShowOfflineRewardedAd(Analytics.kAdVideo, true, Analytics.kRewardFreeChest, 1, null,
                (string scope, UpsightReward reward, bool timedOut) =>
                {
                    if (!timedOut)
                    {
                        numOfAdsWatched++;
                        SaveHandler.SetInt("WatchedAdsCount", numOfAdsWatched);

                        for (int i = 0; i < freeCharacters.Count; ++i)
                        {
                            // Only an exact match unlocks, so each threshold unlocks its character
                            // once, on the ad that reaches it.
                            if (freeCharacters[i].adCount == numOfAdsWatched)
                            {
                                // If the next character is already owned, the count jumps to its
                                // threshold so progress moves on to the entry after it.
                                if (i < freeCharacters.Count - 1 && CharacterManager.IsCharacterUnlocked (freeCharacters [i + 1].id))
                                    numOfAdsWatched = freeCharacters [i + 1].adCount;

                                ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Unlock);
                                ManagersMaster.UIMaster.UIUnlock.InitUnlock(true, freeCharacters[i].id, ChestSystem.ChestRarities.Epic, false, true);
                                ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.FreeCharacters);
                                break;
                            }
                            else if (freeCharacters[i].adCount > numOfAdsWatched)
                            {
                                break;
                            }
                        }
                    
                        // Refreshes the pressed button after the reward has been handled.
                        _button.UpdateUI();
                    }
                });
        }
        else
        {
            var popup = ManagersMaster.UIMaster.UIWindowPopup;
            var info = new PopupMessageBase.PopupInfo("Ads not ready", null,
                "Ads are not ready right now, please make sure you're connected to the internet",
                "OK",
                PopupWindowContainer.PopupIDs.GenericSingleButton, string.Empty, null, null);
            popup.PopupOrQueue(info);
        }
    }

    /// <summary>
    /// Gets the ad count.
    /// </summary>
    /// <returns>The ad count.</returns>
    /// <param name="adIndex">Ad index.</param>
    public int GetAdCount (int adIndex)
    {
        // Subtracts the previous entry's threshold; the result is clamped so it never goes
        // below zero.
        int count = 0;
        // Leaves count at the threshold of entry adIndex - 1, or 0 for the first entry. Example
        // with thresholds 3, 6 and 10 and 4 ads watched: index 0 gives 4, index 1 gives 1, index 2
        // gives 0.
        for (int i = 0; i < adIndex; ++i)
            count = freeCharacters [i].adCount;

        return Mathf.Max ((numOfAdsWatched - count), 0);
    }

    /// <summary>
    /// Gets the ads required.
    /// </summary>
    /// <returns>The ads required.</returns>
    /// <param name="adIndex">Ad index.</param>
    public int GetAdsRequired (int adIndex)
    {
        int count = 0;
        for (int i = 0; i < adIndex; ++i)
            count = freeCharacters [i].adCount;

        // Ads needed by this entry alone; thresholds 3, 6 and 10 give 3, 3 and 4.
        return freeCharacters[adIndex].adCount - count;
    }
}
