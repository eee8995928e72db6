using System;
using UnityEngine;

/// <summary>
/// Shows a range field on one inspector line, with a label, its values clamped to min..max.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SingleLineClampAttribute : PropertyAttribute
{
	public readonly string label;
	public readonly double min;
	public readonly double max;

	public SingleLineClampAttribute() : this("", double.NegativeInfinity, double.PositiveInfinity)
	{
	}

	public SingleLineClampAttribute(string _label, double _min, double _max)
	{
		label = _label;
		min = _min;
		max = _max;
	}
}
