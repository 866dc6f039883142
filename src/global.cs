using UnityEngine;
using System.Runtime.InteropServices;   //DllImportAttribute
using System.ComponentModel;			//Win32Exception




/// <summary>
/// Node kinds, the element type of m_enumnodetypes. m_intnodetypes holds the
/// ScenarioControlScript NODE_ numbers instead, which are in another order.
/// </summary>
public enum Nodetype{ROOT, T_UTM_RY_HEADING, T_UTM_SMOKE, S_SMOKE, T_RY_HEADING, RY_HEADING, RZ, RX_S, RZ_S, MODEL, SYSTEM_MODEL, T_RX, T_RZ, T, T_S, TX, TY, TZ, T_RY, T_RY_CLOCKWISE, RY, RX, S, SX, SY, SZ, RX_U3D_REVERSE}

/// <summary>
/// The vertex, texture and normal index of one face corner.
/// </summary>
public struct FaceIndices
{
	public int vi;									
	public int vu;									
	public int vn;									
}
