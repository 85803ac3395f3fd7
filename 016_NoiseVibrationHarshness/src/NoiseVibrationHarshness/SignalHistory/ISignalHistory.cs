/*
 * Declares the recorded signal history. ISignalHistorySavable exposes the captured signals,
 * markers, and the RPM, road speed, gear and OBD PID series as read-only collections.
 * ISignalHistory adds aggregated signals, marker editing, derived XY signals, back and forward
 * navigation, section extraction and lock objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using NoiseVibrationHarshness.VibrationSettings;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.SignalHistory
{
	public interface ISignalHistorySavable
	{
		int MaximumSignalTime { get; set; }
		Signal[] Signal { get; }
		IReadOnlyCollection<SignalMark> SignalMarkers { get; }
		IReadOnlyCollection<PointD> Rpm { get; }
		IReadOnlyCollection<PointD> RoadSpeed { get; }
		IReadOnlyCollection<PointD> Gears { get; }
		IReadOnlyCollection<ObdiiCustomPidArray> ObdiiPids { get; }
		double TimeRange { get; }
		bool UsesMicrophone { get; }
	}

	public interface ISignalHistory : ISignalHistorySavable, IDisposable
	{
		AggregateArray[] AggregatedSignals { get; }
		Signal AggregatedAccelerometerSignal { get; }
		Signal AggregatedMicSignal { get; }
		SignalMark CurrentSignalMarker { get; }
		SignalMark RecordMarker(double time);
		SignalMark RemoveMarker(double time);
		void RemoveMarker(SignalMark signalMarker);
		RangeD Range { get; }
		XYSignalD GearSignal { get; }
		XYSignalD RpmSignal { get; }
		XYSignalD RoadSpeedSignal { get; }
		bool SignalActive { get; }
		int SampleRate { get; }
		List<ObdiiCustomPidArray> CapturingPidList { get; }
		/// <summary>
		/// CapturingPidList is a mutable List, unlike the read-only ObdiiPids, and its own lock
		/// object is exposed next to the history lock.
		/// </summary>
		object SignalHistoryLockObject { get; }
		object CapturingPidListLockObject { get; }

		ISignalHistory CloneEmpty(IVibrationSettings vibrationSettings);
		void Concatenate(Signal input, int signalIndex);
		int GearAt(double time);
		void ScaleRoadSpeed(UnitBase units);
		XYSignalD GetSignal(List<PointD> signal, float scale);
		/// <summary>
		/// ImmutableList cannot be changed in place, so this overload hands any changed list back
		/// through modifiedSignal.
		/// </summary>
		XYSignalD GetSignal(ImmutableList<PointD> signal, out ImmutableList<PointD> modifiedSignal, float scale);
		void Back();
		void Forward();
		SignalF[] SubSignalSectionAtTime(double time, double duration, bool calculateRpmRoadSpeed, out double rpm, out double roadSpeed);
		/// <summary>
		/// Because this takes a Func, the capturing state is read each time it is invoked rather
		/// than fixed at the call.
		/// </summary>
		void SetIsCapturing(Func<bool> func);
	}
}
