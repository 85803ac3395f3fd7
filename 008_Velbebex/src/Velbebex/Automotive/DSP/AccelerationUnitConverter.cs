using System;
using NorleFen.Performance;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{


	/// <summary>
	/// Represents different types of acceleration units and provides methods for converting between them.
	/// </summary>
	public static class AccelerationUnitConverter
	{
		/// <summary>
		/// Represents the standard gravity acceleration on Earth.
		/// </summary>
		public const double GForceGToSiAccelerationMs2Multiplier = 9.80665;

		/// <summary>
		/// Determines whether the specified UnitBase is a UnitOfMeasureFamily.Acceleration.
		/// </summary>
		/// <param name="unit">The UnitBase to check.</param>
		/// <returns>True if the given UnitBase is a UnitOfMeasureFamily.Acceleration, false otherwise.</returns>
		public static bool IsAcceleration(this UnitBase unit)
		{
			// Acceleration means one of the three unit bases this converter handles; every other
			// unit returns false.
			if (unit is GForceBase)
				return true;
			if (unit is GForceDecibelBase)
				return true;
			return unit is SiAccelerationBase;
		}

		/// <summary>
		/// Converts the acceleration value from the specified unit to G-force.
		/// </summary>
		/// <param name="unitToConvertFrom">The unit to convert from.</param>
		/// <param name="valueInConvertFromUnit">The value in the specified unit.</param>
		/// <returns>The converted acceleration value in G-force.</returns>
		/// <exception cref="System.Exception">Thrown when the specified unit cannot be converted to G-force.</exception>
		public static double ConvertToAccelerationInG(this UnitBase unitToConvertFrom, double valueInConvertFromUnit)
		{
			if (unitToConvertFrom is GForceBase)
				return valueInConvertFromUnit;
			// The reference level is 0.01 g, so 0 dBg is 0.01 g and 20 dBg is 0.1 g.
			if (unitToConvertFrom is GForceDecibelBase)
				return 0.01 * Math.Pow(10, valueInConvertFromUnit / 20.0);
			if (unitToConvertFrom is SiAccelerationBase)
				return valueInConvertFromUnit / GForceGToSiAccelerationMs2Multiplier;
			// Any unit other than the three acceleration bases throws, so callers should check
			// IsAcceleration first.
			throw new Exception($"Cannot convert from {unitToConvertFrom.Symbol} to g.");
		}

		/// <summary>
		/// Converts a value in G-force to a specific unit of acceleration.
		/// </summary>
		/// <param name="destinationUnitOfMeasure">The destination unit of acceleration.</param>
		/// <param name="valueInG">The value in G-force.</param>
		/// <returns>The converted value in the specified unit of acceleration.</returns>
		public static double ConvertFromAccelerationInG(this UnitBase destinationUnitOfMeasure, double valueInG)
		{
			if (destinationUnitOfMeasure is GForceBase)
				return valueInG;
			// A logarithm is undefined for zero or negative g, so those inputs return
			// double.MinValue as a floor rather than NaN or negative infinity.
			if (destinationUnitOfMeasure is GForceDecibelBase)
				return valueInG > 0 ? 20.0 * Math.Log10(valueInG / 0.01) : double.MinValue;
			// Example: 2 g is 2 * 9.80665 = 19.6133 m/s².
			if (destinationUnitOfMeasure is SiAccelerationBase)
				return valueInG * GForceGToSiAccelerationMs2Multiplier;
			throw new Exception($"Cannot convert from g to {destinationUnitOfMeasure.Symbol}.");
		}

		/// <summary>
		/// Converts the voltage values in a spectrum to G-force values.
		/// </summary>
		/// <param name="spectrum">The spectrum containing the voltage values.</param>
		/// <param name="voltageToGScale">The voltage to G-force scale.</param>
		public static void ConvertVoltageToGForce(SignalF spectrum, double voltageToGScale)
		{
			// The data is scaled in place, and Invalidate must come after the scaling so anything
			// derived from the old data is refreshed.
			SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(spectrum.Data, (float)voltageToGScale);
			spectrum.Invalidate();
		}

		/// <summary>
		/// Converts voltage values to decibels of G-force.
		/// </summary>
		/// <param name="spectrum">The spectrum signal to convert.</param>
		/// <param name="voltageToGScale">The voltage to G-force scale factor.</param>
		public static void ConvertVoltageToDecibelsGForce(SignalF spectrum, double voltageToGScale)
		{
			// The steps compute 20 * log10((v / scale) / 0.01) in place, and their order matters.
			// Zero or negative samples become non-finite after Log10.
			SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(spectrum.Data, (float)voltageToGScale);
			SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(spectrum.Data, 0.01f);
			SimpleIoC.Current.Resolve<IMaths>().Log10(spectrum.Data);
			SimpleIoC.Current.Resolve<IMaths>().MultiplyConstant(spectrum.Data, 20);
			spectrum.Invalidate();
		}

		/// <summary>
		/// Converts a voltage value to G-force.
		/// </summary>
		/// <param name="voltage">The voltage value to convert.</param>
		/// <param name="voltageToGScale">The voltage to G-force scale factor.</param>
		/// <returns>The converted G-force value.</returns>
		public static GForce ConvertVoltageToGForce(double voltage, double voltageToGScale)
		{
			return new GForce(voltage / voltageToGScale);
		}

		/// <summary>
		/// Converts the voltage in a spectrum to SI acceleration units.
		/// </summary>
		/// <param name="spectrum">The spectrum containing the voltage values.</param>
		/// <param name="voltageToGScale">The voltage to G-scale value.</param>
		public static void ConvertVoltageToSiAcceleration(SignalF spectrum, double voltageToGScale)
		{
			// The G-scale divisor is turned into a divisor per m/s². Example: a scale of 0.1 V/g
			// becomes about 0.0102 V per m/s².
			double siAccelerationScale = ConvertGScaleValueToSiAccelerationValue(voltageToGScale);
			((IMathsConstant)SimpleIoC.Current.Resolve<IMaths>()).DivideByConstant(spectrum.Data, (float)siAccelerationScale);
			spectrum.Invalidate();
		}

		/// <summary>
		/// Converts a Voltage divisor from G to a value used for SI acceleration.
		/// </summary>
		/// <param name="voltageToGScaleDivisor">The voltage to G scale divisor.</param>
		/// <returns>The converted value for SI acceleration.</returns>
		public static double ConvertGScaleValueToSiAccelerationValue(double voltageToGScaleDivisor)
		{
			// Dividing volts by the result gives m/s², because volts / (scale / 9.80665) equals
			// (volts / scale) * 9.80665.
			return voltageToGScaleDivisor / GForceGToSiAccelerationMs2Multiplier;
		}
	}
}
