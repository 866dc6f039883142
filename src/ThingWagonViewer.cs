/// <summary>
/// A rolling-stock viewer that adds nothing, passing every constructor argument straight to
/// ThingRollingStockViewer.
/// </summary>
public class ThingWagonViewer : ThingRollingStockViewer
{
	public ThingWagonViewer(int thingID, string name, string type, bool ismanualcontrol,
		int nnode_T_UTM_RY_HEADING, int nnode_RZ, int nnode_RX_S, Scenario scenario) : 
		base(thingID, name, type, ismanualcontrol,
		nnode_T_UTM_RY_HEADING, nnode_RZ, nnode_RX_S, scenario)
	{
		
	}
}
