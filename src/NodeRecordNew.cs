/*
 * Holds one node record: its id, type, names, parent id and flags, driven-node data and a link to
 * a Thing. printString writes only the id, type, names and parent as one noderec XML element; the
 * other fields are kept in memory only.
 */
using UnityEngine;
using System.Collections.Generic;

// New format - from a 2014 file
//<noderec id="0" nodetype="T_UTM_TRAVEL_HEADING" thingname="shell3" modelname="container" parent="0"/>

public class NodeRecordNew 

{	public int m_id;
	public string m_nodetype;
	public string m_thingname;
	public string m_modelname;
    public int m_parent;

    public bool m_hasactions;
	public bool m_haspathsteps;
	public bool m_isthinglocationnode;
	public bool m_ismanualnode;

	public bool m_isdriver;
	public bool m_isdriven;

	public List<int> m_drivennodeids;
	public int[] m_drivennodes;
	public string m_drivenfunctiontype;
	public double[] m_drivenparameters;

	public Thing m_thing;
	public int m_thingcomponentid = -1;
    public bool m_isactive = true;
	/// <summary>
	/// Starts at 1; NodeTable.preProcess sets it to 0 for T_UTM_RY_HEADING records.
	/// </summary>
	public int m_stepphase = 1;
	

	public NodeRecordNew(int id, string type, string thingname, string modelname, bool ismanualnode, int parent) 
	{
		m_id = id;
		m_nodetype = type;
		m_thingname = thingname;
		m_modelname = modelname;
		m_ismanualnode = ismanualnode;
		m_parent = parent;
		// Only the id list is created here; the driven arrays stay null until assigned.
		m_drivennodeids = new List<int>();
	}
	
	public string printString()
	{
		string a = "\t\t\t<noderec id=\""+m_id+ "\" nodetype=\"" + m_nodetype + "\"" + " thingname=\""+m_thingname + "\" modelname=\""+m_modelname + "\" parent=\"" + 
				m_parent + "\"" + "/>\n"; 
		
		return a;
	}
	
}
