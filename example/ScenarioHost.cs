// The host: a console program that does the engine's part for ScenarioControlScript. It builds the
// scene's blank placeholders, calls Start, then each frame Update, the waiting coroutines and
// OnGUI (a layout pass, then the input pass), and takes the user's clicks, slider values, keys,
// drags and scrolls from standard input.
//   dotnet run --project example [-- --webplayer SITEFOLDER]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public class ScenarioHost
{
	/// <summary>
	/// Each frame moves Time.time on by this many seconds, so 50 frames make one second of script
	/// time (50 × 0.02 = 1.0).
	/// </summary>
	public const float FRAME_SECONDS = 0.02f;
	public ScenarioControlScript m_script;
	private TextWriter m_out;

	public static void Main(string[] args)
	{
		// Sets the invariant culture so that numbers the script prints and numbers read from
		// commands use a dot as the decimal point, whatever the machine's locale.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string site = null;
		// The web player mode needs both the flag and a folder; "--webplayer" on its own runs the
		// program as the standalone build.
		if(args.Length >= 2 && args[0] == "--webplayer")
		{
			site = args[1];
		}
		ScenarioHost host = new ScenarioHost(site, Console.Out);
		string line;
		// Reading stops at the end of input, or when command returns false after quit or after the
		// script asks to quit.
		while((line = Console.ReadLine()) != null && host.command(line))
		{
		}
	}

	/// <summary>
	/// Builds the scene and starts the script; with a site folder it runs as the web player.
	/// </summary>
	public ScenarioHost(string webplayersite, TextWriter output)
	{
		m_out = output;
		// Application, Time, GUI, Input and the coroutines are static, so they are reset here;
		// without this a second host in the same process would inherit the earlier host's time,
		// clicks and coroutines.
		Application.isEditor = false;
		Application.isWebPlayer = webplayersite != null;
		Application.quitRequested = false;
		WWW.siteFolder = webplayersite ?? ".";
		Time.time = 0f;
		Time.frameCount = 0;
		Time.deltaTime = FRAME_SECONDS;
		GUI.clicks.Clear();
		GUI.sliderValues.Clear();
		MonoBehaviour.clearCoroutines();
		releaseInput();
		ScenarioControlScript.m_debugreport = "Debug report";

		GameObject scriptobject = new GameObject("ScenarioControl");
		m_script = scriptobject.AddComponent<ScenarioControlScript>();
		m_script.m_sceneRoot = new GameObject("SceneRoot");
		m_script.m_directionalLight1 = new GameObject("DirectionalLight1");
		m_script.m_directionalLight1.AddComponent<Light>();
		m_script.sunny1Skybox = new Material();
		m_script.sunny1Skybox.name = "sunny1Skybox";
		m_script.skinLeftJustifyButton = new GUISkin();
		m_script.skinLeftJustifyButton.name = "skinLeftJustifyButton";
		// Fills the script's public asset fields by name: a Texture2D field m_textureFoo gets a
		// blank 24×24 texture named "Foo", and a GameObject field m_prefabFoo gets a particle
		// object named "Foo".
		foreach(FieldInfo field in typeof(ScenarioControlScript).GetFields())
		{
			if(field.FieldType == typeof(Texture2D) && field.Name.StartsWith("m_texture"))
			{
				Texture2D texture = new Texture2D(24, 24);
				texture.name = field.Name.Substring("m_texture".Length);
				field.SetValue(m_script, texture);
			}
			else if(field.FieldType == typeof(GameObject) && field.Name.StartsWith("m_prefab"))
			{
				GameObject prefab = new GameObject(field.Name.Substring("m_prefab".Length));
				// emitting only from Play on
				prefab.AddComponent<ParticleEmitter>().enabled = false;
				prefab.AddComponent<ParticleAnimator>();
				prefab.AddComponent<ParticleRenderer>();
				field.SetValue(m_script, prefab);
			}
		}
		// Start is started as a coroutine only when it returns an IEnumerator; a void Start, or
		// one that throws, yields null here.
		IEnumerator start = (IEnumerator)call("Start");
		if(start != null)
		{
			m_script.StartCoroutine(start);
		}
		// Runs one frame so that Update and OnGUI have run before the first command.
		frame();
	}

	/// <summary>
	/// Invokes a script method by name, public or private. An exception thrown inside the script is
	/// printed with the method's name, and the call returns null, so a failing Update or OnGUI does
	/// not end the host.
	/// </summary>
	private object call(string method)
	{
		try
		{
			return typeof(ScenarioControlScript).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(m_script, null);
		}
		catch(TargetInvocationException e)
		{
			m_out.WriteLine("Exception in " + method + ": " + e.InnerException);
			return null;
		}
	}

	public void frame()
	{
		// Time is moved on before Update, so Update sees the new frame's count and time.
		Time.frameCount++;
		Time.time += FRAME_SECONDS;
		Time.deltaTime = FRAME_SECONDS;
		call("Update");
		MonoBehaviour.runCoroutines();
		// As the engine does: a layout pass that receives no input, then the pass for the input.
		List<string> clicks = GUI.clicks;
		Dictionary<int, float> sliders = GUI.sliderValues;
		HashSet<KeyCode> keys = Input.keys;
		Dictionary<string, float> axes = Input.axes;
		bool[] buttons = Input.mouseButtons;
		GUI.clicks = new List<string>();
		GUI.sliderValues = new Dictionary<int, float>();
		Input.keys = new HashSet<KeyCode>();
		Input.axes = new Dictionary<string, float>();
		Input.mouseButtons = new bool[3];
		GUI.beginFrame();
		call("OnGUI");
		GUI.clicks = clicks;
		GUI.sliderValues = sliders;
		Input.keys = keys;
		Input.axes = axes;
		Input.mouseButtons = buttons;
		GUI.beginFrame();
		call("OnGUI");
	}

	public void frames(int n)
	{
		// Stops early once the script sets quitRequested.
		for(int i = 0; i < n && !Application.quitRequested; i++)
		{
			frame();
		}
	}

	private void releaseInput()
	{
		Input.keys.Clear();
		Input.axes.Clear();
		Input.mouseButtons = new bool[3];
		// Parks the mouse at three quarters of the screen width and half its height, e.g. (600,
		// 300) on an 800×600 screen, with no buttons, keys or axes held.
		Input.mousePosition = new Vector3(Screen.width * 0.75f, Screen.height * 0.5f, 0f);
	}

	/// <summary>
	/// Carries out one command line; false when the program is to end.
	/// </summary>
	public bool command(string line)
	{
		// Splits off the command word at the first space: "click Start game" gives "click" and
		// "Start game". A blank line does nothing.
		string[] items = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if(items.Length == 0)
		{
			return true;
		}
		string rest = items.Length > 1 ? items[1] : string.Empty;
		string[] args = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch(items[0])
			{
				case "frames":
					frames(int.Parse(rest));
					break;
				case "click":
					GUI.clicks.Add(rest);
					frame();
					// A button that takes the click removes it from the list during the frame, so
					// text still in the list means no control matched it.
					if(GUI.clicks.Remove(rest))
					{
						m_out.WriteLine("No button: " + rest);
					}
					break;
				case "slider":
					GUI.sliderValues[int.Parse(args[0])] = float.Parse(args[1], CultureInfo.InvariantCulture);
					frame();
					break;
				case "key":
					// The key name is matched case-insensitively and held for N frames, 1 by
					// default.
					Input.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), args[0], true));
					frames(args.Length > 1 ? int.Parse(args[1]) : 1);
					break;
				case "drag":
					string[] buttons = { "left", "right", "middle" };
					for(int b = 0; b < 3; b++)
					{
						// "both" presses the left and right buttons (indices 0 and 1) but not the
						// middle one.
						Input.mouseButtons[b] = args[0] == buttons[b] || (args[0] == "both" && b < 2);
					}
					Input.axes["Mouse X"] = float.Parse(args[1], CultureInfo.InvariantCulture);
					Input.axes["Mouse Y"] = float.Parse(args[2], CultureInfo.InvariantCulture);
					frame();
					break;
				case "scroll":
					Input.axes["Mouse ScrollWheel"] = float.Parse(rest, CultureInfo.InvariantCulture);
					frame();
					break;
				case "screen":
					printScreen();
					break;
				case "nodes":
					printNode(m_script.m_sceneRoot.transform, string.Empty);
					break;
				case "quit":
					return false;
				default:
					m_out.WriteLine("Commands: frames N, click TEXT [#N], slider I VALUE, key K [N], drag left|right|middle|both DX DY, scroll V, screen, nodes, quit");
					break;
			}
		}
		catch(Exception e) when(e is FormatException || e is IndexOutOfRangeException || e is ArgumentException || e is OverflowException)
		{
			m_out.WriteLine("Bad command: " + line);
		}
		// After input, the host releases everything and runs one more frame, so a "screen" command
		// then shows the result.
		if(Input.keys.Count > 0 || Input.axes.Count > 0 || items[0] == "click" || items[0] == "slider")
		{
			// the next frame shows what the input did
			releaseInput();
			frames(1);
		}
		return !Application.quitRequested;
	}

	public void printScreen()
	{
		// Lists the controls that GUI.controls holds after the last frame.
		foreach(GUIControl control in GUI.controls)
		{
			m_out.WriteLine(control);
		}
		m_out.WriteLine("RenderSettings: fog " + RenderSettings.fog + ", fogDensity " + RenderSettings.fogDensity + ", skybox " + (RenderSettings.skybox == null ? "none" : RenderSettings.skybox.name)
			+ "; shadows " + m_script.m_directionalLight1.light.shadows);
	}

	private void printNode(Transform t, string indent)
	{
		GameObject go = t.gameObject;
		// Each node gets one line, indented two spaces per level below the scene root, with its
		// local and world placement.
		string s = indent + go.name + (go.activeSelf ? string.Empty : " (inactive)") + " pos " + t.localPosition + " world " + t.position
			+ " rot " + t.localRotation.eulerAngles + " scale " + t.localScale;
		foreach(Component c in go.getComponents())
		{
			Camera camera = c as Camera;
			ParticleEmitter emitter = c as ParticleEmitter;
			OBJ model = c as OBJ;
			if(camera != null)
			{
				s += " | camera " + (camera.enabled ? "on" : "off") + " fov " + camera.fieldOfView.ToString("0.##");
			}
			if(emitter != null)
			{
				s += " | emitter " + (emitter.enabled ? "on" : "off") + (emitter.emit ? " emitting" : " idle") + " local " + emitter.localVelocity
					+ " world " + emitter.worldVelocity + " rnd " + emitter.rndVelocity + " size " + emitter.minSize.ToString("0.##") + ".." + emitter.maxSize.ToString("0.##");
			}
			if(model != null)
			{
				s += " | model " + model.objPath + " " + model.vertices.Count + " vertices " + model.faces.Count + " faces" + (model.error == null ? string.Empty : " error " + model.error);
			}
		}
		m_out.WriteLine(s);
		// Visits the children depth-first, so each parent is printed before its subtree.
		foreach(Transform child in t)
		{
			printNode(child, indent + "  ");
		}
	}
}
