using System;
using System.Globalization;

/// <summary>
/// A time written as yyyy-mm-dd hh:mm:ss, centiseconds optional (hh:mm:ss.cc).
/// </summary>
public class TimeStamp
{
	private string m_text;

	public TimeStamp(string text)
	{
		m_text = text;
	}

	public DTime getTime()
	{
		DateTime t = DateTime.ParseExact(m_text.Trim(), new string[] { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.ff" }, CultureInfo.InvariantCulture, DateTimeStyles.None);
		return TimeServer.fromCentiSeconds(TimeServer.julianDay(t), (long)Math.Round(t.TimeOfDay.TotalMilliseconds / 10));
	}
}
