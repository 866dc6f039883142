/// <summary>
/// Holds four double values per weather keyframe, all zero until set.
/// </summary>
public class WeatherKeyframe
{
	public double[] m_dvalues = new double[4];
	
	public WeatherKeyframe()
	{		
	}
}
