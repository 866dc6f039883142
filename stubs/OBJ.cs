// Stand-in for the third-party OBJ model loader script: when its path is set it reads the .obj
// file (a file:/// URL, or a path under the web player's site) and builds the model's vertices and
// faces, each face corner a FaceIndices. There is no renderer to hand them to.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class OBJ : MonoBehaviour
{
	public List<Vector3> vertices = new List<Vector3>();
	public List<FaceIndices[]> faces = new List<FaceIndices[]>();
	public string error;
	private string m_objPath;

	public string objPath
	{
		get { return m_objPath; }
		set
		{
			m_objPath = value;
			WWW www = new WWW(value);
			error = www.error;
			foreach(string raw in www.text.Split('\n'))
			{
				string[] items = raw.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if(items.Length >= 4 && items[0] == "v")
				{
					vertices.Add(new Vector3(number(items[1]), number(items[2]), number(items[3])));
				}
				else if(items.Length >= 4 && items[0] == "f")
				{
					FaceIndices[] face = new FaceIndices[items.Length - 1];
					for(int i = 1; i < items.Length; i++)
					{
						string[] parts = items[i].Split('/');
						face[i - 1].vi = int.Parse(parts[0]) - 1;
						face[i - 1].vu = parts.Length > 1 && parts[1].Length > 0 ? int.Parse(parts[1]) - 1 : -1;
						face[i - 1].vn = parts.Length > 2 && parts[2].Length > 0 ? int.Parse(parts[2]) - 1 : -1;
					}
					faces.Add(face);
				}
			}
		}
	}

	private static float number(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}
}
