using UnityEngine;

/// <summary>
/// A steam locomotive: its chimneys and smoke colour, centre and the swing limits of its leading
/// bogie.
/// </summary>
public class ThingLocomotiveViewer : ThingRollingStockViewer
{
	public DoubleTriplet[] m_chimneysmokeposcoords = new DoubleTriplet[0];
	public double[] m_chimneydiameter = new double[0];
	public string m_smokecolour = "grey";
	public double[] m_centre = new double[3];
	public double m_leadingwheelsbogiespositionmin;
	public double m_leadingwheelsbogiespositionmax;
	public GameObject[] m_gameobjectchimneysmoke;

	public ThingLocomotiveViewer(int thingID, string name, string type, bool ismanualcontrol,
		int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario) :
		base(thingID, name, type, ismanualcontrol,
		nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario)
	{
		m_itype = ORIGINAL_ITYPE_LOCOMOTIVE;
	}
}
