/*
 * Drives a steam train along a route from its cab controls, one time step at a time.
 * initialiseStateManual must run first, because it builds the per-vehicle state table that
 * updateManualNodes reads and rewrites on each step. Each update turns regulator, reverser, brake
 * and rain into a net force and a new speed. It then advances the front's distance along the route
 * and places the components at their own distances behind the front. Positions, headings and wheel
 * angles go to the scenario viewer's node setters, and wheel angles are also passed on to the
 * nodes each wheel node drives.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThingTrainViewer : Thing
{
	public ScenarioControlScript m_scenarioviewer;
	
	//user defined parameters
	public double m_Wlb; //lb
	public double m_Wtons;
	public double m_manual_Pboiler;
	public double m_manual_TE0;
	public double m_manual_maxTEbeforeslipping;
	public double m_manual_WaterConsumed0;
	public double m_L;
	
	public TrainRouteViewer m_trainroute;
	
	public int m_numcomponents;
	public ThingComponentViewer[] m_thingcomponents;
	
	public ThingTrainViewer()
	{
		
	}
	
	public ThingTrainViewer(string name, double weightlb, double weighttons, double manual_Pboiler, double manual_TE0, 
	double manual_maxTEbeforeslipping, double manual_WaterConsumed0, double length, int numcomponents)
	{
		m_name = name;
		m_type = "train"; 
		
		m_Wlb = weightlb;
		m_Wtons = weighttons;
		m_manual_Pboiler = manual_Pboiler;
		m_manual_TE0 = manual_TE0;
		m_manual_maxTEbeforeslipping = manual_maxTEbeforeslipping;
		m_manual_WaterConsumed0 = manual_WaterConsumed0;
		
		m_L = length;
		
		m_numcomponents = numcomponents;
		m_thingcomponents = new ThingComponentViewer[m_numcomponents];
	}
	
	public static bool m_useRoutes = false;
	
	/// <summary>
	/// The front starts at the route's start with the vehicles behind it, standing, scales 1, a
	/// tender where keyframe 0 puts it; the heading is the route's first.
	/// </summary>
	public override void initialiseStateManual(List<KeyFrame> keyframes, NodeTable nodetable)
	{
		m_statevmanual = new double[10];
		m_statevmanual[3] = m_trainroute.m_arcs[0].m_heading;
		// The table has one row per component and 23 columns: 0-2 position, 3 heading, 4 X
		// rotation, 5-7 scales, 8 tender rotation, 10-12 driving, trailing and leading wheel
		// angles, 14-16 tender node translation, 17 tender route heading, 19-20 bogie yaws, 21
		// slew. Row 0 alone also holds the train's speed (9), water rate (18) and front distance
		// (22).
		m_trainstatevmanual = new double[m_numcomponents, 23];
		for(int i = 0; i < m_numcomponents; i++)
		{
			m_trainstatevmanual[i,5] = 1;
			m_trainstatevmanual[i,6] = 1;
			m_trainstatevmanual[i,7] = 1;
			// A tender index of -1 marks a component without a tender node. Otherwise the
			// keyframe's Z is stored negated.
			int ntender = m_thingcomponents[i].m_nnode_tenderrotation;
			if(ntender > -1)
			{
				m_trainstatevmanual[i,14] = keyframes[0].m_nodes[ntender, KeyFrame.TX];
				m_trainstatevmanual[i,15] = keyframes[0].m_nodes[ntender, KeyFrame.TY];
				m_trainstatevmanual[i,16] = -keyframes[0].m_nodes[ntender, KeyFrame.TZ];
			}
		}
	}
	
	/// <summary>
	/// dt is the step length and f the fraction of the way from second nsecs to the next. f is used
	/// only to blend the weather values.
	/// </summary>
	public override void updateManualNodes(NodeTable nodetable, GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, double dt, long nsecs, double f)
	{	
		double threshold = 2;
		
		// Weather rows are indexed by whole seconds, so nsecs is cast to a row index. The next row
		// is used for blending unless nsecs is already the last row, in which case both reads hit
		// the same row.
		double windspeed = m_scenario.m_stateweather[(int)nsecs, Thing.WEATHER_WIND_SPEED];
		double winddirection = m_scenario.m_stateweather[(int)nsecs, Thing.WEATHER_WIND_DIRECTION];
		double rain = m_scenario.m_stateweather[(int)nsecs, Thing.WEATHER_RAIN_VALUE];
		
		int ifutnsecs = (int)nsecs;
		if(nsecs < (m_scenario.m_stateweather.GetLength(0)-1))
		{
			ifutnsecs ++;
		}
		double windspeedfut = m_scenario.m_stateweather[ifutnsecs, Thing.WEATHER_WIND_SPEED];
		double winddirectionfut = m_scenario.m_stateweather[ifutnsecs, Thing.WEATHER_WIND_DIRECTION];
		double rainfut = m_scenario.m_stateweather[ifutnsecs, Thing.WEATHER_RAIN_VALUE];
		
		// Wind is blended linearly by f. Rain is not blended and takes the next second's value, so
		// rain that starts in the coming second already counts.
		double windspeed1 = windspeed + f*(windspeedfut - windspeed);
		double winddirection1 = winddirection + f*(winddirectionfut - winddirection);
		double rain1 = rainfut;
		
		// A train with no components has nothing to place, and its speed and distance stay as they
		// were.
		if(m_thingcomponents.Length == 0)
		{
			return;
		}
		// Column 22 of row 0 holds the distance of the train front along the route; once it
		// reaches the route length S, the train stands and nothing more is moved.
		double S = m_trainstatevmanual[0,22];
		if(S >= m_trainroute.m_S)
		{//train has stopped
			m_trainstatevmanual[0,9] = 0;
			m_waterrate_lbspermin = 0;
			m_manual_wheelslipping = false;
			return;
		}
		
		// vt uses the speed from before this step's update. Distance therefore moves with the old
		// speed, and the new speed only takes effect on the next step.
		double speedms = m_trainstatevmanual[0,9]; 
		double vt = speedms * dt;
		
		// beta scales tractive effort with reverser position. Full gear (1) gives r = 1 and beta =
		// 10 - 9 = 1. Half gear (0.5) gives r = 2 and beta = 5 - 9/2^1.11, about 0.83. At 0, r is
		// infinite and beta is 0. A negative reverser flips the sign of beta.
		double reverser = m_reverser / m_reversermax;
		double r = Math.Abs(1/reverser);
		double beta = 10 / r - 9 / Math.Pow(r, 1.11);
		if(reverser < 0) 
		{
			beta = -beta;
		}
		
		// alphabeta is regulator fraction times boiler pressure times beta. It sets both tractive
		// effort and water use below.
		double regulator = m_regulator / m_regulatormax;
		double Pboiler = m_manual_Pboiler;
		double alphabeta = regulator * Pboiler * beta;
		double TE = m_manual_TE0*alphabeta;
		double maxTEbeforeslipping = m_manual_maxTEbeforeslipping;
		// Rain cuts the adhesion limit to a fifth. Because the brake force below is a share of
		// this same limit, rain both makes slipping easier and weakens the brake.
		if(rain1 > 0)
		{
			maxTEbeforeslipping = maxTEbeforeslipping/5.0;
		}
		if(Math.Abs(TE) > maxTEbeforeslipping)
		{
			m_manual_wheelslipping = true;
		}
		else
		{
			m_manual_wheelslipping = false;
		}
		
		// Resistance grows with the square of speed in mph. At 30 mph and 100 tons, R0 = (9 +
		// 0.007*900)*100 = 1530.
		double speedmph = speedms / Utilities.METRES_PER_SECOND_PER_MPH;
		double R0 = (9 + 0.007 * speedmph * speedmph) * m_Wtons;
		double slope = 0;
		double Wpara = m_Wlb*Math.Sin(slope); 
		double ABS = 1;
		double brake = (m_brake / m_brakemax) * maxTEbeforeslipping * ABS;		
		
		double a = 0;		
		double Fn = 0;
		// From standstill the train moves off only if the size of TE exceeds brake plus
		// resistance, and then in TE's direction with the excess as net force. Below that, Fn
		// stays 0, so brake and resistance never push a standing train.
		if(speedms == 0)
		{
			if(TE > 0)
			{
				if(TE < (brake + R0))
				{
					Fn = 0;
				}
				else
				{
					Fn = TE - (brake + R0);
				}
			}
			else if(TE == 0)
			{
				Fn = 0;
			}
			else 
			{
				if(Math.Abs(TE) < (brake + R0))
				{
					Fn = 0;
				}
				else
				{
					Fn = -(Math.Abs(TE) - (brake + R0));
				}
			}
		}
		else if(speedms > 0)
		{
			// When moving forward, brake and resistance are taken off TE in full, so Fn can go
			// negative and slow the train.
			Fn = TE - (brake + R0);
		}
		else
		{
			// Both branches give TE + brake + R0, so when running backward, brake and resistance
			// push against the reverse motion.
			if(TE >= 0)
			{
				Fn = TE + (brake + R0);
			}
			else 
			{
				Fn = -(Math.Abs(TE) - (brake + R0));
			}
		}

		// Weight in lb over 32.174 gives mass, so Fn/mass is an acceleration in feet per second
		// squared. It is converted to metres before the speed update.
		double gravity = 32.174;
		double mass = m_Wlb/gravity;
		a = Fn/mass;			
		double aimperialunits = a*Utilities.METRES_PER_FOOT;
		double speedmsvt = speedms + aimperialunits*dt;
		// A step that would carry the speed through zero stops the train there; from standstill
		// the rules above decide whether it moves off.
		if(speedms*speedmsvt < 0)
		{
			speedmsvt = 0;
		}

		// Above 70 mph the new speed is dropped and the old one kept, so the train cannot
		// accelerate past the limit.
		double speedmaxmph = 70;
		if(speedmsvt > speedmaxmph*Utilities.METRES_PER_SECOND_PER_MPH)
		{
			speedmsvt = speedms;
		}
		
		// While the wheels slip, the stored speed does not change, whatever the net force.
		if(m_manual_wheelslipping)
		{
			m_trainstatevmanual[0,9] = speedms;
		}
		else
		{
			m_trainstatevmanual[0,9] = speedmsvt;
		}
		
		double smanual = S + vt;
		// Behind the start the train stops where its rear reaches the end of the train-space arcs.
		if(smanual < m_L - m_trainroute.m_Strainspace)
		{
			smanual = m_L - m_trainroute.m_Strainspace;
			m_trainstatevmanual[0,9] = 0;
		}
		m_trainstatevmanual[0,22] = smanual;
		
		// The water rate rises linearly with alphabeta and with speed in mph, scaled by
		// m_manual_WaterConsumed0. Column 18 and m_waterrate_lbspermin get that rate times 60,
		// which is 0 while the train stands.
		double waterrate_galspermiPER1t = 0.002088*alphabeta + 0.0183;
		double waterrate_galsperft = waterrate_galspermiPER1t * m_manual_WaterConsumed0 * speedmph;
		double waterconsumed_gals = waterrate_galsperft * dt;
		m_trainstatevmanual[0,18] = waterrate_galsperft * 60;
		m_waterrate_lbspermin = m_trainstatevmanual[0,18];

		for(int i=0; i<m_thingcomponents.Length; i++)
		{
			
			ThingComponentViewer component = m_thingcomponents[i];
			double distancefromfront = Math.Abs(component.m_distancefromfront);
			int nnode_T_UTM_RY_HEADING = component.m_nnode_T_UTM_RY_HEADING;
			
			double xold = m_trainstatevmanual[i,0];
			double yold = m_trainstatevmanual[i,1];
			double zold = m_trainstatevmanual[i,2];
			double headingold = m_trainstatevmanual[i,3];
			double rzslewold = m_trainstatevmanual[i,21];
			double tenderrotationold = m_trainstatevmanual[i,8];
			double rxrotationold = m_trainstatevmanual[i,4];
			double sxold = m_trainstatevmanual[i,5];
			double syold = m_trainstatevmanual[i,6];
			double szold = m_trainstatevmanual[i,7];
			double drivingwheelsrotationold = m_trainstatevmanual[i,10];
			
			// Each component sits its own distance behind the front. A negative srequired means it
			// lies behind the route start, so it is placed on the train-space arcs using the
			// absolute distance.
			double srequired = smanual - distancefromfront;
			
			double[] xyzh = null;
			if(srequired >= 0)
			{
				// A vehicle without bogies is placed at one route point, with its heading blended
				// over threshold. A bogied vehicle gets a centre, a heading, two bogie yaws and a
				// pitch.
				if(component.m_nbogies == 0)
				{
					xyzh = m_trainroute.getPosition(srequired, threshold);
				}
				else
				{
					xyzh = m_trainroute.getBogiePosition(srequired, component.m_bogieoffset0, component.m_bogieoffset1);
				}
			}
			else
			{//down train
				
				// Down-train results come back with the heading turned 180 degrees.
				if(component.m_nbogies == 0)
				{
					xyzh = m_trainroute.getPositionDownTrain(Math.Abs(srequired), threshold);
				}
				else
				{
					xyzh = m_trainroute.getBogiePositionDownTrain(Math.Abs(srequired), component.m_bogieoffset0, component.m_bogieoffset1);
				}
			}
			// The route calls return reused buffers, so every value needed is copied out here
			// before any later route call overwrites them.
			double x = xyzh[0];
			double y = xyzh[1];
			double z = xyzh[2];
			double heading = xyzh[3];
			double vdrivingwheels = vt*component.m_Kdrivingwheels;
			
			double tenderrotationmanual = tenderrotationold;
			double rxrotationmanual = rxrotationold;
			double sxmanual = sxold;
			double symanual = syold;
			double szmanual = szold;
			
			double rotybogie1 = 0;
			double rotybogie2 = 0;
			double rzslewmanual = 0;
			double curvature = 0;
			// The trailing values differ by result shape. Bogied results hold two bogie yaws and
			// then pitch, while plain results hold curvature and then pitch. In both cases the
			// last value goes into rzslewmanual.
			if(component.m_nbogies != 0)
			{
				rotybogie1 = xyzh[4];
				rotybogie2 = xyzh[5];
				rzslewmanual = xyzh[6];
			}
			else 
			{
				curvature = xyzh[4];
				rzslewmanual = xyzh[5];
			}
			// Behind the start the vehicle faces back along the arcs, so the slew changes sign.
			if(srequired < 0)
			{
				rzslewmanual = -rzslewmanual;
			}
			
			// The tender's own route heading goes into column 17. The difference between it and
			// the vehicle heading goes to the tender node, along with the translation saved at
			// initialisation.
			if(component.m_tenderdistancefromfront != 0) //part of a tender
			{//tender rotation
				
				double tenderdistancefromfront = Math.Abs(component.m_tenderdistancefromfront);
				if(tenderdistancefromfront > m_trainroute.m_Strainspace)
				{
					return;
				}
				// This value is passed as getPosition's heading blend length.
				double heightoftenderbogie = 4;
				double stenderrequired = smanual - tenderdistancefromfront;
				double[] xyzht = m_trainroute.getPosition(stenderrequired, heightoftenderbogie);
				
				double tenderrotationxold = m_trainstatevmanual[i,14];
				double tenderrotationyold = m_trainstatevmanual[i,15];
				double tenderrotationzold = m_trainstatevmanual[i,16];
				
				m_trainstatevmanual[i,17] = xyzht[3];
				double tenderrotationzmanual = heading - xyzht[3];

				m_scenarioviewer.instant_node_t_ry_u3d_reverse(component.m_nnode_tenderrotation, tenderrotationxold, tenderrotationyold, tenderrotationzold, tenderrotationzmanual);
			}
			
			double drivingwheelsrotationmanual = 0;
			// A slipping locomotive spins its driving wheels by a fixed 600 per unit of dt.
			// Otherwise the wheel angle grows by distance moved times m_Kdrivingwheels.
			if(m_manual_wheelslipping)
			{
				drivingwheelsrotationmanual = drivingwheelsrotationold + 600*dt;
			}
			else
			{
				drivingwheelsrotationmanual = drivingwheelsrotationold + vdrivingwheels;
			}
			
			// Trailing and leading wheels turn by the negative distance times their own factor. A
			// node index of -1 means the component has no such wheels.
			if(component.m_nnode_trailingwheels > -1)
			{
				double trailingwheelsrotationold = m_trainstatevmanual[i,11];
				double vtrailingwheels = -vt*component.m_Ktrailingwheels;
				double trailingwheelsrotationmanual = trailingwheelsrotationold + vtrailingwheels;
				m_trainstatevmanual[i,11] = trailingwheelsrotationmanual;
				
				m_scenarioviewer.instant_node_rx(component.m_nnode_trailingwheels, trailingwheelsrotationmanual);
			}
			
			if(component.m_nnode_leadingbogie > -1) //leading bogie always rotated manually and just yaw at the moment
			{
				ThingLocomotiveViewer tlv = (ThingLocomotiveViewer)component.m_thing;
				double x0 = component.m_leadingbogieX;
				double y0 = component.m_leadingbogieY;
				double ry = 0;
				// The sign of the curvature picks the locomotive's minimum or maximum bogie yaw.
				// Zero curvature, as in the middle of an arc, sets the bogie straight.
				if(curvature > 0)
				{
					ry = tlv.m_leadingwheelsbogiespositionmin;
				}
				else if(curvature < 0)
				{
					ry = tlv.m_leadingwheelsbogiespositionmax;
				}
				
				m_scenarioviewer.instant_node_t_ry(component.m_nnode_leadingbogie, x0, y0, ry, 0);
			}
			
			if(component.m_nnode_leadingwheels > -1)
			{
				double leadingwheelsrotationold = m_trainstatevmanual[i,12];
				
				double vleadingwheels = -vt*component.m_Kleadingwheels;
				double leadingwheelsrotationmanual = leadingwheelsrotationold + vleadingwheels;
				
				m_trainstatevmanual[i,12] = leadingwheelsrotationmanual;
				
				m_scenarioviewer.instant_node_rx(component.m_nnode_leadingwheels, leadingwheelsrotationmanual);
				
				// Each node the leading wheels drive gets the wheel angle through the setter that
				// matches its node type. Node types outside these four are left alone.
				NodeRecordNew drivingnrn = nodetable.m_noderecords[component.m_nnode_leadingwheels];
				int numdrivennodes = drivingnrn.m_drivennodes.Length;
				for(int j=0; j<numdrivennodes; j++)
				{
					int drivennode = drivingnrn.m_drivennodes[j];
					NodeRecordNew drivennrn = nodetable.m_noderecords[drivennode];
					string functiontype = drivennrn.m_drivenfunctiontype;
					double[] pars = drivennrn.m_drivenparameters;
					int typeint = m_scenarioviewer.m_intnodetypes[drivennode];
					switch(typeint)
					{
					case ScenarioControlScript.NODE_RX:
					case ScenarioControlScript.NODE_RX_U3D_REVERSE:
						m_scenarioviewer.driven_node_rx(drivennode, leadingwheelsrotationmanual, functiontype, pars);
						break;	
					case ScenarioControlScript.NODE_RZ:
						m_scenarioviewer.driven_node_rz(drivennode, leadingwheelsrotationmanual, functiontype, pars);
						break;
					case ScenarioControlScript.NODE_SX:
						m_scenarioviewer.driven_node_sx(drivennode, leadingwheelsrotationmanual, functiontype, pars);
						break;	
					case ScenarioControlScript.NODE_S:
						m_scenarioviewer.driven_node_s(drivennode, leadingwheelsrotationmanual, functiontype, pars);
						break;	
					}
				}
			}
			
			// The new pose is written back first, and the world transform below then reads it from
			// the table.
			m_trainstatevmanual[i,0] = x;
			m_trainstatevmanual[i,1] = y;
			m_trainstatevmanual[i,2] = z;
			m_trainstatevmanual[i,3] = heading;
			m_trainstatevmanual[i,21] = rzslewmanual;
			m_trainstatevmanual[i,8] = tenderrotationmanual;
			m_trainstatevmanual[i,4] = rxrotationmanual;
			m_trainstatevmanual[i,5] = sxmanual;
			m_trainstatevmanual[i,6] = symanual;
			m_trainstatevmanual[i,7] = szmanual;
			m_trainstatevmanual[i,10] = drivingwheelsrotationmanual;
			
			if(component.m_nbogies != 0)
			{
				m_trainstatevmanual[i,19] = rotybogie1;
				m_trainstatevmanual[i,20] = rotybogie2;
			}
						
			// UTM x and y are shifted by the scenario minimum and become world x and z, with
			// height as world y. The heading is wrapped once into 0-360 and turned by -90 for the
			// Y rotation, so -30 becomes 330 and then 240.
			double utm_x = m_trainstatevmanual[i,0] - m_scenario.m_minUTM_x;
			double utm_y = m_trainstatevmanual[i,1] - m_scenario.m_minUTM_y;
			double utm_z = m_trainstatevmanual[i,2];
			double worldheading = m_trainstatevmanual[i,3];
			
			double worldx = utm_x;
			double worldy = utm_z;
			double worldz = utm_y;
			double worldH = worldheading;
			if(worldH < 0)
			{
				worldH = worldH + 360;
			}
			else if(worldH > 360)
			{
				worldH = worldH - 360;
			}
			double worldry = worldH - 90;
			m_scenarioviewer.instant_node_t_utm_ry_heading(nnode_T_UTM_RY_HEADING, worldx, worldy, worldz, worldry);
			
			double rzslew = m_trainstatevmanual[i,21];
			m_scenarioviewer.instant_node_rz(component.m_nnode_RZ, rzslew);
						
			double rxrotation = m_trainstatevmanual[i,4];
			double sx = m_trainstatevmanual[i,5];
			double sy = m_trainstatevmanual[i,6];
			double sz = m_trainstatevmanual[i,7];
			m_scenarioviewer.instant_node_rx_s(component.m_nnode_RX_S, rxrotation, sx, sy, sz);

			double drivingwheelsrotation = drivingwheelsrotationmanual;
			
			// This is the same driven-node pass as for the leading wheels, but using the driving
			// wheel angle.
			if(component.m_nnode_drivingwheels >= 0)
			{
				NodeRecordNew drivingnrn = nodetable.m_noderecords[component.m_nnode_drivingwheels];
				
				m_scenarioviewer.instant_node_rx(component.m_nnode_drivingwheels, drivingwheelsrotation);
				
				int numdrivennodes = drivingnrn.m_drivennodes.Length;
				for(int j=0; j<numdrivennodes; j++)
				{
					int drivennode = drivingnrn.m_drivennodes[j];
					NodeRecordNew drivennrn = nodetable.m_noderecords[drivennode];
					string functiontype = drivennrn.m_drivenfunctiontype;
					double[] pars = drivennrn.m_drivenparameters;
					int typeint = m_scenarioviewer.m_intnodetypes[drivennode];
					switch(typeint)
					{
					case ScenarioControlScript.NODE_RX:
					case ScenarioControlScript.NODE_RX_U3D_REVERSE:
						m_scenarioviewer.driven_node_rx(drivennode, drivingwheelsrotation, functiontype, pars);
						break;	
					case ScenarioControlScript.NODE_RZ:
						m_scenarioviewer.driven_node_rz(drivennode, drivingwheelsrotation, functiontype, pars);
						break;
					case ScenarioControlScript.NODE_SX:
						m_scenarioviewer.driven_node_sx(drivennode, drivingwheelsrotation, functiontype, pars);
						break;	
					case ScenarioControlScript.NODE_S:
						m_scenarioviewer.driven_node_s(drivennode, drivingwheelsrotation, functiontype, pars);
						break;	
					}
				}
			}
			
			// Bogie nodes get the yaws the route computed for this vehicle.
			if(component.m_nbogies != 0)
			{
				m_scenarioviewer.instant_node_ry_u3d_reverse(component.m_nnode_bogie1, rotybogie1);
				m_scenarioviewer.instant_node_ry_u3d_reverse(component.m_nnode_bogie2, rotybogie2);
			}
		}
	}
}
