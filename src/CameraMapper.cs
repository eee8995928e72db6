using UnityEngine;

/// <summary>
/// Marks a camera with its CameraTypes; ManagersMaster maps them at start.
/// </summary>
public class CameraMapper : MonoBehaviour
{
	public CameraTypes cameraType;
	public Camera cam;
}
