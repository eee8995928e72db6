using UnityEngine;

/// <summary>
/// One repair requirement row of UIBuildingInfo.
/// </summary>
public class RequirementDisplay : MonoBehaviour
{
}
