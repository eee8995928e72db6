/// <summary>
/// The run's camera shake: each ShakeInfo gives its direction through ShakeMagnitude (x sideways,
/// y up; a zero axis keeps the shake on the other one). It plays in scaled time, so slow motion
/// slows it too.
/// </summary>
public class DirectionalCameraShake : AdditiveScreenShake
{
	public void Init(ShakeInfo _info)
	{
		Init(_info, false);
	}
}
