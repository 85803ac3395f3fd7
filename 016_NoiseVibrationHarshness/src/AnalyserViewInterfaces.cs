/*
 * Declares the contract an analyser view page keeps (a source panel, a title, and view, zoom,
 * selection and frequency ranges) and the contract for a range control inside a page. Both
 * contracts share view, zoom and selection ranges and the same RequestData call. That call takes a
 * range, a scan time, a skip-if-unavailable flag and a VibrationAnalyser completion handler. For a
 * given control, GetControlSide answers left or right and GetControlPlacement answers before or
 * after.
 */
using System.Windows.Forms;
using Velbebex.UsageStats.Trackable;
using BrivaVik;
using BrivaVik.Ranges;

internal enum ControlPlacement
{
	Before,
	After,
}

internal enum ControlSide
{
	Left,
	Right,
}

internal interface IAnalyserViewPage : IPrintable, IUsageStatsTrackable
{
	FrequencyTrackerPanel Source { get; set; }
	string Title { get; }
	RangeD ViewRange { get; set; }
	RangeD ZoomRange { get; set; }
	RangeD SelectionRange { get; set; }
	RangeD FrequencyRange { get; set; }

	void Reset();
	bool TryGetRanges(out RangeD viewRange, out RangeD zoomRange);
	bool RequestData(RangeD range
		, float scanTime
		, bool skipIfNotAvailable
		, NoiseVibrationHarshness.VibrationAnalyser.RequestDataDelegate processingCompleteHandler
		);
	void Start();
	void Stop();
	ControlSide GetControlSide(Control control);
	ControlPlacement GetControlPlacement(Control control);
}

internal interface IAnalyserRangeControl
{
	RangeD ViewRange { get; set; }
	RangeD ZoomRange { get; set; }
	RangeD SelectionRange { get; set; }

	void ResetView();
	bool RequestData(RangeD range
		, float scanTime
		, bool skipIfNotAvailable
		, NoiseVibrationHarshness.VibrationAnalyser.RequestDataDelegate processingCompleteHandler
		);
	void Finish();
}
