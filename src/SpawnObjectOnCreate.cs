using UnityEngine;

/// <summary>
/// Spawns an extra object under itself when created, such as Numpty's parachute.
/// </summary>
public class SpawnObjectOnCreate : MonoBehaviour
{
	[SerializeField] private GameObject objectToSpawn;

	public GameObject spawnedObject;

	void Awake()
	{
		// A copy of a spawned character already holds its own copy of the object.
		if (spawnedObject == null)
		{
			spawnedObject = Instantiate(objectToSpawn, transform, false);
		}
	}
}
