/*
 * Plays the harbour scenario and drives its manually controlled paddle steamer. The first test
 * works through the throttle and rudder sliders over many frames; the second calls
 * updateManualNodes directly to check single steps of the ship's model.
 */
using UnityEngine;
using Xunit;

public class ManualShipTests
{
	private static HostSession playHarbour()
	{
		HostSession session = new HostSession();
		session.open("harbour");
		session.run("click Play");
		return session;
	}

	[Fact]
	public void throttleAndRudderDriveThePaddleSteamer()
	{
		HostSession session = playHarbour();
		Assert.Equal("Pioneer", session.control("Pioneer"));
		Assert.Equal("Throttle:  (speed  0 knots)", session.control("Throttle"));
		Assert.Equal("Rudder:  (heading 000)", session.control("Rudder"));
		Vector3 start = session.node(33).position;

		// Slider 0 is the throttle and slider 1 the rudder. With heading 000, the ship gathers
		// speed along +z while x stays put.
		session.run("slider 0 21", "frames 500");
		Assert.Equal("Throttle:  (speed  6 knots)", session.control("Throttle"));
		Assert.True(session.node(33).position.z > start.z + 15);
		Assert.Equal(start.x, session.node(33).position.x, 3);
		ParticleEmitter bow = session.node(46).GetChild(0).gameObject.GetComponent<ParticleEmitter>();
		Assert.True(bow.emit);

		session.run("slider 1 21", "frames 250");
		string rudder = session.control("Rudder");
		int heading = int.Parse(rudder.Substring("Rudder:  (heading ".Length, 3));
		Assert.InRange(heading, 10, 90);
		// Node 33's y rotation is the heading less 90 degrees.
		Assert.Equal(heading - 90, session.node(33).localRotation.eulerAngles.y, 0);
		Assert.True(session.node(33).position.x > start.x);

		session.run("slider 0 11", "frames 2000");
		Assert.Equal("Throttle:  (speed  0 knots)", session.control("Throttle"));
	}

	/// <summary>
	/// The model's rules, a step at a time: the speed tends to the throttle's, the rudder turns
	/// only a moving ship, astern reverses it.
	/// </summary>
	[Fact]
	public void speedTendsToTheThrottleAndTheRudderTurnsOnlyWhileMoving()
	{
		HostSession session = playHarbour();
		Thing ship = session.member<Thing>("m_manuallycontrolledthing");
		ship.m_rudder = 10;
		// With null node arrays and a 1 s step, only the state vector moves. A stopped ship with
		// rudder 10 keeps elements 3 and 9 at zero, so it does not turn.
		ship.updateManualNodes(session.scenario.m_nodetable, null, null, null, 1.0, 0, 0);
		Assert.Equal(0, ship.m_statevmanual[3]);
		Assert.Equal(0, ship.m_statevmanual[9]);

		ship.m_throttle = -10;
		ship.m_rudder = 0;
		double y = ship.m_statevmanual[1];
		ship.updateManualNodes(session.scenario.m_nodetable, null, null, null, 1.0, 0, 0);
		// One 1 s step moves the speed a tenth of the way from 0 to −10 knots, in metres per
		// second.
		Assert.Equal(-10 * Utilities.METRES_PER_SECOND_PER_KNOT / 10, ship.m_statevmanual[9], 9);
		ship.updateManualNodes(session.scenario.m_nodetable, null, null, null, 1.0, 0, 0);
		// The negative speed carries element 1 down on the next step, while the centred rudder
		// leaves element 3 at zero.
		Assert.True(ship.m_statevmanual[1] < y);
		Assert.Equal(0, ship.m_statevmanual[3]);
	}
}
