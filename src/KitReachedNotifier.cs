/*
 * Tells the owning Kit that the player has arrived: a trigger or a collision with an object on the
 * Player layer calls NotifyPlayerReachedKit.
 */
using UnityEngine;

public class KitReachedNotifier : MonoBehaviour
{
    [SerializeField]
    private Kit parentKit;

    /// <summary>
    /// When none is assigned, uses the nearest Kit on this object or a parent.
    /// </summary>
    private void Awake()
    {
        if (parentKit == null)
        {
            parentKit = GetComponentInParent<Kit>();
        }
    }

    private void OnTriggerEnter(Collider _other)
    {
        if (_other.gameObject.layer == (int)Layer.Player)
        {
            parentKit.NotifyPlayerReachedKit();
        }
    }

    private void OnCollisionEnter(Collision _other)
    {
        if (_other.gameObject.layer == (int)Layer.Player)
        {
            parentKit.NotifyPlayerReachedKit();
        }
    }
}
