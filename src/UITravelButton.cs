using UnityEngine;
using UnityEngine.UI;

public class UITravelButton : MonoBehaviour
{
    [SerializeField]
    private MapType mapType = MapType.None;

    [Header("UI")]
    [SerializeField]
    private Text builtCountTxt = null;
    [SerializeField]
    private Text totalCountTxt = null;
    [SerializeField]
    private Image fillBar = null;

    [Header("Status")]
    /// <summary>
    /// The object to show when the map is unlocked
    /// </summary>
    [SerializeField]
    private GameObject unlockedState = null;
    /// <summary>
    /// The object to show when the map is locked
    /// </summary>
    [SerializeField]
    private GameObject lockedState = null;

    private void OnEnable()
    {
        // Refreshed only on enable, not while visible.
        UpdateUI();
    }

    public void Navigate()
    {
        // Init runs before Switch, so the destination is set when the panel navigates back.
        ManagersMaster.UIMaster.UITravel.Init(mapType);
        ManagersMaster.UIMaster.UITravel.Switch();
    }

    /// <summary>
    /// Update the UI container to correctly represent the data for that map
    /// </summary>
    private void UpdateUI()
    {
        // Expects a map for every mapType. The count texts and fillBar are required; the state
        // objects are optional.
        Map map = ManagersMaster.WorldSpaceMaster.MapManager.GetMap(mapType);

        // Only Locked counts as locked. Any other state shows the unlocked object.
        bool isLocked = map.CurrentLockState == Map.LockState.Locked;

        if (unlockedState)
            unlockedState.SetActive(!isLocked);

        if (lockedState)
            lockedState.SetActive(isLocked);

        builtCountTxt.text = map.GetNumberOfBuiltMapItems().ToString();
        totalCountTxt.text = map.GetTotalNumberOfMapItems().ToString();
        // Image clamps fillAmount to 0..1, so a quarter-full bar needs 0.25, not 25.
        fillBar.fillAmount = map.BuiltPercentage;
    }
}
