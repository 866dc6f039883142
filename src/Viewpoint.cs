/*
 * Holds a camera viewpoint: name, field of view, view rotations, world and local headings, camera
 * and radius, an attached Thing and its Unity objects. The constructor sets fov to 30, radius to 0
 * and the extra game objects to null. printString returns an empty string here, and subclasses
 * override it to write their own element.
 */
using System;
using UnityEngine;

public class Viewpoint
{
	public string m_name;
	public string m_listname;
	
	public double m_fov; //0 to 180
	public double m_viewRotX;
	public double m_viewRotY;
	public double m_worldHeading;
	public double m_localHeading;
	
	public Camera m_camera; 
	public float m_cameraradius; //distance in world x-z plane unity units
	
	public Thing m_thing;
	
	public GameObject m_gameobject;
	public GameObject m_gameobjectvptry;
	public GameObject m_gameobjectvprz;
	public GameObject m_gameobjectcam;
	
	
	public Viewpoint(string name)
	{
		m_name = name;
		m_fov = 30;
		m_cameraradius = 0;
		m_gameobjectvptry = null;
		m_gameobjectvprz = null;
		m_gameobjectcam = null;
	}
	
	public virtual string printString()
	{
		string s = string.Empty;
		return s;
	}
	
	public void setViewRotY(double value, String reason)
	{
		m_viewRotY = value;
	}
	
	public void setWorldHeading(double value, String reason)
	{
		m_worldHeading = value;
	}
	
	public void setLocalHeading(double value, String reason)
	{
		m_localHeading = value;
	}
}
