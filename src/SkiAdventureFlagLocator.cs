/*
 * Draws an editor gizmo for a flag gate: a gray line distance wide, centred on this transform
 * along world x, with a one-unit tick up and down at each end.
 */
using UnityEngine;

public class SkiAdventureFlagLocator : MonoBehaviour
{
    [Range(0, 50)]
    public float distance = 0;

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.gray;

        // With distance 10 the ends sit 5 units either side of the centre.
        Vector3 left = transform.position - new Vector3((distance * 0.5f), 0f, 0f);
        Vector3 right = transform.position + new Vector3((distance * 0.5f), 0f, 0f);

        Gizmos.DrawLine(left, right);

        // Left
        Gizmos.DrawLine(left, left + Vector3.up);
        Gizmos.DrawLine(left, left - Vector3.up);

        // Right
        Gizmos.DrawLine(right, right + Vector3.up);
        Gizmos.DrawLine(right, right - Vector3.up);
    }
}
