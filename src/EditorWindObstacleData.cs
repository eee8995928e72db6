using System;
using UnityEngine;

[Serializable]
public class EditorWindObstacleData : EditorObstacleData
{
    #region Fields

    #region Editor Emitted Values

    /// <summary>
    /// Only the angle is used, so (0, 1) and (0, 2) both face 90 degrees. (0, 0) gives 0 degrees.
    /// </summary>
    public Vector2                                  windFacingDirection;                                                    //  What direction is the wind currently facing

    #endregion

    #region Script Emitted Values

    [Header("Current Speed Multiplier")]
    public float                                    windforce;                                                              //  Force of the wind being emitted into the player

    #endregion

    #endregion
}
