using System.Collections.Generic;

/// <summary>
/// A loaded scenario: its things, node table, keyframes, weather (one row a keyframe: wind speed
/// in knots, wind direction, visibility, rain) and times.
/// </summary>
public class Scenario
{
	public string m_title = string.Empty;
	public ThingTable m_thingtable = new ThingTable();
	public NodeTable m_nodetable = new NodeTable();
	public List<KeyFrame> m_keyframes = new List<KeyFrame>();
	public double[,] m_stateweather;
	public List<StringIntPair> m_multiplemodels;
	public bool m_hasMultiplemodels;
	public ThingTrainViewer m_manualtrain;
	public ThingScenarioSceneViewer m_scenarioscenething;
	public bool m_useddefaultterrain;
	public double m_keyframespersecond = 1;
	public int m_timedisplay;
	public string m_stimestepunitclick = "second";
	public string m_simulationstartTime = string.Empty;
	public string m_simulationstopTime = string.Empty;
	public double m_minUTM_x;
	public double m_minUTM_y;
	public double m_maxUTM_x;
	public double m_maxUTM_y;
}
