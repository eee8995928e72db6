using UnityEngine;

/// <summary>
/// Basic notifier class so that the travel implementation can be called from the UI
/// </summary>
public class UITravelNotifier : MonoBehaviour
{
    /// <summary>
    /// Does nothing unless a travel button has set a destination.
    /// </summary>
    public void Navigate()
    {
        ManagersMaster.UIMaster.UITravel.Navigate();
    }
}
