using UnityEngine;

/// <summary>
/// One node of the scene graph: its node number, type, parent node and the GameObject that holds it.
/// </summary>
public class SGNode
{
	public int m_nnode;
	public string m_nodetype;
	public int m_parent;
	public GameObject m_gameobject;

	public SGNode(int nnode, string nodetype, int parent, GameObject gameobject)
	{
		m_nnode = nnode;
		m_nodetype = nodetype;
		m_parent = parent;
		m_gameobject = gameobject;
	}
}
