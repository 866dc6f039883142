using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The host and the engine stand-in keep static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the host in this process as a user drives it from standard input, from the folder that
/// holds examples/.
/// </summary>
public class HostSession
{
	public StringWriter m_out = new StringWriter();
	public ScenarioHost m_host;
	public bool m_ended;

	public HostSession(string webplayersite = null)
	{
		Directory.SetCurrentDirectory(repoRoot());
		typeof(ScenarioControlScript).GetField("m_strdebug", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, string.Empty);
		m_host = new ScenarioHost(webplayersite, m_out);
	}

	public static string repoRoot()
	{
		string dir = AppContext.BaseDirectory;
		while(!File.Exists(Path.Combine(dir, "examples", "scenarionames.txt")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir;
	}

	/// <summary>
	/// Runs the command lines and returns what the host printed.
	/// </summary>
	public string run(params string[] commands)
	{
		m_out.GetStringBuilder().Clear();
		foreach(string command in commands)
		{
			if(!m_host.command(command))
			{
				m_ended = true;
				break;
			}
		}
		return m_out.ToString();
	}

	public string screen()
	{
		return run("screen");
	}

	/// <summary>
	/// Opens the scenario list (its button shows the last choice) and picks the scenario.
	/// </summary>
	public void open(string scenario)
	{
		run("click " + member<string>("m_selectedscenario"), "click " + scenario, "frames 10");
	}

	public ScenarioControlScript script { get { return m_host.m_script; } }

	public T member<T>(string name)
	{
		return (T)typeof(ScenarioControlScript).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(script);
	}

	public Scenario scenario { get { return member<Scenario>("m_scenario"); } }

	public Transform node(int nnode)
	{
		return member<GameObject[]>("m_p3Dnodes")[nnode].transform;
	}

	/// <summary>
	/// The text of the last frame's first control whose text starts with the prefix, or null.
	/// </summary>
	public string control(string prefix)
	{
		foreach(GUIControl c in GUI.controls)
		{
			if(c.text.StartsWith(prefix))
			{
				return c.text;
			}
		}
		return null;
	}
}
