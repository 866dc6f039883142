// Stand-in for the Unity engine's static state and services: Time, Screen, Input, Application,
// RenderSettings, Debug, KeyCode and WWW. Plain static values that the host sets and reads; WWW
// reads the file its URL names.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		public static float time;
		public static float deltaTime;
		public static int frameCount;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 800;
	}

	public enum KeyCode
	{
		None, A, B, C, D, N, S, X, Z, UpArrow, DownArrow, RightArrow, LeftArrow
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool[] mouseButtons = new bool[3];
		public static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static bool GetMouseButton(int button)
		{
			return mouseButtons[button];
		}

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetKey(KeyCode key)
		{
			return keys.Contains(key);
		}
	}

	public static class Application
	{
		public static bool isEditor;
		public static bool isWebPlayer;
		public static bool quitRequested;

		public static void Quit()
		{
			quitRequested = true;
		}
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static Material skybox;
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogException(Exception e)
		{
			Console.WriteLine("Exception: " + e);
		}
	}

	/// <summary>
	/// Reads the file its URL names at once: a file:/// URL, or a path under siteFolder, the folder
	/// that stands for the web player's site. It is done from the next frame on, as a download would
	/// be; a missing file gives an error and empty text.
	/// </summary>
	public class WWW
	{
		public static string siteFolder = ".";
		public string url;
		public string text = string.Empty;
		public string error;
		public int bytesDownloaded;
		private int m_frame;

		public WWW(string url)
		{
			this.url = url;
			m_frame = Time.frameCount;
			string path = url.StartsWith("file:///") ? url.Substring("file:///".Length) : Path.Combine(siteFolder, url);
			try
			{
				byte[] bytes = File.ReadAllBytes(path);
				bytesDownloaded = bytes.Length;
				text = System.Text.Encoding.UTF8.GetString(bytes);
			}
			catch(Exception e)
			{
				error = e.Message;
			}
		}

		public bool isDone { get { return Time.frameCount > m_frame; } }
	}
}
