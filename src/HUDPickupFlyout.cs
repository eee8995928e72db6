using UnityEngine;
using System.Collections;

/// <summary>
/// Flies a set of pickup transforms from this object to a destination, splits the collected amount
/// across them and reports each share through a callback.
/// </summary>
public class HUDPickupFlyout : MonoBehaviour 
{

	public delegate void CallbackAction(GameObject go, int amountCollected);
	
	[SerializeField] private AnimationCurve MovementCurve;
	[SerializeField] private Transform[] transformsToMove;
	[SerializeField] private Transform[] shrinkTargets;
	[SerializeField] private float randomVelocity = 120.0f;
	[SerializeField] private float pickupSpeed = 60.0f;
	[SerializeField] private float shrinkEndAmount = 0.5f;
	[SerializeField] private float shrinkStartDistance;
	[SerializeField] private int pickupsThatHaveReachedEnd = 0;
	private int[] collectionValues;

	
	private Vector3 StartPosition;
	private Vector3 FinishPosition;
	private CallbackAction OnParticleSystemFinished;
	
	private int AmountCollected;
	

	public void Animate(Vector3 destPosition, CallbackAction onParticleSystemFinished, int amountCollected) 
	{
		this.gameObject.SetActive(true);

		// Take the destination's z so the 0.1 arrival check depends only on x and y.
		transform.position = new Vector3(transform.position.x, transform.position.y, destPosition.z);
		
		StartPosition = transform.position;

		FinishPosition = destPosition;
		
		OnParticleSystemFinished = onParticleSystemFinished;
		
		AmountCollected = amountCollected;

		//create an array of how many we are giving each one.
		PopulateCollectionValues(AmountCollected);
		
		// Reset before starting coroutines, because the last arrival recycles the whole effect.
		pickupsThatHaveReachedEnd = 0;
		
		if(this.gameObject.activeSelf)
		{
			for(int i = 0; i < transformsToMove.Length; i++)
			{
				// Each pickup carries its own share, so collectionValues must hold at least one
				// entry per transform.
				StartCoroutine(AnimatePickup(transformsToMove[i], FinishPosition, i, collectionValues[i]));
			}
		}
	}
	
	/// <summary>
	/// Takes the total amount for a pickup flyout and divides it between the
	/// pickups being flown, so that the whole amount is spread evenly over them.
	/// </summary>
	/// <param name="_totalAmountToGive">The total amount that this pickup flyout will deposit at its destination.</param>
	public void PopulateCollectionValues(int _totalAmountToGive)
	{
		int pickupCount = transformsToMove.Length;

		// Allocated only on the first call, so transformsToMove must not change length afterwards.
		if(collectionValues == null)
		{
			collectionValues = new int[pickupCount];
		}

		float avgAmounToGive = (float)_totalAmountToGive / (float)pickupCount;

		// create an array that has one value for each pickup.

		for (int i = 0; i < pickupCount; i++)
		{
			collectionValues[i] = Mathf.FloorToInt(avgAmounToGive);
		}

		// ensure that the entire value is distributed between the pickups
		float remainder = (float)_totalAmountToGive % (float)pickupCount;

		// 10 over 3 pickups: each gets floor(3.33) = 3, then the first 1 gets one more, giving 4,
		// 3, 3.
		for (int i = 0; i < remainder; i++)
		{
			collectionValues[i]++;
		}
	}
	
	private IEnumerator AnimatePickup(Transform pickupTrans, Vector3 targetPos, int index, int amountToGive)
	{
		Vector3 newPos = StartPosition;
		Vector3 velocity = Vector3.zero;
		
		pickupTrans.gameObject.SetActive(true);
		
		// Fixed 10% blend per frame toward the homing velocity, so the random kick fades into a
		// straight approach.
		float lerpValue = 0.1f;

		pickupTrans.position = newPos;
		// Random x/y kick so the pickups scatter before they home in.
		velocity.x = Random.Range(-randomVelocity, randomVelocity);
		velocity.y = Random.Range(-randomVelocity, randomVelocity);
		
		//Run move animation until we hit the target
		float distance = Vector3.Distance(pickupTrans.position, targetPos);
		while(distance > 0.1f)
		{
			newPos += velocity * Time.deltaTime;
			
			Vector3 newDir = targetPos - newPos;
			newDir.Normalize();
			velocity = Vector3.Lerp(velocity, newDir * pickupSpeed, lerpValue);
			
			if(distance < shrinkStartDistance)
			{
				// Scale is shrinkEndAmount at the shrink radius and returns toward 1 at the
				// target; at half the radius it is midway.
				float shrinkValue = Mathf.Lerp(1.0f, shrinkEndAmount, distance / shrinkStartDistance);
				
				shrinkTargets[index].localScale = new Vector3(shrinkValue, shrinkValue, shrinkValue);
			}
			
			pickupTrans.position = newPos;

			
			yield return null;
			// Measured after the yield, so the loop ends on the frame after the pickup arrives.
			distance = Vector3.Distance(pickupTrans.position, targetPos);
		}

		//Report the collected amount if the pickup is still active
		if(pickupTrans.gameObject.activeSelf && OnParticleSystemFinished != null)
		{
			OnParticleSystemFinished(this.gameObject, amountToGive);
		}

		while(distance > 0.1f)
		{
			if(distance < shrinkStartDistance)
			{
				float shrinkValue = Mathf.Lerp(1.0f, shrinkEndAmount, distance / shrinkStartDistance);
				
				shrinkTargets[index].localScale = new Vector3(shrinkValue, shrinkValue, shrinkValue);
			}
			
			yield return null;
		}

		// Relies on shrinkTargets having the same order as transformsToMove. Earlier arrivals hide
		// their own shrink target, and the last one restores every scale and recycles the effect.
		pickupsThatHaveReachedEnd++;

		if(pickupsThatHaveReachedEnd == transformsToMove.Length)
		{
			//reset the scale.
			for (int i = 0; i < shrinkTargets.Length; i++) 
			{
				shrinkTargets[i].localScale = UnityUtil.V3One;
			}

			ManagersMaster.PFXManager.RecyclePFX(GetComponent<ParticleSystem>());
		}
		else
		{
			shrinkTargets[index].localScale = UnityUtil.V3Zero;
		}
	}
}
