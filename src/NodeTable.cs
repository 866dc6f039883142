/*
 * Keeps an ordered list of node records and serialises the whole list as a nodetable XML block
 * headed by a record count.
 */
using UnityEngine;
using System.Collections.Generic;

public class NodeTable 
{
	public List<NodeRecordNew> m_noderecords;

	public NodeTable()
	{
		m_noderecords = new List<NodeRecordNew>();
	}

	public NodeRecordNew getNodeRecord(int nnode)
	{
		// The argument is a list position, not m_id; an out-of-range position throws.
		return m_noderecords[nnode];
	}

	public int size()
	{
		return m_noderecords.Count;
	}

	public void preProcess()
	{
		int numrecords = m_noderecords.Count;
		for(int i=0; i<numrecords; i++)
		{
			NodeRecordNew noderec = m_noderecords[i];
			// The match is exact and case-sensitive.
			if(noderec.m_nodetype.Equals("T_UTM_RY_HEADING"))
			{
				noderec.m_stepphase = 0;
			}
		}
	}

	public void updateAsManualForThing(Thing manualthing)
	{
		for(int i=0; i<m_noderecords.Count; i++)
		{
			NodeRecordNew noderec = m_noderecords[i];
			// Every manual record is pointed at the same Thing; other records keep theirs.
			if(noderec.m_ismanualnode)
			{
				noderec.m_thing = manualthing;
			}
		}
	}

	public string printString()
	{
		int nrecords = m_noderecords.Count;
		string a = "\t<nodetable>\n";
		a += "\t\t<noderecords numrecords=\"" + nrecords + "\">\n";
		for(int i=0; i<nrecords; i++)
		{
			NodeRecordNew record = m_noderecords[i];
			a += record.printString();
		}
		a += "\t\t</noderecords>\n";
		a += "\t</nodetable>\n";
		return a;
	}
}
