/*
 * The static Inst points at whichever instance ran Awake most recently.
 */
using UnityEngine;

public partial class UIBuildingInfo : MonoBehaviour
{
    public static UIBuildingInfo Inst { get; private set; }

    [SerializeField] RequirementDisplay[] requirementDisplays;

    void Awake() 
    {
        Inst = this;
    }

    public void ShowRepairRequirements(CashGeneratingMapItem building)
    {

    }
}
