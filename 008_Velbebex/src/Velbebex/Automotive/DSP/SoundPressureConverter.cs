using System;

namespace Velbebex.Automotive.DSP
{
	public class SoundPressureConverter
	{
		public const double Ta144VoltsToPa = 0.045;

		/// <summary>
		/// Gets an acoustic pressure value (called by Kistler as sound pressure level) in Pascal.
		/// </summary>
		/// <param name="volts">The volts.</param>
		public static double TransformToPascal(double volts)
		{
			// At 0.045 V per Pa, 0.09 V is 2 Pa.
			return volts / Ta144VoltsToPa;
		}

		/// <summary>
		/// Gets an acoustic pressure value (called by Kistler as sound pressure level) in decibels.
		/// </summary>
		/// <param name="volts"></param>
		/// <returns></returns>
		public static double TransformToDecibels(double volts)
		{
			// Zero volts gives negative infinity and negative volts give NaN.
			return (20 * Math.Log10(volts / 0.0000008999999749903509));
		}
	}
}
