using UnityEngine;

/// <summary>
/// While the player is inside its trigger the black hole pulls the player's rigidbody toward its
/// centre. Touching its solid collider starts the absorption, which SpaceDriftMiniGame plays out.
/// </summary>
public class BlackHoleObstacle : Obstacle
{
    public enum BlackHoleState
    {
        Idle,
        Pulling
    }

    #region Methods

    /// <summary>
    /// Called when the player enters the trigger. The pull runs from the next FixedUpdate until the
    /// state goes back to Idle.
    /// </summary>
    public void Init(Rigidbody _playerRigidbody)
    {
        this.playerRigidbody = _playerRigidbody;
        SetBlackHoleState(BlackHoleState.Pulling);
        AudioController.Play("Space_Blackhole_Lp");
    }

    #endregion

    #region Update Methods

    public override void Update()
    {
        base.Update();
        if (IsObstacleOnScreen() == -1)
        {
            Recycle();
        }
    }

    /// <summary>
    /// Acceleration ignores mass, so every character is pulled alike.
    /// </summary>
    private void FixedUpdate()
    {
        if (this.currentBlackHoleState == BlackHoleState.Pulling)
        {
            Vector3 toCentre = CachedTransform.position - this.playerRigidbody.position;
            toCentre.z = 0f;
            this.playerRigidbody.AddForce(toCentre.normalized * this.pullForce, ForceMode.Acceleration);
        }
    }

    #endregion

    #region Setters and Getters

    public void SetBlackHoleState(BlackHoleState _blackHoleState)
    {
        this.currentBlackHoleState = _blackHoleState;
    }

    /// <summary>
    /// Runs when the player leaves the trigger and when the pool takes the obstacle back: the pull
    /// and its sound stop, and the death collider the absorption disabled is enabled again.
    /// </summary>
    public override void OnReset()
    {
        base.OnReset();
        SetBlackHoleState(BlackHoleState.Idle);
        AudioController.Stop("Space_Blackhole_Lp");
        this.deathCollider.enabled = true;
    }

    #endregion

    #region Fields

    [Space(5)]
    [Header("Black Hole Data")]
    [SerializeField] private float pullForce = 5f;                              //  Acceleration toward the centre while the player is inside
    [SerializeField] private Collider deathCollider = null;                     //  The solid collider whose touch starts the absorption

    private Rigidbody playerRigidbody = null;                                   //  Rigidbody of the player
    private BlackHoleState currentBlackHoleState = BlackHoleState.Idle;         //  Pulls only while Pulling

    #endregion
}
