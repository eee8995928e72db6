/*
 * Keeps a "+amount" coin label pinned over a map item. Init stores the item and its anchor. Each
 * LateUpdate projects the anchor through the map camera into canvas-local coordinates. Recycle
 * detaches the item and hands the object back to the map UI for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBuildingHUDCoinCollected : MonoBehaviour
{
    const string prefix = "+";

    [SerializeField] Text amountCollectedTxt;

	protected MapItem mapItem;
    private Camera cam;
    /// <summary>
    /// Looked up once on first use, then cached.
    /// </summary>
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

    private Transform mapItemTransform;
    private RectTransform canvasRect;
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

    private Transform cachedTransform;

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
    
    private Vector3 locatorUIPos = UnityUtil.V3Zero;
    private Vector3 viewportPos = UnityUtil.V3Zero;

    public virtual void Init( MapItem _mapItem, int _amountCollected)
    {
		mapItem = _mapItem;
        // Uses the item's notificationAnchor when set, otherwise the item's own transform.
        mapItemTransform = mapItem.notificationAnchor ? mapItem.notificationAnchor : mapItem.transform;
		amountCollectedTxt.text = prefix + _amountCollected;
    }
    
    void LateUpdate()
    {
        // Recycle clears mapItem, so a pooled label stops tracking until Init runs again.
        if (mapItem == null)
        {
            return;
        }

        viewportPos = Cam.WorldToViewportPoint(mapItemTransform.position);

        // Maps viewport 0..1 onto a canvas-sized range centred on zero. For example, a 1080-wide
        // canvas and a viewport x of 0.75 give 0.75*1080 - 540 = 270.
        locatorUIPos.x = viewportPos.x * CanvasRect.sizeDelta.x - CanvasRect.sizeDelta.x * 0.5f;
        locatorUIPos.y = viewportPos.y * CanvasRect.sizeDelta.y - CanvasRect.sizeDelta.y * 0.5f;
        locatorUIPos.z = 0;

        CachedTransform.localPosition = locatorUIPos;
    }

	public void Recycle()
    {
		mapItem = null;
        ManagersMaster.UIMaster.UIMap.RecycleBuildingNotification(BuildingHUDNotificationType.CoinCollected, gameObject );
    }
}
