using UnityEngine;

/// <summary>
/// The sideways wind of a wind zone. A wind kit starts it as the skier enters the zone; the push
/// grows with the distance skied since then and with the kit difficulty.
/// </summary>
public class SkiAdventureWindManager : MonoBehaviour
{
	public enum WindState
	{
		Dead,
		Blowing
	}

	/// <summary>
	/// The way the wind blows, and the way the skier faces: Right is the skier's right as he heads down the slope
	/// (-z), toward -x; Left toward +x.
	/// </summary>
	public enum WindDirection
	{
		Left,
		Right
	}

	#region Fields

	[SerializeField] private AnimationCurve strengthOverDistance = null;	// 0 to 1 over the distance skied since the wind trigger
	[SerializeField] private float[] pushPerDifficulty = null;				// Full push, indexed by KitDifficulty (VeryEasy to Hard)
	[SerializeField] private float intoWindFactor = 1f;						// Share of the push kept while the skier faces into the wind

	private WindState state = WindState.Dead;

	#endregion

	#region Properties

	public KitDifficulty CurrentDifficulty { get; set; }
	public WindDirection Direction { get; set; }
	public bool InWindZone { get { return state == WindState.Blowing; } }

	#endregion

	#region Methods

	public void SetState(WindState _state)
	{
		state = _state;
	}

	/// <summary>
	/// The push added to the skier's sideways direction; 0 while no wind blows. The distance is
	/// taken unsigned, as the skier runs toward -z.
	/// </summary>
	public float GetWindInfluence(float _distanceSinceWindTrigger, WindDirection _facing)
	{
		if (state == WindState.Dead)
		{
			return 0f;
		}

		float push = pushPerDifficulty[(int)CurrentDifficulty] * strengthOverDistance.Evaluate(Mathf.Abs(_distanceSinceWindTrigger));

		if (_facing != Direction)
		{
			push *= intoWindFactor;
		}

		return Direction == WindDirection.Right ? -push : push;
	}

	#endregion
}
