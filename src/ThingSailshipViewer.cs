/// <summary>
/// A sailing ship: a bow wave and boundary layer wake, no smoke.
/// </summary>
public class ThingSailshipViewer : ThingNavalViewer
{
	public ThingSailshipViewer()
	{
		m_itype = ORIGINAL_ITYPE_SAILSHIP;
	}
}
