using System;

/// <summary>
/// SetParams uses this as the Z component of the turbine's rotation speed.
/// </summary>
[Serializable]
public class TurbineObstacleEditorData : EditorObstacleData
{
    #region Fields

    #region Emitted Data Fields

    public float rotationSpeed;                                     //  At what rate the speed must rotate at

    #endregion

    #endregion
}
