using UnityEngine;

/// <summary>
/// Button-facing relay so UI events can reach the UICollections instance via ManagersMaster.
/// </summary>
public class UICollectionsNotifier : MonoBehaviour
{
    // -- Controller Functions -- //
    //
    //      To call UICollections functions from buttons
    //
    public void CollectionSelected()
    {
        ManagersMaster.UIMaster.UICollections.CollectionSelected();
    }
	
    public void EquipSelected()
    {
        ManagersMaster.UIMaster.UICollections.EquipSelected();
    }
}
