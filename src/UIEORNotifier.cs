using UnityEngine;

//--------------------------------------------------------------------------
/// <summary>
/// Used on GameObjects to facilitate direct communication with the UIManager.
/// </summary>
public class UIEORNotifier : MonoBehaviour
{
    /// <summary> 
    /// Notify the EOR class that we're removing a life from the counter.  To be
    /// used inside Unity animations.
    /// </summary>
    public void AddDeath()
    {
        // Forwards animation events to the shared end-of-round screen, which must exist in
        // UIMaster.
        ManagersMaster.UIMaster.UIEOR.AddDeath();
    }

    /// <summary>
    /// Notify the EOR class that everything has been moved into place;
    /// we can now pop in the buttons and stuff.
    /// </summary>
    public void LifeTallyComplete()
    {
        // Runs with the normal, not quick, nav appearance.
        ManagersMaster.UIMaster.UIEOR.LifeTallyComplete();
    }

    public void ShowTopNav()
    {
        ManagersMaster.UIMaster.UIEOR.ShowTopNav();
    }
}
