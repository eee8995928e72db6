using UnityEngine;

//This script scrolls the textures on an object's material over time.
//You can select which axis you want to scroll by checkmarking the appropriate box

class ScrollingUVsAnimCurve : MonoBehaviour 
{
	private Material thisMaterial;
	private Vector2 offset;
	private Renderer renderer;
	
	public bool xAxis;
	public bool yAxis;
	
	public AnimationCurve animCurveX;
	public AnimationCurve animCurveY;
	
	public float speed = 1f;

	/// <summary>
	/// If synced, will use the time since the game has start as the current time, otherwise the time will be how long since this object has existed. Can be useful to change if you have two of these materials in the scene.
	/// </summary> 
	public bool synced = true;

	public float xOffsetSpeed;
	public float yOffsetSpeed;
	
	private float time;
	void Awake() {
		renderer = GetComponent<Renderer>();
		if (renderer == null) {
			Debug.LogWarning("Could not find renderer for '" + gameObject.name + "', disabling ScrollingUVs");
			Destroy(this);
		} else {
			// Reading renderer.material gives this renderer its own material instance, so
			// scrolling here leaves other objects that share the material unchanged.
			thisMaterial = renderer.material;
			offset = thisMaterial.mainTextureOffset;
		}
	}
	
	void Update () 
	{
		// Off-screen objects skip all work, so when not synced their time also stops advancing
		// while hidden.
		if (!renderer.isVisible) {
			return;
		}

		if (synced) {
			time = Time.time;
		} else {
			time += Time.deltaTime;
		}
		
		if(xAxis)
		{
			// A curve-driven axis is set absolutely each frame, so its offset speed only adds one
			// frame's step on top; without the curve the speed accumulates.
			offset.x = animCurveX.Evaluate(time);
		}
		if(yAxis)
		{
			offset.y = animCurveY.Evaluate(time);
		}

		if(xOffsetSpeed != 0f)
		{
			offset.x += xOffsetSpeed * Time.deltaTime;
		}
		
		if(yOffsetSpeed != 0f)
		{
			offset.y += yOffsetSpeed * Time.deltaTime;
		}

		// Keeps the offset between -1 and 1; the sign follows the dividend, so -1.25 wraps to
		// -0.25.
		offset.x = offset.x % 1.0f;
		offset.y = offset.y % 1.0f;

		thisMaterial.mainTextureOffset = offset;
	}
}
