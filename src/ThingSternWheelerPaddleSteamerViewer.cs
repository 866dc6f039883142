/// <summary>
/// A paddle steamer with one paddle wheel at the stern, with its wake.
/// </summary>
public class ThingSternWheelerPaddleSteamerViewer : ThingNavalViewer
{
	public int m_nnode_sternwheelwakenode_T_RY = -1;
	public int WAKE_PADDLEWAKE = 2;

	public ThingSternWheelerPaddleSteamerViewer()
	{
		m_itype = ORIGINAL_ITYPE_STERNWHEELER;
	}
}
