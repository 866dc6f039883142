// Stand-in for the Unity engine's immediate-mode GUI: each call records its control for the
// host's text screen. Button returns true when the host has a click waiting for its text or
// texture name (or for the Nth button of that name); HorizontalSlider returns the host's value
// for that slider (by its order in the frame), kept within the slider's range, else the value it
// was given.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public Texture2D image;
		public string text = string.Empty;
		public string tooltip = string.Empty;

		public GUIContent(Texture2D image, string tooltip)
		{
			this.image = image;
			this.tooltip = tooltip;
		}
	}

	public class GUIControl
	{
		public string kind;
		public Rect rect;
		public string text;
		public float value;

		public override string ToString()
		{
			string s = kind + " [" + rect.x + "," + rect.y + " " + rect.width + "x" + rect.height + "] \"" + text + "\"";
			return kind == "Slider" ? s + " = " + value : s;
		}
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static string tooltip = string.Empty;
		public static List<GUIControl> controls = new List<GUIControl>();
		public static List<string> clicks = new List<string>();
		public static Dictionary<int, float> sliderValues = new Dictionary<int, float>();
		private static int m_sliders;
		private static Dictionary<string, int> m_drawn = new Dictionary<string, int>();

		/// <summary>
		/// The host calls this before each OnGUI: the controls of the last frame are forgotten.
		/// </summary>
		public static void beginFrame()
		{
			controls.Clear();
			m_sliders = 0;
			m_drawn.Clear();
		}

		private static GUIControl record(string kind, Rect rect, string text)
		{
			GUIControl c = new GUIControl();
			c.kind = kind;
			c.rect = rect;
			c.text = text;
			controls.Add(c);
			return c;
		}

		/// <summary>
		/// A click waiting for "TEXT #N" is for the Nth button of the frame showing TEXT.
		/// </summary>
		public static bool Button(Rect position, string text)
		{
			record("Button", position, text);
			int n;
			m_drawn.TryGetValue(text, out n);
			m_drawn[text] = ++n;
			return clicks.Remove(text) || clicks.Remove(text + " #" + n);
		}

		public static bool Button(Rect position, Texture2D image)
		{
			return Button(position, image == null ? string.Empty : image.name);
		}

		public static bool Button(Rect position, GUIContent content)
		{
			return Button(position, content.image == null ? content.text : content.image.name);
		}

		public static void Label(Rect position, string text)
		{
			record("Label", position, text);
		}

		public static void Box(Rect position, string text)
		{
			record("Box", position, text);
		}

		public static string TextArea(Rect position, string text)
		{
			record("TextArea", position, text);
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			float v;
			if(sliderValues.TryGetValue(m_sliders, out v))
			{
				sliderValues.Remove(m_sliders);
				value = System.Math.Max(leftValue, System.Math.Min(rightValue, v));
			}
			GUIControl c = record("Slider", position, "#" + m_sliders + " " + leftValue + ".." + rightValue);
			c.value = value;
			m_sliders++;
			return value;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			record("ScrollView", position, string.Empty);
			return scrollPosition;
		}

		public static void EndScrollView()
		{
		}
	}
}
