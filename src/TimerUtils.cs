using System;
using System.Globalization;

public static class TimerUtils
{
	public static long UnixSecondsNow()
	{
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// The time left from _now until _end in a DateTime format such as "HH:mm:ss"; zero once _end
	/// has passed.
	/// </summary>
	public static string GetTimeDifference(DateTime _end, DateTime _now, string _format)
	{
		long ticks = Math.Max(0L, (_end - _now).Ticks);
		return new DateTime(ticks).ToString(_format, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A duration in minutes as hours:minutes:seconds, e.g. 90.5 gives "01:30:30".
	/// </summary>
	public static string FormatCountdownClock(float _minutes)
	{
		TimeSpan span = TimeSpan.FromMinutes(_minutes);
		return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
	}
}
