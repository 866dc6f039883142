/// <summary>
/// A viewpoint fixed at a UTM x, y and height. Its initial heading serves as local heading, world
/// heading and Y view rotation, its X rotation starts at 0, and m_location keeps the four values
/// separated by spaces.
/// </summary>
public class ViewpointStatic : Viewpoint
{
	private string m_location;
	
	public double m_UTM_x = 0;
	public double m_UTM_y = 0;
	public double m_height = 0;
	public double m_initialheading = 0;
	
	public ViewpointStatic(string name, double UTM_x, double UTM_y, double height, double initialheading) : base(name)
	{
		m_UTM_x = UTM_x;
		m_UTM_y = UTM_y;
		m_height = height;
		m_initialheading = initialheading; //local heading = world heading for a viewpoint that is not attached to a thing.
		m_localHeading = initialheading;
		m_worldHeading = m_localHeading;
		m_viewRotX = 0;
		
		setViewRotY(initialheading, "initial static");
		setWorldHeading(initialheading, "inital static");
		
		m_location = string.Empty + UTM_x + " " + UTM_y + " " + height + " " + initialheading;
	}
}
