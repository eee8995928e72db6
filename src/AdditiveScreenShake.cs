using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs several camera shakes at once, keyed by id, and adds their offsets onto shakeTransform,
/// which nothing else may move.
/// </summary>
public class AdditiveScreenShake : MonoBehaviour
{
	[System.Serializable]
	public class ShakeInfo
	{
		public string uniqueID;
		public float shakeSpeed;
		public float totalShakeTime;
		public Vector2 ShakeMagnitude;

		public ShakeInfo Clone()
		{
			return (ShakeInfo)MemberwiseClone();
		}
	}

	private class ActiveShake
	{
		public ShakeInfo info;
		public float time;
		public bool unscaledTime;
	}

	[SerializeField] private Transform shakeTransform;

	private List<ActiveShake> shakes = new List<ActiveShake>();
	private Vector3 restPosition;
	private bool hasRestPosition;

	/// <summary>
	/// Starts a shake; a running shake with the same id starts over with the new values.
	/// _unscaledTime keeps it going at full speed through slow motion.
	/// </summary>
	public void Init(ShakeInfo _info, bool _unscaledTime)
	{
		if (!hasRestPosition)
		{
			restPosition = shakeTransform.localPosition;
			hasRestPosition = true;
		}

		ActiveShake shake = Find(_info.uniqueID);

		if (shake == null)
		{
			shake = new ActiveShake();
			shakes.Add(shake);
		}

		shake.info = _info;
		shake.time = 0f;
		shake.unscaledTime = _unscaledTime;
	}

	public void StopShake(string _uniqueID)
	{
		ActiveShake shake = Find(_uniqueID);

		if (shake != null)
		{
			shakes.Remove(shake);
		}
	}

	private ActiveShake Find(string _uniqueID)
	{
		if (string.IsNullOrEmpty(_uniqueID))
		{
			return null;
		}

		for (int i = 0; i < shakes.Count; i++)
		{
			if (shakes[i].info.uniqueID == _uniqueID)
			{
				return shakes[i];
			}
		}

		return null;
	}

	/// <summary>
	/// Each shake swings at shakeSpeed radians per second and fades out over totalShakeTime.
	/// </summary>
	private void LateUpdate()
	{
		if (!hasRestPosition)
		{
			return;
		}

		Vector3 offset = Vector3.zero;

		for (int i = shakes.Count - 1; i >= 0; i--)
		{
			ActiveShake shake = shakes[i];
			shake.time += shake.unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

			if (shake.time >= shake.info.totalShakeTime)
			{
				shakes.RemoveAt(i);
				continue;
			}

			float strength = 1f - (shake.time / shake.info.totalShakeTime);
			float phase = shake.time * shake.info.shakeSpeed;

			offset.x += Mathf.Sin(phase) * shake.info.ShakeMagnitude.x * strength;
			offset.y += Mathf.Sin(phase * 1.7f) * shake.info.ShakeMagnitude.y * strength;
		}

		shakeTransform.localPosition = restPosition + offset;
	}
}
