/*
 * Switches a character between animator-driven motion and a physics ragdoll. Awake collects the
 * child rigidbodies, makes them kinematic and records each one's local pose. ResetRagdoll and the
 * public Init use those poses to put the bones back. ActivateRagdoll releases the bodies with a
 * force and turns the animator off, and ResetRagdoll reverses that. floppyBones holds the
 * DynamicBone components on this object, which SetFloppyBoneStatus switches together.
 */
using UnityEngine;


public class CharacterRagdoll : MonoBehaviour
{
	private Animator animator;
	private Rigidbody[] ragdollRigidbodies;
	private Vector3[]		resetPositions;
	private Quaternion[]	resetRotations;
    private DynamicBone[] floppyBones;

	void Awake()
	{
		animator = GetComponent< Animator >();
		// The array is fetched only if nothing has set it yet.
		if( ragdollRigidbodies == null )
			ragdollRigidbodies = GetComponentsInChildren< Rigidbody >();

		// These arrays are index-aligned with ragdollRigidbodies.
		resetPositions	= new Vector3[ragdollRigidbodies.Length];
		resetRotations	= new Quaternion[ragdollRigidbodies.Length];
		for( int i = 0; i < ragdollRigidbodies.Length; i ++ )
		{
			ragdollRigidbodies[ i ].isKinematic = true;
			ragdollRigidbodies[ i ].velocity = UnityUtil.V3Zero;
			resetPositions[i] = ragdollRigidbodies[i].transform.localPosition;
			resetRotations[i] = ragdollRigidbodies[i].transform.localRotation;
		}

        floppyBones = GetComponents<DynamicBone>();
	}

	public void Init( MiniGame _minigame, bool shouldSetInterpolation = false, RigidbodyInterpolation _interpolation = RigidbodyInterpolation.None )
	{
		Init();

		for( int i = 0; i < ragdollRigidbodies.Length; i ++ )
		{
			ragdollRigidbodies[ i ].isKinematic = true;
			ragdollRigidbodies[ i ].velocity = UnityUtil.V3Zero;
			// Guards against pose arrays shorter than the body list. Bodies without a saved pose
			// are moved to the world origin instead.
			if( resetPositions != null && resetPositions.Length > i )
			{
				// The saved pose is local, so it is turned into world space through the parent:
				// the rotation is parent.rotation times the local rotation, and the position is
				// parent.TransformPoint of the local position.
				ragdollRigidbodies[i].MoveRotation( ragdollRigidbodies[i].transform.parent.rotation * resetRotations[i] );
				ragdollRigidbodies[i].MovePosition( ragdollRigidbodies[i].transform.parent.TransformPoint( resetPositions[i] ) );
			}
			else
			{
				ragdollRigidbodies[ i ].MovePosition( UnityUtil.V3Zero );
			}
            if(shouldSetInterpolation)
            {
                ragdollRigidbodies[i].interpolation = _interpolation;
            }	
            if(!ragdollRigidbodies[i].GetComponent<RagdollCollider>())
            {
		        // Adds a RagdollCollider only once per body. The flag passed is whether the body's
		        // lower-cased name contains "split".
		        ragdollRigidbodies[ i ].gameObject.AddComponent<RagdollCollider>().Init( _minigame, ragdollRigidbodies[ i ].name.ToLower().Contains( "split" ) );
            }
		}
	}

	private void Init()
	{
		animator = GetComponent< Animator >();
		animator.enabled = true;
		if( ragdollRigidbodies == null )
			ragdollRigidbodies = GetComponentsInChildren< Rigidbody >();
	}

	public void ActivateRagdoll( Vector3 _force, bool _pushOut = false )
	{
		for( int i = 0; i < ragdollRigidbodies.Length; i ++ )
		{
			ragdollRigidbodies[ i ].isKinematic = false;
			// Every body gets the same force vector.
			ragdollRigidbodies[ i ].AddForce( _force );
		}

		animator.enabled = false;
	}

	public void ResetRagdoll()
	{
		for( int i = 0; i < ragdollRigidbodies.Length; i ++ )
		{
			ragdollRigidbodies[ i ].isKinematic = true;
			ragdollRigidbodies[ i ].velocity = UnityUtil.V3Zero;
			ragdollRigidbodies[ i ].angularVelocity = UnityUtil.V3Zero;
			// Writes the transforms directly, unlike Init, which moves the bodies through
			// MovePosition and MoveRotation.
			ragdollRigidbodies[i].transform.localRotation = resetRotations[i];
			ragdollRigidbodies[i].transform.localPosition = resetPositions[i];
		}

		animator.enabled = true;
	}

	public Vector3 GetCameraTarget()
	{
		// Returns the position of the first body from GetComponentsInChildren.
		return ragdollRigidbodies[ 0 ].position;
	}

    public void SetFloppyBoneStatus(bool _active)
    {
        if (floppyBones == null)
            return;

        for(int i=0;i<floppyBones.Length;i++)
        {
            floppyBones [i].enabled = _active;
        }
    }
}
