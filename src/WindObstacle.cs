/*
 * Turns the obstacle about z so it faces the wind direction from the editor data.
 */
using UnityEngine;

public class WindObstacle : OffScreenRecyclingObstacle
{
    #region Methods

    public override void SetParams(EditorObstacleData _data)
    {
        this.data = (EditorWindObstacleData)_data;

        // Atan2 measures the angle from +x: direction (0, 1) gives 90 degrees, and a zero vector
        // gives 0.
        float angle = Mathf.Atan2(this.data.windFacingDirection.y, this.data.windFacingDirection.x);
        angle *= Mathf.Rad2Deg;
        CachedTransform.rotation = Quaternion.Euler(0.0f, 0.0f, angle);
    }

    #endregion

    #region Fields

    //Editor Data
    [Space(5)]
    [Header("Wind Obstacle Data")]
    public EditorWindObstacleData data = null;

    #endregion
}
