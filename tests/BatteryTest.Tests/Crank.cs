using System;
using BatteryTest.Analyser;
using BatteryTest.Batteries;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace BatteryTest.Tests
{
	/// <summary>
	/// A generated start, sampled at 1 kS/s: 12.6 V at rest, a crank at 2 s (current peak 450 A falling to
	/// 150 A with compression ripple, voltage sagging through 8 mΩ of battery resistance), the engine
	/// running from 3 s with the alternator charging at 14.2 V.
	/// </summary>
	internal static class Crank
	{
		public const double SampleInterval = 0.001;
		public const double RestingVoltage = 12.6;
		public const double BatteryResistance = 0.008;
		public const double PeakCurrent = 450;
		public const double ChargingVoltage = 14.2;

		public static BatteryTestArgs Args(bool withCrank = true, int seconds = 12)
		{
			int n = (int)(seconds / SampleInterval);
			var volts = new float[n];
			var amps = new float[n];
			for (int i = 0; i < n; i++)
			{
				double t = i * SampleInterval;
				double current = 0;
				double voltage = RestingVoltage;
				if (withCrank && t >= 2 && t < 3)
				{
					double s = t - 2;
					current = 150 + (PeakCurrent - 150) * Math.Exp(-s / 0.05) + 30 * Math.Sin(2 * Math.PI * 8 * s);
					voltage = RestingVoltage - BatteryResistance * current;
				}
				else if (withCrank && t >= 3)
				{
					double s = t - 3;
					current = -20 * (1 - Math.Exp(-s / 0.2));
					voltage = ChargingVoltage - (ChargingVoltage - RestingVoltage) * Math.Exp(-s / 0.3)
						+ 0.05 * Math.Sin(2 * Math.PI * 100 * s);
				}
				volts[i] = (float)voltage;
				amps[i] = (float)current;
			}

			BatteryTestArgs args = BatteryTestArgs.Default;
			args.BatteryType = BatteryPresets.LeadAcid;
			args.CurrentTemperature = 20;
			args.ReferenceCCA = 500;
			args.BatteryVoltage = new SignalF(volts) { ScaleX = SampleInterval, UnitX = StaticUnits.Time };
			args.BatteryCurrent = new SignalF(amps) { ScaleX = SampleInterval, UnitX = StaticUnits.Time, UnitY = StaticUnits.Current };
			return args;
		}
	}
}
