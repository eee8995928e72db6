/*
 * Marks where an obstacle of a given type goes and holds the per-type settings used when it is
 * placed. In edit mode it draws a preview of each pooled prefab of its type. When Unity resets the
 * component, it copies default settings from matching prefabs.
 */
using UnityEngine;

public class ObstacleLocator : MonoBehaviour {

    public ObstacleType type;
    
	// used for platforms only
	public RectTransform.Axis platformAxis;
	public float platformGapSize;

	public MovingObstacleCurveEditorData curveData;
    public EditorWindObstacleData windObstacleData;
	public BomberBirdEditorObstacleData bombData;
    public TurbineObstacleEditorData turbineData;
    public FastPlaneEditorData fastPlaneData;

	private void OnDrawGizmos()
	{
		// The preview is drawn only outside play mode, and the pool is searched again on every
		// draw.
		if ( Application.isPlaying )
		{
			return;
		}

		ObstaclePoolManager pool = FindObjectOfType<ObstaclePoolManager>();
		if ( pool )
		{
			for ( int i = 0; i < pool.obstaclePrefabs.Length; i++ )
			{
				if ( pool.obstaclePrefabs[i].type == type )
				{
					// Moving platforms also draw their end points and travel span using this
					// locator's axis and gap. Each matching prefab then draws the generic preview
					// at the locator's scale.
					MovingPlatformObstacle movingPlatformObstacle = pool.obstaclePrefabs[i].GetComponent<MovingPlatformObstacle>();
					if ( movingPlatformObstacle )
					{
						movingPlatformObstacle.DrawGizmos(transform.position, platformAxis, platformGapSize);
					}

					pool.obstaclePrefabs[i].DrawGizmos( transform.position, transform.localScale );
				}
			}
		}
	}

    void Reset()
    {
        ObstaclePoolManager pool = FindObjectOfType<ObstaclePoolManager>();
        if ( pool )
        {
            // Each prefab whose type matches copies its data in, so with several matches the last
            // one in the array wins.
            for ( int i = 0; i < pool.obstaclePrefabs.Length; i++ )
            {
                int len = pool.obstaclePrefabs.Length;
                for (int c=0; c<len; c++)
                {
                    switch (pool.obstaclePrefabs[c].type)
                    {
                        // The five aircraft types listed here and BomberBird read their data from
                        // a MovingObstacleCurve component into curveData, and the turbine type
                        // fills turbineData. Any other type leaves all the data fields as they
                        // were.
                        case ObstacleType.Aeroplane_FastPlane:
                        case ObstacleType.Aeroplane_Seagull:
                        case ObstacleType.Aeroplane_Plane:
                        case ObstacleType.Aeroplane_Balloon:
                        case ObstacleType.Aeroplane_Kite:
                            if (pool.obstaclePrefabs[c].type == type)
                            {
                                curveData = (pool.obstaclePrefabs[c] as MovingObstacleCurve).data;
                            }
                            break;
                        case ObstacleType.Aeroplane_BomberBird:
                            if (pool.obstaclePrefabs[c].type == type)
                            {
                                curveData = (pool.obstaclePrefabs[c] as MovingObstacleCurve).data;
                            }
                            break;
                        case ObstacleType.Aeroplane_Turbine:
                            if (pool.obstaclePrefabs[c].type == type)
                            {
                                turbineData = (pool.obstaclePrefabs[c] as TurbineObstacle).turbineData;
                            }
                            break;
                    }  
                }
            }
        }
    }
}
