/*
 * Builds a savable signal history that holds only the current selection, with every time shifted
 * so the selection starts at 0. Signals are cut by sample index, while rpm, road speed, PID data
 * and signal marks are filtered by time. Gears may get one extra leading point so that the gear in
 * effect at the start is kept. The result carries the source history's maximum signal time and the
 * vibration settings.
 */
namespace NoiseVibrationHarshness.Gui.TimeSignal
{
	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Linq;
	using FrequencyTrackerBasic;
	using Velbebex.Automotive;
	using SignalHistory;
	using BrivaVik;
	using BrivaVik.Ranges;
	using BrivaVik.Signals;
	using VibrationSettings;

	public class TimeDomainPddataExporter
	{
		private readonly IInterfaceManager _interfaceManager;
		private readonly IVibrationSettings _vibrationSettings;
		/// <summary>
		/// A gear point whose shifted time falls within 0 to 0.5 counts as already covering the
		/// start of the selection.
		/// </summary>
		private const double PointAMargin = 0.5;

		public TimeDomainPddataExporter(IInterfaceManager interfaceManager, IVibrationSettings vibrationSettings)
		{
			_interfaceManager = interfaceManager;
			_vibrationSettings = vibrationSettings;
		}

		public ISignalHistorySavable GetSavableSignalHistoryForSelectedRegion()
		{
			var signalHistory = _interfaceManager.SignalHistory;
			var currentSelection = _interfaceManager.CurrentSelection;
			var subSignals = SubSignalsAtSelectedRegion(signalHistory.Signal.ToArray(),
				currentSelection.Time, currentSelection.Duration);
			var subRpms = SubDataAtSelectedRegion(signalHistory.Rpm.ToArray(), currentSelection.Time, currentSelection.Duration);
			var subRoadSpeeds = SubDataAtSelectedRegion(signalHistory.RoadSpeed.ToArray(), currentSelection.Time,
				currentSelection.Duration);
			// This is the first shifted road speed point, or the default point if there is none.
			// Its X becomes the time of any gear point inserted before the selection.
			var pointA = subRoadSpeeds.FirstOrDefault();
			var subGears = SubDataAtSelectedRegionWithPadding(signalHistory.Gears.ToArray(),
				currentSelection.Time, currentSelection.Duration, pointA);
			var subPids = SubDataAtSelectedRegionForPids(signalHistory.ObdiiPids, currentSelection.Time, currentSelection.Duration);
			var subSignalMarks = SubDataAtSelectedRegionForSignalMark(signalHistory.SignalMarkers, currentSelection.Time,
				currentSelection.Duration);
			var savable = new SavableSignalHistory(subSignals, subRpms.ToArray(), subRoadSpeeds.ToArray(),
				subGears.ToArray(), subPids.ToArray(), subSignalMarks.ToArray(),
				signalHistory.MaximumSignalTime, _vibrationSettings);
			return savable;
		}

		/// <summary>
		/// Example: with a selection of 10 to 15 and gear points at 4 and 12, only 12 (shifted to
		/// 2) lies inside, which is outside 0 to 0.5. The gear value from time 4 is then inserted
		/// first, at pointA's X.
		/// </summary>
		private static IEnumerable<PointD> SubDataAtSelectedRegionWithPadding(PointD[] points, double selectionStart, double selectionDuration,
			PointD pointA)
		{
			var savablePointARange = new RangeD(0.0, PointAMargin);
			var subPoints = SubDataAtSelectedRegion(points, selectionStart, selectionDuration);
			// The range runs from -1 to selectionStart. Only the Y values of these points are
			// used, so their shifted X does not matter.
			var subPointsBefore = SubDataAtSelectedRegion(points, -1.0, selectionStart + 1.0);

			if (!subPointsBefore.Any())
			{
				return subPoints;
			}

			if (subPoints.Any(x => savablePointARange.Includes(x.X)))
				return subPoints;
			// If there is no road speed point, there is no start time for the inserted point, so
			// nothing is added.
			if (Equals(pointA, default(PointD)))
				return subPoints;

			var lastPointBefore = subPointsBefore.Select(x => new PointD(pointA.X, x.Y)).Last();
			var savableSubPoints = subPoints.ToList();
			savableSubPoints.Insert(0, lastPointBefore);
			return savableSubPoints;
		}

		private static IEnumerable<SignalMark> SubDataAtSelectedRegionForSignalMark(IReadOnlyCollection<SignalMark> points,
			double selectionStart, double selectionDuration)
		{
			// A mark is kept when its start lies in the selection, even if its end runs past the
			// selection. Both ends are shifted.
			var savableRange = new RangeD(selectionStart, selectionStart + selectionDuration);
			return points.Where(x => savableRange.Includes(x.Start))
				.Select(x => new SignalMark(x.Start - selectionStart, x.End - selectionStart));
		}

		private static IEnumerable<ObdiiCustomPidArray> SubDataAtSelectedRegionForPids(IReadOnlyCollection<ObdiiCustomPidArray> points,
			double selectionStart, double selectionDuration)
		{
			return points.Select(k => new ObdiiCustomPidArray
			{
				ObdiiCustom = k.ObdiiCustom,
				RecordedPidData = SubDataAtSelectedRegion(k.RecordedPidData, selectionStart, selectionDuration)
					.ToImmutableList()
			});
		}

		private static IEnumerable<PointD> SubDataAtSelectedRegion(IEnumerable<PointD> points, double selectionStart,
			double selectionDuration)
		{
			var savableRange = new RangeD(selectionStart, selectionStart + selectionDuration);
			// Points outside the selection are dropped, and the rest are moved so the selection
			// start becomes X = 0.
			return points.Where(x => savableRange.Includes(x.X))
				.Select(x => new PointD(x.X - selectionStart, x.Y));
		}

		private static Signal[] SubSignalsAtSelectedRegion(IEnumerable<Signal> signals, double selectionStart, double selectionDuration)
		{
			var savableSignals = new List<Signal>();
			foreach (var signal in signals.Cast<SignalS>())
			{
				// A null slot is kept so that the channel positions in the array stay the same.
				if (signal == null)
				{
					savableSignals.Add(null);
					continue;
				}

				var startPoint = Math.Max(selectionStart, signal.RangeX.Low);
				var endPoint =
					Math.Min(selectionStart + selectionDuration, signal.RangeX.Low + signal.ScaleX * signal.Length);
				var startIndex = signal.ConvertX(startPoint);
				var endIndex = signal.ConvertX(endPoint);
				// The indexes are clamped to 0 through Length - 1, so rounding at the edges cannot
				// go out of range.
				var subSignal = signal.SubSignal(Math.Max(0, startIndex), Math.Min(signal.Length - 1, endIndex));
				// Resetting the offset makes the sub-signal start at time 0, which matches the
				// shifted point data.
				subSignal.OffsetX = 0;
				savableSignals.Add(subSignal);
			}

			return savableSignals.ToArray();
		}
	}
}
