using UnityEngine;

/// <summary>
/// Bends the obstacle's art (this object) by leanAngle toward the wind of its wind kit, about the
/// world z axis; outside a wind kit it stands as it was made.
/// </summary>
public class SkiAdventureWindAffectedObstacle : MonoBehaviour
{
	[SerializeField] private float leanAngle = 0f;

	private Quaternion restRotation;

	private void Awake()
	{
		restRotation = transform.localRotation;
	}

	public void Init(SkiAdventureWindKit _kit)
	{
		transform.localRotation = restRotation;

		if (_kit != null)
		{
			// A positive angle about z tips the top toward -x, the way a wind blowing Right pushes.
			float angle = _kit.WindDirection == SkiAdventureWindManager.WindDirection.Right ? leanAngle : -leanAngle;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward) * transform.rotation;
		}
	}
}
