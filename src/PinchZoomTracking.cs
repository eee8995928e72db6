/*
 * While a target is set, each frame can pull the linked PinchZoom's camera toward minZoom and
 * slide this transform so the target drifts toward the middle of the view. Init must be called
 * first to supply the PinchZoom and cache the transform.
 */
using UnityEngine;

[RequireComponent(typeof(PinchZoom))]
public class PinchZoomTracking : MonoBehaviour
{
    public enum TrackingType
    {
        PanOnly,
        ZoomOnly,
        Both
    }

    public TrackingType TrackType;

    private Transform myTrans;
    private PinchZoom pinchZoom;
    private Transform tracking;
    private float trackStartTime;
    [SerializeField]
    private float zoomSmoothTime = 2f;
    [SerializeField]
    private Vector2 cameraFollowSpeed = new Vector2(20f, 10f);

    public bool IsTracking
    {
        get
        {
            return tracking != null;
        }
    }

    public void Init(PinchZoom _pinchZoom)
    {
        pinchZoom = _pinchZoom;
        myTrans = transform;
    }

    private void Update()
    {
        if (tracking != null)
        {
            if (TrackType == TrackingType.ZoomOnly || TrackType == TrackingType.Both)
            {
                // The blend factor grows from 0 to 1 over zoomSmoothTime seconds since tracking
                // began, and each frame blends from the current value. The zoom therefore eases in
                // and reaches minZoom once the factor hits 1.
                this.pinchZoom.childCamera.fieldOfView = Mathf.Lerp(pinchZoom.childCamera.fieldOfView, pinchZoom.minZoom, (Time.fixedTime - trackStartTime) / zoomSmoothTime);
            }
            if (TrackType == TrackingType.PanOnly || TrackType == TrackingType.Both)
            {
                Vector3 localPos = pinchZoom.childCamera.WorldToViewportPoint(tracking.position);
                localPos -= UnityUtil.V3Half;
                // Moves along the rig's own right and up axes. A viewport offset of 0.2 in x, with
                // a speed of 20 over a 0.016 s frame, moves it 0.064 units.
                myTrans.position += myTrans.right * (localPos.x * cameraFollowSpeed.x * Time.deltaTime) + myTrans.up * (localPos.y * cameraFollowSpeed.y * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Restarts the zoom blend timer, so retargeting eases in again from the current zoom.
    /// </summary>
    public void TrackObject(Transform _track, TrackingType _trackingType = TrackingType.Both)
    {
        tracking = _track;
        trackStartTime = Time.fixedTime;
        TrackType = _trackingType;
    }

    public void StopTracking()
    {
        this.tracking = null;
    }
}
