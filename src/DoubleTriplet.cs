/// <summary>
/// Three coordinates, such as the top of a funnel in the model's frame.
/// </summary>
public class DoubleTriplet
{
	public double d0;
	public double d1;
	public double d2;

	public DoubleTriplet(double a, double b, double c)
	{
		d0 = a;
		d1 = b;
		d2 = c;
	}
}
