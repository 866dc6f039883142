/// <summary>
/// A railway vehicle: the nodes that place it, slew it (RZ) and pitch and scale it (RX_S).
/// </summary>
public class ThingRollingStockViewer : Thing
{
	public int m_nnode_RZ = -1;
	public int m_nnode_RX_S = -1;

	public ThingRollingStockViewer(int thingID, string name, string type, bool ismanualcontrol,
		int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario)
	{
		m_thingID = thingID;
		m_name = name;
		m_type = type;
		m_ismanualcontrol = ismanualcontrol;
		m_nnode_T_UTM_RY_HEADING = nnode_T_UTM_RY_HEADING;
		m_nnode_RZ = nnode_RZ;
		m_nnode_RX_S = nnode_RX_S;
		m_scenario = scenario;
	}
}
