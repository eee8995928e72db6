/*
 * Drives a map camera rig from mouse and two-finger touch input, with panning, pinch zoom and
 * decaying momentum for both. Update gives a running snap priority over input, then re-derives the
 * rig's tilt from the zoom level, then pushes the view back inside the bounds. The two touch modes
 * share the stored touch positions and each has its own state machine of None, Down and
 * RecentlyUp. Init must run before the first Update, because the bounds and the camera transform
 * it caches are used on every frame. Every field-of-view change is copied to
 * selectedBuildingCamera so the two cameras zoom together.
 */
using System;
using UnityEngine;

public class PinchZoom : MonoBehaviour
{
    [SerializeField]
    private Vector2 panSpeed = new Vector2(1f, 2f);
    [SerializeField]
    private float panDecelRate = 0.85f;

    public Camera childCamera;
    public float minZoom = 12f;
    public float maxZoom = 30f;
    [SerializeField]
    private Camera selectedBuildingCamera;
    [SerializeField]
    private float zoomDecelRate = 0.85f;
    [SerializeField]
    private Transform rotationTransform;
    [SerializeField]
    private AnimationCurve zoomRotationX;
    [SerializeField]
    private AnimationCurve zoomRotationY;
    [SerializeField]
    private float snapTime = 1f;
    [SerializeField, Range(0f, 500f)]
    private float boundsCheckDist;

    [Space(5f)]
    [Header("Boundaries")]
    public float panLimitLeft = float.MaxValue;
    public float panLimitRight = float.MaxValue;
    public float panLimitUp = float.MaxValue;
    public float panLimitDown = float.MaxValue;

    [SerializeField]
    [Header("Wobble")]
    private float wobbleTime;
    [SerializeField]
    private AnimationCurve zoomedInWobble;
    [SerializeField]
    private AnimationCurve zoomedOutWobble;
    /// <summary>
    /// Shared by every running wobble coroutine, which each count it down.
    /// </summary>
    private float wobbleTracker;

    private Transform cachedTrans;
    private Transform childCameraTrans;

    /// <summary>
    /// Holds the last field of view the tilt was computed for, so the curves are evaluated only
    /// when the zoom changes.
    /// </summary>
    private float fieldOfViewTracker;
    public Camera PinchCamera
    {
        get
        {
            return this.childCamera;
        }
    }
    private Transform MyTrans
    {
        get
        {
            if (this.cachedTrans == null)
            {
                this.cachedTrans = base.transform;
            }
            return this.cachedTrans;
        }
    }

    private PinchZoom.TouchStates touchStateOneFinger;
    private PinchZoom.TouchStates touchStateTwoFingers;
    /// <summary>
    /// Null means no previous sample, and the next move then measures its delta from the current
    /// position.
    /// </summary>
    private Vector2?[] oldTouchPositions = new Vector2?[2];
    private Vector2 oldTouchVector;
    private float oldTouchDistance;
    private Vector2 oldTouchMidPos;
    /// <summary>
    /// Ring buffer of the last ten per-frame pan movements, averaged to start momentum when the
    /// drag ends.
    /// </summary>
    private Vector3[] panVels = new Vector3[10];
    private int panVelsSaved;
    private Vector3 avePanVel;
    private float[] zoomVels = new float[10];
    private int zoomVelsSaved;
    private float aveZoomVel;
    /// <summary>
    /// Counts nested BlockInput calls, and input stays blocked until each one has been undone.
    /// </summary>
    private int inputBlockers;

    private Vector3 boundsMin = Vector3.zero;
    private Vector3 boundsMax = Vector3.zero;
    private Vector3[] frustrumCorners = new Vector3[4];
    private Vector3[] initialFrustrum = new Vector3[4];

    public int InputBlockers
    {
        get
        {
            return this.inputBlockers;
        }
    }

    public bool MovementLocked
    {
        get
        {
            return this.inputBlockers > 0;
        }
    }

    public void BlockInput()
    {
        this.inputBlockers++;
    }

    public void UnblockInput()
    {
        // Stops at zero, so extra unblocks can't cancel a later block.
        if (this.inputBlockers > 0)
        {
            this.inputBlockers--;
        }
    }

    /// <summary>
    /// Null means the snap doesn't move the rig, and a snapToZoom of zero means it doesn't zoom.
    /// </summary>
    private Vector3? snapToDestination;
    private float snapToZoom;
    private float zoomBeforeSnapping;
    private Vector3 posBeforeSnapping;
    private float snapTracker;
    private float snapTimeTracker;

    [HideInInspector]
    public Vector3 defaultPos;
    private Vector3 zoomRot;

    public bool IsSnapping()
    {
        return snapToDestination != null || snapToZoom != 0;
    }

    /// <summary>
    /// The frustum has to be captured and the camera transform cached before SetCameraLimits runs,
    /// because the limits are built from initialFrustrum and converted with childCameraTrans.
    /// </summary>
    public void Init()
    {
        this.CalculateFrustumCorners(ref this.initialFrustrum);
        childCameraTrans = this.childCamera.transform;
        defaultPos = this.MyTrans.position;
        SetCameraLimits(new CameraLimits(panLimitLeft, panLimitRight, panLimitUp, panLimitDown), true);
        Reset();
    }

    public void Reset()
    {
        ResetPanMomentum();
        ResetZoomMomentum();
    }

    public void SetEnabled(bool _enable)
    {
        this.enabled = _enable;
    }

    /// <summary>
    /// Puts the rig back at the position captured in Init, fully zoomed out at maxZoom.
    /// </summary>
    public void SetDefault()
    {
        if (MyTrans == null) return;
        this.MyTrans.position = defaultPos;
        this.childCamera.fieldOfView = maxZoom;
        this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
    }

    [Serializable]
    public class CameraLimits
    {
        public float left;
        public float right;
        public float top;
        public float bottom;

        public CameraLimits(float _left, float _right, float _top, float _bottom)
        {
            left = _left;
            right = _right;
            top = _top;
            bottom = _bottom;
        }
    }

    /// <summary>
    /// Writes the corners in the order bottom-left, top-left, top-right, bottom-right, in the
    /// camera's local space at depth boundsCheckDist. LimitBounds reads only index 0 and index 2.
    /// </summary>
    private void CalculateFrustumCorners(ref Vector3[] _corners)
    {
        if (this.childCamera.orthographic)
        {
            float inAspect = (float)UnityEngine.Screen.width / UnityEngine.Screen.height;
            float distance = this.childCamera.fieldOfView;
            _corners[0] = new Vector3(-(distance * inAspect), -distance, boundsCheckDist);
            _corners[1] = new Vector3(-(distance * inAspect), distance, boundsCheckDist);
            _corners[2] = new Vector3(distance * inAspect, distance, boundsCheckDist);
            _corners[3] = new Vector3(distance * inAspect, -distance, boundsCheckDist);
            return;
        }
        this.childCamera.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), boundsCheckDist, Camera.MonoOrStereoscopicEye.Mono, _corners);
    }

    private void Update()
    {
        if (IsSnapping())
        {
            UpdateSnapping();
        }
        else
        {
            // Input is read only while the pointer is over the world and the map has no active
            // item.
            if (InputUtil.IsWorldHovered() && ManagersMaster.WorldSpaceMaster.MapManager.ActiveItem == null)
            {
                int touchCount = Input.touchCount;
                UpdateTouchZooming(touchCount);
                UpdateOneFingerPanning(touchCount);
            }
        }
        if (fieldOfViewTracker != this.childCamera.fieldOfView)
        {
            // Maps the zoom to 0 when fully out and 1 when fully in. With min 12 and max 30, a
            // field of view of 21 gives 1 - 9/18 = 0.5.
            float zoomFraction = 1f - (this.childCamera.fieldOfView - this.minZoom) / (this.maxZoom - this.minZoom);
            zoomRot.x = zoomRotationX.Evaluate(zoomFraction);
            zoomRot.y = zoomRotationY.Evaluate(zoomFraction);
            this.MyTrans.localEulerAngles = zoomRot;
            fieldOfViewTracker = this.childCamera.fieldOfView;
        }

        Vector3 checkPos = transform.position;
        LimitBounds(ref checkPos);
        transform.position = checkPos;
    }

    private Action OnSnapComplete;
    public void StartSnappingTo(Vector3? _pos, float _zoom = 0f, float _speed = -1, Action _onSnapComplete = null)
    {
        // Releases the block held by the snap in progress before taking a new one, so each snap
        // leaves one BlockInput call outstanding.
        if (IsSnapping())
        {
            ManagersMaster.WorldSpaceMaster.MapManager.UnblockInput();
        }
        ManagersMaster.WorldSpaceMaster.MapManager.BlockInput();
        snapToDestination = _pos;
        // With no place and no zoom to aim at, the snap holds the current zoom, so it still runs
        // its time and completes.
        snapToZoom = _pos == null && _zoom == 0f ? childCamera.fieldOfView : _zoom;
        zoomBeforeSnapping = childCamera.fieldOfView;
        posBeforeSnapping = MyTrans.position;
        // Passing -1 uses the inspector's snapTime. Any other value is the duration in seconds.
        snapTimeTracker = _speed == -1f ? snapTime : _speed;
        snapTracker = snapTimeTracker;
        OnSnapComplete = _onSnapComplete;
    }

    /// <summary>
    /// Zooms back to the field of view recorded when the last snap started, optionally moving to a
    /// new position as well.
    /// </summary>
    public void RestorePreSnapZoom(Vector3? _snapToPos = null)
    {
        StartSnappingTo(_snapToPos, zoomBeforeSnapping);
    }

    private void UpdateSnapping()
    {
        snapTracker -= Time.deltaTime;
        if (snapTracker <= 0)
        {
            if (snapToDestination != null)
            {
                Vector3 cachedPos = snapToDestination.Value;
                // Snaps keep the rig on the z = 0 plane whatever depth the target has.
                cachedPos.z = 0f;
                MyTrans.position = cachedPos;
                snapToDestination = null;
            }
            if (snapToZoom != 0f)
            {
                childCamera.fieldOfView = snapToZoom;
                this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
                snapToZoom = 0f;
            }
            // The block is released and the callback cleared before it runs, so it fires only once
            // per snap and a snap that it starts keeps its own callback and block.
            ManagersMaster.WorldSpaceMaster.MapManager.UnblockInput();
            if (OnSnapComplete != null)
            {
                Action onSnapComplete = OnSnapComplete;
                OnSnapComplete = null;
                onSnapComplete();
            }

            return;
        }

        // Fraction of the snap already elapsed. With a 1 s snap and 0.75 s left, it is 0.25.
        float lerp = (snapTimeTracker - snapTracker) / snapTimeTracker;
        if (snapToDestination != null)
        {
            Vector3 cachedPos = snapToDestination.Value;
            cachedPos.z = 0f;
            MyTrans.position = Vector3.Lerp(posBeforeSnapping, cachedPos, lerp);
        }
        if (snapToZoom != 0f)
        {
            childCamera.fieldOfView = Mathf.Lerp(zoomBeforeSnapping, snapToZoom, lerp);
            this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
        }
    }

    public void SetCameraLimits(CameraLimits _limits, bool overrideOnly = true)
    {
        // Widens the initial view's bottom-left and top-right corners by the limits. A corner at
        // (-10, -5) with left 3 and bottom 2 becomes (-13, -7), which is then turned into world
        // space using the camera pose at the time of the call.
        boundsMin = initialFrustrum[0] + new Vector3(-_limits.left, -_limits.bottom);
        boundsMax = initialFrustrum[2] + new Vector3(_limits.right, _limits.top);
        CameraToWorld(ref boundsMin);
        CameraToWorld(ref boundsMax);
    }

    /// <summary>
    /// Moves pos by how far the current view pokes outside the bounds. The result is true when it
    /// changed, and the callers ignore it.
    /// </summary>
    private bool LimitBounds(ref Vector3 pos)
    {
        Vector3 oldPosition = pos;
        this.CalculateFrustumCorners(ref frustrumCorners);
        for (int i = 0; i < 4; i++)
        {
            CameraToWorld(ref frustrumCorners[i]);
        }

        Vector3 moveAmt = Vector3.zero;
        // On each axis the min side is checked first, so a view wider than the box is pushed only
        // to the min edge. For example, a left edge at -15 against a boundsMin.x of -13 moves the
        // view 2 to the right.
        if (frustrumCorners[0].x < boundsMin.x)
        {
            moveAmt.x = boundsMin.x - frustrumCorners[0].x;
        }
        else if (frustrumCorners[2].x > boundsMax.x)
        {
            moveAmt.x = boundsMax.x - frustrumCorners[2].x;
        }

        if (frustrumCorners[0].y < boundsMin.y)
        {
            moveAmt.y = boundsMin.y - frustrumCorners[0].y;
        }
        else if (frustrumCorners[2].y > boundsMax.y)
        {
            moveAmt.y = boundsMax.y - frustrumCorners[2].y;
        }
        pos += MyTrans.right * moveAmt.x;
        pos += MyTrans.up * moveAmt.y;
        return oldPosition != pos;
    }

    /// <summary>
    /// Applies the camera's rotation, then its position, which turns a camera-local point into
    /// world space without scaling it.
    /// </summary>
    private void CameraToWorld(ref Vector3 _cameraPos)
    {
        _cameraPos = childCameraTrans.rotation * _cameraPos;
        _cameraPos += childCameraTrans.position;
    }

    private void UpdateOneFingerPanning(int _touchCount)
    {
        switch (this.touchStateOneFinger)
        {
            case PinchZoom.TouchStates.None:
                // A drag starts only when input isn't blocked and fewer than two touches are down.
                // A press in the RecentlyUp state skips the blocker check.
                if (inputBlockers == 0 && Input.GetMouseButtonDown(0) && _touchCount < 2)
                {
                    ResetPanMomentum();
                    this.touchStateOneFinger = PinchZoom.TouchStates.Down;
                }
                break;
            case PinchZoom.TouchStates.Down:
                {
                    // Releasing the button or becoming blocked mid-drag hands the recent movement
                    // over to momentum.
                    if (!Input.GetMouseButton(0) || inputBlockers > 0)
                    {
                        if (this.touchStateOneFinger == PinchZoom.TouchStates.Down)
                        {
                            this.StartPanMomentum();
                        }
                    }
                    else
                    {
                        if (_touchCount < 2)
                        {
                            Vector2 currentInputPosition = Input.mousePosition;
                            if (this.oldTouchPositions[0] == null)
                            {
                                this.oldTouchPositions[0] = currentInputPosition;
                            }
                            // The old minus the new position moves the camera against the drag, so
                            // the map follows the pointer.
                            Vector2 newTouchDelta = (Vector2)(this.oldTouchPositions[0] - currentInputPosition);
                            Pan(newTouchDelta);
                            oldTouchPositions[0] = currentInputPosition;
                        }
                    }
                    break;
                }
            case PinchZoom.TouchStates.RecentlyUp:
                if (Input.GetMouseButtonDown(0))
                {
                    ResetPanMomentum();
                    this.touchStateOneFinger = PinchZoom.TouchStates.Down;
                }
                else
                {
                    this.UpdatePanMomentum();
                }
                break;
            default:
                throw new UnityException("Unhandled One Finger state " + this.touchStateOneFinger);
        }
    }

    private void Pan(Vector2 _inputDelta)
    {
        // Turns pixels into world units in proportion to the zoom. A field of view of 20 on a
        // 1000-pixel-high camera gives 0.04 per pixel before panSpeed scales x and y.
        _inputDelta *= this.childCamera.fieldOfView / this.childCamera.pixelHeight * 2f;
        _inputDelta.x *= this.panSpeed.x;
        _inputDelta.y *= this.panSpeed.y;
        Vector3 panDelta = new Vector3(_inputDelta.x, _inputDelta.y, 0f);
        Vector3 oldPosition = MyTrans.position;
        this.MyTrans.position += this.MyTrans.right * panDelta.x;
        this.MyTrans.position += this.MyTrans.up * panDelta.y;

        Vector3 checkPos = MyTrans.position;
        this.LimitBounds(ref checkPos);
        this.MyTrans.position = checkPos;

        // Records the movement left after clamping, so momentum never carries on pushing into a
        // bound.
        this.UpdatePanHistory(this.MyTrans.position - oldPosition);
    }

    private void UpdateTouchZooming(int _touchCount)
    {
        if (_touchCount == 2 && inputBlockers == 0)
        {
            Vector2[] touchPositions = new Vector2[]
            {
                Input.GetTouch(0).position,
                Input.GetTouch(1).position
            };
            // On the first two-finger frame the positions are only recorded, and the pan history
            // and zoom momentum are cleared.
            if (this.touchStateTwoFingers != PinchZoom.TouchStates.Down)
            {
                this.ResetPanHistory();
                this.ResetZoomMomentum();
                this.touchStateTwoFingers = PinchZoom.TouchStates.Down;
                this.oldTouchPositions[0] = touchPositions[0];
                this.oldTouchPositions[1] = touchPositions[1];
                oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
                oldTouchMidPos = (Vector2)(oldTouchPositions[0] + oldTouchPositions[1]) * 0.5f;
            }
            else
            {
                Vector2 newTouchVector = touchPositions[0] - touchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;
                // Both reset methods null the stored positions, so after a reset the frame is
                // skipped.
                if (this.oldTouchPositions[0] == null || this.oldTouchPositions[1] == null)
                {
                    return;
                }
                Vector2 newTouchMidPos = (touchPositions[0] + touchPositions[1]) * 0.5f;
                Vector2 midTouchDelta = oldTouchMidPos - newTouchMidPos;
                this.Pan(midTouchDelta);
                this.oldTouchMidPos = newTouchMidPos;
                // Spreading the fingers makes the ratio below one and zooms in. Going from 200 to
                // 250 pixels apart gives 0.8, so a field of view of 20 becomes 16 before clamping.
                float touchDelta = oldTouchDistance / newTouchDistance;
                float oldFov = this.childCamera.fieldOfView;
                this.childCamera.fieldOfView = Mathf.Clamp(oldFov * touchDelta, this.minZoom, this.maxZoom);
                this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
                this.UpdateZoomHistory(this.childCamera.fieldOfView - oldFov);
                this.oldTouchPositions[0] = touchPositions[0];
                this.oldTouchPositions[1] = touchPositions[1];
                this.oldTouchVector = newTouchVector;
                this.oldTouchDistance = newTouchDistance;
            }
            return;
        }
        // Lifting a finger turns the recorded zoom changes into momentum, and the following frames
        // decay it.
        if (this.touchStateTwoFingers == PinchZoom.TouchStates.Down)
        {
            this.StartZoomMomentum();
            return;
        }
        if (this.touchStateTwoFingers == PinchZoom.TouchStates.RecentlyUp)
        {
            this.UpdateZoomMomentum();
        }
    }

    private void UpdatePanHistory(Vector3 _velocity)
    {
        this.panVels[this.panVelsSaved % this.panVels.Length] = _velocity;
        this.panVelsSaved++;
        // Wraps back by one buffer length, so once the buffer has filled panVelsSaved stays at
        // least its length and the average takes every slot.
        if (this.panVelsSaved == 2 * this.panVels.Length)
        {
            this.panVelsSaved -= this.panVels.Length;
        }
    }

    /// <summary>
    /// An override is given in the rig's local space and turned into a world vector. Otherwise the
    /// saved movements are averaged, over only the filled slots before the buffer wraps. Either way
    /// the one-finger state becomes RecentlyUp so momentum runs on the next frames.
    /// </summary>
    public void StartPanMomentum(Vector3? _velOverride = null)
    {
        if (_velOverride != null)
        {
            avePanVel = MyTrans.TransformVector(_velOverride.Value);
        }
        else
        {
            this.avePanVel = Vector3.zero;
            int maxVal = Mathf.Min(this.panVels.Length, this.panVelsSaved);
            for (int i = 0; i < maxVal; i++)
            {
                this.avePanVel += this.panVels[i];
            }
            if (maxVal != 0)
            {
                this.avePanVel /= (float)maxVal;
            }
        }

        this.touchStateOneFinger = PinchZoom.TouchStates.RecentlyUp;
    }

    public void UpdatePanMomentum()
    {
        // Decays per frame, not per second. At a rate of 0.85, a speed of 1 unit per frame falls
        // below the 0.1 cutoff after 15 frames.
        this.avePanVel *= this.panDecelRate;
        Vector3 checkPos = MyTrans.position + avePanVel;
        this.LimitBounds(ref checkPos);
        this.MyTrans.position = checkPos;

        // A squared threshold of 0.01 means the momentum stops below 0.1 units per frame.
        if (this.avePanVel.sqrMagnitude < 0.01f)
        {
            this.ResetPanMomentum();
            this.touchStateOneFinger = PinchZoom.TouchStates.None;
        }
    }

    public void ResetPanMomentum()
    {
        this.oldTouchPositions[0] = null;
        this.oldTouchPositions[1] = null;
        this.ResetPanHistory();
        this.touchStateOneFinger = PinchZoom.TouchStates.None;
    }

    private void ResetPanHistory()
    {
        this.panVelsSaved = 0;
        this.avePanVel = Vector3.zero;
        for (int i = 0; i < this.panVels.Length; i++)
        {
            this.panVels[i] = Vector3.zero;
        }
    }

    private void UpdateZoomHistory(float _zoomVel)
    {
        this.zoomVels[this.zoomVelsSaved % this.zoomVels.Length] = _zoomVel;
        this.zoomVelsSaved++;
        if (this.zoomVelsSaved == 2 * this.zoomVels.Length)
        {
            this.zoomVelsSaved -= this.zoomVels.Length;
        }
    }

    private void StartZoomMomentum()
    {
        this.aveZoomVel = 0f;
        int maxVal = Mathf.Min(this.zoomVels.Length, this.zoomVelsSaved);
        for (int i = 0; i < maxVal; i++)
        {
            this.aveZoomVel += this.zoomVels[i];
        }
        if (maxVal != 0)
        {
            this.aveZoomVel /= (float)maxVal;
        }
        this.touchStateTwoFingers = PinchZoom.TouchStates.RecentlyUp;
    }

    private void UpdateZoomMomentum()
    {
        this.aveZoomVel *= this.zoomDecelRate;
        this.childCamera.fieldOfView = Mathf.Clamp(this.childCamera.fieldOfView + this.aveZoomVel, this.minZoom, this.maxZoom);
        this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
        // Same decay-and-cutoff scheme as pan momentum, with the clamp keeping momentum within the
        // zoom range.
        if (Mathf.Abs(this.aveZoomVel) < 0.001f)
        {
            this.ResetZoomMomentum();
            this.touchStateTwoFingers = PinchZoom.TouchStates.None;
        }
    }

    private void ResetZoomMomentum()
    {
        this.zoomVelsSaved = 0;
        this.aveZoomVel = 0f;
        this.oldTouchPositions[0] = null;
        this.oldTouchPositions[1] = null;
        for (int i = 0; i < this.zoomVels.Length; i++)
        {
            // zoomVelsSaved is zero after a reset, so these values are never averaged before new
            // changes overwrite them.
            this.zoomVels[i] = 1f;
        }
        this.touchStateTwoFingers = PinchZoom.TouchStates.None;
    }

    public void FocusOnArea(Transform _focalPoint, float _zoomAmnt)
    {
        this.StartSnappingTo(_focalPoint.position, _zoomAmnt);
    }

    public void ReenableMovement()
    {
    }

    public void ActivateZoomedInWobble()
    {
        StartCoroutine(ActivateWobble(zoomedInWobble));
    }

    public void ActivateZoomedOutWobble()
    {
        StartCoroutine(ActivateWobble(zoomedOutWobble));
    }

    /// <summary>
    /// Adds the curve's value to the starting field of view without clamping. It samples the curve
    /// at the remaining fraction of wobbleTime, which goes from about 1 down to 0.
    /// </summary>
    private System.Collections.IEnumerator ActivateWobble(AnimationCurve _curve)
    {
        wobbleTracker = wobbleTime;
        float startingFov = childCamera.fieldOfView;
        while (wobbleTracker > 0f)
        {
            wobbleTracker -= Time.deltaTime;
            float lerpVal = 1f - (wobbleTime - wobbleTracker) / wobbleTime;
            float fov = startingFov + _curve.Evaluate(lerpVal);
            childCamera.fieldOfView = fov;
            this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
            yield return null;
        }
        childCamera.fieldOfView = startingFov + _curve.Evaluate(1f);
        this.selectedBuildingCamera.fieldOfView = this.childCamera.fieldOfView;
    }

    private enum TouchStates
    {
        None,
        Down,
        RecentlyUp
    }
}
