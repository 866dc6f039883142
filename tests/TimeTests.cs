/*
 * Checks TimeServer's arithmetic on DTime values parsed from timestamp text, each holding a day
 * number jd and a time of day h24. Labels print both to the hundredth of a second, and adjustments
 * move a time by counts of hundredths of a unit. same compares two times by jd exactly and by h24
 * to nine places.
 */
using System;
using Xunit;

public class TimeTests
{
	static DTime at(string text)
	{
		return new TimeStamp(text).getTime();
	}

	static void same(string expected, DTime t)
	{
		Assert.Equal(at(expected).jd, t.jd);
		Assert.Equal(at(expected).h24, t.h24, 9);
	}

	[Theory]
	[InlineData("2000-01-01 00:00:00", 2451545, "2000-01-01 00:00:00.00")]
	[InlineData("1999-12-31 23:59:59.99", 2451544, "1999-12-31 23:59:59.99")]
	[InlineData("1850-06-01 10:00:07.25", 2396910, "1850-06-01 10:00:07.25")]
	public void timeStampGivesJulianDayAndTheLabelShowsIt(string text, int jd, string label)
	{
		// 2000-01-01 00:00 is day 2451545 and one hundredth earlier is 2451544, so the day number
		// changes at midnight.
		DTime t = at(text);
		Assert.Equal(jd, t.jd);
		Assert.Equal(label, TimeServer.JdToYmdStr(t.jd, 0) + " " + TimeServer.JdToHmsCStr(t.h24, 0));
	}

	[Theory]
	[InlineData("1850-06-01 23:59:59.50", 100, TimeServer.TIU_SECOND, "1850-06-02 00:00:00.50")]
	[InlineData("1850-06-01 00:00:01", -200, TimeServer.TIU_SECOND, "1850-05-31 23:59:59")]
	[InlineData("1850-06-01 10:00:00", -250, TimeServer.TIU_SECOND, "1850-06-01 09:59:57.50")]
	[InlineData("1850-06-01 10:00:00", 2, TimeServer.TIU_SECOND, "1850-06-01 10:00:00.02")]
	[InlineData("1850-06-01 10:00:00", 50, TimeServer.TIU_MINUTE, "1850-06-01 10:00:30")]
	[InlineData("1850-06-01 10:00:00", 0.5, TimeServer.TIU_MINUTE, "1850-06-01 10:00:00.30")]
	[InlineData("1850-06-01 10:00:00", 150, TimeServer.TIU_HOUR, "1850-06-01 11:30:00")]
	[InlineData("1850-06-01 10:00:00", -50, TimeServer.TIU_DAY, "1850-05-31 22:00:00")]
	public void adjustedTimeMovesByHundredthsOfTheUnit(string start, double n, int unit, string end)
	{
		// n counts hundredths of the unit. So 100 from 23:59:59.50 crosses into the next day, 50
		// minutes-hundredths is 30 s, 0.5 of them is 0.3 s, and −50 of a day goes back 12 hours.
		same(end, TimeServer.AdjustedTimeC(at(start), n, unit));
	}

	[Theory]
	[InlineData("1850-06-01 10:00:00.01", "1850-06-01 10:00:00", 1)]
	[InlineData("1850-06-01 10:00:00", "1850-06-01 10:00:00.01", -1)]
	[InlineData("1850-06-01 10:00:00", "1850-06-01 10:00:00", 0)]
	[InlineData("1850-06-02 09:00:00", "1850-06-01 10:00:00", 1)]
	[InlineData("1850-06-01 10:00:00", "1850-06-02 09:00:00", -1)]
	[InlineData("1850-06-03 11:00:00", "1850-06-01 10:00:00", 1)]
	public void diffTimeSignSaysWhichIsLater(string a, string b, int sign)
	{
		// Only the sign of DiffTimeC's first element is checked. It is positive when a is later,
		// even when a's time of day is smaller but its day is later.
		Assert.Equal(sign, Math.Sign(TimeServer.DiffTimeC(at(a), at(b))[0]));
	}

	[Theory]
	[InlineData("1838-09-17 09:00:00", "1838-09-17 09:03:20", TimeServer.TIU_SECOND, "1838-09-17 09:01:40")]
	[InlineData("1850-06-01 10:00:00", "1850-06-03 22:00:00", TimeServer.TIU_MINUTE, "1850-06-02 16:00:00")]
	public void sliderMiddleIsTheScenarioMiddleAndItsEndTheStop(string start, string stop, int unit, string middle)
	{
		// Subtract gives the span in days. The count NumIntervals returns for it, passed back to
		// AdjustedTimeC, lands exactly on the stop, and half of it lands on the midpoint.
		long n = TimeServer.NumIntervals(TimeServer.Subtract(at(stop), at(start)), 1, unit);
		same(middle, TimeServer.AdjustedTimeC(at(start), n / 2, unit));
		same(stop, TimeServer.AdjustedTimeC(at(start), n, unit));
	}

	[Fact]
	public void durationSubtractAndCentiseconds()
	{
		Assert.Equal(2.5, TimeServer.DurationInSeconds(at("1850-06-01 23:59:59"), at("1850-06-02 00:00:01.50")), 9);
		// Subtract takes b from a in days, so 10:00 on the 1st less 22:00 on the 3rd is −2.5.
		Assert.Equal(-2.5, TimeServer.Subtract(at("1850-06-01 10:00:00"), at("1850-06-03 22:00:00")), 9);
		// CentiSeconds gives only the hundredths within the second: 25 for 07.25.
		Assert.Equal(25, TimeServer.CentiSeconds(at("1850-06-01 10:00:07.25")));
	}

	[Theory]
	[InlineData("centisecond", TimeServer.TIU_CENTISECOND)]
	[InlineData("second", TimeServer.TIU_SECOND)]
	[InlineData("minute", TimeServer.TIU_MINUTE)]
	[InlineData("hour", TimeServer.TIU_HOUR)]
	[InlineData("day", TimeServer.TIU_DAY)]
	public void unitCodesFromNames(string name, int code)
	{
		Assert.Equal(code, TimeServer.GetTIUCode(name));
	}
}
