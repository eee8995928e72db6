/*
 * Holds no state; each method forwards a single call to the UI or world managers reached through
 * ManagersMaster, so other components can trigger map actions through one object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMapNotifier : MonoBehaviour {
    public void CallAction() {
        ManagersMaster.UIMaster.UIMap.CallAction();
    }

    public void DeRegisterActiveMapItem(bool _resetCamera) {
        ManagersMaster.WorldSpaceMaster.MapManager.DeRegisterActiveMapItem(_resetCamera);
    }

    public void ToggleHUDUI(bool _state) {
        ManagersMaster.UIMaster.UIMap.hudAnimController.Toggle(_state);
    }

    /// <summary>
    /// No condition is checked here; the flash is requested every time.
    /// </summary>
    public void PlayFlashIfNecessary() {
        ManagersMaster.UIMaster.UIMap.PlayFlash();
    }

    // EoR "Return to Map"
    public void ReturnToMap() {
        // The minigame is unloaded before returning to the Map screen, and the EOR, Store and
        // Hospital screens are then closed only if they are open.
        ManagersMaster.MinigameManager.UnloadMiniGame();
        ManagersMaster.UIMaster.PanelManager.ReturnToScreen(PanelID.Map);

        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.EOR)) {
            ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.EOR);
        }

        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.Store)) {
            ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.Store);
        }

        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.Hospital)) {
            ManagersMaster.UIMaster.PanelManager.DisableScreen(PanelID.Hospital);
        }

        // Map music is unpaused only when the FTUE screen is enabled.
        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE)) {
            AudioController.UnpauseCategory("Music_Map");
        }
    }

	public void EnableShop() {
		ManagersMaster.UIMaster.UIMap.ShowShop(true);
	}
}
