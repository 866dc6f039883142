/*
 * Checks ScenarioLoader against inline XML and against the example scenarios under examples/. It
 * covers node records and their driver links, the class and attributes each thing gets, weather
 * rows, keyframes from the floats file, inactive smoke nodes, and whether tables printed with
 * printString load back unchanged. Scenarios are read through loadScenarioFromLocal with their
 * folder and file path. load also builds keyframes from the float array when the file brings none.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

public class LoaderTests
{
	static string dir(string name)
	{
		return HostSession.repoRoot() + "/examples/" + name + "/";
	}

	static Scenario load(string name, ScenarioLoader loader)
	{
		Scenario scenario = loader.loadScenarioFromLocal(dir(name), dir(name) + name + ".scenario");
		// Keyframes given in the scenario file are kept. Otherwise one KeyFrame is built per index
		// below the loader's m_numkeyframes, from the array loadKeyFrameDoubles returns.
		if(scenario.m_keyframes.Count == 0)
		{
			double[,,] doubles = loader.loadKeyFrameDoubles();
			for(int nkf = 0; nkf < loader.m_numkeyframes; nkf++)
			{
				scenario.m_keyframes.Add(loader.createKeyFrame(doubles, nkf));
			}
		}
		return scenario;
	}

	[Fact]
	public void missingScenarioFileGivesNull()
	{
		// A scenario path that names no file gives null, not an exception.
		Assert.Null(new ScenarioLoader().loadScenarioFromLocal(dir("river"), dir("river") + "none.scenario"));
	}

	[Fact]
	public void nodeRecordsGetDriversManualAndStepPhase()
	{
		NodeTable table = new ScenarioLoader().loadScenarioFromXML("<scenario><nodetable>"
			+ "<noderec id=\"0\" nodetype=\"ROOT\" thingname=\"s\" modelname=\"\" parent=\"-1\"/>"
			+ "<noderec id=\"1\" nodetype=\"T_UTM_RY_HEADING\" thingname=\"a\" parent=\"0\" manual=\"true\"/>"
			+ "<noderec id=\"2\" nodetype=\"RX\" thingname=\"a\" parent=\"1\"/>"
			+ "<noderec id=\"3\" nodetype=\"RX\" thingname=\"a\" parent=\"2\" driver=\"2\" functiontype=\"reciprocal\" parameters=\"1 4 0\"/>"
			+ "<noderec id=\"4\" nodetype=\"RZ\" thingname=\"a\" parent=\"2\" driver=\"2\" functiontype=\"linear\" parameters=\"0.5\"/>"
			+ "</nodetable></scenario>").m_nodetable;
		// Nodes 3 and 4 both name node 2 as driver, so node 2 lists them in file order. Each
		// driven node keeps its function type and its space-separated parameters as doubles, and
		// has no driven nodes of its own.
		NodeRecordNew driver = table.getNodeRecord(2);
		NodeRecordNew driven = table.getNodeRecord(3);
		Assert.True(driver.m_isdriver);
		Assert.Equal(new int[] { 3, 4 }, driver.m_drivennodes);
		Assert.True(driven.m_isdriven);
		Assert.Equal("reciprocal", driven.m_drivenfunctiontype);
		Assert.Equal(new double[] { 1, 4, 0 }, driven.m_drivenparameters);
		Assert.Empty(driven.m_drivennodes);
		Assert.Empty(table.getNodeRecord(0).m_drivennodes);
		Assert.True(table.getNodeRecord(1).m_ismanualnode);
		Assert.False(driver.m_ismanualnode);
		// The manual node 1 is the only record with step phase 0. The root and the driver and
		// driven nodes all get 1.
		Assert.Equal(new int[] { 1, 0, 1, 1, 1 }, table.m_noderecords.ConvertAll(r => r.m_stepphase));
	}

	[Theory]
	[InlineData("river", "ThingScenarioSceneViewer ThingSideWheelerPaddleSteamerViewer ThingSternWheelerPaddleSteamerViewer", "Quay;|;Comet,Comet bridge|;Belle")]
	[InlineData("harbour", "ThingScenarioSceneViewer ThingSailshipViewer ThingSideWheelerPaddleSteamerViewer", "Harbour wall;|;Endeavour|;Pioneer")]
	[InlineData("railway", "ThingScenarioSceneViewer ThingLocomotiveViewer ThingWagonViewer", "Station;|;Rocket|;Wagon")]
	public void thingsAreTheClassOfTheirTypeWithTheirViewpoints(string name, string classes, string viewpoints)
	{
		// Each thing's class follows its type. In the viewpoints string, each thing gives its
		// static viewpoint names, a semicolon, then its dynamic ones, and things are separated by
		// "|". So river's scene has the static viewpoint Quay and no dynamic ones, and Comet has
		// two dynamic ones.
		List<Thing> things = new ScenarioLoader().loadScenarioFromLocal(dir(name), dir(name) + name + ".scenario").m_thingtable.m_things;
		Assert.Equal(classes, string.Join(" ", things.ConvertAll(t => t.GetType().Name)));
		Assert.Equal(viewpoints, string.Join("|", things.ConvertAll(t => string.Join(",", t.m_viewpointstatics.ConvertAll(v => v.m_name))
			+ ";" + string.Join(",", t.m_viewpointdynamics.ConvertAll(v => v.m_name)))));
	}

	[Fact]
	public void thingsKeepTheirAttributes()
	{
		Scenario harbour = new ScenarioLoader().loadScenarioFromLocal(dir("harbour"), dir("harbour") + "harbour.scenario");
		// getManuallyControlledThing returns the harbour's steamer. The cast shows it is a
		// ThingNavalViewer carrying ship attributes, smoke positions and dynamic viewpoints with
		// their node and offset.
		ThingNavalViewer pioneer = (ThingNavalViewer)harbour.m_thingtable.getManuallyControlledThing();
		Assert.Equal("Pioneer", pioneer.m_name);
		Assert.Equal(33, pioneer.m_nnode_T_UTM_RY_HEADING);
		Assert.Equal(7, pioneer.m_beam);
		Assert.Equal(9, pioneer.m_funnelsmokeposcoords[0].d1);
		Assert.Equal(3, pioneer.m_shipattributes.m_wheelradius);
		Assert.Equal(34, pioneer.m_viewpointdynamics[0].m_nnode_RZ);
		Assert.Equal(-35, pioneer.m_viewpointdynamics[0].m_offset);
		ViewpointStatic wall = harbour.m_thingtable.m_things[0].m_viewpointstatics[0];
		Assert.Equal(new double[] { 500200, 4000150, 15 }, new double[] { wall.m_UTM_x, wall.m_UTM_y, wall.m_height });
		Scenario railway = new ScenarioLoader().loadScenarioFromLocal(dir("railway"), dir("railway") + "railway.scenario");
		ThingLocomotiveViewer rocket = (ThingLocomotiveViewer)railway.m_thingtable.m_things[1];
		Assert.Equal(Thing.ORIGINAL_ITYPE_LOCOMOTIVE, rocket.m_itype);
		Assert.Equal("white", rocket.m_smokecolour);
		Assert.Equal(2, rocket.m_nnode_RZ);
		Assert.Equal(0.2, rocket.m_leadingwheelsbogiespositionmax);
		Assert.Equal(0.1, railway.m_keyframespersecond);
		// Scenario-level values, such as keyframes per second and the stop time text, are read
		// along with the tables.
		Assert.Equal("1838-09-17 09:03:20", railway.m_simulationstopTime);
	}

	[Fact]
	public void weatherIsNullWithoutEntriesAndARowAnEntry()
	{
		ScenarioLoader loader = new ScenarioLoader();
		// An empty string and a weather element with no entries both give null, not an empty
		// array.
		Assert.Null(loader.loadWeatherFromXML(""));
		Assert.Null(loader.loadWeatherFromXML("<weather/>"));
		// Each weatherkeyframe becomes one row of its space-separated values, so two entries of
		// four numbers give a 2 by 4 array.
		double[,] rows = loader.loadWeatherFromXML("<weather><weatherkeyframe values=\"10 45 20000 0\"/><weatherkeyframe values=\"12 90 4000 1\"/></weather>");
		Assert.Equal(new double[,] { { 10, 45, 20000, 0 }, { 12, 90, 4000, 1 } }, rows);
	}

	[Fact]
	public void floatFileGivesTheKeyframesOfItsText()
	{
		List<KeyFrame> keyframes = load("harbour", new ScenarioLoader()).m_keyframes;
		string[] items = File.ReadAllText(dir("harbour") + "harbour_floats_array.txt").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// The file opens with three sizes, here 61 keyframes, 48 nodes and 5 values per node,
		// before the values themselves.
		Assert.Equal(new string[] { "61", "48", "5" }, items[0..3]);
		Assert.Equal(61, keyframes.Count);
		for(int k = 0; k < items.Length - 3; k++)
		{
			// Item k after the sizes lands in keyframe k / 240 (48 × 5 values each), node k / 5 %
			// 48, column k % 5. For example, k = 247 is keyframe 1, node 1, column 2.
			Assert.Equal(double.Parse(items[k + 3]), keyframes[k / 240].m_nodes[k / 5 % 48, k % 5]);
		}
	}

	[Fact]
	public void onlyTheThingsOwnSmokeNodesGoInactive()
	{
		Scenario river = load("river", new ScenarioLoader());
		// Only records 5 and 6 go inactive when the river's second thing marks its nodes. Every
		// other record stays active.
		river.m_thingtable.m_things[1].identifyInactiveNodes(river);
		Assert.Equal(new int[] { 5, 6 }, river.m_nodetable.m_noderecords.FindAll(r => !r.m_isactive).ConvertAll(r => r.m_id));
	}

	[Theory]
	[InlineData("river")]
	[InlineData("harbour")]
	[InlineData("railway")]
	public void printedTablesLoadBack(string name)
	{
		Scenario a = load(name, new ScenarioLoader());
		// The printed thing table, node table and every keyframe are wrapped in one scenario
		// element and parsed again from XML.
		string text = "<scenario numkeyframes=\"21\">" + a.m_thingtable.printString() + a.m_nodetable.printString();
		a.m_keyframes.ForEach(kf => text += kf.printString());
		Scenario b = new ScenarioLoader().loadScenarioFromXML(text + "</scenario>");
		// Things match on class name plus printed form, so a thing reloaded as another class fails
		// even with equal attributes.
		Assert.Equal(a.m_thingtable.m_things.ConvertAll(t => t.GetType().Name + t.printString()), b.m_thingtable.m_things.ConvertAll(t => t.GetType().Name + t.printString()));
		Assert.Equal(a.m_nodetable.printString(), b.m_nodetable.printString());
		Assert.Equal(a.m_keyframes.ConvertAll(kf => kf.m_nodes), b.m_keyframes.ConvertAll(kf => kf.m_nodes));
	}
}
