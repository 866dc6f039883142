using System;

/// <summary>
/// Arithmetic on DTime, counted in centiseconds, and its display.
/// </summary>
public class TimeServer
{
	public const int TIU_CENTISECOND = 0;
	public const int TIU_SECOND = 1;
	public const int TIU_MINUTE = 2;
	public const int TIU_HOUR = 3;
	public const int TIU_DAY = 4;

	private const long CS_PER_DAY = 8640000;
	private static readonly long[] CS_PER_UNIT = new long[] { 1, 100, 6000, 360000, CS_PER_DAY };
	private static readonly DateTime JD_2000 = new DateTime(2000, 1, 1);

	public static int GetTIUCode(string name)
	{
		switch(name.Trim().ToLowerInvariant())
		{
			case "centisecond":
				return TIU_CENTISECOND;
			case "minute":
				return TIU_MINUTE;
			case "hour":
				return TIU_HOUR;
			case "day":
				return TIU_DAY;
			default:
				return TIU_SECOND;
		}
	}

	public static int julianDay(DateTime date)
	{
		return 2451545 + (int)(date.Date - JD_2000).TotalDays;
	}

	private static long centiSecondsOfDay(DTime t)
	{
		return (long)Math.Round(t.h24 * 360000);
	}

	public static DTime fromCentiSeconds(int jd, long cs)
	{
		long days = (long)Math.Floor((double)cs / CS_PER_DAY);
		return new DTime(jd + (int)days, (cs - days * CS_PER_DAY) / 360000.0);
	}

	private static long diffCentiSeconds(DTime a, DTime b)
	{
		return (a.jd - b.jd) * CS_PER_DAY + centiSecondsOfDay(a) - centiSecondsOfDay(b);
	}

	/// <summary>
	/// t moved by n hundredths of the unit; n may be negative or fractional.
	/// </summary>
	public static DTime AdjustedTimeC(DTime t, double n, int unit)
	{
		return fromCentiSeconds(t.jd, centiSecondsOfDay(t) + (long)Math.Round(n * CS_PER_UNIT[unit] / 100.0));
	}

	/// <summary>
	/// How many steps of step hundredths of the unit there are in the given days.
	/// </summary>
	public static long NumIntervals(double days, double step, int unit)
	{
		return (long)Math.Round(days * CS_PER_DAY * 100.0 / CS_PER_UNIT[unit] / step);
	}

	/// <summary>
	/// [0]: above 0 when a is later than b, 0 when they are equal, below 0 when a is earlier: the
	/// difference in days, any part of a day counting as one. [1]: the difference in centiseconds
	/// left over after the whole days.
	/// </summary>
	public static int[] DiffTimeC(DTime a, DTime b)
	{
		long d = diffCentiSeconds(a, b);
		int days = (int)(Math.Sign(d) * ((Math.Abs(d) + CS_PER_DAY - 1) / CS_PER_DAY));
		return new int[] { days, (int)(d % CS_PER_DAY) };
	}

	public static double DurationInSeconds(DTime t0, DTime t1)
	{
		return diffCentiSeconds(t1, t0) / 100.0;
	}

	/// <summary>
	/// t1 less t0 in days.
	/// </summary>
	public static double Subtract(DTime t1, DTime t0)
	{
		return diffCentiSeconds(t1, t0) / (double)CS_PER_DAY;
	}

	/// <summary>
	/// The centiseconds within the second, 0 to 99.
	/// </summary>
	public static int CentiSeconds(DTime t)
	{
		return (int)(centiSecondsOfDay(t) % 100);
	}

	/// <summary>
	/// The date as yyyy-mm-dd; every display type shows it the same way.
	/// </summary>
	public static string JdToYmdStr(int jd, int type)
	{
		return JD_2000.AddDays(jd - 2451545).ToString("yyyy-MM-dd");
	}

	/// <summary>
	/// The time of day as hh:mm:ss.cc; every display type shows it the same way.
	/// </summary>
	public static string JdToHmsCStr(double h24, int type)
	{
		long cs = (long)Math.Round(h24 * 360000);
		return string.Format("{0:00}:{1:00}:{2:00}.{3:00}", cs / 360000, cs / 6000 % 60, cs / 100 % 60, cs % 100);
	}
}
