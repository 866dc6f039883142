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

	public override void updateManualNodes(NodeTable nodetable, GameObject[] p3Dnodes, Vector3[] v3d_T, Vector3[] v3d_S, double dt, long nsecs, double f)
	{
		throw new NotImplementedException();
	}
}
