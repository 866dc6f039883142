/// <summary>
/// One vehicle of the manually driven train: where it stands in the train, its bogies and wheels,
/// and its nodes (-1 where it has none).
/// </summary>
public class ThingComponentViewer
{
	public Thing m_thing;
	public double m_distancefromfront;
	public double m_tenderdistancefromfront;
	public int m_nbogies;
	public double m_bogieoffset0;
	public double m_bogieoffset1;
	public double m_Kdrivingwheels;
	public double m_Kleadingwheels;
	public double m_Ktrailingwheels;
	public double m_leadingbogieX;
	public double m_leadingbogieY;
	public int m_nnode_T_UTM_RY_HEADING = -1;
	public int m_nnode_RZ = -1;
	public int m_nnode_RX_S = -1;
	public int m_nnode_drivingwheels = -1;
	public int m_nnode_leadingwheels = -1;
	public int m_nnode_trailingwheels = -1;
	public int m_nnode_leadingbogie = -1;
	public int m_nnode_bogie1 = -1;
	public int m_nnode_bogie2 = -1;
	public int m_nnode_tenderrotation = -1;
}
