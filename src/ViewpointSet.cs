/*
 * Keeps one named thing's viewpoints in the order added, with index access through get and size.
 * printString joins the printString output of each viewpoint, so an empty set gives an empty
 * string.
 */
using System;
using System.Collections.Generic;

public class ViewpointSet
{
	private string m_thingname;
	
	private List<Viewpoint> m_viewpoints;
	
	public ViewpointSet(string thingname)
	{
		m_thingname = thingname;
		m_viewpoints = new List<Viewpoint>();
	}
	
	public void addViewpoint(Viewpoint viewpoint)
	{
		m_viewpoints.Add(viewpoint);
	}
	
	public int size()
	{
		return m_viewpoints.Count;
	}
	
	public Viewpoint get(int i)
	{
		return m_viewpoints[i];
	}

	public string printString()
	{
		String s = string.Empty;
		
		for(int i=0; i<m_viewpoints.Count; i++)
		{
			Viewpoint v = m_viewpoints[i];
			s += v.printString();
		}
		
		return s;
	}
}
