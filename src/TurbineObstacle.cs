using UnityEngine;

/// <summary>
/// Spins about the Z axis at a speed taken from the editor data.
/// </summary>
public class TurbineObstacle : OffScreenRecyclingObstacle
{
    #region Methods

    /// <summary>
    /// _data must be a TurbineObstacleEditorData. 'as' gives null for any other type, and reading
    /// rotationSpeed on null then throws.
    /// </summary>
    public override void SetParams(EditorObstacleData _data)
    {
        // Set the turbine data
        this.turbineData = _data as TurbineObstacleEditorData;

        // Set the rotation angle
        this.rotator.SetRotationSpeed(new Vector3(0.0f, 0.0f, this.turbineData.rotationSpeed));
    }

    #endregion

    #region Fields

    #region Scripts

    [SerializeField] private AutoRotate             rotator                    = null;                                       //  The rotation aspect of the script

    #endregion

    #region Emitted Script Data

    public TurbineObstacleEditorData                turbineData;                                                            //  Emitted editor data relevant to the turbine

    #endregion

    #endregion
}
