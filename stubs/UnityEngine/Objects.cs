// Stand-in for the Unity engine's scene objects: Object, Component, Behaviour, MonoBehaviour (with
// its coroutines), GameObject, Transform, Camera, Light, the legacy particle components, Material,
// Texture2D, GUISkin, Resources and WaitForSeconds. Only the members the project's scripts call,
// doing the plain thing; the host drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name = string.Empty;

		/// <summary>
		/// Copies a GameObject with copies of its components and children; other objects are
		/// returned as they are.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject go = original as GameObject;
			return go == null ? original : go.copy(null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original);
			GameObject go = copy as GameObject;
			if(go != null)
			{
				go.transform.localPosition = position;
				go.transform.localRotation = rotation;
			}
			return copy;
		}

		/// <summary>
		/// Detaches a GameObject from its parent: it leaves the scene.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if(go != null)
			{
				go.transform.parent = null;
			}
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject == null ? null : gameObject.transform; } }

		internal virtual Component copy()
		{
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		private static List<IEnumerator> m_waiting = new List<IEnumerator>();

		/// <summary>
		/// Runs the enumerator to its first yield now; the rest runs on later frames, through
		/// runCoroutines. A yielded WWW resumes once it is done.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if(step(routine))
			{
				m_waiting.Add(routine);
			}
			return new Coroutine();
		}

		/// <summary>
		/// The host calls this once a frame to advance the waiting coroutines.
		/// </summary>
		public static void runCoroutines()
		{
			List<IEnumerator> now = new List<IEnumerator>(m_waiting);
			foreach(IEnumerator routine in now)
			{
				WWW www = routine.Current as WWW;
				if(www != null && !www.isDone)
				{
					continue;
				}
				if(!step(routine))
				{
					m_waiting.Remove(routine);
				}
			}
		}

		/// <summary>
		/// Forgets every waiting coroutine, as when the engine unloads a scene.
		/// </summary>
		public static void clearCoroutines()
		{
			m_waiting.Clear();
		}

		private static bool step(IEnumerator routine)
		{
			try
			{
				return routine.MoveNext();
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				return false;
			}
		}
	}

	public class Coroutine
	{
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component>();
		public bool activeSelf = true;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() where T : Component
		{
			foreach(Component c in components)
			{
				if(c is T)
				{
					return (T)c;
				}
			}
			return null;
		}

		public IEnumerable<Component> getComponents()
		{
			return components;
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
		}

		public Light light { get { return GetComponent<Light>(); } }

		internal GameObject copy(Transform parent)
		{
			GameObject go = new GameObject(name + "(Clone)");
			go.activeSelf = activeSelf;
			go.transform.localPosition = transform.localPosition;
			go.transform.localRotation = transform.localRotation;
			go.transform.localScale = transform.localScale;
			go.transform.parent = parent;
			foreach(Component c in components)
			{
				if(c is Transform)
				{
					continue;
				}
				Component cc = c.copy();
				cc.gameObject = go;
				go.components.Add(cc);
			}
			foreach(Transform child in transform)
			{
				child.gameObject.copy(go.transform);
			}
			return go;
		}
	}

	public class Transform : Component, IEnumerable
	{
		private Transform m_parent;
		private List<Transform> m_children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>
		/// Setting the parent keeps the local position, rotation and scale.
		/// </summary>
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				if(m_parent != null)
				{
					m_parent.m_children.Remove(this);
				}
				m_parent = value;
				if(value != null)
				{
					value.m_children.Add(this);
				}
			}
		}

		public Transform GetChild(int i)
		{
			return m_children[i];
		}

		/// <summary>
		/// Enumerates a copy of the children, so they may be detached while enumerating.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return new List<Transform>(m_children).GetEnumerator();
		}

		public Quaternion rotation
		{
			get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
			set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		public Vector3 position
		{
			get { return m_parent == null ? localPosition : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, localPosition); }
			set
			{
				if(m_parent == null)
				{
					localPosition = value;
					return;
				}
				Vector3 v = Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position);
				Vector3 s = m_parent.lossyScale;
				localPosition = new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
			}
		}

		public Vector3 lossyScale { get { return m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale); } }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			Vector3 e = localRotation.eulerAngles;
			localRotation = Quaternion.Euler(e.x + xAngle, e.y + yAngle, e.z + zAngle);
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
	}

	public enum LightShadows
	{
		None,
		Hard,
		Soft
	}

	public class Light : Behaviour
	{
		public LightShadows shadows = LightShadows.Hard;
	}

	public class ParticleEmitter : Behaviour
	{
		public bool emit = true;
		public float minSize;
		public float maxSize;
		public float minEnergy;
		public float maxEnergy;
		public float minEmission;
		public float maxEmission;
		public Vector3 localVelocity;
		public Vector3 rndVelocity;
		public Vector3 worldVelocity;
	}

	public class ParticleAnimator : Component
	{
		public Color[] colorAnimation = new Color[5];
		public Vector3 force;
		public Vector3 rndForce;

		internal override Component copy()
		{
			ParticleAnimator pa = (ParticleAnimator)MemberwiseClone();
			pa.colorAnimation = (Color[])colorAnimation.Clone();
			return pa;
		}
	}

	public class ParticleRenderer : Component
	{
	}

	public class Material : Object
	{
	}

	public class Texture2D : Object
	{
		public int width;
		public int height;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class GUISkin : Object
	{
	}

	public static class Resources
	{
		/// <summary>
		/// There are no assets: every path gives a blank placeholder GameObject of that name.
		/// </summary>
		public static Object Load(string path)
		{
			return new GameObject(path);
		}
	}

	public class WaitForSeconds
	{
		public float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}
}
