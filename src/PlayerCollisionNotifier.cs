/*
 * Forwards this object's trigger enters, collision enters and trigger exits, unchanged, to the
 * minigame manager reached through ManagersMaster, which decides how to handle them.
 */
using UnityEngine;

public class PlayerCollisionNotifier : MonoBehaviour
{
    #region MonoBehaviour Callbacks

    private void OnTriggerEnter(Collider _other)
    {
        ManagersMaster.MinigameManager.RegisterCollider(_other);
    }

    private void OnCollisionEnter(Collision _col)
    {
        ManagersMaster.MinigameManager.RegisterCollision(_col);
    }

    private void OnTriggerExit(Collider _other)
    {
        ManagersMaster.MinigameManager.RegisterTriggerExit(_other);
    }

    #endregion
}
