/*
 * Declares function generator enums: sweep state including paused, sine or square waveform, and up
 * or down sweep direction.
 */
using NoiseVibrationHarshness.VibrationSettings;
using BrivaVik;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
	public enum SweepState
	{
		NoSweepStarted,
		SweepInProgress
		,SweepPaused
	}

	public enum Waveform
	{
		Sine,
		Square
	}

	public enum SweepDirection
	{
		Up,
		Down
	}
}
