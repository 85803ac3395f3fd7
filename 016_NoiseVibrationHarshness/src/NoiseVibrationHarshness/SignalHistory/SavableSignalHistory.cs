/*
 * Bundles one recorded session behind ISignalHistorySavable: the signals, shaft speed, road speed,
 * gear, OBD-II and per-signal marker data. The constructor keeps the references it is given, so
 * later changes to mutable inputs such as the signal array show through the properties. Apart from
 * MaximumSignalTime, nothing can be reassigned after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVik.Signals;

using BrivaVik;
using TorleLia;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BrivaVik.Units;
using Velbebex.Automotive.OBD;
using static System.FormattableString;
using Newtonsoft.Json.Serialization;
using System.Collections.Immutable;
using Velbebex.Automotive.OBD.Commands;
using TorleLia.BrivaVik.Core.Units;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.SignalHistory
{
	public class SavableSignalHistory : ISignalHistorySavable
	{
		readonly Signal[] _signals;
		/// <summary>
		/// Backs MaximumSignalTime; the constructor's maxSignalTime is stored here unchanged.
		/// </summary>
		int _maxSignalTimeInSeconds;

		readonly IReadOnlyCollection<PointD> _rpm; // Shaft speed in RPM where available
		readonly IReadOnlyCollection<PointD> _roadSpeed; // Road speed, this can come from GPS speed or speedo-sensor, possibly CAN-bus (depending upon context)
		readonly IReadOnlyCollection<PointD> _gears; // Gear shift data (nonlinear array that will later be converted into a bar chart)
		readonly IReadOnlyCollection<ObdiiCustomPidArray> _obdiiPids; // Captured OBDII data
		readonly IReadOnlyCollection<SignalMark> _signalMarkers; // Markers per signal

		readonly IVibrationSettings _vibrationSettings; 

		public SavableSignalHistory( Signal[] signals, IReadOnlyCollection<PointD> rpm, IReadOnlyCollection<PointD> roadSpeed, IReadOnlyCollection<PointD> gears, IReadOnlyCollection<ObdiiCustomPidArray> obdiiPids, IReadOnlyCollection<SignalMark> signalMarkers, int maxSignalTime, IVibrationSettings vibrationSettings )
		{
			_signals = signals;
			_rpm = rpm;
			_roadSpeed = roadSpeed;
			_gears = gears;
			_obdiiPids = obdiiPids;
			_signalMarkers = signalMarkers;
			MaximumSignalTime = maxSignalTime;
			_vibrationSettings = vibrationSettings;
		}

		public int MaximumSignalTime
		{
			get { return _maxSignalTimeInSeconds; }
			set { _maxSignalTimeInSeconds = value; }
		}
		public Signal[] Signal => _signals;
		public IReadOnlyCollection<PointD> Rpm => _rpm;
		public IReadOnlyCollection<PointD> RoadSpeed => _roadSpeed;
		public IReadOnlyCollection<PointD> Gears => _gears;
		public IReadOnlyCollection<ObdiiCustomPidArray> ObdiiPids => _obdiiPids;
		public IReadOnlyCollection<SignalMark> SignalMarkers => _signalMarkers;

		/// <summary>
		/// Fixed at 0.0, whatever data the instance holds.
		/// </summary>
		public double TimeRange => 0.0;

		/// <summary>
		/// Read through the vibration settings on every access, so it follows the hardware
		/// configuration in force at that moment rather than at construction.
		/// </summary>
		public bool UsesMicrophone => _vibrationSettings.NvhHardwareConfiguration.UsesMicrophone;
	}
}
