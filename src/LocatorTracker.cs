/*
 * Moves this UI element each frame to the canvas point over a world transform, converting through
 * the chosen camera's viewport; it stays put until SetLocator supplies a target.
 */
using UnityEngine;

/// <summary>
/// UI locator.  Keeps itself positioned on the canvas over the tracked target.
/// </summary>
public class LocatorTracker : MonoBehaviour 
{
	private Transform cachedTransform;
	private Vector3 locatorUIPos = Vector3.zero;
	private Transform locator;
	private Camera cam;
	private RectTransform canvasRect;
	private Vector3 viewportPos;

	private void Awake()
	{
		cachedTransform = transform;

		canvasRect = ManagersMaster.UIMaster.canvasRectTransform;
	}

	public void SetLocator(Transform _newTransform, CameraTypes _cameraType)
	{
		locator = _newTransform;
		cam = ManagersMaster.GetCamera(_cameraType);
	}

	void LateUpdate () 
	{
		if (!locator)
		{
			return;
		}

		viewportPos = cam.WorldToViewportPoint(locator.position);

		// Viewport 0..1 is shifted to a centred range, e.g. width 1080 and x 0.75 give 810 - 540 =
		// 270.
		locatorUIPos.x = viewportPos.x * canvasRect.sizeDelta.x - (canvasRect.sizeDelta.x * 0.5f);
		locatorUIPos.y = viewportPos.y * canvasRect.sizeDelta.y - (canvasRect.sizeDelta.y * 0.5f);
		locatorUIPos.z = 0;

		cachedTransform.localPosition = locatorUIPos;
	}
}
