/// <summary>
/// A UTimer that also counts while the game is paused.
/// </summary>
public class UTimerAlwaysActive : UTimer
{
	public UTimerAlwaysActive(float _duration) : base(_duration)
	{
	}

	protected override bool CountsNow()
	{
		return true;
	}
}
