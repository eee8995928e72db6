using UnityEngine;

/// <summary>
/// Moving slides the UFO along X by movementCurve. Abducting pulls the player toward the UFO.
/// BlastingOff follows blastOffCurve and then ends the round.
/// </summary>
public class UFOObstacle : Obstacle
{
    public enum UpdateState
    {
        Moving,
        Abducting,
        BlastingOff,
        Idle
    }

    [System.Flags]
    public enum Hierarchies
    {
        /// <summary>
        /// None is a real bit, 1, not zero. ToggleHierarchies only tests BeamOff and DustTrail, so
        /// None leaves both of those unset.
        /// </summary>
        None = 1 << 0,
        BeamOn = 1 << 1,
        BeamOff = 1 << 2,
        DustTrail = 1 << 3
    }

    #region Methods

    /// <summary>
    /// The world position at Start is where every later Moving phase begins.
    /// </summary>
    private void Start ()
    {
        this.spawnPosition = CachedTransform.position;
        OnReset();
    }

    public void InitPlayer(Transform _playerTransform)
    {
        this.playerTransform = _playerTransform;
    }

    /// <summary>
    /// A phase lasts as long as the time of its curve's last key, so each curve needs at least one
    /// key. Abducting and Idle keep the previous values and only restart the tracker.
    /// </summary>
    void RegisterTraversalTime()
    {
        switch (this.currentUpdateState)
        {
            case UpdateState.Moving:
                this.startPosition = this.spawnPosition;
                // For example, a movementCurve whose last key is at 1.5 makes Moving last 1.5 s.
                this.traversalTime = this.movementCurve.keys[this.movementCurve.keys.Length - 1].time;
                break;
            case UpdateState.BlastingOff:
                this.startPosition = CachedTransform.position;
                this.traversalTime = this.blastOffCurve.keys[this.blastOffCurve.keys.Length - 1].time;
                break;
        }
        this.traversalTimeTracker = 0;
    }

    #endregion

    #region Update Methods

    public override void Update()
    {
        Debug.Log(transform.position);
        base.Update();
        // Check if its visible or not
        if (IsObstacleOnScreen() == -1)
        {
            // Recycle
            Recycle();
        }
        switch (this.currentUpdateState)
        {
            case UpdateState.Moving:
                this.traversalTimeTracker += Time.deltaTime;

                // Once past the curve's end, the tracker returns to 0 and the slide-in curve plays
                // again from the start.
                if (this.traversalTimeTracker > this.traversalTime)
                {
                    this.traversalTimeTracker = 0;
                    break;
                }

                this.cachedPosition = CachedTransform.position;
                this.evaluatedValue = this.movementCurve.Evaluate(traversalTimeTracker);
                // The curve value is an offset from startPosition.x. Y and Z keep their current
                // values.
                this.cachedPosition.x = this.startPosition.x + this.evaluatedValue;
                CachedTransform.position = this.cachedPosition;

                break;
            case UpdateState.BlastingOff:
                this.traversalTimeTracker += Time.deltaTime;

                if (this.traversalTimeTracker > this.traversalTime)
                {
                    // The state is not changed here, so once the curve has ended this call repeats
                    // every frame.
                    ManagersMaster.MinigameManager.CurrentMiniGame.SetState(MiniGameStates.EOR);
                    break;
                }

                this.cachedPosition = CachedTransform.position;
                this.evaluatedValue = this.blastOffCurve.Evaluate(this.traversalTimeTracker);
                this.cachedPosition.x = this.startPosition.x + this.evaluatedValue;
                CachedTransform.position = this.cachedPosition;

                break;
            case UpdateState.Abducting:
                // MoveTowards moves at most speed * deltaTime per frame and never overshoots. At
                // speed 4 and 60 fps that is about 0.067 units per frame. InitPlayer must have run
                // before this state starts.
                this.playerTransform.position = Vector3.MoveTowards(this.playerTransform.position, this.CachedTransform.position, Time.deltaTime * this.speed);
                break;
        }
    }

    #endregion

    #region Toggle Methods

    /// <summary>
    /// beamOn shows unless the BeamOff bit is set. None gives beamOn only. BeamOff | DustTrail
    /// gives beamOff and dustTrail.
    /// </summary>
    public void ToggleHierarchies(Hierarchies _hierarchiesToEnable)
    {
        this.beamOn.SetActive((_hierarchiesToEnable & Hierarchies.BeamOff) == 0);
        this.beamOff.SetActive((_hierarchiesToEnable & Hierarchies.BeamOff) != 0);
        this.dustTrail.SetActive((_hierarchiesToEnable & Hierarchies.DustTrail) != 0);
    }

    #endregion

    #region Aspects

    #region Setters and Getters

    /// <summary>
    /// Only BlastingOff swaps the visuals here, and every state change restarts the traversal
    /// tracker.
    /// </summary>
    public void SetUpdateState(UpdateState _updateState)
    {
        this.currentUpdateState = _updateState;

        switch (this.currentUpdateState)
        {
            case UpdateState.BlastingOff:
                ToggleHierarchies(Hierarchies.BeamOff | Hierarchies.DustTrail);
                break;
        }

        RegisterTraversalTime();
    }

    /// <summary>
    /// Restores the beam-on look, replays the slide-in from spawnPosition and re-enables the death
    /// collider.
    /// </summary>
    public override void OnReset()
    {
        // Call the base
        base.OnReset();

        // Set the initial hierarchy
        ToggleHierarchies(Hierarchies.None);

        // Set the state to moving
        SetUpdateState(UpdateState.Moving);

        // Enable the death collider
        this.deathCollider.enabled = true;
    }

    #endregion

    #endregion

    #region Fields

    #region Values

    private float traversalTimeTracker      = 0;                                                     //  Time tracker for the distance that must be travelled by the UFO
    /// <summary>
    /// Used only until RegisterTraversalTime overwrites it from a curve.
    /// </summary>
    private float traversalTime             = 2;
    private float evaluatedValue;                                                                    //  The position in the x axis which will be 
    //  evaluated via the curves

    #endregion

    #region Gameobjects

    private Transform playerTransform       = null;                                   //  Player's transform

    #endregion

    #region Curves

    [Space(5)]
    [Header("Curve Data")]
    [SerializeField] private AnimationCurve movementCurve   = null;                                //  The curve used to evaluate the movement that the UFO must do when
    //  spawning from the end of the platform
    [SerializeField] private AnimationCurve blastOffCurve   = null;                                //  The curve used to evaluate the movement that the UFO must do when
    //  in the state of blasting off

    #endregion


    #region Vectors 

    private Vector3 cachedPosition           = UnityUtil.V3Zero;                         //  Cached vector used to modify the position of the UFO
    private Vector3 startPosition            = UnityUtil.V3Zero;
    private Vector3 spawnPosition            = UnityUtil.V3Zero;

    #endregion

    #region Hierarchies

    [Header("Toggled Hierarchies")]
    [SerializeField] private GameObject beamOn              = null,                                 //  The hierarchy which is rendered when the beam on
        beamOff             = null,                                 //  The hierarchy which is rendered when the beam off
        dustTrail           = null;

    #endregion

    #region Params

    [Header("Params")]
    [SerializeField] private float speed                    = 0;                                    //  At what speed should the ufo collise with the player and lift hin off
    //  when the obstacle type is abducting

    #endregion


    #region Colliders

    [SerializeField] private BoxCollider deathCollider      = null;                                 //  The collider which is proxy for the death of the player

    #endregion

    #region States
    /// <summary>
    /// Stays Idle until OnReset switches the state to Moving.
    /// </summary>
    private UpdateState currentUpdateState            = UpdateState.Idle;                     //  The current update state to determine how the UFO must move around

    #endregion

    #endregion
}
