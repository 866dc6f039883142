/// <summary>
/// A paddle steamer with a paddle wheel on each side, each with its wake.
/// </summary>
public class ThingSideWheelerPaddleSteamerViewer : ThingNavalViewer
{
	public int m_nnode_portwheelwakenode_T_RY = -1;
	public int m_nnode_starboardwheelwakenode_T_RY = -1;
	public int WAKE_PADDLEWAKEPORT = 2;
	public int WAKE_PADDLEWAKESTAR = 3;

	public ThingSideWheelerPaddleSteamerViewer()
	{
		m_itype = ORIGINAL_ITYPE_SIDEWHEELER;
	}
}
