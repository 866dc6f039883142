using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Something in a scenario (a ship, a locomotive, a wagon, the scene itself) with its viewpoints,
/// the node that places it, and its state when it is under manual control.
/// </summary>
public class Thing
{
	public const int ORIGINAL_ITYPE_SAILSHIP = Utilities.ORIGINAL_ITYPE_SAILSHIP;
	public const int ORIGINAL_ITYPE_SIDEWHEELER = Utilities.ORIGINAL_ITYPE_SIDEWHEELER;
	public const int ORIGINAL_ITYPE_STERNWHEELER = Utilities.ORIGINAL_ITYPE_STERNWHEELER;
	public const int ORIGINAL_ITYPE_LOCOMOTIVE = Utilities.ORIGINAL_ITYPE_LOCOMOTIVE;

	// columns of Scenario.m_stateweather
	public const int WEATHER_WIND_SPEED = 0;
	public const int WEATHER_WIND_DIRECTION = 1;
	public const int WEATHER_RAIN_VALUE = 3;

	public int m_thingID;
	public string m_name = string.Empty;
	public string m_type = string.Empty;
	public int m_itype = -1;
	public bool m_ismanualcontrol;
	public Scenario m_scenario;

	public double[] m_statevmanual;
	public double[,] m_trainstatevmanual;
	public double m_throttle;
	public double m_rudder;
	public double m_regulator;
	public double m_regulatormax = 10;
	public double m_reverser;
	public double m_reversermax = 10;
	public double m_brake;
	public double m_brakemax = 10;
	public bool m_manual_wheelslipping;
	public double m_waterrate_lbspermin;

	public List<ViewpointDynamic> m_viewpointdynamics = new List<ViewpointDynamic>();
	public List<ViewpointStatic> m_viewpointstatics = new List<ViewpointStatic>();

	public int m_nnode_T_UTM_RY_HEADING = -1;
	public int m_nnode_bowwavefrontnode_T = -1;
	public int m_nnode_boundarylayernode_T = -1;

	public GameObject[] m_gameobjectwake = new GameObject[4];
	public int WAKE_BOWWAVEFRONT1 = 0;
	public int WAKE_BOUNDARYLAYER = 1;

	public Thing()
	{
	}

	/// <summary>
	/// The thing's own smoke nodes are inactive: the particle smoke takes their place.
	/// </summary>
	public void identifyInactiveNodes(Scenario scenario)
	{
		for(int i = 0; i < scenario.m_nodetable.size(); i++)
		{
			NodeRecordNew noderec = scenario.m_nodetable.getNodeRecord(i);
			if(noderec.m_thingname.Equals(m_name) && (noderec.m_nodetype.Equals("T_UTM_SMOKE") || noderec.m_nodetype.Equals("S_SMOKE")))
			{
				noderec.m_isactive = false;
			}
		}
	}

	/// <summary>
	/// Starts the manual state from keyframe 0 of the thing's T_UTM_RY_HEADING node: [0..2]
	/// position, [3] heading, [9] speed in metres per second.
	/// </summary>
	public virtual void initialiseStateManual(List<KeyFrame> keyframes, NodeTable nodetable)
	{
		m_statevmanual = new double[10];
		m_statevmanual[0] = keyframes[0].m_nodes[m_nnode_T_UTM_RY_HEADING, KeyFrame.TX];
		m_statevmanual[1] = keyframes[0].m_nodes[m_nnode_T_UTM_RY_HEADING, KeyFrame.TY];
		m_statevmanual[2] = keyframes[0].m_nodes[m_nnode_T_UTM_RY_HEADING, KeyFrame.TZ];
		m_statevmanual[3] = keyframes[0].m_nodes[m_nnode_T_UTM_RY_HEADING, KeyFrame.HEADING];
		m_statevmanual[9] = keyframes[0].m_nodes[m_nnode_T_UTM_RY_HEADING, KeyFrame.SPEED];
	}

	/// <summary>
	/// Moves the thing's manual nodes on by dt seconds; nsecs is the keyframe and f the fraction
	/// into it. A thing with no model of its own motion stays where it is.
	/// </summary>
	public virtual void updateManualNodes(NodeTable nodetable, GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, double dt, long nsecs, double f)
	{
	}

	/// <summary>
	/// Hangs the viewpoint's chain under its node: the viewpoint, its heading (Y rotation), its
	/// tilt (X rotation) and the camera at its radius.
	/// </summary>
	public void addViewpointToScenegraph(Viewpoint vp, GameObject[] p3Dnodes, Scenario scenario)
	{
		vp.m_thing = this;
		vp.m_gameobject = new GameObject("Viewpoint " + vp.m_name);
		vp.m_gameobjectvptry = new GameObject("Viewpoint RY " + vp.m_name);
		vp.m_gameobjectvprz = new GameObject("Viewpoint RX " + vp.m_name);
		vp.m_gameobjectcam = new GameObject("Camera " + vp.m_name);
		vp.m_gameobjectvptry.transform.parent = vp.m_gameobject.transform;
		vp.m_gameobjectvprz.transform.parent = vp.m_gameobjectvptry.transform;
		vp.m_gameobjectcam.transform.parent = vp.m_gameobjectvprz.transform;
		vp.m_gameobjectcam.transform.localPosition = new Vector3(0f, 0f, vp.m_cameraradius);
		vp.m_camera = vp.m_gameobjectcam.AddComponent<Camera>();

		double heading = vp.m_localHeading;
		ViewpointDynamic vpd = vp as ViewpointDynamic;
		if(vpd != null)
		{
			// the node is turned by heading - 90, so the viewpoint adds the 90 back
			vp.m_gameobject.transform.parent = p3Dnodes[vpd.m_nnode_T_UTM_RY_HEADING].transform;
			vp.m_gameobject.transform.localPosition = new Vector3((float)vpd.m_offset, (float)(vpd.m_baseheight + vpd.m_centreoffset), 0f);
			heading = heading + 90;
			vp.m_camera.fieldOfView = (float)vpd.m_initialfov;
		}
		else
		{
			ViewpointStatic vps = (ViewpointStatic)vp;
			vp.m_gameobject.transform.parent = p3Dnodes[0].transform;
			vp.m_gameobject.transform.position = new Vector3((float)(vps.m_UTM_x - scenario.m_minUTM_x), (float)vps.m_height, (float)(vps.m_UTM_y - scenario.m_minUTM_y));
			vp.m_camera.fieldOfView = (float)vp.m_fov;
		}
		vp.m_gameobjectvptry.transform.localRotation = Quaternion.Euler(0f, (float)heading, 0f);
	}

	/// <summary>
	/// The thing's element: its fields as attributes, as ScenarioLoader reads them back, with its
	/// viewpoints inside.
	/// </summary>
	public string printString()
	{
		string s = "      <thing" + printFields(this) + ">\n";
		ThingNavalViewer naval = this as ThingNavalViewer;
		if(naval != null)
		{
			s += "         <shipattributes" + printFields(naval.m_shipattributes) + "/>\n";
		}
		for(int i = 0; i < m_viewpointdynamics.Count; i++)
		{
			s += m_viewpointdynamics[i].printString();
		}
		for(int i = 0; i < m_viewpointstatics.Count; i++)
		{
			ViewpointStatic vps = m_viewpointstatics[i];
			s += "         <viewpointstatic name=\"" + vps.m_name + "\" location=\"" + printValue(new double[] { vps.m_UTM_x, vps.m_UTM_y, vps.m_height, vps.m_initialheading }) + "\"/>\n";
		}
		s += "      </thing>\n";
		return s;
	}

	/// <summary>
	/// Each public m_ field of a number, flag, text or number list as name="value", the m_ left out.
	/// </summary>
	public static string printFields(object o)
	{
		string s = string.Empty;
		foreach(FieldInfo field in o.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			string value = printValue(field.GetValue(o));
			if(field.Name.StartsWith("m_") && value != null)
			{
				s += " " + field.Name.Substring(2) + "=\"" + value + "\"";
			}
		}
		return s;
	}

	private static string printValue(object v)
	{
		if(v is string || v is int || v is bool)
		{
			return v.ToString();
		}
		if(v is double)
		{
			return ((double)v).ToString(CultureInfo.InvariantCulture);
		}
		if(v is double[])
		{
			return string.Join(" ", Array.ConvertAll((double[])v, d => d.ToString(CultureInfo.InvariantCulture)));
		}
		if(v is DoubleTriplet[])
		{
			return string.Join(" ", Array.ConvertAll((DoubleTriplet[])v, t => printValue(new double[] { t.d0, t.d1, t.d2 })));
		}
		return null;
	}
}
