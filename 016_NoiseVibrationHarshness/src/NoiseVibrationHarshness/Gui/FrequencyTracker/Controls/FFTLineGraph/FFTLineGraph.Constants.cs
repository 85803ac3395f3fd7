/*
 * Declares an enum for which range limit an inactive item takes, and a struct holding what a
 * harmonic marker needs: unit, frequency, code, colour and vibration id.
 */
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using NoiseVibrationHarshness.VibrationSettings;
using System.Drawing;
using System.Windows.Forms;
using NoiseVibrationHarshness.AnalyserUnit;
using QuavoRix;
using NoiseVibrationHarshness.Vibrations;
using MelnoZa.Common;
using FFTDataArray = BrivaVik.Signals.SignalF;
using Velbebex.Automotive.OBD;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph
{
	public enum InactivePosition
	{
		LowerLimit,
		UpperLimit
	}

	/// <summary>
	/// Contains information required to create a bobbing maker.
	/// </summary>
	public struct BobbingHarmonicMarker
	{
		public UnitBase Unit;
		/// <summary>
		/// Frequency is a float, while Freq in VibrationResultSet is a double, so copying one into
		/// the other needs an explicit narrowing cast.
		/// </summary>
		public float Frequency;
		public string Code;
		public Color Color;
		public Vibration Id;
	}
}
