using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Version, type codes, unit conversions and small helpers shared by the viewer's classes.
/// </summary>
public class Utilities
{
	public static string m_version = "1.0";
	public static string m_versionnumber = "1.0";

	public const int ORIGINAL_ITYPE_SAILSHIP = 0;
	public const int ORIGINAL_ITYPE_SIDEWHEELER = 1;
	public const int ORIGINAL_ITYPE_STERNWHEELER = 2;
	public const int ORIGINAL_ITYPE_LOCOMOTIVE = 3;

	public const double METRES_PER_FOOT = 0.3048;
	public const double METRES_PER_SECOND_PER_MPH = 0.44704;
	public const double METRES_PER_SECOND_PER_KNOT = 1852.0 / 3600.0;
	public const double PIOVER180 = Math.PI / 180.0;

	/// <summary>
	/// Reads an array written as its three sizes followed by all its values, separated by white
	/// space, the last index running fastest.
	/// </summary>
	public static double[,,] loadArray3DFromString(string text)
	{
		string[] items = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		int n0 = int.Parse(items[0]);
		int n1 = int.Parse(items[1]);
		int n2 = int.Parse(items[2]);
		double[,,] values = new double[n0, n1, n2];
		int k = 3;
		for(int i = 0; i < n0; i++)
		{
			for(int j = 0; j < n1; j++)
			{
				for(int m = 0; m < n2; m++)
				{
					values[i, j, m] = double.Parse(items[k++], CultureInfo.InvariantCulture);
				}
			}
		}
		return values;
	}

	/// <summary>
	/// Reads one name and count a line, the count after the last separator (white space when the
	/// separator is empty). Blank lines are skipped; empty text gives an empty list.
	/// </summary>
	public static List<StringIntPair> getValuesFromStringStringIntPairs(string text, string separator)
	{
		List<StringIntPair> pairs = new List<StringIntPair>();
		string[] lines = text.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
		for(int i = 0; i < lines.Length; i++)
		{
			string line = lines[i].Trim();
			int k = separator.Length == 0 ? line.LastIndexOfAny(new char[] { ' ', '\t' }) : line.LastIndexOf(separator);
			if(k < 0)
			{
				continue;
			}
			pairs.Add(new StringIntPair(line.Substring(0, k).Trim(), int.Parse(line.Substring(k + Math.Max(separator.Length, 1)).Trim())));
		}
		return pairs;
	}

	/// <summary>
	/// The turn from heading h1 to heading h2 the short way round, in degrees: above 0 clockwise,
	/// from -180 to 180.
	/// </summary>
	public static double getSignedShortestAngleBetweenHeadings(double h1, double h2)
	{
		double d = (h2 - h1) % 360.0;
		if(d > 180)
		{
			d = d - 360;
		}
		else if(d <= -180)
		{
			d = d + 360;
		}
		return d;
	}

	/// <summary>
	/// The heading in degrees, 0 to 360, of a move of dx east and dy north: 0 is north (+y), 90 is
	/// east (+x).
	/// </summary>
	public static double getHeadingDegDxDy(double dx, double dy)
	{
		double h = Math.Atan2(dx, dy) * 180 / Math.PI;
		if(h < 0)
		{
			h = h + 360;
		}
		return h;
	}

	/// <summary>
	/// True when value lies between a and b inclusive, in either order.
	/// </summary>
	public static bool isbetween(double value, double a, double b)
	{
		return value >= Math.Min(a, b) && value <= Math.Max(a, b);
	}
}
