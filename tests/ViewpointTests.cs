/*
 * These tests drive the scenario player through a HostSession, which runs scripted commands such
 * as key holds, clicks, drags, scrolls and frame steps, and returns their output. The tests then
 * check the viewpoint cameras, the scene objects and the screen dump. The first test walks one
 * river session through camera switching, turning, tilting, moving and zooming, and heading
 * follow. The second toggles smoke, wake, shadow, fog and help, and checks which objects are shown
 * and what the screen reports. The third calls the private heading interpolation through
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ViewpointTests
{
	/// <summary>
	/// Compares angles modulo 360 to two decimals: IEEERemainder maps the difference into
	/// -180..180, so 359.999 against 0 leaves -0.001, which rounds to 0.
	/// </summary>
	private static void near(double expected, double actual)
	{
		Assert.Equal(0, Math.IEEERemainder(actual - expected, 360), 2);
	}

	private static float yaw(Viewpoint vp)
	{
		return vp.m_gameobjectcam.transform.rotation.eulerAngles.y;
	}

	[Fact]
	public void camerasCycleTurnTiltMoveAndZoom()
	{
		HostSession s = new HostSession();
		// before a scenario is open the camera keys have nothing to turn, move or change
		Assert.DoesNotContain("Exception", s.run("key UpArrow", "key D", "key N"));
		s.open("river");
		List<Viewpoint> vps = s.member<List<Viewpoint>>("m_viewpoints");
		// Asserts that camera i is the only enabled camera and is the session's current camera,
		// and whether the list button at the top left shows its name.
		Action<int, bool> only = (i, listshown) =>
		{
			for(int j = 0; j < vps.Count; j++)
			{
				Assert.Equal(i == j, vps[j].m_camera.enabled);
			}
			Assert.Same(vps[i].m_camera, s.member<Camera>("m_currentcamera"));
			Assert.Equal(listshown, s.screen().Contains("Button [4,148 192x24] \"" + vps[i].m_listname + "\""));
		};
		only(0, true);
		// N held 0.4 s changes twice, one change every 0.3 s
		s.run("key N 20");
		only(2, true);
		// B pressed straight after N leaves camera 2 current, and after 15 more frames it steps
		// back to 1, so both keys share the wait between changes.
		s.run("key B");
		only(2, true);
		s.run("frames 15", "key B");
		only(1, true);

		// the top-left button: none, minimal (Next and Previous change the camera), top, top and side
		s.run("click ShowControls");
		Assert.Single(GUI.controls);
		s.run("click ShowControls", "click Next", "click Next");
		only(3, false);
		Assert.Null(s.control("Stop"));
		// Next wraps from the last camera, 3, to 0, and Previous wraps back.
		s.run("click Next");
		only(0, false);
		s.run("click Previous");
		only(3, false);
		s.run("click ShowControls");
		Assert.NotNull(s.control("Stop"));
		Assert.Null(s.control("Scenarios:"));
		s.run("click ShowControls");
		only(3, true);

		// the list picks one
		s.run("click Belle", "click Comet");
		only(1, true);
		s.run("click Comet", "click Belle");
		only(3, true);
		s.run("click Belle", "click Comet");
		only(1, true);

		Viewpoint comet = vps[1];
		Transform ship = s.node(1);
		s.run("drag left 10 0", "key RightArrow 5", "key LeftArrow 2");
		// The expected yaw is 30 plus 10 from the drag, plus 0.3 from three net frames of
		// RightArrow.
		near(30 + 10.3, yaw(comet));
		s.run("drag right 0 5", "key UpArrow 3", "key DownArrow");
		// The vertical drag of 5 and two net frames of UpArrow both lower the pitch, giving -5 -
		// 0.2.
		near(-5.2, comet.m_gameobjectvprz.transform.localRotation.eulerAngles.x);
		s.run("key D 10", "key C 2", "key S 5", "key X 2");
		Assert.Equal(1 - 0.2 + 0.1 - 0.04, comet.m_gameobjectcam.transform.localPosition.z, 4);
		s.run("key Z 5", "key A 2");
		// Each held frame of Z adds 2 degrees of field of view and each frame of A takes 2 away:
		// 40 + 5·2 - 2·2 = 46.
		Assert.Equal(40 + 10 - 4, comet.m_camera.fieldOfView, 4);
		s.run("scroll 3");
		// Scrolling is clamped, so 3 steps up stop at 90 degrees and 5 down stop at 0.5.
		Assert.Equal(90, comet.m_camera.fieldOfView);
		s.run("scroll -5");
		Assert.Equal(0.5, comet.m_camera.fieldOfView);

		// Follow heading ON turns with the ship, OFF keeps the world heading
		float shipyaw = ship.localRotation.eulerAngles.y;
		s.run("click Play", "frames 50");
		Assert.NotEqual(shipyaw, ship.localRotation.eulerAngles.y, 1);
		// While playing, the camera yaw follows the ship's yaw plus a fixed 90 and the 10.3 turned
		// earlier.
		near(ship.localRotation.eulerAngles.y + 90 + 10.3, yaw(comet));
		s.run("click Follow heading ON", "frames 5");
		float world = yaw(comet);
		shipyaw = ship.localRotation.eulerAngles.y;
		s.run("frames 100");
		Assert.NotEqual(shipyaw, ship.localRotation.eulerAngles.y, 1);
		near(world, yaw(comet));
		// Turning while following is off moves the stored world heading as well as the camera.
		s.run("click Pause", "drag left 5 0");
		near(world + 5, yaw(comet));
		near(world + 5, comet.m_worldHeading);

		// the next scenario starts from its first camera
		s.run("click Comet", "click Belle", "click river", "click harbour", "frames 10");
		// After the switch to harbour, N moves from its first camera to camera 1.
		Assert.DoesNotContain("Exception", s.run("key N"));
		only(1, true);
	}

	/// <summary>
	/// Walks the scene tree breadth first: children are appended to the list while it is being
	/// iterated. Every object whose name starts with prefix must have the given activeSelf, and at
	/// least one such object must exist.
	/// </summary>
	private static void shown(HostSession s, string prefix, bool active)
	{
		List<Transform> nodes = new List<Transform> { s.script.m_sceneRoot.transform };
		int n = 0;
		for(int i = 0; i < nodes.Count; i++)
		{
			foreach(Transform child in nodes[i])
			{
				nodes.Add(child);
			}
			if(nodes[i].gameObject.name.StartsWith(prefix))
			{
				Assert.Equal(active, nodes[i].gameObject.activeSelf);
				n++;
			}
		}
		Assert.True(n > 0);
	}

	[Fact]
	public void smokeWakeShadowFogAndHelpToggle()
	{
		HostSession s = new HostSession();
		s.open("river");
		s.run("click ShowSmoke");
		shown(s, "DetailedSmoke", false);
		shown(s, "WaterFountain", true);
		s.run("click HideSmoke", "click ShowWake");
		shown(s, "DetailedSmoke", true);
		shown(s, "WaterFountain", false);
		s.run("click HideWake");
		shown(s, "WaterFountain", true);
		// The shadow mode is read from the screen dump and switches between None and Hard.
		Assert.Contains("; shadows None", s.run("click ShowShadow", "screen"));
		Assert.Contains("; shadows Hard", s.run("click HideShadow", "screen"));

		// The fog button's label shows the opposite of the fog state that the screen reports after
		// the click.
		Assert.Matches("fog False, .* skybox sunny1Skybox", s.run("click Show fog ON", "screen"));
		Assert.Matches("fog True, .* skybox none", s.run("click Show fog OFF", "screen"));
		Assert.Contains("TextArea [4,288 300x200] \"Version: ", s.run("click Show help OFF", "screen"));
		Assert.DoesNotContain("TextArea", s.run("click Show help ON", "screen"));

		// hidden when a scenario opens, they show when their buttons are clicked
		s.run("click ShowSmoke", "click ShowWake", "click river", "click river #2", "frames 10");
		shown(s, "DetailedSmoke", false);
		s.run("click HideSmoke", "click HideWake");
		shown(s, "DetailedSmoke", true);
		shown(s, "WaterFountain", true);

		// harbour's weather is clear: no fog to show
		Assert.DoesNotContain("fog True", s.run("click river", "click harbour", "frames 10", "screen", "click Show fog ON", "screen"));
	}

	[Theory]
	[InlineData(10, 50, 40)]
	[InlineData(10, 350, -20)]
	[InlineData(50, 10, -40)]
	[InlineData(350, 10, 20)]
	public void headingInterpolationGoesTheShortWay(double h0, double h1, double turn)
	{
		// getInterpHeading is private, so it is called through reflection on a new
		// ScenarioControlScript.
		MethodInfo interp = typeof(ScenarioControlScript).GetMethod("getInterpHeading", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach(double f in new double[] { 0, 0.25, 1 })
		{
			// With 10 to 350, the turn is -20 and not +340, so f = 0.25 expects 5; near accepts
			// 370 as 10.
			near(h0 + f * turn, (double)interp.Invoke(new ScenarioControlScript(), new object[] { h0, h1, f }));
		}
	}
}
