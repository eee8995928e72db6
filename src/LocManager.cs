using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Localised texts by key, read from the table Resources/Localisation.csv (header row, then
/// key,text; the text is everything after the first comma).
/// </summary>
public class LocManager : MonoBehaviour
{
	private const string kTablePath = "Localisation";

	private static Dictionary<string, string> texts = new Dictionary<string, string>();

	public void Init()
	{
		texts.Clear();
		TextAsset table = Resources.Load<TextAsset>(kTablePath);
		if (table == null)
		{
			Debug.LogError("Localisation table not found at location: " + kTablePath);
			return;
		}

		string[] lines = table.text.Split('\n');
		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i].TrimEnd('\r');
			int comma = line.IndexOf(',');
			if (comma <= 0)
			{
				continue;
			}
			texts[line.Substring(0, comma)] = line.Substring(comma + 1);
		}
	}

	/// <summary>
	/// A key with no text gives the key itself; _optional keeps that from being logged. An empty key
	/// (an unset inspector text) gives itself quietly.
	/// </summary>
	public static string Translate(string _key, bool _optional = false)
	{
		string text;
		if (string.IsNullOrEmpty(_key))
		{
			return _key;
		}
		if (texts.TryGetValue(_key, out text))
		{
			return text;
		}

		if (!_optional)
		{
			Debug.LogWarning("No localised text for key " + _key);
		}
		return _key;
	}
}
