using System;

/// <summary>
/// Editor data slot of a BomberBird locator; its path is in ObstacleLocator.curveData.
/// </summary>
[Serializable]
public class BomberBirdEditorObstacleData : EditorObstacleData
{
}
