using UnityEngine;

/// <summary>
/// A class to show the rate us popup appropriately
/// </summary>
public class UIRateMe : MonoBehaviour
{
    [Header("Store Details")]
    [SerializeField]
    private string AppStoreID = null;
    [SerializeField]
    private string AndroidBundleID = null;
    [SerializeField]
    private string WebsiteUrl = null;

    public enum RateUsResponse
    {
        Yes,
        No,
        Later,
    }

    public void AreYouEnjoyingResponse(bool _response)
    {
        PlayerPrefs.SetInt("HasSeenRateMe", 1);
        if (_response)
        {
            PopupMessageBase.PopupInfo ratePopupParams = new PopupMessageBase.PopupInfo(
                string.Empty,
                null,
                string.Empty,
                string.Empty,
                PopupWindowContainer.PopupIDs.RateUsPopup,
                string.Empty,
                null,
                null);

            ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue(ratePopupParams);
        }

        if (!_response)
            PlayerPrefs.SetInt("HasResolvedRateMe", 1);
    }

    //#note Need the additional version for the callback
    public void WouldYouLikeToRateUsResponse(int _response)
    {
        WouldYouLikeToRateUsResponse((RateUsResponse)_response);
    }

    public void WouldYouLikeToRateUsResponse(RateUsResponse _response)
    {
        switch (_response)
        {
            case RateUsResponse.Yes:
                PlayerPrefs.SetInt("HasResolvedRateMe", 1);
                OpenStore(); 
                break;

            case RateUsResponse.No:
                PlayerPrefs.SetInt("HasResolvedRateMe", 1);
                break;

            case RateUsResponse.Later:
                PlayerPrefs.SetInt("GamesPlayedForRateMe", 0);
                break;
        }
    }

    public void OpenStore()
    {
#if UNITY_IOS
		Application.OpenURL("itms-apps://itunes.apple.com/app/id" + AppStoreID);
#else
        Application.OpenURL("market://details?id=" + AndroidBundleID);
#endif
    }

    public void OpenWebsite()
    {
        Application.OpenURL(WebsiteUrl);
    }
}
