/*
 * A level segment that joins onto the previous segment and fills its locators from pools owned by
 * a KitManager. ConnectToPreviousKit lines this kit's start marker up with the previous kit's end
 * marker. Spawn then takes one obstacle per ObstacleLocator and one pickup per PickupLocator,
 * places them, passes per-type data, and records them so DeSpawn can return them. Spawn stores the
 * manager that DeSpawn and NotifyPlayerReachedKit later use, so it must run first.
 */
using System.Collections.Generic;
using UnityEngine;


public class Kit : MonoBehaviour
{
    [Header("Transforms")]
    [SerializeField] private Transform startPosition;
	[SerializeField] private Transform endPosition;
	[Header("Locators")]
	[SerializeField] protected ObstacleLocator[] obstacleLocators;
	[SerializeField] protected PickupLocator[] pickupLocators;

	private int spawnedIndex;
	private KitManager parentKitManager;


	private List<Obstacle>		activeObstacles	= new List<Obstacle>();
	private List<GameObject>	activePickups	= new List<GameObject>();


	public Transform GetEndPos()
	{
		return endPosition;
	}
    
	public void ConnectToPreviousKit( Transform _previousEndPos )
    {
        // Example: if the start marker is 5 units ahead of the root on x and the previous end is
        // at x=100, the root goes to 95 so the start lands on 100.
        Vector3 offset = startPosition.position - transform.position;
		transform.position = _previousEndPos.position - offset;
		// Translate works in the kit's local space by default, so this shifts it 0.01 back along
		// its own x axis.
		transform.Translate(-0.01f, 0.0f, 0.0f); // to offset the small gap error
	}

    public virtual void Spawn( KitManager _parentManager, int _spawnedIndex )
	{
		parentKitManager = _parentManager;
		spawnedIndex = _spawnedIndex;

		for( int i = 0; i < obstacleLocators.Length; i++ )
		{
			Transform locatorTransform = obstacleLocators[i].transform;

			// A type with no pooled obstacle throws and ends Spawn. Obstacles placed before that
			// stay placed.
			Obstacle obstacle = parentKitManager.obstaclePoolManager.GetObstacle( obstacleLocators[i].type );
			if( obstacle == null )
			{
				throw new System.Exception( "No obstacle found of type: " + obstacleLocators[i].type );
			}

            Transform obstacleTransform = obstacle.GetComponent<Transform>();

            // Scale and position are set before reparenting. Passing true to SetParent keeps the
            // resulting world pose.
            obstacleTransform.localScale = locatorTransform.localScale;
            obstacleTransform.position = locatorTransform.position;

            if(obstacle.shouldAttachToLocator)
            {
                obstacleTransform.SetParent(locatorTransform, true);
            }
            else
            {
                obstacle.GetComponent<Transform>().SetParent(parentKitManager.obstaclePoolManager.CachedTransform, true);
            }

            // OnSpawn runs before any per-type parameters are passed below.
            obstacle.OnSpawn();

            if (obstacle is MovingPlatformObstacle)
            {
                MovingPlatformObstacle platform = obstacle as MovingPlatformObstacle;
                platform.SetParams(obstacleLocators[i].platformAxis, obstacleLocators[i].platformGapSize);
            }

            // Switches on the spawned obstacle's own type to choose which locator data it gets.
            switch(obstacle.type)
            {
                case ObstacleType.Aeroplane_Seagull:
                case ObstacleType.Aeroplane_Plane:
                case ObstacleType.Aeroplane_Kite:
                case ObstacleType.Aeroplane_Balloon:
                    obstacle.SetParams(obstacleLocators[i].curveData);
                    break;
                case ObstacleType.Aeroplane_WindField:
                    obstacle.SetParams(obstacleLocators[i].windObstacleData);
                    break;
                case ObstacleType.Aeroplane_FastPlane:
                    obstacle.SetParams(obstacleLocators[i].curveData);
                    break;
                case ObstacleType.Aeroplane_BomberBird:
                    obstacle.SetParams(obstacleLocators[i].curveData);
                    break;
				case ObstacleType.Aeroplane_Turbine:
					obstacle.SetParams(obstacleLocators[i].turbineData);
					break;
                case ObstacleType.Ski_Single_Wind:
                case ObstacleType.Ski_Tree_Single_Tall:
                    // The cast gives null when this kit is not a SkiAdventureWindKit.
                    obstacle.GetComponentInChildren<SkiAdventureWindAffectedObstacle>().Init(this as SkiAdventureWindKit);
                    break;
            }

            // Obstacles are tracked only when the pool recycles them on despawn. Otherwise DeSpawn
            // leaves them in place.
            if (parentKitManager.obstaclePoolManager.recycleObstaclesOnKitDespawn)
                activeObstacles.Add(obstacle);
		}

		for( int i = 0; i < pickupLocators.Length; i++ )
		{
			GameObject pickup = parentKitManager.GetPickup();
			// Passing false to SetParent makes the pickup keep its local values under the locator,
			// so it sits relative to the locator's position.
			pickup.transform.SetParent( pickupLocators[i].transform, false );
            pickup.GetComponent<Pickup>().Init();
			activePickups.Add( pickup );
		}
	}

	public void DeSpawn()
	{
        if (parentKitManager.obstaclePoolManager.recycleObstaclesOnKitDespawn)
        {
            for (int i = 0; i < activeObstacles.Count; i++)
            {
                // Each obstacle is moved back under the pool's transform before it is recycled.
                activeObstacles[i].transform.SetParent(parentKitManager.obstaclePoolManager.transform, false);

                parentKitManager.obstaclePoolManager.RecycleObstacle(activeObstacles[i]);
            }
            activeObstacles.Clear();
        }

		// Pickups are recycled whatever the obstacle recycle flag says.
		for( int i = 0; i < activePickups.Count; i++ )
		{
			activePickups[i].transform.SetParent( parentKitManager.transform, false );

			parentKitManager.RecyclePickup( activePickups[i] );
		}

		activePickups.Clear();
	}

	public void NotifyPlayerReachedKit()
	{
		parentKitManager.PlayerReachedKit( spawnedIndex );
	}

    private void OnDrawGizmos()
    {
		if( Application.isPlaying )
			return;

		// Searches the scene for a KitManager on every gizmo draw, in edit mode only.
		KitManager mng = GameObject.FindObjectOfType<KitManager>();

		if( mng )
		{
			for( int i = 0; i < pickupLocators.Length; i++ )
			{
				MeshFilter[] meshes = mng.coinPrefab.GetComponentsInChildren<MeshFilter>();
				for( int g = 0; g < meshes.Length; g ++ )
				{
					// Each coin mesh is drawn at the locator position plus the mesh's own world
					// position, scaled by the locator's local scale.
					Gizmos.DrawMesh( meshes[g].sharedMesh, pickupLocators[i].transform.position + meshes[g].transform.position,
						meshes[g].transform.rotation, pickupLocators[i].transform.localScale );
				}
			}
		}
    }

    public void FindLocators()
    {
        // Without the includeInactive flag, only locators on active objects are found.
        obstacleLocators = GetComponentsInChildren<ObstacleLocator>();
		pickupLocators = GetComponentsInChildren<PickupLocator>();
    }
}
