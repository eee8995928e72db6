using UnityEngine;

public class UITravel : MonoBehaviour
{
    /// <summary>
    /// None means no destination, and Navigate then does nothing.
    /// </summary>
    private MapType mapToTravelTo = MapType.None;

    /// <summary>
    /// This function is called by the travel buttons to ensure we navigate to the correct map
    /// </summary>
    /// <param name="_mapType">The map that is selected for travel</param>
    public void Init(MapType _mapType)
    {
        mapToTravelTo = _mapType;
    }

    /// <summary>
    /// Finally move into the map itself
    /// </summary>
    public void Navigate()
    {
        if (mapToTravelTo != MapType.None)
        {
            // Same reset as OnBackPressed: the active map item is deregistered and the HUD
            // animators are rebound before the map changes.
            ManagersMaster.WorldSpaceMaster.MapManager.DeRegisterActiveMapItem(true);
            ManagersMaster.UIMaster.UIMap.buildingInfoAnimController.animator.Rebind();
            ManagersMaster.UIMaster.UIMap.hudAnimController.animator.Rebind();

            ManagersMaster.WorldSpaceMaster.MapManager.EnableMap(mapToTravelTo);
            // Cleared so that a second Navigate without a new Init does nothing.
            mapToTravelTo = MapType.None;
        }
    }

    public void Switch()
    {
        // Only navigates back. The destination stays set until Navigate.
        ManagersMaster.UIMaster.PanelManager.NavigateBack();
    }

    public void OnBackPressed()
    {
        ManagersMaster.WorldSpaceMaster.MapManager.DeRegisterActiveMapItem(true);
        ManagersMaster.UIMaster.UIMap.buildingInfoAnimController.animator.Rebind();
        ManagersMaster.UIMaster.UIMap.hudAnimController.animator.Rebind();
        AudioController.Play("UI_Back");
    }
}
