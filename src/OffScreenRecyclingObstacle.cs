/*
 * Recycles the obstacle once its viewport x has been between leftBound and rightBound and then
 * leaves past either side. OnReset clears that flag, so a reused instance must come back on screen
 * first.
 */
using UnityEngine;

public class OffScreenRecyclingObstacle : Obstacle
{
    private bool hasBeenOnScreen;

    

    public override void Update()
    {
        base.Update();
        Vector2 viewportPoint = GetViewportPoint();

        if (viewportPoint.x > leftBound && viewportPoint.x < rightBound)
        {
            hasBeenOnScreen = true;
        }
        else if (hasBeenOnScreen)
        {
            if (viewportPoint.x < leftBound || viewportPoint.x > rightBound)
            {
                Recycle();
            }
        }
    }

    public override void OnReset()
    {
        base.OnReset();
        hasBeenOnScreen = false;
    }
}
