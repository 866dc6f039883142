using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml.Linq;

/// <summary>
/// Reads a scenario: its XML file (what the printString methods write, with the scenario's
/// attributes, driven nodes and an optional manual train), its keyframes from the file or from the
/// gzipped float file beside it, weather.xml and modelcounts.txt.
/// </summary>
public class ScenarioLoader
{
	public int m_numkeyframes;
	private Scenario m_scenario;
	private string m_directory = string.Empty;
	private string m_name = string.Empty;

	/// <summary>
	/// Null when there is no such file.
	/// </summary>
	public Scenario loadScenarioFromLocal(string directory, string path)
	{
		if(!File.Exists(path))
		{
			return null;
		}
		m_directory = directory;
		m_name = Path.GetFileNameWithoutExtension(path);
		return loadScenarioFromXML(File.ReadAllText(path));
	}

	public Scenario loadScenarioFromXML(string text)
	{
		XElement root = XElement.Parse(text);
		Scenario scenario = new Scenario();
		m_scenario = scenario;
		setFields(scenario, root);
		m_numkeyframes = (int)number(root, "numkeyframes");

		List<NodeRecordNew> records = scenario.m_nodetable.m_noderecords;
		foreach(XElement e in root.Descendants("noderec"))
		{
			NodeRecordNew noderec = new NodeRecordNew((int)number(e, "id"), (string)e.Attribute("nodetype"), (string)e.Attribute("thingname") ?? string.Empty,
				(string)e.Attribute("modelname") ?? string.Empty, (bool?)e.Attribute("manual") ?? false, (int)number(e, "parent"));
			if(e.Attribute("driver") != null)
			{
				noderec.m_isdriven = true;
				noderec.m_drivenfunctiontype = (string)e.Attribute("functiontype");
				noderec.m_drivenparameters = numbers((string)e.Attribute("parameters") ?? string.Empty);
			}
			records.Add(noderec);
		}
		foreach(XElement e in root.Descendants("noderec"))
		{
			if(e.Attribute("driver") != null)
			{
				NodeRecordNew driver = records[(int)number(e, "driver")];
				driver.m_isdriver = true;
				driver.m_drivennodeids.Add((int)number(e, "id"));
			}
		}
		foreach(NodeRecordNew noderec in records)
		{
			noderec.m_drivennodes = noderec.m_drivennodeids.ToArray();
		}
		scenario.m_nodetable.preProcess();

		foreach(XElement e in root.Descendants("thing"))
		{
			scenario.m_thingtable.addThing(createThing(e, scenario));
		}

		foreach(XElement e in root.Descendants("kf"))
		{
			KeyFrame kf = new KeyFrame((int)number(e, "id"));
			if(e.Attribute("visibility") != null)
			{
				kf.m_visibility = (float)number(e, "visibility");
			}
			foreach(XElement n in e.Elements("node"))
			{
				KeyFrameNode kfn = new KeyFrameNode();
				kfn.m_id = (int)number(n, "id");
				kfn.m_type = (string)n.Attribute("type");
				kfn.m_doubles = numbers((string)n.Attribute("doubles"));
				kf.addNode(kfn);
			}
			kf.generateArrays();
			scenario.m_keyframes.Add(kf);
		}

		XElement train = root.Element("train");
		if(train != null)
		{
			scenario.m_manualtrain = createTrain(train, scenario);
		}
		return scenario;
	}

	private Thing createThing(XElement e, Scenario scenario)
	{
		Thing thing;
		string type = (string)e.Attribute("type");
		switch(type)
		{
			case "sidewheeler":
				thing = new ThingSideWheelerPaddleSteamerViewer();
				break;
			case "sternwheeler":
				thing = new ThingSternWheelerPaddleSteamerViewer();
				break;
			case "sailship":
				thing = new ThingSailshipViewer();
				break;
			case "scenarioscene":
				thing = new ThingScenarioSceneViewer();
				break;
			case "locomotive":
				thing = new ThingLocomotiveViewer((int)number(e, "thingID"), (string)e.Attribute("name"), type, (bool?)e.Attribute("ismanualcontrol") ?? false,
					(int)number(e, "nnode_T_UTM_RY_HEADING"), (int)number(e, "nnode_RZ"), (int)number(e, "nnode_RX_S"), scenario);
				break;
			case "wagon":
				thing = new ThingWagonViewer((int)number(e, "thingID"), (string)e.Attribute("name"), type, (bool?)e.Attribute("ismanualcontrol") ?? false,
					(int)number(e, "nnode_T_UTM_RY_HEADING"), (int)number(e, "nnode_RZ"), (int)number(e, "nnode_RX_S"), scenario);
				break;
			default:
				thing = new Thing();
				break;
		}
		setFields(thing, e);
		ThingNavalViewer naval = thing as ThingNavalViewer;
		if(naval != null && e.Element("shipattributes") != null)
		{
			setFields(naval.m_shipattributes, e.Element("shipattributes"));
		}
		foreach(XElement v in e.Elements("viewpointdynamic"))
		{
			ViewpointDynamic vpd = new ViewpointDynamic((string)v.Attribute("name"), number(v, "xoffset"), number(v, "centreoffset"), number(v, "baseheight"),
				number(v, "initialheading"), number(v, "initialfov"));
			setFields(vpd, v);
			thing.m_viewpointdynamics.Add(vpd);
		}
		foreach(XElement v in e.Elements("viewpointstatic"))
		{
			double[] location = numbers((string)v.Attribute("location"));
			thing.m_viewpointstatics.Add(new ViewpointStatic((string)v.Attribute("name"), location[0], location[1], location[2], location[3]));
		}
		return thing;
	}

	/// <summary>
	/// The manual train: its constructor's figures, one component a vehicle, each pointing at its
	/// thing, and its route from the points x y z ... .
	/// </summary>
	private ThingTrainViewer createTrain(XElement e, Scenario scenario)
	{
		List<XElement> components = new List<XElement>(e.Elements("component"));
		ThingTrainViewer train = new ThingTrainViewer((string)e.Attribute("name"), number(e, "weightlb"), number(e, "weighttons"), number(e, "manual_Pboiler"),
			number(e, "manual_TE0"), number(e, "manual_maxTEbeforeslipping"), number(e, "manual_WaterConsumed0"), number(e, "length"), components.Count);
		train.m_itype = 6;
		train.m_scenario = scenario;
		for(int i = 0; i < components.Count; i++)
		{
			ThingComponentViewer component = new ThingComponentViewer();
			setFields(component, components[i]);
			component.m_thing = scenario.m_thingtable.getThingWithID((int)number(components[i], "thingID"));
			train.m_thingcomponents[i] = component;
		}
		train.m_trainroute = createTrainRoute(numbers((string)e.Attribute("route")), train.m_L);
		return train;
	}

	/// <summary>
	/// One arc a pair of points; the train-space arcs run back from the route's start, headings
	/// pointing backwards, for the train's length and the first arc's again.
	/// </summary>
	private TrainRouteViewer createTrainRoute(double[] p, double trainlength)
	{
		TrainRouteViewer route = new TrainRouteViewer();
		for(int i = 3; i + 2 < p.Length; i += 3)
		{
			route.m_arcs.Add(createArc(p[i - 3], p[i - 2], p[i - 1], p[i], p[i + 1], p[i + 2]));
		}
		route.m_S = joinArcs(route.m_arcs);
		TrainRouteArcViewer first = route.m_arcs[0];
		double back = trainlength + first.m_s;
		double dxy = Math.Sqrt(first.m_dx * first.m_dx + first.m_dy * first.m_dy);
		route.m_arcsfortrain.Add(createArc(first.m_xstart, first.m_ystart, first.m_zstart,
			first.m_xstart - back * first.m_dx / dxy, first.m_ystart - back * first.m_dy / dxy, first.m_zstart));
		route.m_Strainspace = joinArcs(route.m_arcsfortrain);
		return route;
	}

	private static TrainRouteArcViewer createArc(double x0, double y0, double z0, double x1, double y1, double z1)
	{
		TrainRouteArcViewer arc = new TrainRouteArcViewer();
		arc.m_xstart = x0;
		arc.m_ystart = y0;
		arc.m_zstart = z0;
		arc.m_xend = x1;
		arc.m_yend = y1;
		arc.m_zend = z1;
		arc.m_dx = x1 - x0;
		arc.m_dy = y1 - y0;
		arc.m_dz = z1 - z0;
		double dxy = Math.Sqrt(arc.m_dx * arc.m_dx + arc.m_dy * arc.m_dy);
		arc.m_s = Math.Sqrt(dxy * dxy + arc.m_dz * arc.m_dz);
		arc.m_heading = Utilities.getHeadingDegDxDy(arc.m_dx, arc.m_dy);
		arc.m_pitch = Math.Atan2(arc.m_dz, dxy) / Utilities.PIOVER180;
		return arc;
	}

	/// <summary>
	/// Sums the lengths and gives each arc the turns to its neighbours; the curvature near each end
	/// (its first and last half) is the sign of the turn there. Returns the total length.
	/// </summary>
	private static double joinArcs(List<TrainRouteArcViewer> arcs)
	{
		double s = 0;
		for(int i = 0; i < arcs.Count; i++)
		{
			TrainRouteArcViewer arc = arcs[i];
			TrainRouteArcViewer prev = arcs[Math.Max(i - 1, 0)];
			TrainRouteArcViewer next = arcs[Math.Min(i + 1, arcs.Count - 1)];
			s += arc.m_s;
			arc.m_accum_s = s;
			double dprev = Utilities.getSignedShortestAngleBetweenHeadings(prev.m_heading, arc.m_heading);
			double dnext = Utilities.getSignedShortestAngleBetweenHeadings(arc.m_heading, next.m_heading);
			arc.m_headingprev = prev.m_heading;
			arc.m_headingnext = next.m_heading;
			arc.m_dheadingprev = Math.Abs(dprev);
			arc.m_dheadingnext = Math.Abs(dnext);
			arc.m_turnsignprev = dprev < 0 ? -1 : 1;
			arc.m_turnsignnext = dnext < 0 ? -1 : 1;
			arc.m_curvaturestart = Math.Sign(dprev);
			arc.m_curvatureend = Math.Sign(dnext);
			arc.m_curvaturestartrange = arc.m_s / 2;
			arc.m_curvatureendrange = arc.m_s / 2;
		}
		return s;
	}

	/// <summary>
	/// The keyframes from NAME_floats_array.txt.gz beside the scenario file.
	/// </summary>
	public double[,,] loadKeyFrameDoubles()
	{
		using(GZipStream zip = new GZipStream(File.OpenRead(m_directory + m_name + "_floats_array.txt.gz"), CompressionMode.Decompress))
		using(StreamReader reader = new StreamReader(zip))
		{
			return Utilities.loadArray3DFromString(reader.ReadToEnd());
		}
	}

	/// <summary>
	/// Keyframe nkf of the float array: one node a row, in node table order.
	/// </summary>
	public KeyFrame createKeyFrame(double[,,] doubles, int nkf)
	{
		KeyFrame kf = new KeyFrame(nkf);
		for(int nnode = 0; nnode < doubles.GetLength(1); nnode++)
		{
			KeyFrameNode kfn = new KeyFrameNode();
			kfn.m_id = nnode;
			kfn.m_type = m_scenario.m_nodetable.getNodeRecord(nnode).m_nodetype;
			kfn.m_doubles = new double[KeyFrame.NUMDOUBLES];
			for(int i = 0; i < KeyFrame.NUMDOUBLES; i++)
			{
				kfn.m_doubles[i] = doubles[nkf, nnode, i];
			}
			kf.addNode(kfn);
		}
		kf.generateArrays();
		return kf;
	}

	/// <summary>
	/// weather.xml beside the scenario file; null when there is none.
	/// </summary>
	public double[,] loadStateWeatherDoublesFromLocal()
	{
		string path = m_directory + "weather.xml";
		return File.Exists(path) ? loadWeatherFromXML(File.ReadAllText(path)) : null;
	}

	/// <summary>
	/// One row of four values (wind speed in knots, wind direction, visibility, rain) a weather
	/// keyframe; null when the text holds none.
	/// </summary>
	public double[,] loadWeatherFromXML(string text)
	{
		if(text.Trim().Length == 0)
		{
			return null;
		}
		Weather weather = new Weather();
		foreach(XElement e in XElement.Parse(text).Descendants("weatherkeyframe"))
		{
			WeatherKeyframe wkf = new WeatherKeyframe();
			wkf.m_dvalues = numbers((string)e.Attribute("values"));
			weather.m_keyframes.Add(wkf);
		}
		if(weather.numKeyFrames() == 0)
		{
			return null;
		}
		double[,] values = new double[weather.numKeyFrames(), 4];
		for(int i = 0; i < weather.numKeyFrames(); i++)
		{
			for(int j = 0; j < 4; j++)
			{
				values[i, j] = weather.m_keyframes[i].m_dvalues[j];
			}
		}
		return values;
	}

	/// <summary>
	/// modelcounts.txt beside the scenario file; null when there is none.
	/// </summary>
	public List<StringIntPair> loadMultipleModelsFileFromLocal()
	{
		string path = m_directory + "modelcounts.txt";
		return File.Exists(path) ? Utilities.getValuesFromStringStringIntPairs(File.ReadAllText(path), string.Empty) : null;
	}

	/// <summary>
	/// Sets each public field m_NAME of o from the element's attribute NAME, as Thing.printFields
	/// writes them.
	/// </summary>
	private static void setFields(object o, XElement e)
	{
		foreach(XAttribute a in e.Attributes())
		{
			FieldInfo field = o.GetType().GetField("m_" + a.Name.LocalName);
			if(field == null)
			{
				continue;
			}
			Type type = field.FieldType;
			if(type == typeof(string))
			{
				field.SetValue(o, a.Value);
			}
			else if(type == typeof(int))
			{
				field.SetValue(o, int.Parse(a.Value));
			}
			else if(type == typeof(double))
			{
				field.SetValue(o, number(a.Value));
			}
			else if(type == typeof(bool))
			{
				field.SetValue(o, bool.Parse(a.Value));
			}
			else if(type == typeof(double[]))
			{
				field.SetValue(o, numbers(a.Value));
			}
			else if(type == typeof(DoubleTriplet[]))
			{
				double[] d = numbers(a.Value);
				DoubleTriplet[] triplets = new DoubleTriplet[d.Length / 3];
				for(int i = 0; i < triplets.Length; i++)
				{
					triplets[i] = new DoubleTriplet(d[3 * i], d[3 * i + 1], d[3 * i + 2]);
				}
				field.SetValue(o, triplets);
			}
		}
	}

	private static double number(string text)
	{
		return double.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The attribute's number, 0 when it is absent.
	/// </summary>
	private static double number(XElement e, string name)
	{
		XAttribute a = e.Attribute(name);
		return a == null ? 0 : number(a.Value);
	}

	private static double[] numbers(string text)
	{
		return Array.ConvertAll(text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries), number);
	}
}
