/*
 * Collects one key frame's nodes, flattens them into a node-by-value array with a parallel action
 * array, and writes them out as a nested kf text element. m_nodes and m_pactions are snapshots
 * that stay null or stale until generateArrays runs after the last addNode.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyFrame
{
	public int m_id;
	private List<KeyFrameNode> m_keyframenodes;
	public double[,] m_nodes;
	private int m_numnodes;
	private string[] m_nodetypes;
	public int[] m_pactions;
	public static int NUMDOUBLES = 5;

	public static int TX = 0;
	public static int TY = 1;
	public static int TZ = 2;
	public static int ROT = 3;
	/// <summary>
	/// Scale indices share columns 0 to 2 with the translation ones, and HEADING shares column 3
	/// with ROT.
	/// </summary>
	public static int SX = 0;
	public static int SY = 1;
	public static int SZ = 2;
	public static int SPEED = 4;
	public static int HEADING = 3;

	public float m_visibility = 1000000.0F;

	public KeyFrame(int id)
	{
		m_id = id;
		m_keyframenodes = new List<KeyFrameNode>();
	}

	public void addNode(KeyFrameNode kfn)
	{
		m_keyframenodes.Add(kfn);
	}

	public void generateArrays()
	{
		int nodecount = m_keyframenodes.Count;
		// For example, three nodes give a 3 by 5 array, with each row copying the first NUMDOUBLES
		// values of that node's m_doubles.
		m_nodes = new double[nodecount,KeyFrame.NUMDOUBLES];
		m_pactions = new int[nodecount];
		
		for (int k=0;k<nodecount;k++)
		{
			KeyFrameNode nd = m_keyframenodes[k];
			for (int i=0;i<KeyFrame.NUMDOUBLES;i++)
			{
				m_nodes[k,i] = nd.m_doubles[i];
			}
			m_pactions[k] = nd.m_action;
		}
	}

	public string printString()
	{
		string outstring = "\t\t<kf id=\""+m_id+"\" visibility=\""+m_visibility+"\">\n";
		int nodecount = m_keyframenodes.Count;
		
		for (int j=0;j<nodecount;j++)
		{	
			outstring += m_keyframenodes[j].printString();
		}
		outstring += "\t\t</kf>\n";
		return outstring;
	}


	void Start()
	{

	}

	void Update()
	{

	}
}
