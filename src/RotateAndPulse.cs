/*
 * Spins a transform about z and scales it uniformly from two looping curves sampled by time since
 * Awake; scale multiplies the Awake scale, so a curve value of 1 keeps the original size.
 */
using UnityEngine;

public class RotateAndPulse : MonoBehaviour 
{
	[SerializeField] AnimationCurve rotationCurve;
	[SerializeField] AnimationCurve scaleCurve;
	[SerializeField] Transform affectedTransform;

	Vector3 startScale = Vector3.one;
	float currentTime = 0.0f;

	void Awake()
	{
		if(affectedTransform)
		{
			startScale = affectedTransform.localScale;
		}
		
		currentTime = 0.0f;

		rotationCurve.postWrapMode = WrapMode.Loop;
		scaleCurve.postWrapMode = WrapMode.Loop;
	}

	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(!affectedTransform)
		{
			return;
		}

		currentTime += Time.deltaTime;

		// Sets world rotation, which discards any x or y tilt.
		affectedTransform.rotation = Quaternion.Euler(0.0f, 0.0f, rotationCurve.Evaluate(currentTime));
		affectedTransform.localScale = startScale * scaleCurve.Evaluate(currentTime);
	}
}
