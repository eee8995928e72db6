using System;

[Serializable]
public struct RangeOfIntegers
{
	public int Min;
	public int Max;

	public bool IsWithinInclusive(int _value)
	{
		return _value >= Min && _value <= Max;
	}

	/// <summary>
	/// A random value from Min to Max, both included.
	/// </summary>
	public int Rand()
	{
		return UnityEngine.Random.Range(Min, Max + 1);
	}
}
