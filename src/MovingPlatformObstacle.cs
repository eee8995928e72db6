/*
 * Moves a child platform back and forth between two points set symmetrically about the obstacle,
 * pausing at each end, and carries the player by applying the platform's per-step movement to
 * them. SetParams places the end points and sizes the trigger, and FixedUpdate drives a four-state
 * cycle. On trigger enter and exit, the state and the trip progress are compared with
 * edgeForgiveness to decide whether the player dies.
 */
using UnityEngine;

public class MovingPlatformObstacle : Obstacle
{
    [Header("Moving Platform")] [Header("References")] [SerializeField]
    private Transform movingObject;

    [SerializeField] private BoxCollider trigger;

    [Header("Settings")] [SerializeField] private RectTransform.Axis axis;

    [SerializeField] private float gapDistance;

    [SerializeField] private float traversalTime;

    [SerializeField] private float idleTime;

    [SerializeField] private float edgeForgiveness;

    /// <summary>
    /// The cycle runs MovingPositive, IdlePositive, MovingNegative, IdleNegative and back again,
    /// and timeInState restarts at zero on each change.
    /// </summary>
    private MovingPlatformState state = MovingPlatformState.MovingPositive;

    private bool isCarryingPlayer;

    private float timeInState;

    private Vector3 minPoint;

    private Vector3 maxPoint;

    private PyramidRunMiniGame miniGame;

    private Vector3 lastPos;
    private Vector3 movementDelta;


    private enum MovingPlatformState
    {
        MovingPositive,
        IdlePositive,
        MovingNegative,
        IdleNegative
    }


    /// <summary>
    /// A full mesh width or height is taken as twice its unscaled bounds extents. For a horizontal
    /// gap of 4 the ends sit at x = -2 and x = 2, and the trigger becomes 2 plus the widest mesh
    /// along x.
    /// </summary>
    public void SetParams(RectTransform.Axis _axis, float _gapDist)
    {
        axis = _axis;
        gapDistance = _gapDist;

        float maxWidth = float.NegativeInfinity;
        float maxHeight = float.NegativeInfinity;
        MeshFilter[] meshes = movingObject.GetComponentsInChildren<MeshFilter>();

        for (int i = 0; i < meshes.Length; i++)
        {
            maxWidth = Mathf.Max(maxWidth, meshes[i].sharedMesh.bounds.extents.x * 2);
            maxHeight = Mathf.Max(maxHeight, meshes[i].sharedMesh.bounds.extents.y * 2);
        }

        if (axis == RectTransform.Axis.Horizontal)
        {
            maxPoint = new Vector3(gapDistance * 0.5f, 0, 0);
            minPoint = maxPoint * -1;

            trigger.size = new Vector3(gapDistance * 0.5f + maxWidth, trigger.size.y, trigger.size.z);
        }
        else
        {
            maxPoint = new Vector3(0, gapDistance * 0.5f, 0);
            minPoint = maxPoint * -1;

            trigger.size = new Vector3(trigger.size.x, gapDistance * 0.5f + maxHeight, trigger.size.z);
        }
    }

    private void Awake()
    {
        // This is null when the current mini game is not a PyramidRunMiniGame.
        miniGame = ManagersMaster.MinigameManager.CurrentMiniGame as PyramidRunMiniGame;
    }

    public void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so timeInState counts physics
        // time.
        timeInState += Time.deltaTime;

        switch (state)
        {
            case MovingPlatformState.IdleNegative:
                if (timeInState >= idleTime)
                {
                    timeInState = 0;
                    state = MovingPlatformState.MovingPositive;
                }

                break;

            case MovingPlatformState.IdlePositive:
                // At the positive end the platform waits while the player is aboard, however long
                // that runs past idleTime.
                if (timeInState >= idleTime && !isCarryingPlayer)
                {
                    timeInState = 0;
                    state = MovingPlatformState.MovingNegative;
                }
                break;

            case MovingPlatformState.MovingNegative:
                // Lerp clamps its fraction to 0..1. The snap below puts the platform exactly on
                // the end point when the final step overshoots.
                movingObject.transform.localPosition =
                    Vector3.Lerp(maxPoint, minPoint, timeInState / traversalTime);
                if (timeInState >= traversalTime)
                {
                    timeInState = 0;
                    state = MovingPlatformState.IdleNegative;
                    movingObject.transform.localPosition = minPoint;
                }

                break;

            case MovingPlatformState.MovingPositive:
                movingObject.transform.localPosition =
                    Vector3.Lerp(minPoint, maxPoint, timeInState / traversalTime);
                if (timeInState >= traversalTime)
                {
                    timeInState = 0;
                    state = MovingPlatformState.IdlePositive;
                    movingObject.transform.localPosition = maxPoint;
                }

                break;
        }

        // The delta is taken after this step's move, so a carried player shifts by exactly what
        // the platform moved this step.
        movementDelta = movingObject.transform.localPosition - lastPos;
        lastPos = movingObject.transform.localPosition;

        if (isCarryingPlayer)
            miniGame.TranslatePlayer(movementDelta);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != (int)Layer.Player)
            return;

        isCarryingPlayer = true;

        // Entering at the positive end while idle is a trip death. During the trip back, entering
        // before edgeForgiveness of the trip has passed kills; during the trip out, entering after
        // it kills. With traversalTime 2 and edgeForgiveness 0.8, entering 1.8 s into
        // MovingPositive gives 0.9 and kills.
        switch (state)
        {
            case MovingPlatformState.IdleNegative:
                break;

            case MovingPlatformState.IdlePositive:

                miniGame.PlayerShouldDie(PyramidRunMiniGame.PyramidRunDeathType.TripDeath);
                break;

            case MovingPlatformState.MovingNegative:
                if (timeInState / traversalTime < edgeForgiveness)
                    miniGame.PlayerShouldDie(PyramidRunMiniGame.PyramidRunDeathType.TripDeath);
                break;

            case MovingPlatformState.MovingPositive:
                if (timeInState / traversalTime > edgeForgiveness)
                    miniGame.PlayerShouldDie(PyramidRunMiniGame.PyramidRunDeathType.TripDeath);
                break;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer != (int)Layer.Player)
            return;

        isCarryingPlayer = false;

        // Leaving at the negative end while idle, late in the trip back or early in the trip out,
        // is a trip death; leaving at the positive end while idle is allowed.
        switch (state)
        {
            case MovingPlatformState.IdleNegative:
                miniGame.PlayerShouldDie(PyramidRunMiniGame.PyramidRunDeathType.TripDeath);
                break;

            case MovingPlatformState.IdlePositive:
                break;

            case MovingPlatformState.MovingNegative:
                if (timeInState / traversalTime > edgeForgiveness)
                    miniGame.PlayerShouldDie(PyramidRunMiniGame.PyramidRunDeathType.TripDeath);
                break;

            case MovingPlatformState.MovingPositive:
                if (timeInState / traversalTime < edgeForgiveness)
                    miniGame.PlayerShouldDie(PyramidRunMiniGame.PyramidRunDeathType.TripDeath);
                break;
        }
    }

    /// <summary>
    /// This preview takes the axis and gap as arguments rather than reading the fields;
    /// ObstacleLocator passes its own values. Each mesh is drawn at both end points, and then a
    /// line spans the full travel.
    /// </summary>
    public void DrawGizmos(Vector3 _startPos, RectTransform.Axis _axis, float _gapDist)
    {
        base.DrawGizmos(_startPos);

        float maxWidth = float.NegativeInfinity;
        float maxHeight = float.NegativeInfinity;
        Gizmos.color = new Color(0f, 0f, 1f, 0.2f);
        MeshFilter[] meshes = movingObject.GetComponentsInChildren<MeshFilter>();

        for (int i = 0; i < meshes.Length; i++)
        {
            Vector3 maxPoint, minPoint;
            if (_axis == RectTransform.Axis.Horizontal)
            {
                maxPoint = new Vector3(_gapDist * 0.5f, 0, 0);
            }
            else
            {
                maxPoint = new Vector3(0, _gapDist * 0.5f, 0);
            }

            minPoint = maxPoint * -1;
            Gizmos.DrawMesh(meshes[i].sharedMesh, _startPos + minPoint + meshes[i].transform.localPosition,
                meshes[i].transform.rotation, transform.localScale);
            Gizmos.DrawMesh(meshes[i].sharedMesh, _startPos + maxPoint + meshes[i].transform.localPosition,
                meshes[i].transform.rotation, transform.localScale);

            // Unlike SetParams, this keeps the half size, so the line reaches the outer edge of
            // the platform at each end. A gap of 4 with extents 0.5 gives a line from -2.5 to 2.5
            // around the start.
            maxWidth = Mathf.Max(maxWidth, meshes[i].sharedMesh.bounds.extents.x);
            maxHeight = Mathf.Max(maxHeight, meshes[i].sharedMesh.bounds.extents.y);
        }

        Gizmos.color = Color.blue;
        Vector3 point, offset;
        if (_axis == RectTransform.Axis.Horizontal)
        {
            point = new Vector3(_gapDist * 0.5f + maxWidth, 0, 0);
            Gizmos.DrawLine(_startPos - point, _startPos + point);
            // This draws a tick one unit long across each end of the span line.
            offset = new Vector3(0, 0.5f, 0);
            Gizmos.DrawLine(_startPos - point - offset, _startPos - point + offset);
            Gizmos.DrawLine(_startPos + point - offset, _startPos + point + offset);
        }
        else
        {
            point = new Vector3(0, _gapDist * 0.5f + maxHeight, 0);
            Gizmos.DrawLine(_startPos - point, _startPos + point);
            offset = new Vector3(0.5f, 0, 0);
            Gizmos.DrawLine(_startPos - point - offset, _startPos - point + offset);
            Gizmos.DrawLine(_startPos + point - offset, _startPos + point + offset);
        }
    }
}
