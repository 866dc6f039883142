/// <summary>
/// One straight piece of the route with start and end points, their deltas, its length m_s and the
/// length m_accum_s summed up to its end, along with its headings and the curvature kept near each
/// end.
/// </summary>
public class TrainRouteArcViewer
{
	public double m_xstart;
	public double m_ystart;
	public double m_zstart;
	public double m_xend;
	public double m_yend;
	public double m_zend;
	
	public double m_curvaturestart;
	public double m_curvatureend;
	public double m_curvaturestartrange;
	public double m_curvatureendrange;
	public double m_dx;
	public double m_dy;
	public double m_dz;
	public double m_pitch;
	public double m_s;
	public double m_accum_s;
	
	public double m_heading;
	public double m_headingprev;
	public double m_headingnext;
	public double m_dheadingprev;
	public double m_dheadingnext;
	
	public double m_turnsignprev = 1;
	public double m_turnsignnext = 1;
	
	/// <summary>
	/// A shared buffer: each call overwrites the array returned by the last one.
	/// </summary>
	private double[] m_loc = new double[5];
	
	public TrainRouteArcViewer()
	{	
	}
	
	public double[] getLocation(double s)
	{//s is distance up the current arc position
		// ss is the distance into this arc; a zero-length arc puts every point at its start.
		double ss = s - (m_accum_s - m_s);
		double finter = 0;
		if(m_s > 0)
		{
			finter = ss/m_s;
		}
		double x = m_xstart + finter*m_dx;
		double y = m_ystart + finter*m_dy;
		double z = m_zstart + finter*m_dz;
		m_loc[0] = x;
		m_loc[1] = y;
		m_loc[2] = z;
		
		double curvature = 0;
		// Curvature is only non-zero within the ranges near each end; in the middle of the arc it
		// is 0.
		if(ss < m_curvaturestartrange)
		{
			curvature = m_curvaturestart;
		}
		else if(ss > (m_s - m_curvatureendrange))
		{
			curvature = m_curvatureend;
		}
		
		m_loc[3] = curvature;
		m_loc[4] = m_pitch;
		return m_loc;		
	}
	
	public double[] getLocationAndHeading(double s)
	{//s is distance up the current arc position
		double ss = s - (m_accum_s - m_s);
		double finter = 0;
		if(m_s > 0)
		{
			finter = ss/m_s;
		}
		double x = m_xstart + finter*m_dx;
		double y = m_ystart + finter*m_dy;
		double z = m_zstart + finter*m_dz;
		m_loc[0] = x;
		m_loc[1] = y;
		m_loc[2] = z;
		m_loc[3] = m_heading;
		m_loc[4] = m_pitch;
		return m_loc;		
	}
	
	/// <summary>
	/// Blends the heading over half a vehicle length at each end so that a vehicle turns smoothly
	/// across the joins between arcs.
	/// </summary>
	public double getHeading(double s, double L)
	{
		double heading = 0;
		double s1 = L/2;
		// On an arc shorter than the vehicle the blend zone is cut to half the arc, so the two end
		// zones meet in the middle without overlapping.
		if(s1 > m_s/2) //arc is shorter than vehicle length.
		{
			s1 = m_s/2;
		}
		double ss = s - (m_accum_s - m_s);			
		// If distance along current arc is less than half required proximity, heading is between previous average and current average heading. 
		if (ss < s1)
		{
			// finter runs from 0.5 at the arc start to 1 at s1: with s1 = 5 and ss = 0 it is 0.5,
			// so the heading sits halfway through the turn from the previous arc.
			double finter = (s1+ss)/(2.0 * s1);
			
			heading = m_headingprev + finter*m_dheadingprev*m_turnsignprev;
		}
		// else if distance along current arc is greater than arc length less than half required proximity, heading is between current average heading and next average heading.
		else if (ss > (m_s - s1)) 
		{
			double ststart = ss - (m_s - s1);

			double finter = ststart/(2.0 * s1);
			heading = m_heading + finter*m_dheadingnext*m_turnsignnext;
		}
		else
		{
			heading = m_heading;
		}
				
		return heading;
	}
}
