using UnityEngine;

/// <summary>
/// Turns a shadow to face a camera of the game, every frame.
/// </summary>
public class ShadowFaceCamera : MonoBehaviour
{
	private Transform cameraToFace;

	public void SetCameraToFace(CameraTypes _cameraType)
	{
		Camera cam = ManagersMaster.GetCamera(_cameraType);
		cameraToFace = cam != null ? cam.transform : null;
	}

	void LateUpdate()
	{
		if (cameraToFace != null)
		{
			transform.rotation = cameraToFace.rotation;
		}
	}
}
