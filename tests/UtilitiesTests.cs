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
		Assert.Equal(heading, Utilities.getHeadingDegDxDy(dx, dy), 9);
	}
}
