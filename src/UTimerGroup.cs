using System.Collections.Generic;

/// <summary>
/// Steps a set of timers together.
/// </summary>
public class UTimerGroup
{
	private readonly List<UTimer> timers = new List<UTimer>();

	public T Add<T>(T _timer) where T : UTimer
	{
		timers.Add(_timer);
		return _timer;
	}

	public void Step(float _dt)
	{
		for (int i = 0; i < timers.Count; i++)
		{
			timers[i].Step(_dt);
		}
	}
}
