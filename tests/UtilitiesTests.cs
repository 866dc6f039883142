/*
 * Checks Utilities' heading arithmetic, its inclusive range test, and its parsing of a sized 3D
 * array and of name-count pairs. It also checks Utilities3DLoco's crank and rod angles for several
 * phases and inputs.
 */
using System;
using System.Collections.Generic;
using Xunit;

public class UtilitiesTests
{
	[Theory]
	[InlineData(0, 1, 0)]
	[InlineData(1, 0, 90)]
	[InlineData(0, -1, 180)]
	[InlineData(-1, 0, 270)]
	public void headingFromDxDyRunsClockwiseFromNorth(double dx, double dy, double heading)
	{
		// Headings run clockwise from north (+y), so +x is 90.
		Assert.Equal(heading, Utilities.getHeadingDegDxDy(dx, dy), 9);
	}

	[Theory]
	[InlineData(350, 10, 20)]
	[InlineData(10, 350, -20)]
	[InlineData(90, 45, -45)]
	[InlineData(0, 270, -90)]
	[InlineData(370, 20, 10)]
	public void shortestTurnIsSignedClockwiseAcrossNorth(double h1, double h2, double turn)
	{
		// The turn takes the shorter way and is positive clockwise: 350 to 10 is +20, not −340,
		// and 370 counts as 10.
		Assert.Equal(turn, Utilities.getSignedShortestAngleBetweenHeadings(h1, h2), 9);
	}

	[Theory]
	[InlineData(5, 0, 10, true)]
	[InlineData(5, 10, 0, true)]
	[InlineData(0, 0, 10, true)]
	[InlineData(10, 10, 0, true)]
	[InlineData(10.5, 0, 10, false)]
	[InlineData(-1, 10, 0, false)]
	public void isbetweenTakesEitherOrderAndTheEnds(double value, double a, double b, bool between)
	{
		// Either bound may be the larger one, and both bounds count as inside.
		Assert.Equal(between, Utilities.isbetween(value, a, b));
	}

	[Fact]
	public void array3DHasItsSizesAndTheLastIndexRunsFastest()
	{
		string text = "2 3 4\n";
		for(int k = 0; k < 24; k++)
		{
			// Values may be separated by tabs, spaces or newlines, after a first line giving the
			// three sizes.
			text += k + ".5" + (k % 5 == 0 ? "\n" : "\t ");
		}
		double[,,] a = Utilities.loadArray3DFromString(text);
		Assert.Equal(new int[] { 2, 3, 4 }, new int[] { a.GetLength(0), a.GetLength(1), a.GetLength(2) });
		Assert.Equal(0.5, a[0, 0, 0]);
		Assert.Equal(1.5, a[0, 0, 1]);
		Assert.Equal(4.5, a[0, 1, 0]);
		// 23.5 is item 23 = 1·12 + 2·4 + 3, with the last index running fastest.
		Assert.Equal(23.5, a[1, 2, 3]);
	}

	[Fact]
	public void modelCountsReadNamesWithSlashesAndSkipBlankLines()
	{
		// Names keep slashes and inner spaces, and the count is the last field after a space or
		// tab. CRLF and blank or space-only lines are skipped, and empty text gives an empty list.
		List<StringIntPair> pairs = Utilities.getValuesFromStringStringIntPairs("Comet/hull 2\r\n\n  \nBelle/deck house\t3\n", "");
		Assert.Equal(new string[] { "Comet/hull", "Belle/deck house" }, pairs.ConvertAll(p => p.s0));
		Assert.Equal(new int[] { 2, 3 }, pairs.ConvertAll(p => p.i1));
		Assert.Empty(Utilities.getValuesFromStringStringIntPairs("", ""));
	}

	// c 6, r 1.5: the rod lies along the stroke at dead centre, at asin(r/c) with the crank at 90
	// degrees; [2] is the rod's world angle -alpha less the wheel's turn, as "reciprocal" has it.
	[Theory]
	[InlineData(0, 0, 0)]
	[InlineData(90, 0, 1)]
	[InlineData(90, -90, 0)]
	[InlineData(0, 90, 1)]
	[InlineData(0, 210, -0.5)]
	public void crankRodAngleFollowsPhaseAndInput(int pcdangle, double inputdeg, double sinbeta)
	{
		// Phase 0 with input 210 gives sin β = −0.5, so alpha is asin(1.5 · −0.5 / 6) =
		// asin(−0.125). abr[1] is phase plus input in radians.
		double[] abr = Utilities3DLoco.getCrankAlphaBetaRot(6, 1.5, pcdangle, 0, inputdeg * Math.PI / 180);
		double alpha = Math.Asin(1.5 * sinbeta / 6);
		Assert.Equal(alpha, abr[0], 9);
		Assert.Equal((pcdangle + inputdeg) * Math.PI / 180, abr[1], 9);
		Assert.Equal(-alpha * 180 / Math.PI - inputdeg, abr[2], 9);
	}
}
