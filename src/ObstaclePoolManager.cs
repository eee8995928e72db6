/*
 * Keeps one recycle stack per obstacle type, prewarmed with startingObstacleCount copies of that
 * type's prefab under this transform. GetObstacle takes an instance from the stack or creates one,
 * and RecycleObstacle resets an instance and returns it. Disabling the component empties every
 * stack, so the next enable rebuilds them.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstaclePoolManager : MonoBehaviour
{
    [System.Serializable]
    public struct ObstaclePrefab
    {
        public ObstacleType type;
        public GameObject prefab;
    }

    private Transform cachedTransform;
    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }

    Dictionary<ObstacleType, GameObject> localObstaclePrefabs = new Dictionary<ObstacleType, GameObject>();
    Dictionary<ObstacleType, RecycleStack> obstaclePools = new Dictionary<ObstacleType, RecycleStack>();

	[SerializeField] private int startingObstacleCount;
	public Obstacle[] obstaclePrefabs;
	private bool poolHasBeenMade;
    public bool recycleObstaclesOnKitDespawn = true;
    /// <summary>
    /// This list is filled only while recycleObstaclesOnKitDespawn is false, and RecycleAll returns
    /// these obstacles itself.
    /// </summary>
    private List<Obstacle> selfManagedObstacles = new List<Obstacle>();

    void Awake ()
    {
	    // Awake and OnEnable both call this, and the flag makes the second call do nothing.
	    CreatePool();
    }

    void OnEnable()
    {
        CreatePool();
    }

	private void CreatePool()
	{
		if ( poolHasBeenMade )
		{
			return;
		}

		for (int i = 0; i < obstaclePrefabs.Length; i++)
        {

            // add the local prefab
            if (!localObstaclePrefabs.ContainsKey(obstaclePrefabs[i].type))
            {
                localObstaclePrefabs.Add(obstaclePrefabs[i].type, obstaclePrefabs[i].gameObject);
            }

            // add a new recycle stack
            if (!obstaclePools.ContainsKey(obstaclePrefabs[i].type))
            {
                obstaclePools.Add(obstaclePrefabs[i].type, new RecycleStack());
            }

            // Prewarming runs once per array entry, using the first prefab registered for the
            // type. Two entries of one type with startingObstacleCount 3 give six copies of the
            // first prefab.
            for (int j = 0; j < startingObstacleCount; j++)
            {
                GameObject newObstacle = Instantiate(localObstaclePrefabs[obstaclePrefabs[i].type], transform, false);
                // Instantiate appends "(Clone)" to the name, and copying the prefab name removes
                // it.
                newObstacle.name = localObstaclePrefabs[obstaclePrefabs[i].type].name;

                obstaclePools[obstaclePrefabs[i].type].Recycle(newObstacle);
              
            }
        }
		poolHasBeenMade = true;
    }

    void OnDisable()
    {
		for ( int i = 0; i < obstaclePrefabs.Length; i++ )
		{
			obstaclePools[obstaclePrefabs[i].type].Empty();
		}

        obstaclePools.Clear();
        // localObstaclePrefabs is kept, but the pool dictionary is rebuilt on the next enable.
        poolHasBeenMade = false;
    }

    public void RecycleAll()
    {
        for (int i = 0; i < selfManagedObstacles.Count; i++)
        {
            // Only active entries are sent back to the pool; the list is emptied either way.
            if (selfManagedObstacles[i].gameObject.activeSelf)
                RecycleObstacle(selfManagedObstacles[i]);
        }
        selfManagedObstacles.Clear();
    }

    public Obstacle GetObstacle(ObstacleType _type)
    {
	    // An unknown type, which includes every type between OnDisable and the next enable, logs
	    // an error and returns null.
	    if ( !obstaclePools.ContainsKey( _type ) )
	    {
			Debug.LogError("ObstaclePool does not contain key: " + _type);
			return null;
	    }

	    Obstacle o = obstaclePools[_type].RetrieveOrCreate(localObstaclePrefabs[_type], true).GetComponent<Obstacle>();
        o.name = localObstaclePrefabs[_type].name;

        if (!recycleObstaclesOnKitDespawn && !selfManagedObstacles.Contains(o))
            selfManagedObstacles.Add(o);

        return o;
    }

    public void RecycleObstacle(Obstacle _obstacle)
    {
        // The reset happens before the instance goes back on its stack. The obstacle's type must
        // be a pooled key.
        _obstacle.OnReset();
        obstaclePools[_obstacle.type].Recycle(_obstacle.gameObject);
    }
}
