/*
 * Estimates a noise floor as the minimum plus 1/1024 of the peak-to-peak range, skipping infinite
 * samples.
 */
using System;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP
{
	public static class NoiseFloor
	{
		public static double CalculateNoiseFloor(SignalF signal)
		{
			float min = float.MaxValue;
			float max = float.MinValue;
		    foreach (var value in signal.Data)
		    {
		        if (float.IsInfinity(value)) continue;
				min = Math.Min(value, min);
				max = Math.Max(max, value);
			}

			// For example, min 0.1 and max 10.34 give 0.1 + 10.24 / 1024 = 0.11.
			var pktopOffsetVoltage = (float)(max - min) / 1024 + min;
			return pktopOffsetVoltage;
		}
	}
}
