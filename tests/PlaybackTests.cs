/*
 * Opens scenarios through HostSession and checks playback: loaded models, cameras and particle
 * emitters, the time label and buttons, then play, pause, step, seek and stop. It also covers
 * interpolation between keyframes, driven nodes, inactive nodes left out of the scene, and how a
 * failed open is reported. Times are read from the first control whose text begins with the year.
 * Positions come from the scene object built for each node.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlaybackTests
{
	/// <summary>
	/// Returns the emitter of the node's first child whose object name begins with the given text,
	/// or null if no child matches.
	/// </summary>
	private static ParticleEmitter emitter(Transform node, string name)
	{
		foreach(Transform child in node)
		{
			if(child.gameObject.name.StartsWith(name))
			{
				return child.gameObject.GetComponent<ParticleEmitter>();
			}
		}
		return null;
	}

	[Fact]
	public void openAndPlayRiver()
	{
		HostSession session = new HostSession();
		session.open("river");
		string nodes = session.run("nodes");
		Assert.Contains("models/Comet/hull__2.obj 8 vertices 6 faces", nodes);
		Assert.Contains("models/terrain/defaultterrain.obj 4 vertices 1 faces", nodes);
		// The node listing shows four cameras, exactly one of them switched on.
		Assert.Equal(4, nodes.Split("| camera").Length - 1);
		Assert.Equal(2, nodes.Split("| camera on").Length);
		Assert.NotNull(emitter(session.node(3), "DetailedSmoke"));
		Assert.NotNull(emitter(session.node(17), "WaterFountain"));
		string screen = session.screen();
		Assert.Contains("\"1850-06-01 10:00:00.00\"", screen);
		Assert.Contains("Paddle steamers on the river", screen);
		Assert.Contains("\"   Quay\"", screen);
		foreach(string button in new string[] { "Previous", "Play", "Stop", "Next" })
		{
			Assert.Contains("\"" + button + "\"", screen);
		}

		Vector3 start = session.node(1).position;
		session.run("click Play", "frames 60");
		// Labels show time to the hundredth of a second; 60 frames of play reach 10:00:01.22.
		Assert.Equal("1850-06-01 10:00:01.22", session.control("1850"));
		Assert.NotEqual(start, session.node(1).position);
		ParticleEmitter smoke = emitter(session.node(3), "DetailedSmoke");
		Assert.True(smoke.enabled);
		double wind = 10 * Utilities.METRES_PER_SECOND_PER_KNOT;
		// The smoke drifts with the wind. Each of its negative x and z parts is 10 knots in metres
		// per second times √0.5.
		Assert.Equal(-wind * Math.Sqrt(0.5), smoke.worldVelocity.x, 3);
		Assert.Equal(-wind * Math.Sqrt(0.5), smoke.worldVelocity.z, 3);

		session.run("click Pause", "frames 50");
		Assert.Equal("1850-06-01 10:00:01.24", session.control("1850"));
		session.run("click Next");
		// Next and Previous each move the paused clock by one hundredth of a second.
		Assert.Equal("1850-06-01 10:00:01.25", session.control("1850"));
		session.run("click Previous", "click Previous");
		Assert.Equal("1850-06-01 10:00:01.23", session.control("1850"));
		// Slider 0 sets the time, and 1125 lands on 10:00:10. Playing on stops at 10:00:20, with
		// running mode 1 and the button back to Play.
		session.run("slider 0 1125");
		Assert.Equal("1850-06-01 10:00:10.00", session.control("1850"));
		session.run("click Play", "frames 600");
		Assert.Equal("1850-06-01 10:00:20.00", session.control("1850"));
		Assert.Equal(1, session.member<int>("m_runningmode"));
		Assert.Contains("\"Play\"", session.screen());
		session.run("click Play", "frames 50", "click Stop");
		// Stop returns the clock to the scenario start and node 1 to its starting position.
		Assert.Equal("1850-06-01 10:00:00.00", session.control("1850"));
		Assert.Equal(start, session.node(1).position);
		Assert.Contains("\"Play\"", session.screen());

		// Play from stopped shows the smoke and wakes that Stop hid
		Assert.Contains("(inactive)", session.run("nodes"));
		session.run("click Play", "frames 50");
		Assert.Contains("\"Pause\"", session.screen());
		Assert.DoesNotContain("(inactive)", session.run("nodes"));
	}

	[Fact]
	public void seekingWhilePlayingPausesAtTheSliderTime()
	{
		HostSession session = new HostSession();
		session.open("river");
		// Moving the time slider during play seeks and pauses, so the next 50 frames leave the
		// clock at 10:00:10.
		session.run("click Play", "frames 50", "slider 0 1125", "frames 50");
		Assert.Equal("1850-06-01 10:00:10.00", session.control("1850"));
		Assert.Contains("\"Play\"", session.screen());
		Assert.Equal(134.95, session.node(1).position.x, 2);
		Assert.Equal(134.95, session.node(1).position.z, 2);
	}

	[Fact]
	public void missingScenarioIsReportedAndTheViewerCarriesOn()
	{
		HostSession session = new HostSession();
		session.member<List<string>>("m_scenarionames").Add("nosuch");
		session.open("nosuch");
		// The failure is written to the static debug report, and a scenario opened afterwards
		// still loads.
		Assert.Contains("Error: Failed to get scenario file: nosuch", ScenarioControlScript.m_debugreport);
		session.open("harbour");
		Assert.Equal("A sailing ship and a paddle steamer in the harbour", session.scenario.m_title);
		Assert.Equal(61, session.scenario.m_stateweather.GetLength(0));
	}

	/// <summary>
	/// River at 10:00:05.50 and 10:00:09.50: between keyframes, across north, and the driven nodes.
	/// </summary>
	[Fact]
	public void nodesInterpolateWrapAndDriveTheirDrivenNodes()
	{
		HostSession session = new HostSession();
		session.open("river");
		Assert.Equal(Vector3.zero, session.node(27).localScale);
		// 618.75 is 5.5 s on the slider, halfway between keyframes 5 and 6. So node 29's x is
		// their mean less the 500000 scene offset.
		session.run("slider 0 618.75");
		Assert.Equal("1850-06-01 10:00:05.50", session.control("1850"));
		List<KeyFrame> kfs = session.scenario.m_keyframes;
		double x = (kfs[5].m_nodes[29, KeyFrame.TX] + kfs[6].m_nodes[29, KeyFrame.TX]) / 2 - 500000;
		Assert.Equal(x, session.node(29).position.x, 2);
		Assert.Equal(1100, session.node(8).localRotation.eulerAngles.x, 3);
		double floatangle = Math.Asin(Math.Sin(1100 * Math.PI / 180) / 4) * 180 / Math.PI;
		// Node 10 follows driver node 8 at −1100° less asin(sin 1100° / 4), and node 15 follows at
		// half the driver's angle with the opposite sign.
		Assert.Equal(-floatangle - 1100, session.node(10).localRotation.eulerAngles.x, 2);
		Assert.Equal(-0.5 * 1100, session.node(15).localRotation.eulerAngles.x, 2);
		Assert.Equal(Vector3.one, session.node(25).localScale);
		// Node 27, zero-scaled at open, is shown at scale one by 5.5 s.
		Assert.Equal(Vector3.one, session.node(27).localScale);

		session.run("slider 0 1068.75");
		Assert.Equal("1850-06-01 10:00:09.50", session.control("1850"));
		// At 10:00:09.50 the heading interpolates across north to 359.5, seen as 359.5 − 90 on the
		// y rotation.
		Assert.Equal(359.5 - 90, session.node(29).localRotation.eulerAngles.y, 2);
	}

	[Fact]
	public void aThingsOwnSmokeNodesAreLeftOutOfTheScene()
	{
		HostSession session = new HostSession();
		session.open("river");
		GameObject[] nodes = session.member<GameObject[]>("m_p3Dnodes");
		foreach(int n in new int[] { 5, 6, 39 })
		{
			// Nodes 5, 6 and 39 are inactive and get no scene object; node 40 stays active and has
			// one.
			Assert.False(session.scenario.m_nodetable.getNodeRecord(n).m_isactive);
			Assert.Null(nodes[n]);
		}
		Assert.True(session.scenario.m_nodetable.getNodeRecord(40).m_isactive);
		Assert.NotNull(nodes[40]);
	}
}
