using System;
using UnityEngine;

/// <summary>
/// A ship: its funnels, paddle attributes, centre, beam and scale, and its model of motion under
/// manual control.
/// </summary>
public class ThingNavalViewer : Thing
{
	public DoubleTriplet[] m_funnelsmokeposcoords = new DoubleTriplet[0];
	public double[] m_funneldiameter = new double[0];
	public ShipAttributes m_shipattributes = new ShipAttributes();
	public double[] m_centre = new double[3];
	public double m_beam;
	public double m_f = 1;
	public int m_nnode_RX_S = -1;
	public GameObject[] m_gameobjectfunnelsmoke;

	/// <summary>
	/// The throttle (-10..10) sets the speed the ship tends to, a knot a step, within about ten
	/// seconds; the rudder (-10..10) turns it while it moves; the position follows speed and
	/// heading. The ship's T_UTM_RY_HEADING node is placed as node_t_utm_ry_heading places it.
	/// </summary>
	public override void updateManualNodes(NodeTable nodetable, GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, double dt, long nsecs, double f)
	{
		double speed = m_statevmanual[9];
		m_statevmanual[9] = speed + (m_throttle * Utilities.METRES_PER_SECOND_PER_KNOT - speed) * dt / 10.0;
		m_statevmanual[3] = (m_statevmanual[3] + 0.1 * m_rudder * speed * dt + 360) % 360;
		double heading = m_statevmanual[3] * Utilities.PIOVER180;
		m_statevmanual[0] += speed * dt * Math.Sin(heading);
		m_statevmanual[1] += speed * dt * Math.Cos(heading);
		ScenarioControlScript.m_controlscript.instant_node_t_utm_ry_heading(m_nnode_T_UTM_RY_HEADING, m_statevmanual[0] - m_scenario.m_minUTM_x,
			m_statevmanual[2], m_statevmanual[1] - m_scenario.m_minUTM_y, m_statevmanual[3] - 90);
	}
}
