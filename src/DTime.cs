/// <summary>
/// A moment: the Julian day number jd and the time of day h24 in hours, exact to the centisecond.
/// </summary>
public class DTime
{
	public int jd;
	public double h24;

	public DTime(int julianday, double hours)
	{
		jd = julianday;
		h24 = hours;
	}

	public DTime(DTime dtime)
	{
		jd = dtime.jd;
		h24 = dtime.h24;
	}
}
