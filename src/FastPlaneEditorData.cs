using System;

/// <summary>
/// Editor data slot of a FastPlane locator; its path is in ObstacleLocator.curveData.
/// </summary>
[Serializable]
public class FastPlaneEditorData : EditorObstacleData
{
}
