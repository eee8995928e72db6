using UnityEngine;

/// <summary>
/// The astronaut's loose helmet. While InHand it is hidden and follows the head's helmet locator,
/// since the character art shows the worn helmet. Once knocked off, SpaceDriftMiniGame shows it and
/// throws it with its Rigidbody until it is caught and Reset.
/// </summary>
public class SpaceDriftHelmet : MonoBehaviour
{
	public enum HelmetState {InHand, WaitingForForce, Floating, WaitingForBuffer}

	[SerializeField] private Rigidbody helmetRigidbody;										//The helmet's Rigidbody, kinematic while in hand.
	[SerializeField] private SphereCollider sphereCollider;									//Its radius is the helmet's reach when the player catches it.
	[SerializeField] private GameObject helmetArt;											//The helmet worn by every character but Bungle.
	[SerializeField] private GameObject bungleHelmetArt;									//Bungle's helmet.

	private Transform helmetLocator;														//The locator on the character's head.
	private Transform cachedTransform;

	public HelmetState CurrentState { get; private set; }

	public float Radius { get { return sphereCollider.radius; } }

	public Rigidbody Rigidbody { get { return helmetRigidbody; } }

	public Transform CachedTransform
	{
		get
		{
			if(cachedTransform == null)
			{
				cachedTransform = transform;
			}
			return cachedTransform;
		}
	}

	public void Init(Transform _helmetLocator, bool _isBungle)
	{
		helmetLocator = _helmetLocator;
		helmetArt.SetActive(!_isBungle);
		bungleHelmetArt.SetActive(_isBungle);
	}

	public void SetState(HelmetState _helmetState)
	{
		CurrentState = _helmetState;
	}

	/// <summary>
	/// Back on the head: stopped, kinematic, hidden and at the locator.
	/// </summary>
	public void Reset()
	{
		SetState(HelmetState.InHand);
		helmetRigidbody.velocity = helmetRigidbody.angularVelocity = UnityUtil.V3Zero;
		helmetRigidbody.isKinematic = true;
		Track();
		gameObject.SetActive(false);
	}

	//Keeps the hidden helmet on the head, so that it leaves from there when knocked off.
	public void Track()
	{
		CachedTransform.position = helmetLocator.position;
		CachedTransform.rotation = helmetLocator.rotation;
	}
}
