/*
 * An obstacle moved by a rigidbody that recycles itself by screen position and spins at a randomly
 * chosen, fixed rate. FixedUpdate acts only while the mini game is in play. Idle recycles once
 * below bottomBound, WaitingForForce gives one push along the current velocity and switches to
 * Floating, and Floating recycles once above or below the bounds.
 */
using UnityEngine;

public class PhysicsObstacle : Obstacle
{
    [Space (5f)]
    [Header("Physics Obstacle Data")]
    [SerializeField] private Rigidbody rigidbody;
    [SerializeField] private float collidedForce = 5;
    [SerializeField] private Space space = Space.Self;

    [Header("Rotation")]
    [SerializeField] private bool rotateX;
    [SerializeField] private bool rotateY;
    [SerializeField] private bool rotateZ;

    [SingleLineClamp("", 5, 20)]
    [SerializeField] private RangeOfFloats rotationForce;

    /// <summary>
    /// Zero means no rate has been chosen yet. OnReset does not clear it, so a reused instance
    /// keeps its spin.
    /// </summary>
    private Vector3 rotationEuler = UnityUtil.V3Zero;

    private bool shouldRotate
    {
        get { return rotateX || rotateY || rotateZ; }
    }

    private Vector3 Rotation
    {
        get
        {
            if (rotationEuler == UnityUtil.V3Zero)
                rotationEuler = RandomiseRotation();
            return rotationEuler;
        }
    }

    public enum PhysicsObstacleState
    {
        Idle,
        WaitingForForce,
        Floating
    }

    /// <summary>
    /// This is set from outside through SetPhysicsObstacleState and put back to Idle by OnReset.
    /// </summary>
    private PhysicsObstacleState physicsObstacleState = PhysicsObstacleState.Idle;

    public void SetPhysicsObstacleState(PhysicsObstacleState _obstacleState)
    {
        physicsObstacleState = _obstacleState;
    }

    public override void OnReset()
    {
        base.OnReset();
        CachedTransform.localPosition = UnityUtil.V3Zero;
        CachedTransform.rotation = UnityUtil.QIdentity;
        rigidbody.angularVelocity = rigidbody.velocity = UnityUtil.V3Zero;
        physicsObstacleState = PhysicsObstacleState.Idle;

        gameObject.SetActive(true);
    }

    void FixedUpdate()
    {
        if (ManagersMaster.MinigameManager.CurrentMiniGame && ManagersMaster.MinigameManager.CurrentMiniGame.state == MiniGameStates.InPlay)
        {
            switch (physicsObstacleState)
            {
                case PhysicsObstacleState.Idle:
                    if (IsObstacleOnScreen() == -1)
                    {
                        Recycle();
                    }
                    break;

                case PhysicsObstacleState.WaitingForForce:
                    // VelocityChange ignores mass. At zero velocity, normalized is zero and no
                    // push is applied.
                    rigidbody.AddForce(rigidbody.velocity.normalized * collidedForce, ForceMode.VelocityChange);
                    SetPhysicsObstacleState(PhysicsObstacleState.Floating);
                    break;

                case PhysicsObstacleState.Floating:
                    if (IsObstacleOnScreen() != 0)
                    {
                        Recycle();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// This does not call base.Update, so the loop triggers and the cleared check in Obstacle do
    /// not run for this type.
    /// </summary>
    public override void Update()
    {
        if (shouldRotate)
        {
            CachedTransform.Rotate(Rotation * Time.deltaTime, space);
        }
    }

    private Vector3 RandomiseRotation()
    {
        float force = rotationForce.Rand();
        // Random.Range with ints excludes the upper bound, so this picks 1 or 2 and the sign is +1
        // or -1 with equal chance.
        int neg = (Random.Range(1, 3) > 1) ? 1 : -1;
        float negForce = neg * force;

        Vector3 v = UnityUtil.V3Zero;
        // Every enabled axis gets the same signed rate. A force of 12 with sign -1 and rotateX and
        // rotateZ set gives (-12, 0, -12) degrees per second.
        if (rotateX)
            v.x = negForce;
        if (rotateY)
            v.y = negForce;
        if (rotateZ)
            v.z = negForce;
        return v;
    }
}
