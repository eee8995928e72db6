using UnityEngine;

/// <summary>
/// Counts the time it is stepped with while running, and calls onComplete when duration is reached:
/// it then starts again from zero if autoLoop is set, or stops. It does not count while the game is
/// paused (time scale 0).
/// </summary>
public class UTimer
{
	public delegate void OnComplete();

	public OnComplete onComplete;
	public bool autoLoop;
	public float duration { get; set; }

	private float elapsed;
	private bool running;

	public UTimer(float _duration)
	{
		duration = _duration;
	}

	public void Start()
	{
		running = true;
	}

	/// <summary>
	/// Stops and clears the time counted so far.
	/// </summary>
	public void Stop()
	{
		running = false;
		elapsed = 0f;
	}

	public void Restart()
	{
		Stop();
		Start();
	}

	public bool isRunning()
	{
		return running;
	}

	public void Step(float _dt)
	{
		if (!running || !CountsNow())
		{
			return;
		}

		elapsed += _dt;
		if (elapsed < duration)
		{
			return;
		}

		elapsed = 0f;
		running = autoLoop;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	protected virtual bool CountsNow()
	{
		return Time.timeScale > 0f;
	}
}
