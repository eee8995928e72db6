using UnityEngine;

/// <summary>
/// Notifies the PopupWindowUI when to show a popup.
/// </summary>
public class PopupWindowNotifier : MonoBehaviour
{
	/// <summary>
	/// Must match the popupId of exactly one container under PopupWindowUI, or GetPopupWindow
	/// throws when shown.
	/// </summary>
	public PopupWindowContainer.PopupIDs popupId;
    private PopupWindowUI popupWindowUI;

	void Start()
	{
		// Looked up in Start, so calling ShowPopup before Start has run fails on a null reference.
		popupWindowUI = FindObjectOfType<PopupWindowUI>();
	}

	/// <summary>
	/// Shows the popup.
	/// </summary>
	public void ShowPopup()
	{
		popupWindowUI.PopupOrQueue(popupId);
	}
}
