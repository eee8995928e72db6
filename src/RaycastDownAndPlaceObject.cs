/*
 * Snaps objectToMove onto whatever in rayCastMask lies below this object, casting straight down up
 * to 50 units. It places the object on enable and then every frame, or, with onlyPlaceOnce set,
 * only until one cast hits.
 */
using UnityEngine;


public class RaycastDownAndPlaceObject : MonoBehaviour
{
	[SerializeField] private Transform objectToMove;
	[SerializeField] private LayerMask  rayCastMask = 1 << (int)Layer.Ground;
	[Tooltip("Don't user only place once on AeroplaneCruise, the ground isn't static.")]
	[SerializeField] private bool      onlyPlaceOnce;

	private bool          hasPlaced;
	/// <summary>
	/// This field hides the inherited transform property and is cached in Awake.
	/// </summary>
	private Transform     transform;
    private RaycastHit    info;

	void Awake()
	{
		transform = GetComponent< Transform >();
	}

	void OnEnable()
	{
        // On a miss, hasPlaced stays false, so Update keeps trying even with onlyPlaceOnce set.
        hasPlaced = MoveDown();
	}

	void Update()
	{
        if(!onlyPlaceOnce || !hasPlaced)
            hasPlaced = MoveDown ();
	}

    bool MoveDown()
    {
        if ( Physics.Raycast( transform.position, -UnityUtil.V3Up, out info, 50.0f, rayCastMask.value ) ) {
			objectToMove.position = info.point;
            // Translate defaults to local space, so the 0.05 lift follows objectToMove's own
            // orientation.
            objectToMove.Translate(UnityUtil.V3Up * 0.05f); // move it up a bit to avoid "zfighting";
            return true;
        }

        return false;
    }
}
