/*
 * Holds a list of weather keyframes and reports how many there are.
 */
using System.Collections.Generic;

public class Weather 
{
	public List<WeatherKeyframe> m_keyframes;
	
	public Weather()
	{
		m_keyframes = new List<WeatherKeyframe>();
	}
	
	public int numKeyFrames()
	{
		return m_keyframes.Count;
	}
}
