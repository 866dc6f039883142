/*
 * Holds one keyframe node's id, type and list of doubles, and writes them out as a single indented
 * XML node element.
 */
using UnityEngine;
public class KeyFrameNode 
{
	public int m_id;
	public string m_type;
	public double[] m_doubles;
	public int m_action = -1;
	
	public KeyFrameNode() 
	{
	}
	
	public string printString()
	{
		string doublesstring = string.Empty;
		int numdoubles = m_doubles.Length;
		for(int i=0; i<numdoubles; i++)
		{
			// Values are joined with single spaces and no trailing space.
			doublesstring += m_doubles[i];
			if(i<numdoubles-1)
			{
				doublesstring += " ";
			}
		}
		string a = "\t\t\t<node id=\"" + m_id+"\" type=\""+m_type+"\" " + "doubles=\""+doublesstring+ 
			"\"/>\n"; 
		
		return a;
	}
}
