using UnityEngine;

/// <summary>
/// Spins its transform at a set speed in degrees per second about each local axis.
/// </summary>
public class AutoRotate : MonoBehaviour
{
	[SerializeField] private Vector3 eulerPerSecond;

	public void SetRotationSpeed(Vector3 _eulerPerSecond)
	{
		eulerPerSecond = _eulerPerSecond;
	}

	void Update()
	{
		transform.Rotate(eulerPerSecond * Time.deltaTime);
	}
}
