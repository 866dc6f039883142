/*
 * Drives the railway scenario's manual train through its regulator, reverser and brake sliders,
 * and checks TrainRouteViewer positions on the loaded route. The driving tests read and set the
 * train's state array directly, then run frames so the nodes follow. Element [0, 9] is speed in
 * m/s and [0, 22] the front's distance along the route in metres. forcesSetTheTrainsSpeed runs one
 * 0.1 s updateManualNodes step and checks the speed change against a force in pounds.
 */
using System;
using UnityEngine;
using Xunit;

public class TrainTests
{
	// The railway route: 200 m north from (500100, 4000100), then a right-hand curve whose first
	// chord runs to (500104.56, 4000352.09).
	static double h1 = Math.Atan2(4.56, 52.09) * 180 / Math.PI;

	static TrainRouteViewer route()
	{
		// Loads the railway scenario with an empty home folder and returns its manual train's
		// route.
		return new ScenarioLoader().loadScenarioFromLocal("", HostSession.repoRoot() + "/examples/railway/railway.scenario").m_manualtrain.m_trainroute;
	}

	static double dist(Transform a, Transform b)
	{
		// Straight-line distance between the two nodes' world positions.
		Vector3 d = a.position - b.position;
		return Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
	}

	[Fact]
	public void drivingTheTrainRunsItAlongTheRouteUntilItsEnd()
	{
		HostSession session = new HostSession();
		session.open("railway");
		Assert.NotNull(session.control("Rocket and wagon"));
		Assert.Equal("Regulator:  (speed  0 mph)", session.control("Regulator"));
		Assert.Equal("Reverser:  0%", session.control("Reverser"));
		Assert.Equal("Brake: 100%", session.control("Brake"));
		Assert.Equal("Water usage rate:  0 lbs/min", session.control("Water"));
		double[,] state = session.scenario.m_manualtrain.m_trainstatevmanual;

		// Slider 2 is the brake, slider 1 the reverser (21 full forward, 1 full back) and slider 0
		// the regulator.
		session.run("click Play", "slider 2 0", "slider 1 21", "slider 0 10", "frames 100");
		// about 2 s at (133*150 - 900) lb / (224000/32.174) slug = 0.834 m/s^2: 1.67 m/s, 3.7 mph
		Assert.Equal("Regulator:  (speed  4 mph)", session.control("Regulator"));
		Assert.Equal("Reverser: 100%", session.control("Reverser"));
		Assert.Equal("Brake:  0%", session.control("Brake"));
		double s = state[0, 22];
		Assert.InRange(s, 1.5, 1.8);
		// Node 1 stands at 94 m plus the distance run along +z, with node 21 kept 16 m away. Node
		// 8 turns 57.3° per metre, about one radian.
		Assert.Equal(94 + s, session.node(1).position.z, 3);
		Assert.Equal(16, dist(session.node(1), session.node(21)), 3);
		Assert.Equal(57.3 * s, session.node(8).localRotation.eulerAngles.x, 2);
		Assert.NotEqual(0, session.node(10).localRotation.eulerAngles.x);

		session.run("slider 2 10", "slider 0 0", "frames 100");
		Assert.Equal("Regulator:  (speed  0 mph)", session.control("Regulator"));
		// the brake stops the train at 0 and does not push it back
		Assert.Equal(0, state[0, 9]);
		float z = session.node(1).position.z;
		session.run("frames 10");
		Assert.Equal(z, session.node(1).position.z, 2);

		session.run("slider 2 0", "slider 1 1", "slider 0 10", "frames 50");
		Assert.Equal("Reverser: -100%", session.control("Reverser"));
		Assert.True(state[0, 9] < 0);
		Assert.True(session.node(1).position.z < z);

		// held by the brake: engine at 205 m on the curve's first chord, tender bogie at 197 m
		session.run("slider 2 10");
		state[0, 9] = 0;
		state[0, 22] = 211;
		session.run("frames 2");
		// Node 1's y rotation is the chord heading less 90. Node 5 is turned −h1 under it, which
		// points it north, along the straight it still sits on.
		Assert.Equal(h1 - 90, session.node(1).localRotation.eulerAngles.y, 2);
		Assert.Equal(-h1, session.node(5).localRotation.eulerAngles.y, 2);
		// the wagon's bogies 4 m either side of the join at 200 m
		state[0, 22] = 222;
		session.run("frames 2");
		// A product below zero means the two rotations have opposite signs, one bogie on each side
		// of the join.
		Assert.True(session.node(25).localRotation.eulerAngles.y * session.node(27).localRotation.eulerAngles.y < 0);

		// 1125 of 2250 on the time slider is 100 s, in the rain
		session.run("click Pause", "slider 3 1125", "click Play", "slider 2 0", "slider 1 21", "frames 2");
		// Full regulator in the rain makes the wheels slip.
		Assert.Equal("Regulator:  wheels slipping", session.control("Regulator"));
		double v = state[0, 9];
		float wheels = session.node(8).localRotation.eulerAngles.x;
		session.run("frames 5");
		Assert.Equal(v, state[0, 9]);
		// While slipping, the speed holds and node 8 turns a further 600 × 0.1 = 60° over the five
		// frames.
		Assert.Equal(wheels + 600 * 0.1, session.node(8).localRotation.eulerAngles.x, 2);
		session.run("slider 1 1", "frames 2");
		// Swinging the reverser to full back does not end the slipping.
		Assert.Equal("Regulator:  wheels slipping", session.control("Regulator"));

		state[0, 9] = 10;
		// Half a metre short of m_S at 10 m/s, the train reaches the route's end and stops. Node
		// 1's x then stays the same, and speed and water usage read zero.
		state[0, 22] = session.scenario.m_manualtrain.m_trainroute.m_S - 0.5;
		session.run("frames 5");
		Vector3 end = session.node(1).position;
		session.run("frames 10");
		Assert.Equal(end.x, session.node(1).position.x);
		// Node 1's x is 894 plus the amount state[0, 22] differs from m_S.
		Assert.Equal(894 + state[0, 22] - session.scenario.m_manualtrain.m_trainroute.m_S, end.x, 3);
		Assert.Equal("Regulator:  (speed  0 mph)", session.control("Regulator"));
		Assert.Equal("Water usage rate:  0 lbs/min", session.control("Water"));

		// the tender's model stands 8 m behind the engine's centre (keyframe T -8 0 0)
		Assert.Equal(8, dist(session.node(1), session.node(5)), 2);

		// the panel's own ShowControls button, the second of that name in the frame
		session.run("click ShowControls #2");
		// "#2" picks the second control of that name; after the click the panel's label sits at
		// Screen.width − 200.
		Assert.Equal(Screen.width - 200, GUI.controls.Find(c => c.text == "Rocket and wagon").rect.x);
	}

	[Fact]
	public void reversingStopsTheTrainWhereItsRearReachesTheEndOfTheTrackBehindTheStart()
	{
		HostSession session = new HostSession();
		session.open("railway");
		double[,] state = session.scenario.m_manualtrain.m_trainstatevmanual;
		session.run("click Play", "slider 2 0", "slider 1 1", "slider 0 10");
		state[0, 22] = -199;
		session.run("frames 100");
		// 30 m of train on the 230 m of track behind the start
		Assert.Equal(-200, state[0, 22], 9);
		Assert.Equal("Regulator:  (speed  0 mph)", session.control("Regulator"));
		Assert.Equal(16, dist(session.node(1), session.node(21)), 3);
		session.run("slider 1 21", "frames 50");
		// Putting the reverser forward drives the train off that limit.
		Assert.True(state[0, 22] > -200);
	}

	[Theory]
	[InlineData(50, 500100, 4000150, 0)]
	[InlineData(197.5, 500100, 4000297.5, 0.25)]
	[InlineData(200, 500100, 4000300, 0.5)]
	[InlineData(205, 500100.436036, 4000304.980951, 1)]
	[InlineData(5000, 500900, 4000600, 90 / 5.002964198)]
	public void positionAlongTheRouteBlendsTheHeadingOverJoins(double s, double x, double y, double turns)
	{
		// p holds x, y, the height passed in, and the heading. The heading blends over the join
		// from 195 m to 205 m, so 197.5 m gets a quarter of h1. At 5000 m, past the end, the route
		// carries on due east.
		double[] p = route().getPosition(s, 10);
		Assert.Equal(x, p[0], 5);
		Assert.Equal(y, p[1], 5);
		Assert.Equal(10, p[2], 9);
		Assert.Equal(turns * h1, p[3], 5);
	}

	[Fact]
	public void vehiclesBehindTheStartFaceForward()
	{
		TrainRouteViewer r = route();
		// Points behind the route's start lie due south on the first straight, heading 0, and
		// bogies there have no relative turn.
		double[] p = r.getPositionDownTrain(10, 2);
		Assert.Equal(500100, p[0], 6);
		Assert.Equal(4000090, p[1], 6);
		Assert.Equal(0, p[3] % 360, 6);
		p = r.getBogiePositionDownTrain(20, -4, 4);
		Assert.Equal(500100, p[0], 6);
		Assert.Equal(4000080, p[1], 6);
		Assert.Equal(0, p[3] % 360, 6);
		Assert.Equal(0, p[4]);
		Assert.Equal(0, p[5]);
	}

	[Fact]
	public void bogiedVehicleAcrossAJoinSitsBetweenItsBogies()
	{
		double[] p = route().getBogiePosition(200, -4, 4);
		double dx = p[0] - 500100;
		double dy = p[1] - 4000296;
		// Bogies at 196 m and 204 m straddle the join. The body sits 4 m from the first, heading
		// toward the second. The bogies' relative rotations have opposite signs and differ by h1.
		Assert.Equal(4, Math.Sqrt(dx * dx + dy * dy), 3);
		Assert.Equal(Math.Atan2(dx, dy) * 180 / Math.PI, p[3], 3);
		Assert.InRange(p[3], 0.1, h1 - 0.1);
		Assert.True(p[4] * p[5] < 0);
		Assert.Equal(h1, Math.Abs(p[4] - p[5]), 3);

		// at the route's end the second bogie runs on past it, heading east
		TrainRouteViewer r = route();
		// At m_S − 1 the bogies are at m_S − 5 and m_S + 3. The second runs past the end on the
		// eastward continuation, putting the body at x 500899.
		p = r.getBogiePosition(r.m_S - 1, -4, 4);
		Assert.Equal(500899, p[0], 6);
		Assert.Equal(4000600, p[1], 6);
		Assert.Equal(90, p[3], 6);
	}

	// one step of 0.1 s from front distance 100 m; force in lb on 224000/32.174 slugs; 133*150 lb
	// of effort at standstill is below 0.78*25000 lb of brake plus 900 lb of resistance
	[Theory]
	[InlineData(10, 10, 7.8, 0, 0, 0, false)]
	[InlineData(10, -10, 7.8, 0, 0, 0, false)]
	[InlineData(10, 10, 0, 10, 0, 133 * 150 - 970, false)]
	[InlineData(10, 10, 0, 10, 10, 0, true)]
	[InlineData(0, 0, 5, 30, 0, -(12500 + 1530), false)]
	[InlineData(0, 0, 10, 30, 10, -(5000 + 1530), false)]
	[InlineData(0, 0, 10, -10, 0, 25000 + 970, false)]
	[InlineData(10, 10, 0, 69.99, 0, 0, false)]
	public void forcesSetTheTrainsSpeed(double regulator, double reverser, double brake, double mph, int nsecs, double force, bool slipping)
	{
		// The rows give the net force in pounds. Resistance is 900 lb at rest, 970 at 10 mph and
		// 1530 at 30 mph, opposing motion. Brake 5 gives half of 25000 lb. A held brake gives no
		// force at standstill, and ten slip seconds with steam set the slipping flag.
		HostSession session = new HostSession();
		session.open("railway");
		ThingTrainViewer train = session.scenario.m_manualtrain;
		train.m_regulator = regulator;
		train.m_reverser = reverser;
		train.m_brake = brake;
		double v = mph * 0.44704;
		train.m_trainstatevmanual[0, 9] = v;
		train.m_trainstatevmanual[0, 22] = 100;
		train.updateManualNodes(session.member<NodeTable>("m_nodetable"), session.member<GameObject[]>("m_p3Dnodes"),
			session.member<Vector3[]>("m_v3dnode_T"), session.member<Vector3[]>("m_v3dnode_S"), 0.1, nsecs, 0);
		// The speed change is the force over the mass in slugs, converted from ft/s² by 0.3048,
		// times 0.1 s.
		Assert.Equal(v + force / (224000 / 32.174) * 0.3048 * 0.1, train.m_trainstatevmanual[0, 9], 9);
		// Position advances by the speed held before the step times 0.1 s.
		Assert.Equal(100 + v * 0.1, train.m_trainstatevmanual[0, 22], 9);
		Assert.Equal(slipping, train.m_manual_wheelslipping);
	}
}
