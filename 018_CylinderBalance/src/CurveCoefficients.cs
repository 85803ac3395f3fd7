/// <summary>
/// Exposes one shared array of eight fixed double coefficients, in the listed order.
/// </summary>
internal static class CurveCoefficients
{
	public static readonly double[] Coefficients = new double[]
	{
		-132.965373603933,
		571.199762966018,
		-991.5275162013,
		886.069980225993,
		-426.81966084772,
		102.676039256633,
		-7.72530965137351,
		0.101043607274179
	};
}
