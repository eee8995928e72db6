/*
 * Moves an obstacle from its spawn point along data.direction while pushing it sideways by
 * data.movementCurve, and only while the mini game is in play. SetParams must run first so the
 * curve length is known, and OnSpawn records the start point that each offset is added to.
 */
using UnityEngine;

public class MovingObstacleCurve : OffScreenRecyclingObstacle
{
    [Space(5f)]
    [Header("Movement Data")]
    public MovingObstacleCurveEditorData data;

    private float currentMovementTime;
    private float curveTotalTime;
    private Vector2 currentPositionOffset;
    private Vector2 spawnPos;

    public override void Update()
    {
        base.Update();

        MiniGame game = ManagersMaster.MinigameManager.CurrentMiniGame;

        if (game != null && game.state == MiniGameStates.InPlay)
        {
            currentMovementTime += Time.deltaTime;

            // With curveEvaluationTime 2 and a last key at 4, one second in gives time 2. The
            // forward offset keeps growing with time and is not clamped.
            float time = currentMovementTime / data.curveEvaluationTime * curveTotalTime;
            float curveEvaluation = data.movementCurve.Evaluate(time);
            currentPositionOffset = time * data.direction;
            // (-y, x) is the direction turned 90 degrees, so a direction of (1,0) bends along
            // (0,1).
            currentPositionOffset += curveEvaluation * new Vector2(-data.direction.y, data.direction.x);

            transform.position = spawnPos + currentPositionOffset;
        }
    }

    public override void OnReset()
    {
        currentPositionOffset.x = 0;
        currentPositionOffset.y = 0;
        currentMovementTime = 0;
        base.OnReset();
    }

    public override void OnSpawn()
    {
        base.OnSpawn();
        spawnPos = transform.position;
    }

    public override void SetParams(EditorObstacleData _data)
    {
        data = (MovingObstacleCurveEditorData)_data;
        curveTotalTime = data.movementCurve.keys[data.movementCurve.keys.Length - 1].time;
    }
}
