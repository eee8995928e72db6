using UnityEngine;

/// <summary>
/// Moves moveAbleObject from its start position to endLocator over traversalTime, holds there for
/// intervalTime, snaps back to the start, then repeats.
/// </summary>
public class RocketObstacle : Obstacle
{
    #region Methods

    /// <summary>
    /// The start position and facing are captured once here, and OnReset always returns to this
    /// start.
    /// </summary>
    private void Awake()
    {
        // Set the cached Transform
        CachedTransform = moveAbleObject;

        // Set the start position
        this.startPosition = this.CachedTransform.localPosition;

        // Get the direction
        Vector3 directionVector = this.endLocator.localPosition - this.startPosition;

        // Get the angle to rotate into
        float angle = Mathf.Atan2(directionVector.y, directionVector.x) * Mathf.Rad2Deg - 90;

        // Rotate the transform into the direction it must move towards
        CachedTransform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);

        // Reset
        this.OnReset();
    }

    #endregion

    #region Update Methods

    /// <summary>
    /// The sound plays on the first Update after each OnReset, and only once.
    /// </summary>
    public override void Update()
    {
        // Check if the obstacle is in the screen bouunds or not
        if (IsObstacleOnScreen() == -1)
        {
            // Recycle
            Recycle();
        }

        // Check if the audio must be played
        if (!this.hasPlayedAudio)
        {
            AudioController.Play("Space_Rocket");
            this.hasPlayedAudio = true;
        }

    }

    /// <summary>
    /// The two timers alternate, and -1 marks a stopped timer. The lerp fraction rises from 0 to 1.
    /// With traversalTime 2 and 0.5 s left, the fraction is 0.75. With traversalTime 0, the first
    /// step already reaches zero and snaps to the end, so the division never runs.
    /// </summary>
    public void FixedUpdate()
    {
        // Check if we're done going up
        if (this.traversalTimeTracker != -1)
        {
            // Update the time tracker
            this.traversalTimeTracker -= Time.deltaTime;

            // Check if the time tracker crossed or not
            if (this.traversalTimeTracker <= 0)
            {
                // Move to the end position
                this.CachedTransform.localPosition = this.endLocator.localPosition;

                // Stop updating
                this.traversalTimeTracker = -1;

                // Start wait
                this.intervalTimeTracker = this.intervalTime;
            }
            else
            {
                // Lerp upwards
                this.CachedTransform.localPosition = Vector3.Lerp(this.startPosition, this.endLocator.localPosition, (this.traversalTime - this.traversalTimeTracker) / this.traversalTime);
            }
        }

        // Check if we're done waiting
        if (this.intervalTimeTracker != -1)
        {
            // Update the time tracker
            this.intervalTimeTracker -= Time.deltaTime;

            // Check if the time tracker crossed or not
            if (this.intervalTimeTracker <= 0)
            {
                // Move back to the starting position
                this.CachedTransform.localPosition = this.startPosition;

                // Stop updating
                this.intervalTimeTracker = -1;

                // Start going up
                this.traversalTimeTracker = this.traversalTime;
            }
        }

    }

    #endregion

    #region Aspects

    #region Setters and Getters

    /// <summary>
    /// Starts a fresh move from the start position, clears any wait and re-arms the sound.
    /// </summary>
    public override void OnReset()
    {
        // Set the traversal time
        this.traversalTimeTracker = this.traversalTime;

        // Stop registering the interval
        this.intervalTimeTracker = -1;

        // Move the moveable object to the start position
        this.CachedTransform.localPosition = this.startPosition;

        // Set the audio state
        this.hasPlayedAudio = false;
    }

    #endregion

    #endregion

    #region Fields

    #region Transforms

    [Space(5)]
    [Header("Rocket Obstacle Data")]
    [SerializeField] private Transform moveAbleObject = null;                   //  The object to move around 
    /// <summary>
    /// Its localPosition is used directly as the target for moveAbleObject's localPosition, so both
    /// are read in the same local space.
    /// </summary>
    [SerializeField] private Transform endLocator = null;                       //  Locator to denote the end position

    #endregion

    #region Time Data

    /// <summary>
    /// Seconds for the one-way move from start to end. The return to the start is an instant snap.
    /// </summary>
    [SerializeField] private float traversalTime;            //  Time taken to go up and down
    /// <summary>
    /// Seconds the object stays at the end before snapping back to the start.
    /// </summary>
    [SerializeField] private float intervalTime;             //  Time to wait after moving up

    #endregion

    #region Time Tracker

    /// <summary>
    /// Counts down from traversalTime. -1 means the move is stopped.
    /// </summary>
    private float traversalTimeTracker = 0;             //  Tracker for the time it takes for the obstacle to
    //  rise to the full extent of the obstacle
    private float intervalTimeTracker;                  //  Tracker for the interval time. Used when the
    //  Obstacle is in the wait state

    #endregion


    #region Vectors

    private Vector3 startPosition = UnityUtil.V3Zero;       //  The start position from where the object is to move

    #endregion

    #region Utils

    /// <summary>
    /// Cleared in OnReset so that the sound plays once each time the obstacle is reused.
    /// </summary>
    private bool hasPlayedAudio = false;        //  Determine if the audio has been played or not

    #endregion
    #endregion
}
