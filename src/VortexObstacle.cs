/*
 * Pushes the player once in one of four fixed directions. Awake turns the serialized direction
 * into a unit vector. Init stores the player's rigidbody and arms a flag. The next FixedUpdate
 * then zeroes the player's velocity, adds the push as an instant velocity change and disarms the
 * flag. Init must be called before any push, because the rigidbody is only set there.
 */
using UnityEngine;

public class VortexObstacle : Obstacle
{
    #region Enums

    public enum Direction
    {
        Left,
        Right,
        Up,
        Down
    }

    #endregion


    #region Methods

    #region MonoBehaviours

    public void Init(Rigidbody _playerRigidbody)
    {
        this.playerRigidbody = _playerRigidbody;
        // The flag is cleared after one physics step, so each Init call gives exactly one push.
        this.applyForce = true;
    }

    private void Awake()
    {
        SetDirection();
    }

    private void FixedUpdate()
    {
        if (this.applyForce)
        {
            // Zeroing first makes the result depend only on this push: Up with force 5 leaves the
            // player at (0, 5, 0), whatever its motion was.
            this.playerRigidbody.velocity = UnityUtil.V3Zero;
            this.playerRigidbody.AddForce(this.directionToAppyForce * this.forceToApply, ForceMode.VelocityChange);
            this.applyForce = false;
        }
    }

    #endregion

    #region Calculations

    private void SetDirection()
    {
        switch (this.direction)
        {
            case Direction.Left:
                this.directionToAppyForce = -UnityUtil.V3Right;
                break;
            case Direction.Right:
                this.directionToAppyForce = UnityUtil.V3Right;
                break;
            case Direction.Up:
                this.directionToAppyForce = UnityUtil.V3Up;
                break;
            case Direction.Down:
                this.directionToAppyForce = -UnityUtil.V3Up;
                break;
        }
    }

    #endregion

    #endregion

    #region Fields

    //Editor Emitted Data
    [SerializeField] private Direction              direction                  = 0;                                          //  Direction currently emitted by the obstacle

    //Player
    private Rigidbody                               playerRigidbody            = null;                                       //  Rigidbody of the player

    private bool                                    applyForce                 = false;                                      //  Determine if the force must be applied or not

    //Phsyics - Forces
    [SerializeField] private float                  forceToApply               = 5f;                                         //  Force that must be appied by the player
    private Vector3                                 directionToAppyForce       = UnityUtil.V3Zero;                           //  Direction of Force

    #endregion
}
