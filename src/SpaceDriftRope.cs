using UnityEngine;

/// <summary>
/// A loose tether hanging from the astronaut, drawn by a LineRenderer. Its first point is held at
/// the anchor; every other point drifts on with its own momentum and is then pulled back to
/// segmentLength from the point before it, so the rope trails behind the player's moves.
/// </summary>
public class SpaceDriftRope : MonoBehaviour
{
	[SerializeField] private Transform anchor;												//Where the rope is tied to the player.
	[SerializeField] private LineRenderer lineRenderer;										//Draws the rope.
	[SerializeField] private int pointCount = 8;											//Points along the rope, the anchored one included.
	[SerializeField] private float segmentLength = 0.15f;									//Distance between neighbouring points.
	[SerializeField, Range(0, 1f)] private float damping = 0.9f;							//Share of each point's momentum kept from one frame to the next.

	private Vector3[] positions;
	private Vector3[] previousPositions;

	//Lays the rope straight down from the anchor, at rest.
	public void ResetPositions()
	{
		positions = new Vector3[pointCount];
		previousPositions = new Vector3[pointCount];
		lineRenderer.positionCount = pointCount;
		for(int i = 0; i < pointCount; i++)
		{
			positions[i] = previousPositions[i] = anchor.position - UnityUtil.V3Up * (segmentLength * i);
			lineRenderer.SetPosition(i, positions[i]);
		}
	}

	public void ToggleLineRenderer(bool _state)
	{
		lineRenderer.enabled = _state;
	}

	//Called once a frame after the player has moved.
	public void UpdateRope()
	{
		positions[0] = previousPositions[0] = anchor.position;
		lineRenderer.SetPosition(0, positions[0]);
		for(int i = 1; i < pointCount; i++)
		{
			Vector3 momentum = (positions[i] - previousPositions[i]) * damping;
			previousPositions[i] = positions[i];
			Vector3 drifted = positions[i] + momentum;
			positions[i] = positions[i - 1] + (drifted - positions[i - 1]).normalized * segmentLength;
			lineRenderer.SetPosition(i, positions[i]);
		}
	}
}
