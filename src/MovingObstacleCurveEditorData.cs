using System;
using UnityEngine;

/// <summary>
/// The path of a MovingObstacleCurve: a straight line along direction, bent sideways by
/// movementCurve, which is walked through once every curveEvaluationTime seconds.
/// </summary>
[Serializable]
public class MovingObstacleCurveEditorData : EditorObstacleData
{
	public AnimationCurve movementCurve;
	public float curveEvaluationTime;
	public Vector2 direction;
}
