using System;

/// <summary>
/// Crank and connecting rod geometry for a locomotive's motion.
/// </summary>
public class Utilities3DLoco
{
	/// <summary>
	/// For a rod of length c on a crank of radius r set at pcdangle plus pcdangleoffset degrees
	/// round the wheel, turned by inputangle radians: [0] the rod's angle to the line of stroke in
	/// radians, [1] the crank's angle in radians, [2] the rod's rotation in degrees in the frame of
	/// the turning wheel that carries it.
	/// </summary>
	public static double[] getCrankAlphaBetaRot(double c, double r, int pcdangle, double pcdangleoffset, double inputangle)
	{
		double beta = inputangle + (pcdangle + pcdangleoffset) * Utilities.PIOVER180;
		double alpha = Math.Asin(r * Math.Sin(beta) / c);
		double rot = -(alpha + inputangle) / Utilities.PIOVER180;
		return new double[] { alpha, beta, rot };
	}
}
