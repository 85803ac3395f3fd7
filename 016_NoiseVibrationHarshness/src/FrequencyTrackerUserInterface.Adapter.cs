using System;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Options;
using BrivaVik;
using BrivaVik.Units;
using Velbebex;

/// <summary>
/// The members <see cref="NoiseVibrationHarshness.VibrationAnalyser"/> calls that the reworked view has no
/// counterpart for, written over the panels it holds.
/// </summary>
internal partial class FrequencyTrackerUserInterface
{
	/// <summary>The engine order (RPM) graph, for printing.</summary>
	internal IPrintable RevCountFrequencyTrackerPage => _freqTrackerPanel.RpmOrderGraph;

	/// <summary>The road speed order graph, for printing.</summary>
	internal IPrintable SpeedFrequencyTrackerPage => _freqTrackerPanel.RoadSpeedGraph;

	/// <summary>The time signal with the selected region, for printing and region edits.</summary>
	internal TimeSignalControl FrequencyTrackerPageOne => _timeSignalUserControl;

	/// <summary>
	/// Shows road speeds in the unit chosen in the options ("unit.roadspeed").
	/// </summary>
	internal void ApplyRoadSpeedUnitsSettingToAnalyzer()
	{
		Option roadSpeedOption = SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed");
		SetTimeSignalUnit(((Unit)roadSpeedOption.Value).Base);
	}

	/// <summary>
	/// A new signal history was set: the time signal is drawn again for it (the scan slice length is read from
	/// the settings when data is requested).
	/// </summary>
	internal void SetScanSliceDuration(float scanTimeSeconds)
	{
		UpdateTimeSignal();
	}

	/// <summary>
	/// The acceleration or sound pressure unit changed: the views, which read the units from the settings,
	/// are drawn again.
	/// </summary>
	internal void UpdateValueUnitForScopeInstruments(SIUnitBase accelerationUnit, SIUnitBase soundPressureUnit)
	{
		UpdateTimeSignal();
		_freqTrackerPanel.Invalidate(true);
	}

	internal void LogRpmComparison(string text)
	{
		_freqTrackerPanel.ShowDebugText(text);
	}
}
