/// <summary>
/// A viewpoint fixed to a moving thing, placed through the three node numbers that follow.
/// </summary>
public class ViewpointDynamic : Viewpoint
{
	public double m_offset;
	public double m_centreoffset;//centreheight for steam locomotives (to make up the difference in height between the front often tall front bogie and the cg height);
	public double m_baseheight; //height above thing base used to move camera vertically, cg height for steam locomotives
	public double m_initialheading;
	public double m_initialfov;
	
	public int m_nnode_T_UTM_RY_HEADING;
	public int m_nnode_RZ;
	public int m_nnode_RX_S;
	
	public ViewpointDynamic(string name, double offset, double centreoffset, double baseheight, double initialheading, double initialfov) : base(name)
	{
		m_offset = offset;
		m_centreoffset = centreoffset;
		m_baseheight = baseheight;
		m_initialheading = initialheading; //local heading
		// The local heading starts at the initial heading, and the world heading starts at 0 until
		// it is set.
		m_localHeading = initialheading;
		m_worldHeading = 0;
		m_initialfov = initialfov;
	}
	

	public override string printString()
	{
		// Writes one viewpointdynamic XML element; the offset is saved under the attribute name
		// xoffset.
		string s = "         " + "<viewpointdynamic name=\"" + m_name + 
			"\" xoffset=\"" + m_offset +
			"\" centreoffset=\"" + m_centreoffset +
			"\" baseheight=\"" + m_baseheight + 
			"\" initialheading=\"" + m_initialheading + 
			"\" initialfov=\"" + m_initialfov + 
			"\" nnode_T_UTM_RY_HEADING=\"" + m_nnode_T_UTM_RY_HEADING + 
			"\" nnode_RZ=\"" + m_nnode_RZ + 
			"\" nnode_RX_S=\"" + m_nnode_RX_S + "\"/>\n";

		return s;
	}
	
	
	
}
