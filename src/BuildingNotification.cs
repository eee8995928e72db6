using UnityEngine;

/// <summary>
/// A HUD that follows a particular MapItem in the game, also used as a parent so that all notification types can be returned as the same type
/// </summary>
public class BuildingNotification : MonoBehaviour 
{
    #region Private variables
	// Reference to the mapItem I'm currently anchored to
	protected MapItem mapItem = null;

    /// <summary>
    /// Camera and canvas are looked up lazily on first use, because they may not exist yet when
    /// this object is created.
    /// </summary>
    Camera cam = null;
	Transform mapItemTransform;
    RectTransform canvasRect;
    Transform cachedTransform = null;
    Vector3 locatorUIPos = UnityUtil.V3Zero;
	Vector3 viewportPos = UnityUtil.V3Zero;
	#endregion

    #region Public variables
    [HideInInspector]
    public BuildingHUDNotificationType notificationType;
    #endregion

    #region Private properties
    private Camera Cam
    {
        get
        {
            if (cam == null)
            {
                cam = ManagersMaster.GetCamera(CameraTypes.Map);
            }
            return cam;
        }
    }

    private RectTransform CanvasRect
    {
        get
        {
            if (canvasRect == null)
            {
                canvasRect = ManagersMaster.UIMaster.canvasRectTransform;
            }
            return canvasRect;
        }
    }
    #endregion

    #region Public properties
    public Transform CachedTransform
    {
        get
        {
            if (cachedTransform == null)
            {
                cachedTransform = transform;
            }
            return cachedTransform;
        }
    }
    #endregion

    #region Public methods
    /// <summary>
    /// Anchor the locator to a mapItem so that LateUpdate follows it
    /// </summary>
    /// <param name="_mapItem">The mapItem to which the point will be anchored to</param>
    public virtual void Init(MapItem _mapItem)
    {
        mapItem = _mapItem;

        // Follows the item's notificationAnchor when one is set, and otherwise the item's own
        // transform.
        mapItemTransform = mapItem.notificationAnchor ? mapItem.notificationAnchor : mapItem.transform;
    }

    /// <summary>
    /// Runs in LateUpdate, after the camera has moved for the frame, so the HUD does not lag a
    /// frame behind the building.
    /// </summary>
    private void LateUpdate()
    {
        if(mapItem == null)
        {
            return;
        }
        viewportPos = Cam.WorldToViewportPoint(mapItemTransform.position);
        // Turns the viewport position (0 to 1) into a position about the canvas centre. For
        // example, x 0.75 on a 1000-wide canvas gives 750 - 500 = 250.
        locatorUIPos.x = (viewportPos.x * CanvasRect.sizeDelta.x) - (CanvasRect.sizeDelta.x * 0.5f);
        locatorUIPos.y = (viewportPos.y * CanvasRect.sizeDelta.y) - (CanvasRect.sizeDelta.y * 0.5f);
        locatorUIPos.z = 0f;
        CachedTransform.localPosition = locatorUIPos;
    }

    /// <summary>
    /// Clearing mapItem stops LateUpdate from moving a pooled notification.
    /// </summary>
    public virtual void OnRecycle()
    {
        mapItem = null;
    }

    /// <summary>
    /// Does nothing here. Only subclasses that show a fill bar override it.
    /// </summary>
    public virtual void UpdateFillProgress(float _fillValue)
    {

    }
    #endregion


    #region Public methods
    public void SelectBuilding()
    {
        ManagersMaster.WorldSpaceMaster.MapManager.RegisterActiveMapItem(mapItem, true);
    }
    #endregion
}
