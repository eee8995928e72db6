/*
 * A map building that, when selected, opens the Travel screen and hides the building info panel
 * and HUD, unless the FTUE screen is showing. It has no repaired UI hierarchy, a zero fill value
 * and no built UI, and it saves and loads through a MapItemSaveData JSON round trip.
 */
using UnityEngine;

public class StationMapItem : MapItem {

    private MapItemSaveData saveData = new MapItemSaveData();

    // We need to override this so we know where to navigate the UI when selecting this type of MapItem
    public override UIMap.Hierarchies GetRepairedUIHierarchy() {
        return UIMap.Hierarchies.None;
    }

    public override float UniqueUIFillValue() {
        return 0;
    }

    /// <summary>
    /// Skips the base selection and ignores the zoom flag, going straight to the travel action.
    /// </summary>
    public override void OnSelect(bool _zoomCameraIn) {
        TriggerBuildingSpecificAction();
    }

    public override void OnDeselect() {
        base.OnDeselect();
    }

    public override void TriggerBuildingSpecificAction() {
        // While the FTUE screen is enabled, selecting the station does nothing.
        if (ManagersMaster.UIMaster.PanelManager.IsScreenEnabled(PanelID.FTUE)) {
            return;
        }

        ManagersMaster.UIMaster.PanelManager.EnableScreen(PanelID.Travel);
        ManagersMaster.UIMaster.UIMap.buildingInfoAnimController.Toggle(false);
        ManagersMaster.UIMaster.UIMap.hudAnimController.Toggle(false);
    }


    public override void HandleBuiltUI() {
    }

    public override void AssignParameters(Map _parentMap, MapItemInfo _info) {
        base.AssignParameters(_parentMap, _info);
    }

    public override string Serialize() {
        saveData.RegisterSaveData(this);
        string json = JsonUtility.ToJson(saveData);

        return json;
    }

    public override void ReadSaveData(string _serializedString) {
        saveData = JsonUtility.FromJson<MapItemSaveData>(_serializedString);
        // Unlike the perk building, no Update is run after loading.
        ReadSaveData(saveData);
    }
}
