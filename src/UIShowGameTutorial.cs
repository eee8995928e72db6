/*
 * Opens the tutorials panel for the serialized mini-game type, but does nothing while the FTUE
 * screen is enabled.
 */
using UnityEngine;

public class UIShowGameTutorial : MonoBehaviour
{
    [SerializeField]
    MiniGameType miniGameType = MiniGameType.None;

    /// <summary>
    /// Activate the panel for this screen
    /// </summary>
    public void Show()
    {
        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE))
            return;

        // The tutorial content is chosen for the type before the panel itself is enabled.
        ManagersMaster.UIMaster.UIGameTutorials.EnableScreen(miniGameType);
        ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Tutorials);
    }
}
