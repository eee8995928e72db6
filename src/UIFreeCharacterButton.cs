/*
 * Shows one free-character entry's ad progress from UIFreeCharacter and starts an ad when pressed;
 * index picks the entry, and an entry stays locked until the one before it is filled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFreeCharacterButton : MonoBehaviour 
{
    [SerializeField]
    int index = 0;

    [Header("UI")]
    [SerializeField]
    Text builtCountTxt;
    [SerializeField]
    Text totalCountTxt;
    [SerializeField]
    Image fillBar;

    [Header("Status")]
    [SerializeField]
    GameObject unlockedState;
    [SerializeField]
    GameObject lockedState;

    float complete = 0f;
    float required = 0f;
    bool locked = true;

    void OnEnable()
    {
        UpdateUI();
    }

    // Use this for initialization
    void Start () 
    {
        UpdateUI ();

    }

    /// <summary>
    /// Watchs the ad.
    /// </summary>
    public void WatchAd()
    {
        if (complete >= required)
            return;
        if (locked)
            return;

        ManagersMaster.UIMaster.UIFreeCharacter.WatchAdForCharacter(this);
        // Refreshes right after requesting the ad; the ad callback refreshes again once the reward
        // arrives.
        UpdateUI ();
    }

    /// <summary>
    /// Updates the UI.
    /// </summary>
    public void UpdateUI ()
    {
        required = ManagersMaster.UIMaster.UIFreeCharacter.GetAdsRequired (index);
        // Capped at required because GetAdCount can run past this entry's share; with thresholds 3
        // and 6 and 5 ads, the first entry gets 5 and shows 3 of 3.
        complete = Mathf.Min (ManagersMaster.UIMaster.UIFreeCharacter.GetAdCount (index), required);
        float previousComplete = ManagersMaster.UIMaster.UIFreeCharacter.GetAdCount (Mathf.Max (0, index - 1));
        float previousRequired = ManagersMaster.UIMaster.UIFreeCharacter.GetAdsRequired (Mathf.Max (0, index - 1));
        // The first entry is never locked; for it the previous values, read with the index clamped
        // to 0, go unused.
        locked = (index == 0 ? false : previousComplete < previousRequired);

        if (unlockedState)
            unlockedState.SetActive (!locked);

        if (lockedState)
            lockedState.SetActive (locked);

        builtCountTxt.text = complete.ToString ();
        totalCountTxt.text = required.ToString ();
        fillBar.fillAmount = complete / required;
    }
}
