/*
 * Declares the analyser's result contracts, each carrying a channel index. Time-domain results add
 * a label and a signal. All-channel results add titles, a data range, units, scaled and unscaled
 * spectra, marker points, RPM and road speed displays, a gear and report rows. VibrationResultSet
 * is one report row, IResultsNameCreator builds the two title strings, and IMathsOperation
 * combines several signals into one.
 */
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System.Collections.Generic;
using System.Diagnostics;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness.AnalyserUnit
{
	public interface IResults
	{
		int ChannelIndex { get; }
	}

	public interface ITimeDomainResults: IResults
	{
		string Label { get; }
		Signal Data { get; }
	}

	/// <summary>
	/// The debugger shows each report row by its Name field.
	/// </summary>
	[DebuggerDisplay("{Name}")]
	public struct VibrationResultSet
	{
		public double Freq;
		public double ScaledAmplitude;
		public string Name;
		public Vibration ID;
	}

	public interface IVibrationAnalyserAllChannelResults: IResults
	{
		string ListViewTitle { get; }
		string TooltipHeader { get; }
		RangeD DataRange { get; }
		UnitBase FrequencyUnit { get; }
		SIUnitBase UnitBase { get; }
		SignalF Spectrum { get; }
		SignalF UnscaledSpectrum { get; }
		//
		// Used to indicate location of calculated harmonics on former fure tracker and 
		// signal history displays.
		//
		SpectrumMarkerPoints[] MarkerPoints { get; }
		string Notes { get; }
		SignalF NormalizedRoadSpeedDisplay { get; }
		SignalF NormalizedRpmDisplay { get; }
		int Gear { get; }
		IEnumerable<VibrationResultSet> ReportResults { get; }
	}

	public interface IResultsNameCreator 
	{
		string CreateListViewTitle();
		string CreateTooltipHeader();
	}

	public interface IMathsOperation
	{
		Signal PerformMaths(Signal[] signals);
	}
}
