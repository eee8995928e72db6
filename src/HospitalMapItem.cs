/*
 * Hospital map item: selecting it opens the hospital screen. It has no repaired UI hierarchy and a
 * zero fill value, and it saves only base MapItemSaveData as JSON.
 */
using UnityEngine;

public class HospitalMapItem : MapItem
{
    MapItemSaveData saveData = new MapItemSaveData();

    public override UIMap.Hierarchies GetRepairedUIHierarchy()
    {
        return UIMap.Hierarchies.None;
    }

    public override float UniqueUIFillValue()
    {
        return 0f;
    }

    public override void OnSelect(bool _zoomCameraIn)
    {
        // The zoom flag is ignored; selection always switches from the map panel to the hospital
        // panel.
        TriggerBuildingSpecificAction();
    }

    public override void TriggerBuildingSpecificAction()
    {
        ManagersMaster.UIMaster.PanelManager.SwitchToScreen(PanelID.Map, PanelID.Hospital, null);
    }

    public override void HandleBuiltUI()
    {

    }

    public override void AssignParameters(Map _parentMap, MapItemInfo _info)
    {
        base.AssignParameters(_parentMap, _info);
    }

    public override string Serialize()
    {
        saveData.RegisterSaveData(this);
        string serialziedData = JsonUtility.ToJson(saveData);
        return serialziedData;
    }

    public override void ReadSaveData(string _serializedString)
    {
        // Replaces the held save-data object, so the next Serialize writes into the loaded
        // instance.
        saveData = JsonUtility.FromJson<MapItemSaveData>(_serializedString);
        ReadSaveData(saveData);
    }
}
