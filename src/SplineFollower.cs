/*
 * Moves its object along a Spline each frame, wrapping from end to start, and turns it to face
 * along the tangent with the spline normal as up. Position is a 0 to 1 parameter, and the length
 * read in Awake turns a speed in units per second into parameter change.
 */
using UnityEngine;

public class SplineFollower : MonoBehaviour {
	[SerializeField] private Spline followSpline;
	[Header("Defaults")]
	[SerializeField] private float speed = 3f;
	[SerializeField] private bool startAtRandomPosition;
	[HideInInspector] [SerializeField] private float startPos;

	public Spline FollowSpline {
		get { return followSpline; }
	}

	public float SplinePosition { get; private set; } //Between 0-1

	private Transform myTrans;
	private float splineLength = 1f;

	void Awake() {
		myTrans = transform;
		SplinePosition = startPos;

		if (FollowSpline) {
			// Without a spline the length stays 1, so speed is applied as raw parameter per
			// second.
			splineLength = FollowSpline.Length;
		}
	}

	void Update() {
		Move(speed);
	}

	public void Move(float _amount) {
		// Example: speed 3, length 30 and a 0.02 s frame advance the parameter by 0.002; a
		// negative amount moves backwards.
		SplinePosition += _amount * Time.deltaTime / splineLength;
		if (SplinePosition > 1f) {
			--SplinePosition;
		}
		else if (SplinePosition < 0f) {
			++SplinePosition;
		}

		RefreshTransform();
	}

	//Keeps position while follower transform changes
	public void RefreshTransform() {
		if (!myTrans) {
			Debug.LogError("Couldn't find a transform on " + gameObject.name + " but its Spline Follower is still trying to update.");
			return;
		}

		if (!FollowSpline) {
			return;
		}

		transform.position = FollowSpline.GetPositionOnSpline(SplinePosition);
		myTrans.rotation = Quaternion.LookRotation(FollowSpline.GetTangentToSpline(SplinePosition), FollowSpline.GetNormalToSpline(SplinePosition));
	}
}
