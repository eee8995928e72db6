/*
 * Wraps inspector-set UnityEvents into the popup info's confirm and cancel callbacks at Start,
 * then sends that info to the shared popup window on ShowPopup.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Notifies the PopupWindowUI when to show a popup.
/// </summary>
public class PopupWindowNotifierWithPopulate : MonoBehaviour
{
    public PopupMessageBase.PopupInfo info;
    public UnityEvent onConfirm = null;
    public UnityEvent onCancel = null;

    private PopupWindowUI windowUI;

    void Start()
    {
        if (onConfirm != null)
        {
            info.confirmCallback = delegate {
                onConfirm.Invoke();
            };
        }
        if(onCancel != null)
        {
            info.cancelCallback = delegate
            {
                onCancel.Invoke();
            };
        }
    }

    /// <summary>
    /// If this runs before Start, the info is queued with whatever callbacks it already held.
    /// </summary>
    public void ShowPopup()
    {
        ManagersMaster.UIMaster.UIWindowPopup.PopupOrQueue(info);
    }
}
