using System;
using System.Collections.Generic;

public class ScenarioLoader
{
	public int m_numkeyframes;
	public Scenario loadScenarioFromLocal(string directory, string path) { throw new NotImplementedException(); }
	public Scenario loadScenarioFromXML(string text) { throw new NotImplementedException(); }
	public double[,,] loadKeyFrameDoubles() { throw new NotImplementedException(); }
	public KeyFrame createKeyFrame(double[,,] doubles, int nkf) { throw new NotImplementedException(); }
	public double[,] loadStateWeatherDoublesFromLocal() { throw new NotImplementedException(); }
	public double[,] loadWeatherFromXML(string text) { throw new NotImplementedException(); }
	public List<StringIntPair> loadMultipleModelsFileFromLocal() { throw new NotImplementedException(); }
}
