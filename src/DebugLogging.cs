using UnityEngine;

/// <summary>
/// A logger that a class can switch off: with DebugTypes.None nothing is written.
/// </summary>
public class DebugLogging
{
	public enum DebugTypes
	{
		None
	}

	private readonly DebugTypes type;

	public DebugLogging(DebugTypes _type)
	{
		type = _type;
	}

	public void Log(string _message)
	{
		if (type != DebugTypes.None)
		{
			Debug.Log(_message);
		}
	}

	public void LogWarning(string _message)
	{
		if (type != DebugTypes.None)
		{
			Debug.LogWarning(_message);
		}
	}

	public void LogError(string _message)
	{
		if (type != DebugTypes.None)
		{
			Debug.LogError(_message);
		}
	}
}
