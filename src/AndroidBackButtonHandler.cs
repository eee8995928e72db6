using UnityEngine;

/// <summary>
/// The Android back button (Escape) navigates back through the screens, unless switched off.
/// </summary>
public class AndroidBackButtonHandler : MonoBehaviour
{
	public static new bool enabled = true;

	void Update()
	{
		if (enabled && Input.GetKeyDown(KeyCode.Escape))
		{
			PanelManager.Instance.NavigateBack();
		}
	}
}
