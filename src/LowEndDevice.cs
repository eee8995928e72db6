using UnityEngine;

public class LowEndDevice : MonoBehaviour {

	// Down res system the devices than are using an hdpi screen, also support for size
	public static void DownRes()
	{
		// A device that reports no dpi (0) keeps its resolution, since its size cannot be known.
		if (Screen.dpi == 0.0f)
			return;

		// Target 140 dpi below 300 dpi, otherwise 280.
		Vector2 resolution = DpiToResolution((Screen.dpi < 300.0f) ?140 : 280);
		
		Screen.SetResolution((int)resolution.x, (int)resolution.y, true, 60);
	}
	
	public static float PhysicalScreenSize
	{
		get{
			// Pixel diagonal over dpi gives the diagonal in inches: 1920x1080 at 440 dpi is about
			// 2203 / 440 = 5.0.
			return Mathf.Sqrt((Screen.width * Screen.width) + (Screen.height * Screen.height)) / Screen.dpi;
		}
	}
	
	public static Vector2 DpiToResolution(float dpi)
	{
		float aspectRatio = (float)Screen.width / (float)Screen.height;
		// For 16:9 at 5 inches and 140 dpi, width is 140 * 5 * 1.778 / 2.04, about 610, and height
		// about 343.
		float width = dpi * aspectRatio * PhysicalScreenSize / Mathf.Sqrt((aspectRatio * aspectRatio) + 1);
		float height = width / aspectRatio;
		return new Vector2(width, height);
	}
	
	public static float DpiFromResolution(Vector2 resolution, float screenSize)
	{
		return Mathf.Sqrt((resolution.x * resolution.x) + (resolution.y * resolution.y)) / screenSize;
	}
}
