using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex.Automotive.DSP;
using System.Linq;

namespace NoiseVibrationHarshness.AnalyserUnit;

/// <summary>
/// Some useful helper methods for getting information out of vibration analyser results.
/// </summary>
public static class VibrationAnalyserResultsHelpers
{
	/// <summary>
	/// <para>
	/// There are 2 ways of finding the associated box information from an index into the
	/// results for the individual vibration data.
	/// </para>
	/// <para>
	/// 1) In cases where there is one box physical box and the data is contained in channel 1
	///    assume that the box index is 1 and use 1 to get the box information.
	/// </para>
	/// <para>
	/// 2) In all other cases the index of the results corresponds to the index of the physical box
	///    (minus tach/audio channel).
	/// </para>
	/// </summary>
	public static int ConvertVibrationResultsChannelIndexToBoxIndex(IVibrationSettings vibrationSettings
		, int vibrationResultsChannelIndex
		)
	{
		var indexConfiguration = vibrationSettings.ChannelConfig.ConfigurationBehaviour;
		// Result channels are zero-based while accelerometer channels start at 1, so result index
		// 0 maps to channel 1 and index 2 to channel 3.
		var accelerometerChannelIndex = vibrationResultsChannelIndex + 1;
		// Case 1 above: a single box records on the second scope channel (layout "-,1,-,-"), so
		// its result index 1 is accelerometer channel 1.
		if (vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.Count == 1 && vibrationResultsChannelIndex == 1)
		{
			accelerometerChannelIndex = 1;
		}

		// This check is required as advanced channel setup can allow users to select a scenario
		// where just a microphone is being used, but without that check the data will be 
		// incorrectly indexed with the microphone being seen as an accelerometer.
		if (vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations.All(box => box.Sensor.IsMicrophone))
		{
			// With a microphone only, every result index maps to channel 1, so all results read
			// the same box.
			accelerometerChannelIndex = 1;
		}

		// The channel configuration turns the one-based channel number into the index used for
		// NvhBoxConfigurations.
		return indexConfiguration.GetInterfaceIndex(accelerometerChannelIndex);
	}

	/// <summary>
	/// <para>
	/// Uses information on the current interface configuration to find
	/// the associated box address from the provided index.
	/// </para>
	/// <para>
	/// This assumes that tach is separate and if it is not additional scaling
	/// will need to be applied by the caller.
	/// </para>
	/// </summary>
	public static double GetMaxScaledAmplitudeForChannel(IVibrationSettings vibrationSettings
		, int vibrationResultsChannelIndex
		, BrivaVik.Units.UnitBase sensorUnits
		, double frequencyScaleXForSoundPressureWeighting
		)
	{
		// The box index must come from the same conversion as other lookups, or a microphone-only
		// setup would read the wrong box.
		var boxIndex = ConvertVibrationResultsChannelIndexToBoxIndex(vibrationSettings, vibrationResultsChannelIndex);
		var sensorBox = vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[boxIndex];
		// The top of the box's voltage range is used as the calibration scale, so changing the
		// selected range changes the returned maximum.
		var calibrationScale = sensorBox.VoltageRange.Range.High;

		// Microphones and accelerometers convert differently, and the weighting frequency only
		// matters for sound pressure.
		return UnitsConverter.ConvertVoltageToFrequencyDomainSensorValue(
				sensorBox.Sensor.IsMicrophone
				, sensorUnits
				, calibrationScale
				, sensorBox.CalibrationValue
				, frequencyScaleXForSoundPressureWeighting
				);
	}
}
