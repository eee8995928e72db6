using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Requires a DynamicButton on the same object; this script only exposes Watch for it to call.
/// </summary>
[RequireComponent(typeof(DynamicButton))]
public class AdButton : MonoBehaviour {
    // Decide here what ad type shows.
    public Analytics.AdType adType;
    public string videoRewardId;
    public UnityEvent onAdShown;
    public UnityEvent onAdDismissed;

    void OnAdShown() {
        if(onAdShown != null) {
            onAdShown.Invoke();
        }
    }

    void OnAdDismissed() {
        if(onAdDismissed != null) {
            onAdDismissed.Invoke();
        }
    }

    public void Watch() {
        string scope = Analytics.GetScopeFromAdType(adType);
        switch(adType) {
            case Analytics.AdType.DefaultVideo:
            // Both the watch allowance and a ready video are needed, otherwise the fallback below
            // runs.
            bool canShowVideo = Analytics.CanWatchRewardedAd() && Analytics.IsAdReady(Analytics.kAdVideo, true);
            if(canShowVideo) {
                Analytics.ShowOfflineRewardedAd(scope, true, videoRewardId, 1, new Analytics.OnRewardedAdShown((string s, UpsightContentAttributes attribs) => {
                    OnAdShown();
                }), new Analytics.OnRewardedAdDismissed((string s, UpsightReward reward, bool timedOut) => {
                    // Dismissal is reported even when the video timed out, so listeners waiting
                    // on onAdDismissed always get their call.
                    OnAdDismissed();
                }));
            } else {
                // Ad fell through, send msg
                OnAdDismissed();
            }
            break;
            case Analytics.AdType.DefaultInterstitial:
            bool canShowInterstitial = Analytics.CanWatchInterstitial() && Analytics.IsAdReady(Analytics.kAdInterstitial, true);
            if(canShowInterstitial) {
                Analytics.ShowInterstitialAd( scope, new Analytics.OnBillboardShown((string s, UpsightContentAttributes attribs) => {
                    OnAdShown();
                }), new Analytics.OnBillboardDismissed((string s, bool timedOut) => {
                    // As in the video case, dismissal is reported even when the interstitial
                    // timed out.
                    OnAdDismissed();
                }), true, true );
            } else {
                // Ad fell through, send msg
                OnAdDismissed();
            }
            break;
        }   
    }
}
