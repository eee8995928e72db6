using UnityEngine;

/// <summary>
/// A notice that this is a development build, shown only in one.
/// </summary>
public class UIWarningObject : MonoBehaviour
{
	public void Init()
	{
		gameObject.SetActive(Debug.isDebugBuild);
	}
}
