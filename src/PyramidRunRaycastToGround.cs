/*
 * Keeps trackedObject on the ground beneath this transform by raycasting down against the
 * minigame's ground layers, either once when enabled or every frame, and hides it whenever no
 * ground is found.
 */
using UnityEngine;

public class PyramidRunRaycastToGround : MonoBehaviour
{
    [SerializeField]
    private Transform trackedObject;

    private PyramidRunMiniGame pyramidRun;
    [SerializeField]
    private bool onlySetOnce;

    private void OnEnable()
    {
        // The minigame is fetched on each enable, before the first raycast, because the raycast
        // needs its jump settings and ground layers.
        pyramidRun = ManagersMaster.MinigameManager.CurrentMiniGame as PyramidRunMiniGame;
        if (onlySetOnce)
        {
            MoveToGround();
        }
    }

    private void Update()
    {
        if (!onlySetOnce)
        {
            MoveToGround();
        }
    }

    private void MoveToGround()
    {
        RaycastHit hit;

        // The ray starts half a unit above this transform and reaches at most 5 units; it points
        // down while jumpCurvePeak times jumpHeight is positive.
        if (Physics.Raycast(transform.position + (Vector3.up * 0.5f), Vector3.up * -pyramidRun.jumpCurvePeak * pyramidRun.jumpHeight, out hit, 5, pyramidRun.groundLayerMask))
        {
            // The tracked object keeps its own x, sits 0.05 above the hit point and takes this
            // transform's z.
            trackedObject.transform.position = new Vector3(trackedObject.transform.position.x, hit.point.y + 0.05f, transform.position.z);
            if (trackedObject.gameObject.activeInHierarchy == false)
            {
                trackedObject.gameObject.SetActive(true);
            }
        }
        else
        {
            if (trackedObject.gameObject.activeInHierarchy == true)
            {
                trackedObject.gameObject.SetActive(false);
            }
        }
    }
}
