/*
 * A float range from Min to Max, sampled by interpolation or at random.
 */
using System;
using UnityEngine;

[Serializable]
public struct RangeOfFloats
{
	public float Min;
	public float Max;

	public float Lerp(float _t)
	{
		// Mathf.Lerp clamps _t to 0..1, so 1.5 gives Max.
		return Mathf.Lerp(Min, Max, _t);
	}

	public float Rand()
	{
		return UnityEngine.Random.Range(Min, Max);
	}
}
