/*
 * Turns a distance along a track route into a world position, heading and pitch for single
 * vehicles and for bogied ones. m_arcs runs forward from the start over length m_S. m_arcsfortrain
 * covers the space behind the start, of length m_Strainspace, for vehicles not yet on the route.
 * Each lookup clamps the distance, scans to the first arc whose accumulated length reaches it, and
 * asks that arc for location and heading. Down-train lookups reverse the heading. The instance
 * lookups hand back m_pos or m_cpos, so each call overwrites the previous result.
 */
using System;
using System.Collections.Generic;

public class TrainRouteViewer 
{
	public double m_heightabovesealevel;
	public List<TrainRouteArcViewer> m_arcs = new List<TrainRouteArcViewer>();
	public List<TrainRouteArcViewer> m_arcsfortrain = new List<TrainRouteArcViewer>();
	public double m_S;
	public double m_Strainspace;
	
	/// <summary>
	/// m_pos serves getPosition and getPositionDownTrain, and m_cpos serves the bogie lookups.
	/// Callers must copy values out before the next call.
	/// </summary>
	private double[] m_pos = new double[6];
	private double[] m_cpos = new double[7];
	
	public TrainRouteViewer()
	{		
	}
	
	public double[] getPosition(double s, double L)
	{//positive train movement only
	
		// Distances past the route end are clamped to it, and the scan stops at the last arc, so a
		// vehicle there sits at the end point.
		if(s >= m_S)
		{
			s = m_S;
		}
		int i = 0;
		int j = m_arcs.Count;
		// The scan picks the first arc whose accumulated end distance is at least s, so s = 0
		// gives arc 0.
		while(m_arcs[i].m_accum_s < s)
		{
			i = i + 1;
			if(i == j)
			{
				i = j-1;
				break;
			}
		}
		TrainRouteArcViewer tra = m_arcs[i];
		double[] xyz = tra.getLocation(s);
		double heading = tra.getHeading(s, L);
		m_pos[0] = xyz[0];
		m_pos[1] = xyz[1];
		m_pos[2] = xyz[2];
		m_pos[3] = heading;
		m_pos[4] = xyz[3];
		m_pos[5] = xyz[4];
		return m_pos;
	}
	
	public double[] getPositionDownTrain(double s, double L)
	{//up the train from the engine
		
		// The distance is clamped to the train-space length. The heading is blended over length L
		// and then reversed.
		if(s >= m_Strainspace)
		{//special case.
			s = m_Strainspace;
		}
		
		int i = 0;
		while(m_arcsfortrain[i].m_accum_s < s)
		{
			i = i + 1;
		}
		TrainRouteArcViewer tra = m_arcsfortrain[i];
		double[] xyz = tra.getLocation(s);
		double heading = tra.getHeading(s, L);
		// Adding 180 and wrapping once keeps the result within 0-360 for headings already in that
		// range.
		heading = heading + 180;
		if(heading > 360)
		{
			heading = heading - 360;
		}
		m_pos[0] = xyz[0];
		m_pos[1] = xyz[1];
		m_pos[2] = xyz[2];
		m_pos[3] = heading;
		m_pos[4] = xyz[3];
		m_pos[5] = xyz[4];
		return m_pos;
	}
	
	public double[] getBogiePosition(double s, double bogieoffset0, double bogieoffset1)
	{
		//only going to work if backwheels and forwardwheels are as far but in different directions from CoM, so heading at the vehicle centre gets projected.
		
		// only going to work if all wheels on vehicle (of length Len) are roughly the same distance from the vehicle centre of mass.
		// it approximates the vehicle solely as a set of 2 bogie.

		double bogiesperpendiculardistance = bogieoffset1 - bogieoffset0;

		// Distance on route of first set of bogies.
		double sbogie1 = s - bogiesperpendiculardistance/2;
		
		// sbogie1 is the first bogie's route distance. For offsets -5 and 5, the spacing is 10 and
		// sbogie1 = s - 5. Only this distance is clamped; the second bogie is then found
		// geometrically from it.
		if(sbogie1 >= m_S)
		{
			sbogie1 = m_S;
		}
		int i = 0;
		while(m_arcs[i].m_accum_s < sbogie1)
		{
			i = i + 1;
		}
		TrainRouteArcViewer tra = m_arcs[i];
		// The arc's own heading is used, not a blended one, because the body heading comes from
		// the line between the bogies.
		double[] xyz = tra.getLocationAndHeading(sbogie1);
		double xbogie1 = xyz[0];
		double ybogie1 = xyz[1];
		double zbogie1 = xyz[2];
		double headingbogie1 = xyz[3];
		double pitchbogie1 = xyz[4];
		
		double[] headingandpitchvehicle = getBogiedVehicleCentreAndHeading(xbogie1, ybogie1, zbogie1, 
			i, bogiesperpendiculardistance, headingbogie1, m_arcs);
		
		double xvehicle = headingandpitchvehicle[0];
		double yvehicle = headingandpitchvehicle[1];
		double zvehicle = headingandpitchvehicle[2];
		double headingvehicle = headingandpitchvehicle[3];
		double headingbogie0 = headingandpitchvehicle[4];
		double pitchvehicle = headingandpitchvehicle[5];
		
		double rotybogie0 = 0;
		double rotybogie1 = 0;
		// Each bogie yaw is the negated signed difference between the body heading and that bogie
		// heading. Exactly equal headings skip the call and leave the yaw at 0.
		if(headingvehicle != headingbogie1)
		{
			rotybogie0 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvehicle, headingbogie1);
		}
		if(headingvehicle != headingbogie0)
		{
			rotybogie1 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvehicle, headingbogie0);
		}
		
		m_cpos[0] = xvehicle;
		m_cpos[1] = yvehicle;
		m_cpos[2] = zvehicle;
		m_cpos[3] = headingvehicle;
		m_cpos[4] = rotybogie0;
		m_cpos[5] = rotybogie1;
		m_cpos[6] = pitchvehicle;
		
		return m_cpos;	
	}
	
	public double[] getBogiePositionDownTrain(double s, double bogieoffset0, double bogieoffset1)
	{//up the train from the engine
		
		//only going to work if backwheels and forwardwheels are as far but in different directions from CoM, so heading at the vehicle centre gets projected.
		
		// only going to work if all wheels on vehicle (of length Len) are roughly the same distance from the vehicle centre of mass.
		// it approximates the vehicle solely as a set of 2 bogies.

		double bogiesperpendiculardistance = bogieoffset1 - bogieoffset0;

		// Distance on route of first set of bogies.
		double sbogie1 = s - bogiesperpendiculardistance/2;
		
		if(sbogie1 >= m_Strainspace)
		{//special case.
			sbogie1 = m_Strainspace;
		}
		
		int i = 0;
		while(m_arcsfortrain[i].m_accum_s < sbogie1)
		{
			i = i + 1;
		}
		TrainRouteArcViewer tra = m_arcsfortrain[i];
		double[] xyz = tra.getLocationAndHeading(sbogie1);
		double xbogie1 = xyz[0];
		double ybogie1 = xyz[1];
		double zbogie1 = xyz[2];
		double headingbogie1 = xyz[3];
		double pitchbogie1 = xyz[4];
				
		double[] headingandpitchvehicle = getBogiedVehicleCentreAndHeading(xbogie1, ybogie1, zbogie1, 
			i, bogiesperpendiculardistance, headingbogie1, m_arcsfortrain);
		
		double xvehicle = headingandpitchvehicle[0];
		double yvehicle = headingandpitchvehicle[1];
		double zvehicle = headingandpitchvehicle[2];
		double headingvehicle = headingandpitchvehicle[3];
		double headingbogie0 = headingandpitchvehicle[4];
		double pitchvehicle = headingandpitchvehicle[5];
		
		double rotybogie0 = 0;
		double rotybogie1 = 0;
		if(headingvehicle != headingbogie1)
		{
			rotybogie0 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvehicle, headingbogie1);
		}
		if(headingvehicle != headingbogie0)
		{
			rotybogie1 = -Utilities.getSignedShortestAngleBetweenHeadings(headingvehicle, headingbogie0);
		}
		
		// The heading is reversed only after the bogie yaws are taken, so the yaws come from the
		// unreversed headings.
		headingvehicle += 180;
		if(headingvehicle > 360)
		{
			headingvehicle = headingvehicle - 360;
		}
		
		m_cpos[0] = xvehicle;
		m_cpos[1] = yvehicle;
		m_cpos[2] = zvehicle;
		m_cpos[3] = headingvehicle;
		m_cpos[4] = rotybogie0;
		m_cpos[5] = rotybogie1;
		m_cpos[6] = pitchvehicle;
	
		return m_cpos;
	}
	
	/// <summary>
	/// Finds the point db away from the first bogie in the horizontal plane, ahead along the arcs.
	/// It returns centre x, y, z, then the body heading, the heading at the second bogie, and the
	/// pitch in degrees.
	/// </summary>
	public static double[] getBogiedVehicleCentreAndHeading(double xbogie1, double ybogie1, double zbogie1, 
		int i,
		double db,
		double headingbogie1,
		List<TrainRouteArcViewer> arcs)
	{
		double[] xyzplus = new double[6];
		
		int arcsSize = arcs.Count;
			
		double x1 = 0;
		double y1 = 0;
		double z1 = 0;
		double x = 0;
		double y = 0;
		double z = 0;
		double h = 0;
		double hprev = 0;
		double s = 0;
		double u = 0;
		double v = 0;
			
		double xtend = arcs[i].m_xend;
		double ytend = arcs[i].m_yend;
		double ztend = arcs[i].m_zend;
			
		double xc = xbogie1 - xtend;
		double yc = ybogie1 - ytend;
		double distance1 = Math.Sqrt((xc*xc) + (yc*yc));
			
		double finter = 0;
		double pitch = 0;
		// When the arc end is farther than db, both bogies share this arc and the centre lies db/2
		// along the line to the arc end. For example, a bogie at (0,0), an end at (0,100) and db =
		// 10 give finter0 = 0.05 and a centre at (0,5), and both headings are the arc's.
		if (distance1 > db)
		{
			double finter0 = db/2.0/distance1;
			x = xbogie1 + finter0*(xtend - xbogie1);
			y = ybogie1 + finter0*(ytend - ybogie1);
			z = zbogie1 + finter0*(ztend - zbogie1);
				
			hprev = headingbogie1;
			h = headingbogie1;
				
			double dx = x - xbogie1;
			double dy = y - ybogie1;
			double dz = z - zbogie1;
			double dxdy = Math.Sqrt(dx*dx + dy*dy);
			if(dxdy > 0)
			{
				finter = dz/dxdy;
				pitch = Math.Atan(finter) * 180 / Math.PI;
			}			
		}
		else
		{//distance1 < db
			// Otherwise the later arcs are searched for one whose start lies within db of the
			// first bogie and whose end lies beyond db. In this loop s, u, v hold that arc's start
			// x, y, z, and x, y, z hold its end.
			bool found = false;
			i = i+1;
			while(!found && i<arcsSize)
			{
				s = arcs[i].m_xstart;
				u = arcs[i].m_ystart;
				v = arcs[i].m_zstart;
				x = arcs[i].m_xend;
				y = arcs[i].m_yend;
				z = arcs[i].m_zend;
					
				double ddd = s - xbogie1;
				double ddd1 = u - ybogie1;
				double distance = Math.Sqrt((ddd*ddd) + (ddd1*ddd1));
					

				ddd = x - xbogie1;
				ddd1 = y - ybogie1;
				double distance2 = Math.Sqrt((ddd*ddd) + (ddd1*ddd1));
					
				if(db >= distance && db <= distance2)
				{
					found = true;
					double xdiff = x - s;
					double ydiff = y - u;
					double zdiff = z - v;
						
					//straight line
					if(s == x)
					{
						// When the arc's x does not change, the circle of radius db meets x = s at
						// two y values, and the one between the arc's ends is kept.
						double normaltocircle = Math.Sqrt(db*db - (s-xbogie1)*(s-xbogie1));
						double newyw1 = ybogie1 + normaltocircle;
						double newyw2 = ybogie1 - normaltocircle;
						if(Utilities.isbetween(newyw1, u, y))
						{
							y1 = newyw1;
						}
						else
						{
							y1 = newyw2;
						}
							
						x1 = s;
							
						z1 = v + ((y1-u)/ydiff) * (z-v);
					}		
					else if(u == y)
					{											
						// When the arc's y does not change, the same is done solving for x.
						double normaltocircle = Math.Sqrt(db*db - (u-ybogie1)*(u-ybogie1));
						double newxw1 = xbogie1 + normaltocircle;
						double newxw2 = xbogie1 - normaltocircle;
						if(Utilities.isbetween(newxw1, s, x))
						{
							x1 = newxw1;
						}
						else
						{
							x1 = newxw2;
						}
						y1 = u;
							
						z1 = v + ((x1-s)/xdiff) * (z-v);
					}
					else
					{
						// Otherwise y = aa*x + aacons is put into the circle of radius db, giving
						// a quadratic in x. The root between the arc's x ends is kept, and the
						// height is interpolated along the arc.
						double aa = (y - u)/(x - s);
						double aacons = u - aa*s;
						
						double a1 = (1.0 + (aa*aa));
						double a2 = (2 * aa * (aacons - ybogie1)) - (2 * xbogie1);
						double a3 = (xbogie1*xbogie1) + ((aacons - ybogie1)*(aacons - ybogie1)) - (db*db);
						
						double r1 = Math.Sqrt((a2*a2) - (4.0*a1*a3));
						double newx1 = (-a2+r1)/(2.0 * a1);
						double newx2 = (-a2-r1)/(2.0 * a1);

						if(Utilities.isbetween(newx1, s, x))
						{
							x1 = newx1;
						}
						else
						{
							x1 = newx2;
						}

						y1 = (aa * x1) + aacons;
							
						z1 = v + (((x1-s)/xdiff) * (z-v));
					}
						
					// hprev takes the direction of this arc, which is the heading at the second
					// bogie.
					hprev = Utilities.getHeadingDegDxDy(xdiff, ydiff);

					double dx = x1 - xbogie1;
					double dy = y1 - ybogie1;
					double dz = z1 - zbogie1;
					// Pitch is the arctangent of rise over horizontal run, in degrees. A zero run,
					// or no arc found, leaves it at 0.
					double dxdy = Math.Sqrt(dx*dx + dy*dy);
					if(dxdy > 0)
					{
						finter = dz/dxdy;
						pitch = Math.Atan(finter) * 180 / Math.PI;
					}	
					break;
				}
				i = i + 1;
			}

			// If no later arc reaches db, as at the route's end, the second bogie lies db on along
			// the first bogie's heading.
			if(!found)
			{
				x1 = xbogie1 + db*Math.Sin(headingbogie1*Utilities.PIOVER180);
				y1 = ybogie1 + db*Math.Cos(headingbogie1*Utilities.PIOVER180);
				z1 = zbogie1;
				hprev = headingbogie1;
			}
			
			// The centre is the midpoint of the two bogies, and the body heading points from the
			// first bogie to the second.
			x = (xbogie1 + x1)/2;
			y = (ybogie1 + y1)/2;
			z = (zbogie1 + z1)/2;
			double xd = x1 - xbogie1;
			double yd = y1 - ybogie1;
			h = Utilities.getHeadingDegDxDy(xd, yd);

		}
		xyzplus[0] = x;
		xyzplus[1] = y;
		xyzplus[2] = z;
		xyzplus[3] = h;
		xyzplus[4] = hprev;
		xyzplus[5] = pitch;
		return xyzplus;
	}
}
