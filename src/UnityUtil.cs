using System;
using System.Globalization;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Parsing for the CSV and save data, shared constants, and GameObject helpers.
/// </summary>
public static class UnityUtil
{
	public static readonly Vector3 V3Zero = Vector3.zero;
	public static readonly Vector3 V3One = Vector3.one;
	public static readonly Vector3 V3Half = new Vector3(0.5f, 0.5f, 0.5f);
	public static readonly Vector3 V3Up = Vector3.up;
	public static readonly Vector3 V3Forward = Vector3.forward;
	public static readonly Vector3 V3Right = Vector3.right;
	public static readonly Vector2 V2Zero = Vector2.zero;
	public static readonly Quaternion QIdentity = Quaternion.identity;

	/// <summary>
	/// Parses an enum member by its exact name.
	/// </summary>
	public static T ParseEnum<T>(string _value) where T : struct, Enum
	{
		return (T)Enum.Parse(typeof(T), _value);
	}

	public static int ParseInt(string _value)
	{
		return int.Parse(_value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Uses the invariant culture, so "1.5" reads the same on every device.
	/// </summary>
	public static float ParseFloat(string _value)
	{
		return float.Parse(_value, CultureInfo.InvariantCulture);
	}

	public static void SetLayerRecursive(this GameObject _gameObject, int _layer)
	{
		_gameObject.layer = _layer;
		Transform transform = _gameObject.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			SetLayerRecursive(transform.GetChild(i).gameObject, _layer);
		}
	}

	public static void SetLayerRecursive(this GameObject _gameObject, string _layerName)
	{
		SetLayerRecursive(_gameObject, LayerMask.NameToLayer(_layerName));
	}

	/// <summary>
	/// Destroys every child. They leave the parent at once, so new children added in the same
	/// frame are the only ones left.
	/// </summary>
	public static void ClearChildObjects(this Transform _parent)
	{
		for (int i = _parent.childCount - 1; i >= 0; i--)
		{
			GameObject child = _parent.GetChild(i).gameObject;
			child.SetActive(false);
			child.transform.SetParent(null, false);
			Object.Destroy(child);
		}
	}

	/// <summary>
	/// Picks an item with chance proportional to its weight. Returns default when no item has a
	/// positive weight.
	/// </summary>
	public static T GetWeightedRandom<T>(T[] _items, Func<T, float> _weight)
	{
		float[] weights = new float[_items.Length];
		float total = 0f;
		for (int i = 0; i < _items.Length; i++)
		{
			weights[i] = Mathf.Max(0f, _weight(_items[i]));
			total += weights[i];
		}

		T chosen = default(T);
		if (total <= 0f)
		{
			return chosen;
		}

		float pick = UnityEngine.Random.Range(0f, total);
		for (int i = 0; i < _items.Length; i++)
		{
			if (weights[i] <= 0f)
			{
				continue;
			}

			chosen = _items[i];
			if (pick < weights[i])
			{
				break;
			}
			pick -= weights[i];
		}
		return chosen;
	}

	public static void AssertMissingField(string _fieldName, Object _field)
	{
		if (_field == null)
		{
			Debug.LogError("Missing field " + _fieldName);
		}
	}
}
