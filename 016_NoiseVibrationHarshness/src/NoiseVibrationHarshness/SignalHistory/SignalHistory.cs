using CommunityToolkit.Mvvm.Messaging.Messages;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using TorleLia.BrivaVik.Core.Signals;
using TorleLia.BrivaVik.Core.Units;
using Velbebex;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Common;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using NoiseVibrationHarshness.Tach;
using BrivaVik;

namespace NoiseVibrationHarshness.SignalHistory
{
    ///<summary>
    /// Stores a fixed-length history of all signal data and provides methods to update this data.
    ///</summary>
    public partial class SignalHistory : ITachControllerListener, ISignalHistory, ISignalHistorySavable, IDisposable, IVciCommunicationHandlerListener, IVciCommunicationHandlerChangedListener
    {
        ///<summary>
        ///Initialises a new instance of the <see cref="SignalHistory"/> class, using the given settings.
        ///</summary>
        public SignalHistory(Signal[] signal, int signalMarkerCount, List<PointD> rpm, List<PointD> gearChanges, List<PointD> roadSpeed, int maxSignalTime, IVibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits) :
            this(signal, signalMarkerCount, rpm, vibrationSettings, tachController, roadSpeedUnits)
        {
            _gearChanges = gearChanges;
            _roadSpeed = roadSpeed;
            _maxSignalTime = maxSignalTime;
            Init();
        }

        private readonly List<PointD> _rpm = new List<PointD>();

        private readonly List<PointD> _roadSpeed = new List<PointD>();

        private readonly List<PointD> _gearChanges = new List<PointD>();

        private const int DefaultMaxSignalTime = 50;

        private const int DefaultSignalStoreSize = 50;

        private const int DefaultAggregatedSampleRate = 44100;

        private readonly List<SignalMark> _signalMarkers;

        private Signal[] _signal = new Signal[4];

        private readonly AggregateArray[] _aggregatedSignals = { new(), new(), new(), new() };

        private int _maxSignalTime = DefaultMaxSignalTime;

        private readonly IVibrationSettings _vibrationSettings;

        private ITachController _tachController;

        private readonly int _aggregatedSampleRate = DefaultAggregatedSampleRate;

        private UnitBase _scaledUnits;

        private VciCommunicationHandler _diagnosticDeviceDecoder;

        private Aggregator _aggregator;

        private int _signalMarkerCurrentValue;

        private Func<bool> _isCapturing;

        private static readonly FrequencyRpm TimeUnitBase = FrequencyRpm.Instance;

        internal SignalHistory(IVibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits, int? sampleRate, int signalStoreSize = DefaultSignalStoreSize)
        {
            CapturingPidList = new List<ObdiiCustomPidArray>();
            _signalMarkers = new List<SignalMark>(signalStoreSize);
            _aggregatedSampleRate = sampleRate ?? DefaultAggregatedSampleRate;
            _vibrationSettings = vibrationSettings;
            _tachController = tachController;
            _scaledUnits = roadSpeedUnits;

            _tachController.AddEventListener(this);
            _tachController.AddVciCommunicationHandlerChangedListener(this);
        }

        /// <summary>
        ///     Use this constructor when overriding the aggregation rate
        /// </summary>
        internal SignalHistory(Signal[] signal, int signalMarkerCount, IVibrationSettings vibrationSettings, ITachController tachController, int sampleRate, UnitBase roadSpeedUnits) : this(signal,
            signalMarkerCount, vibrationSettings, tachController, roadSpeedUnits, sampleRate)
        {
            // RPM and road speed start as zero placeholders every 0.25 up to the end of the second
            // signal's range, which must not be null.
            _rpm =
                GetRpm(signal[1].RangeX.High, 0.25).ToList();
             _roadSpeed =
                GetRpm(signal[1].RangeX.High, 0.25).ToList();

        }

        /// <summary>
        ///     A history of the given signals with the given RPM points (loaded from a file), at the default aggregation rate.
        /// </summary>
        internal SignalHistory(Signal[] signal, int signalMarkerCount, List<PointD> rpm, IVibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits) :
            this(signal, signalMarkerCount, vibrationSettings, tachController, roadSpeedUnits, null)
        {
            _rpm = rpm;
        }

        private SignalHistory(Signal[] signal, int signalMarkerCount, IVibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits, int? sampleRate) :
            this(vibrationSettings, tachController, roadSpeedUnits, sampleRate, signalMarkerCount)
        {
            _signal = signal;
            SignalCreateComplete = true;

            Init();
        }

        ///<summary>Whether the hardware configuration uses a microphone.</summary>
        public bool UsesMicrophone => _vibrationSettings.NvhHardwareConfiguration.UsesMicrophone;

        public int SampleRate => _aggregatedSampleRate;

        public double TimeRange { get; private set; } = 1;

        /// <summary>
        ///     A collection of all the Obdii data from the time of recording.
        /// </summary>
        public List<ObdiiCustomPidArray> CapturingPidList { get; }

        /// <summary>
        ///     A collection of all the recorded Obdii data.
        /// </summary>
        public IReadOnlyCollection<ObdiiCustomPidArray> ObdiiPids
        {
            get
            {
                lock (CapturingPidListLockObject)
                {
                    return CapturingPidList.ToArray();
                }
            }
        }

        /// <summary>
        ///     Lock object for of the class use to prevent multithread access.
        /// </summary>
        public object SignalHistoryLockObject { get; } = new();

        /// <summary>Lock object for the _CapturingPidList use to prevent multithread access.</summary>
        public object CapturingPidListLockObject { get; } = new();

        /// <summary>
        ///     The range of the X axis of the first available signal.
        /// </summary>
        public RangeD RangeX => Signal.NotNull().FirstOrDefault()?.RangeX ?? new RangeD();

        /// <summary>
        ///     All of the channel signal objects.
        /// </summary>
        public Signal[] Signal
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _signal;
                }
            }
        }

        /// <summary>
        ///     The Signal for rpm channel aggregated into a single array
        /// </summary>
        public XYSignalD RpmSignal
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    var signal = GetSignal(_rpm, 1.0F);
                    signal.UnitY = TimeUnitBase;
                    return signal;
                }
            }
        }

        ///<summary>A collection of all the recorded RPM (Revolutions Per Minute) samples.</summary>
        public IReadOnlyCollection<PointD> Rpm
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _rpm.ToArray();
                }
            }
        }

        /// <summary>
        ///     The Signal for roadspeed channel aggregated into a single array
        /// </summary>
        public XYSignalD RoadSpeedSignal
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    var signal = GetSignal(_roadSpeed, 1.0F);
                    signal.UnitY = _scaledUnits;
                    return signal;
                }
            }
        }

        ///<summary>A collection of all the recorded road speed samples.</summary>
        public IReadOnlyCollection<PointD> RoadSpeed
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _roadSpeed.ToArray();
                }
            }
        }

        /// <summary>
        ///     The signal for gear changes
        /// </summary>
        public XYSignalD GearSignal
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return GetSignal(_gearChanges, 1.0F);
                }
            }
        }

        ///<summary>A collection of all the recorded Gear markers.</summary>
        public IReadOnlyCollection<PointD> Gears
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _gearChanges.ToArray();
                }
            }
        }

        ///<summary>A collection of all the recorded end of frame markers.</summary>
        public IReadOnlyCollection<SignalMark> SignalMarkers
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _signalMarkers.ToArray();
                }
            }
        }

        ///<summary>The range of the selected signal.</summary>
        public RangeD Range
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _signal.NotNull().FirstOrDefault()?.RangeX;
                }
            }
        }

        ///<summary>The range of the selected aggregated signals.</summary>
        public AggregateArray[] AggregatedSignals
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    if (_aggregatedSignals == null)
                    {
                        Init();
                    }

                    return _aggregatedSignals?.ToArray() ?? Array.Empty<AggregateArray>();
                }
            }
        }

        ///<summary>The current signal marker.</summary>
        public SignalMark CurrentSignalMarker
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    try
                    {
                        return _signalMarkers[_signalMarkerCurrentValue];
                    }
                    catch (IndexOutOfRangeException iorx)
                    {
                        Tracer.WriteLine(TraceLevel.Info, "The Selected Signal Marker is out of range " + iorx,
                            true);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                    }

                    // An index out of range falls back to the first marker, or to a new 0 to 1
                    // marker when there are none.
                    return _signalMarkers.Count == 0 ? new SignalMark(0, 1) : _signalMarkers[0];
                }
            }
        }

        ///<summary>
        ///Gets or sets the maximum signal time for the signal in milliseconds.
        ///</summary>
        public int MaximumSignalTime
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    return _maxSignalTime;
                }
            }
            set
            {
                lock (SignalHistoryLockObject)
                {
                    _maxSignalTime = value;
                    Init();
                }
            }
        }

        public bool SignalCreateComplete { get; private set; }

        public bool SignalActive
        {
            get
            {
                lock (SignalHistoryLockObject)
                {
                    var signal = Signal.NotNull().FirstOrDefault();
                    return signal != null && signal.Length != 0;
                }
            }
        }


        public Signal AggregatedAccelerometerSignal
        {
            get
            {
                var aggregatedSignal = AggregatedSignals.Select(as1 => as1.IsMic
                    ? null
                    : as1.Signal).NotNull().ToArray();

                var signal = MaxSignal(aggregatedSignal);
                Signal aggregatedAccelerometerSignal = null;
                if (signal != null)
                {
                    aggregatedAccelerometerSignal = signal.Clone();
                    aggregatedAccelerometerSignal.Length = signal.Length;
                }

                if (aggregatedAccelerometerSignal != null)
                {
                    if (_vibrationSettings.AdvancedOptions.AccelerationUnitType.Equals(AnalyserUnit.AccelerationUnitType.Ms2))
                    {
                        aggregatedAccelerometerSignal.UnitY = SiAccelerationBase.Instance;
                        // The value in g is converted to m/s² using standard gravity, 9.80665.
                        aggregatedAccelerometerSignal.ScaleY = signal.ScaleY * 9.80665;
                    }
                }

                return aggregatedAccelerometerSignal;
            }
        }

        /// <summary>
        /// Get the aggregated microphone signal
        /// </summary>
        public Signal AggregatedMicSignal => MaxSignal(AggregatedSignals.Select(as1 => as1.IsMic
                    ? as1.Signal
                    : null).NotNull().ToArray());

        private int MarkerFrequency
        {
            get
            {
                var signal = Signal.NotNull().FirstOrDefault();
                if (signal != null)
                {
                    // This is the number of input samples that fold into one aggregate point. It
                    // is never less than 1, so the Aggregator and the divisions that use it never
                    // see zero.
                    double xorder = 1000.0 * signal.ScaleX;
                    double value = MaximumSignalTime / xorder;
                    return value < 1 ? 1 : (int)value;
                }

                return 1;
            }
        }

        private double MaxRpmXrange
        {
            get
            {
                var signal = Signal.NotNull().FirstOrDefault();
                return signal == null ? 0 : signal.RangeX.High;
            }
        }

        private bool IsCapturing => _isCapturing != null && _isCapturing();
        
        public static SignalHistory Load(BinaryReader reader, IVibrationSettings vibrationSettings,
            ITachController tachController, UnitBase roadSpeedUnits, AppendedFileDataReader appendedFileDataReader)
        {
            Tracer.WriteLine(TraceLevel.Info, "Loading SignalHistory", true);
            var signal = SignalS.Convert(BrivaVik.Signals.Signal.LoadOne(reader)); // Load signal

            var markers = LoadMarkers(reader); // Load the signal markers...
            var markersToArray = markers.ToArray();
            var rpm = LoadRpm(reader);
            var signalHistory = new SignalHistory(new[] { signal }, markersToArray.Length, rpm, vibrationSettings,
                tachController, roadSpeedUnits)
            { TimeRange = reader.ReadDouble() }; // Load the sweep time

            signalHistory._signalMarkers.AddRange(markersToArray); // Now add the portions of the signal

            Tracer.WriteLine(TraceLevel.Info, "Load Complete", true);
            return signalHistory;
        }

        public static SignalHistory LoadV2(BinaryReader reader, IVibrationSettings vibrationSettings,
            ITachController tachController, UnitBase roadSpeedUnits, AppendedFileDataReader appendedFileDataReader)
        {
            Tracer.WriteLine(TraceLevel.Info, "Load Signal History v2", true);
            var signalArray = LoadSignalArray(reader, vibrationSettings.ChannelConfig); // Load the signal for all channels (Inc Mic)

            var markers = LoadMarkers(reader); // Load the signal markers...
            var rpm = LoadRpm(reader);
            var timeRange = reader.ReadDouble();
            var signalHistory = new SignalHistory(signalArray, markers.ToArray().Length, rpm,
                vibrationSettings, tachController, roadSpeedUnits);

            signalHistory._signalMarkers.AddRange(markers.ToArray()); // Now add the portions of the signal
            signalHistory.TimeRange = timeRange; // Load the sweep time
            Tracer.WriteLine(TraceLevel.Info, "Load Complete ", true);
            return signalHistory;
        }

        public static SignalHistory LoadV3(BinaryReader reader, int minor,
            IVibrationSettings vibrationSettings, ITachController tachController, UnitBase roadSpeedUnits, AppendedFileDataReader appendedFileDataReader)
        {
            var version = reader.ReadInt32();
            // Version 5 and below switch the shared settings to the single channel setup before
            // the signals are loaded, which changes how later channels are mapped.
            if (version <= 5)
            {
                // The single channel version was used.
                vibrationSettings.NvhHardwareConfiguration.IsSingleChannelVersion = true;
                vibrationSettings.NvhHardwareConfiguration.SensorSetup = NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.SensorSetup.Single;
            }
           
            Tracer.WriteLine(TraceLevel.Info, "Load Signal History v3", true);
            var maxSignalTime = LoadMaxSignalTime(reader, minor);
            var dataLength = reader.ReadInt32();
            var signalArray = LoadSignalArray(reader, vibrationSettings.ChannelConfig); //  Load the signal for all channels (Inc Mic)

            var markers = LoadMarkers(reader); // Load the signal markers...
            var rpm = LoadRpmV3(reader);
            var roadSpeed = LoadRoadSpeed(reader, minor);
            var gearChanges = LoadGearChanges(reader, minor);
            var timeRange = reader.ReadDouble();
            // The flag is only read when the stored version is above 4. With short-circuit
            // evaluation, older streams consume no byte here, and the flag only counts when
            // exactly one signal was loaded.
            bool usesMicrophone = version > 4 &&
                                  reader.ReadBoolean() && // At v4
                                  signalArray.NotNull().ToArray().Length == 1; // At v5
            
            // This method is now at version 5, since microphone support added in v4, so check if the version
            // loaded is version 5 or later and if the microphone was used.
            if (version >= 5 && usesMicrophone)
            {
                vibrationSettings.NvhHardwareConfiguration.UsesMicrophone = usesMicrophone;
            }
            Tracer.WriteLine(TraceLevel.Info, $"Device uses Mic: {usesMicrophone}",true);

            var signalHistory = new SignalHistory(signalArray, markers.ToArray().Length, rpm,
                gearChanges, roadSpeed, maxSignalTime, vibrationSettings, tachController, roadSpeedUnits);

            signalHistory._signalMarkers.AddRange(markers.ToArray()); // Now add the portions of the signal
            signalHistory.TimeRange = timeRange; // Load the sweep time

            signalHistory.LoadCapturedObdiiData(appendedFileDataReader);
            return signalHistory;
        }

        ///<summary>
        ///Saves the signal data and signal markers in the specified <see cref="BinaryWriter"/>.
        ///</summary>
        public static void Save(ISignalHistorySavable signalHistory, BinaryWriter writer,
            Dictionary<string, byte[]> filesToEmbed)
        {
            // The minor version is written first, so loaders must read it before anything else to
            // choose which optional blocks are present.
            const int minorVersion = 6; // Smaller version used to track invalid data
            writer.Write(minorVersion);
            writer.Write(signalHistory.MaximumSignalTime); // Save the maximum signal time
            // The count covers every non-null signal, but only SignalS instances are written
            // below; the loader reads one signal for each configured channel rather than using
            // this count.
            var toSaveCount = signalHistory.Signal.NotNull().Count();
            writer.Write(toSaveCount);
            var count = 0;
            
            foreach (var signal in signalHistory.Signal)
            {
                switch (signal)
                {
                    case SignalS signalS:
                    {
                        // Save all the signal data
                        var signalCopy = signalS.CloneWithGarbageCollection();
                        signalCopy.UnwrapC();
                        // Only the filled part is saved: the unused tail of the buffer
                        // (Data.Length minus Length samples) is cut off after unwrapping.
                        signalCopy.TruncateRight(signalS.Data.Length - signalS.Length);
                        BrivaVik.Signals.Signal.Save(writer, signalCopy);
                        count++;
                        break;
                    }
                }
            }

            SaveSignalMarkers(signalHistory.SignalMarkers, writer); // Save the markers
            SaveRpm(signalHistory.Rpm, writer);
            SaveRoadSpeed(signalHistory.RoadSpeed, writer);
            SaveGearChanges(signalHistory.Gears, writer);

            // The write order here (markers, RPM, road speed, gears, sweep time, microphone flag)
            // must match the read order in LoadV3.
            writer.Write(signalHistory.TimeRange); // Save the sweep time

            writer.Write(signalHistory.UsesMicrophone); // V5+ 
            // The OBD data is not written to this stream; it goes into the embedded file that
            // LoadCapturedObdiiData reads back.
            SaveObdiiData(signalHistory, filesToEmbed);
        }
        
        ///<summary>
        ///Gets the signal for the slice of the signals specified.
        ///</summary>
        public XYSignalD GetSignal(List<PointD> signal, float scale)
        {
            if ((signal != null) && (signal.Count > 0))
            {
                var max = signal[signal.Count - 1].X;

                // This trims the caller's list in place, dropping points more than
                // MaximumSignalTime older than the newest one.
                while (max - signal[0].X > MaximumSignalTime)
                {
                    signal.RemoveAt(0);
                }
            }

            var xySignalD = new XYSignalD { UnitX = BrivaVik.Units.StaticUnits.Time };
            if (signal != null)
            {
                xySignalD.AddSamples(signal.ToArray());
            }

            // A scale of exactly 1 skips the multiply loop.
            if (!Equals(scale, 1.0F))
            {
                for (var loop = 0; loop < xySignalD.Data.Length; loop++)
                {
                    xySignalD.Data[loop].Y *= scale;
                }
            }
            return xySignalD;
        }

        /// <summary>
        /// Get a signal from an (immutable) list of PointD samples with proper scaling
        /// </summary>
        public XYSignalD GetSignal(ImmutableList<PointD> signal, out ImmutableList<PointD> modifiedSignal, float scale)
        {
            if ((signal != null) && (signal.Count > 0))
            {
                // ReSharper disable once PossibleNullReferenceException
                var max = signal[signal.Count - 1].X;
                while (max - signal[0].X > MaximumSignalTime)
                {
                    // The immutable list is not changed; the trimmed list is handed back through
                    // modifiedSignal.
                    signal = signal.RemoveAt(0);
                }
            }

            var xySignalD = new XYSignalD { UnitX = BrivaVik.Units.StaticUnits.Time };
            if (signal != null)
            {
                xySignalD.AddSamples(signal.ToArray());
            }

            if (!Equals(scale, 1.0F))
            {
                for (var loop = 0; loop < xySignalD.Data.Length; loop++)
                {
                    xySignalD.Data[loop].Y *= scale;
                }
            }

            modifiedSignal = signal;
            return xySignalD;
        }

        /// <summary>
        /// Loads OBD2 data from a binary array. 
        /// </summary>
        /// <param name="appendedFileDataReader"></param>
        public void LoadCapturedObdiiData(AppendedFileDataReader appendedFileDataReader)
        {
            var obdiiCapturingData = appendedFileDataReader.GetEmbeddedFileData("CapturedObdiiData.bin", false);
            bool sessionContainsNoPids = obdiiCapturingData == null;

            lock (CapturingPidListLockObject)
            {
                // The list is cleared even when the file has no PID data, so data from an earlier
                // session is never kept.
                CapturingPidList.Clear();
                if (sessionContainsNoPids)
                {
                    return; // No data to read
                }
                    
                using (var memStream = new MemoryStream(obdiiCapturingData.ToArray(), false))
                using (var rdr = new BinaryReader(memStream, Encoding.UTF8, true))
                {
                    // Records are read until the embedded stream is used up, in the order they
                    // were saved.
                    while (memStream.Position < memStream.Length)
                    {
                        ObdiiCustomPidArray data = new ObdiiCustomPidArray();
                        data.LoadFromBinaryReader(rdr);
                        CapturingPidList.Add(data);
                    }
                }
            }
        }

        ///<summary>
        ///Scales the recorded road speed samples to the specified units.
        ///</summary>
        public void ScaleRoadSpeed(UnitBase units)
        {
            _scaledUnits = units;

            // The factors convert km/h to mph and back. Converting with the same unit twice scales
            // the values again.
            var scale = units == RoadSpeedUnits.Mph ? 0.62137119223733 : 1.6093440000000103;
            ScaleRoadSpeed(scale);
        }

        public void Dispose()
        {
            Tracer.WriteLine(TraceLevel.Info, $"SignalHistoryV2: Dispose()", true);
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public void UpdateRpm(double rpm)
        {
            if (!IsCapturing)
            {
                return; // No capturing in progress
            }
            lock (SignalHistoryLockObject)
            {
                // Samples are stamped with the current end of the signal's X range, so they line
                // up with the audio already held.
                _rpm.Add(new PointD(MaxRpmXrange, rpm));
            }
        }

        public void UpdateRoadSpeed(VehicleSpeed roadSpeed)
        {
            if (!IsCapturing)
            {
                return; // No capturing in progress
            }
            lock (SignalHistoryLockObject)
            {
                _roadSpeed.Add(new PointD(MaxRpmXrange, roadSpeed.Value));
            }
        }

        public void UpdateGear(int gear)
        {
            if (!IsCapturing)
            {
                return; // No capturing in progress
            }
            lock (SignalHistoryLockObject)
            {
                // A gear is recorded only when it changes, so repeated reports of the same gear
                // add nothing. With no previous marker, the -1 sentinel makes the first gear
                // always count.
                var currentGear = _gearChanges.Count > 0 ? (int)_gearChanges[_gearChanges.Count - 1].Y : -1;
                if (currentGear != gear)
                {
                    _gearChanges.Add(new PointD(MaxRpmXrange, gear));
                }
            }
        }

        ///<summary>
        ///Sets the rpm samples within the selected region to the specified value.
        ///</summary>
        public void EditRpmSamples(double rpm, RangeD selectedRegion)
        {
            EditSignal(_rpm, rpm, selectedRegion);
        }
        
        ///<summary>
        ///Sets the road speed samples within the selected region to the specified value.
        ///</summary>
        public void EditRoadSpeedSamples(double roadSpeed, RangeD selectedRegion)
        {
            EditSignal(_roadSpeed, roadSpeed, selectedRegion);
        }

        public void RemoveGearSamples(RangeD selectedRegion)
        {
            lock (SignalHistoryLockObject)
            {
                _gearChanges.RemoveAll(p => selectedRegion.Includes(p.X));
            }
        }

        /// <summary>
        /// Get channel indexes that are the microphones and are enabled.
        /// </summary>
        public List<int> GetEnabledMicChannelIndexes()
        {
            var index = new List<int>(4);
            var channelConfiguration = _vibrationSettings.ChannelConfig;
            var microphones = channelConfiguration.ConfigurationBehaviour.GetEnabledVibrationChannels().Where(c=>c.IsMic);
            foreach (var microphone in microphones)
            {
                // ReSharper disable once PossibleInvalidOperationException
                index.Add(channelConfiguration.GetChannelIndex(microphone.ChannelNo.ToString()[0]));
            }
            return index;
        }

        public void VciDeviceNameChanged(string name)
        {
        }

        public void VehicleIdentificationNumberChanged(string vin)
        {
        }

        public void NewPidValueReceived(IObdiiPidLowerRequest aRequest)
        {
            // Only custom OBD requests received while capturing are recorded, and only for PIDs
            // already in the capture list.
            if (aRequest is not ObdiiCustom request || !IsCapturing)
            {
                return;
            }
            
            var time = MaxRpmXrange;
            lock (CapturingPidListLockObject)
            {
                int foundObd2Request = CapturingPidList.FindIndex(x=>x.ObdiiCustom.Equals(request));
                if (foundObd2Request >= 0)
                {
                    ObdiiCustomPidArray updatePidSamples = CapturingPidList[foundObd2Request];
                    updatePidSamples.RecordedPidData = updatePidSamples.RecordedPidData.Add(new PointD(time,request.Result));
                }
            }
        }

        /// <summary>
        /// An update value that is used to update a PID Live Editor whilst the user is scaling values in OBD2 sample graph.
        /// </summary>
        public void NewLiveEditingPidValueReceived(IObdiiPidLowerRequest aRequest)
        {
            // The live editing is done by the ObdiiSampleChartPid GUI control
        }

        public void CapturingListUpdated()
        {
            // The list is not rebuilt when there is no decoder, or when a recording exists but
            // capturing has stopped, so loaded PID data is kept.
            if (_diagnosticDeviceDecoder == null || (SignalActive && !IsCapturing))
            {
                return;
            }

            lock (SignalHistoryLockObject)
            {
                // As this event can occur again and again sold here need to rebuild the whole
                // Captured Obdii list and re-read the values, this is expensive in terms of processing.
                var activeObdCommands = _diagnosticDeviceDecoder.GetActiveObdiiCommands().Select(x => x as ObdiiCustom)
                    .NotNull();
                // Now store them in a different structure
                lock (CapturingPidListLockObject)
                {
                    // This rebuild drops all previously recorded PID samples and starts each
                    // active command with an empty list.
                    CapturingPidList.Clear();
                    foreach (ObdiiCustom active in activeObdCommands)
                    {
                        var data = new ObdiiCustomPidArray()
                        {
                            ObdiiCustom = active,
                            RecordedPidData = ImmutableList<PointD>.Empty
                        };
                        CapturingPidList.Add(data);
                    }
                }
            }
        }

        ///<summary>
        ///Listens to the new communication handler, clearing the captured PID list when there is none.
        ///</summary>
        public void OnVciCommunicationHandlerChanged(VciCommunicationHandler diagnosticDeviceDecoder)
        {
            // The old handler is detached before the new one is attached, so events are not
            // received twice.
            _diagnosticDeviceDecoder?.RemoveEvents(this);

            this._diagnosticDeviceDecoder = diagnosticDeviceDecoder;
            if (diagnosticDeviceDecoder == null)
            {
                lock (CapturingPidListLockObject)
                {
                    CapturingPidList.Clear();
                }
            }

            _diagnosticDeviceDecoder?.AddObdiiListener(this);
        }

        ///<summary>
        ///Concatenates the new signal history onto the current one.
        ///</summary>
        public void Concatenate(Signal input, int signalIndex)
        {
            lock (SignalHistoryLockObject)
            {
                try
                {
                    if (_signal[signalIndex] == null) // Create the signal data...
                    {
                        // The buffer is sized to hold MaximumSignalTime of data at the input's
                        // sample spacing. This is the rolling window that older data falls out of.
                        double maximumSamples = (1.0d / input.ScaleX) * MaximumSignalTime;
                        _signal[signalIndex] = input.CloneEmpty((int)maximumSamples);
                        SignalCreateComplete = true;
                        _signal[signalIndex].Start = 0;
                        _signal[signalIndex].Length = 0;
                        ((SignalS)_signal[signalIndex]).WriteC(input.Data);
                        // The aggregator is rebuilt after the first signal exists, because
                        // MarkerFrequency depends on that signal's ScaleX.
                        _aggregator = new Aggregator(MarkerFrequency);

                        // After the marker signal create the aggregated signal object
                        CreateAggregateSignal(signalIndex);

                        short[] aggregated = _aggregator.Aggregate(((SignalS)input).Data, signalIndex);
                        ((SignalS)_aggregatedSignals[signalIndex].Signal).WriteC(aggregated);
                    }
                    else // Otherwise concatenate data with the existing signal...
                    {
                        ((SignalS)_signal[signalIndex]).WriteC(input.Data);
                        ((SignalS)_signal[signalIndex]).UnwrapC();

                        short[] aggregated = _aggregator.Aggregate(((SignalS)input).Data, signalIndex);
                        ((SignalS)_aggregatedSignals[signalIndex].Signal).WriteC(aggregated);
                        ((SignalS)_aggregatedSignals[signalIndex].Signal).UnwrapC();
                    }

                    // After new data arrives, samples older than the window's start are trimmed
                    // from the RPM, road speed, gear and PID lists.
                    ProcessSignalMarkers();
                }
                catch (OutOfMemoryException e)
                {
                    Tracer.WriteLine(TraceLevel.Info,"Error out of memory in signal history Exception = " + e,true);
                }
            }
        }

        /// <summary>
        /// Get the gear for the specified time
        /// If gear markers are available search through them for the matching time
        /// otherwise assume the first gear in the recording applies for all of it.
        /// or none at all if no markers exist.
        /// </summary>
        /// <param name="time">the zoom time of interest</param>
        /// <returns>the current gear at the time </returns>
        public int GearAt(double time)
        {
            lock (SignalHistoryLockObject)
            {
                // No gear markers gives 0. A time before the first marker or at the end falls
                // through to the last gear.
                if (_gearChanges.Count == 0)
                {
                    return 0;
                }

                if (_gearChanges.Count < 2)
                {
                    return (int)_gearChanges[0].Y;
                }

                for (int i = 0; i < _gearChanges.Count - 1; i++)
                {
                    var m1 = _gearChanges[i];
                    var m2 = _gearChanges[i + 1];
                    if (new RangeD(m1.X, m2.X).Includes(time))
                    {
                        return (int)m1.Y;
                    }
                }

                return (int)_gearChanges[_gearChanges.Count - 1].Y;
            }
        }

        ///<summary>
        ///Returns a new <see cref="ISignalHistory"/> with the same settings, but no data.
        ///</summary>
        public ISignalHistory CloneEmpty(IVibrationSettings vibrationSettings)
        {
            lock (SignalHistoryLockObject)
            {
                // This instance detaches its listeners before the replacement registers, so the
                // controller never notifies both.
                Dispose();
                var roadSpeedUnits = ((Unit)SimpleIoC.Current.Resolve<ICommonOptions>().Option("unit.roadspeed").Value).Base;

                var clonedSignalHistory = new SignalHistory(vibrationSettings, _tachController, roadSpeedUnits,
                    vibrationSettings?.SampleRate)
                {
                    _maxSignalTime = _maxSignalTime
                };

                return clonedSignalHistory;
            }
        }

        ///<summary>
        ///Adds a signal marker at the specified time and updates the history.
        ///</summary>
        public SignalMark RecordMarker()
        {
            lock (SignalHistoryLockObject)
            {
                var time = MaxRpmXrange;

                // Markers are unique by start time; a duplicate returns null and adds nothing.
                if (_signalMarkers.Any(m => m.Start == time))
                {
                    return null;
                }

                var marker = new SignalMark(time, time);

                _signalMarkers.Add(marker);
                // Markers are kept sorted so stepping with Back and Forward follows time order.
                _signalMarkers.Sort();

                return marker;
            }
        }

        ///<summary>
        ///Adds a signal marker at the specified time and updates the history.
        ///</summary>
        public SignalMark RecordMarker(double time)
        {
            lock (SignalHistoryLockObject)
            {
                var marker = new SignalMark(time, time);

                if (_signalMarkers.Any(m => m.Start == time))
                {
                    return null;
                }

                _signalMarkers.Add(marker);
                _signalMarkers.Sort();

                return marker;
            }
        }

        ///<summary>
        ///Removes the closest signal marker in the specified time.
        ///</summary>
        public SignalMark RemoveMarker(double time)
        {
            lock (SignalHistoryLockObject)
            {
                var marker = GetClosestMarker(time);

                if (marker != null)
                {
                    _signalMarkers.Remove(marker);
                    return marker;
                }

                return null;
            }
        }

        ///<summary>
        ///Removes the closest signal marker in the specified time.
        ///</summary>
        public void RemoveMarker(SignalMark signalMarker)
        {
            lock (SignalHistoryLockObject)
            {
                _signalMarkers.Remove(signalMarker);
            }
        }

        ///<summary>
        ///Sets the current marker back.
        ///</summary>
        public void Back()
        {
            lock (SignalHistoryLockObject)
            {
                if (_signalMarkerCurrentValue - 1 >= 0)
                {
                    _signalMarkerCurrentValue--;
                }
            }
        }

        ///<summary>
        ///Sets the current marker forwards.
        ///</summary>
        public void Forward()
        {
            lock (SignalHistoryLockObject)
            {
                if (_signalMarkerCurrentValue + 1 < _signalMarkers.Count)
                {
                    _signalMarkerCurrentValue++;
                }
            }
        }

        public SignalF[] SubSignalSectionAtTime(double time, double duration, bool getRpmRoadSpeed, out double rpm,
            out double roadSpeed)
        {
            lock (SignalHistoryLockObject)
            {
                rpm = -1;
                roadSpeed = -1;

                // The requested window is clipped to the recorded range; when nothing is left,
                // null is returned.
                time = Math.Max(RangeX.Low, time);
                duration = Math.Min(RangeX.High - time, duration);

                if (duration <= 0)
                {
                    return null;
                }

                if (getRpmRoadSpeed)
                {
                    rpm = GetAverageRpm(_rpm, time, time + duration);
                    roadSpeed = GetAverageRpm(_roadSpeed, time, time + duration);
                    if (_scaledUnits != RoadSpeedUnits.Mph)
                    {
                        // Road speed is always reported in mph here, whatever the display units
                        // are.
                        roadSpeed = roadSpeed.ConvertKphToMph();
                    }
                }

                var filteredSubSignals = new List<SignalF>();
                var filterParameters = _vibrationSettings.AdvancedOptions.GetFilterParameters();
                // When a filter is active, up to 10000 extra samples are taken on each side, so
                // filter edge effects fall outside the part that is kept.
                var filterMaxAdvance = filterParameters.Filter == Velbebex.Automotive.DSP.FilterController.Filter.None ? 0 : 10000;   // samples of filter room before and after

                foreach (var signal in _signal)
                {
                    if (signal == null)
                    {
                        // A null entry keeps the output aligned with the channel indexes.
                        filteredSubSignals.Add(null);
                        continue;
                    }

                    // indexes to the signal left of time and right of end, with some filter room around
                    int indexOfStart = signal.ConvertX(Math.Max(signal.OffsetX, time));
                    int indexOfEnd = signal.ConvertX(Math.Min(signal.OffsetX + (signal.ScaleX * signal.Length),
                        time + duration));

                    var filterStartIndex = Math.Max(0, indexOfStart - filterMaxAdvance);
                    var filterEndIndex = Math.Min(signal.Length - 1, indexOfEnd + filterMaxAdvance);

                    var subSignal = ((SignalS)signal).SubSignal(filterStartIndex, filterEndIndex);

                    var filteredSubSignal = filterParameters.ApplyFilter(new SignalF(subSignal));
                    // The filtered copy takes the sub signal's X offset so its times line up with
                    // the source signal.
                    filteredSubSignal.OffsetX = subSignal.OffsetX;

                    // now that we have filtered the whole region with a little room, cut back to the region wanted
                    filteredSubSignals.Add(filteredSubSignal.SubSignal(indexOfStart - filterStartIndex,
                        indexOfEnd - filterStartIndex));
                }

                return filteredSubSignals.ToArray();
            }
        }

        /// <summary>
        /// Get the peak total value across the enabled microphone channels.
        /// (With zipping, the total of all channels is considered together at each samples time, so
        /// this may not be exactly right but is close.)
        /// </summary>
        /// <returns>peak total intensity</returns>
        public double PeakTotalMicrophoneIntensity()
        {
            var enabledMicChannels = GetEnabledMicChannelIndexes();
            
            // A channel is included when its index is in the channel list and its slot has a
            // signal.
            var enabledMicSignals =  _signal
                .Where((signal,index) => signal != null && enabledMicChannels.Contains(index))
                .Select(signal=>new SignalF((BrivaVik.Signals.SignalS)signal).Data);
            
            // now all the channels are in an enumerable with an enumerable of the points,
            // sum zipping again is used to add the signal points up
            
            // ReSharper disable once PossibleMultipleEnumeration
            return enabledMicSignals.ZipMany().Select(series => Math.Abs(series.Select(d => (double)d).Sum()))
                .Max();
        }

        /// <summary>
        /// Set a delegate that can should return true when obdii data should be captured/updated.
        /// </summary>
        /// <param name="capturingDelegate"></param>
        public void SetIsCapturing(Func<bool> capturingDelegate)
        {
            _isCapturing = capturingDelegate;
        }
        
        ///<summary>
        ///Releases the current signal off the object.
        ///</summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _tachController.RemoveEventListener(this);
                _tachController.RemoveVciCommunicationHandlerChangedListener(this);
                _diagnosticDeviceDecoder?.RemoveEvents(this);
            }
        }

        ///<summary>
        /// Finds the average RPM between a certain time span (based on time in, not rpm).
        ///</summary>
        private static double GetAverageRpm(List<PointD> rpm, double foff, double off)
        {
            if (rpm.Count == 0)
            {
                return 0;
            }

            // The end of the window is clamped to the last sample time, so a window past the data
            // is averaged over the part that has data.
            if (off > rpm[rpm.Count - 1].X)
            {
                off = rpm[rpm.Count - 1].X;
            }

            double a = 0;
            bool found = false;
            for (int i = 1; i < rpm.Count; i++)
            {
                var p = rpm[i];
                var prior = rpm[i - 1];

                // This is a time-weighted average that treats each sample's value as holding until
                // the next sample. Example: samples (0,1000) and (2,3000) over the window 1 to 2
                // give (2-1)*1000/1 = 1000.
                if (foff < p.X)
                {
                    if (!found)
                    {
                        a += (p.X - foff) * prior.Y;
                        found = true;
                    }
                    else
                    {
                        a += (p.X - prior.X) * prior.Y;
                    }
                }

                if (off < p.X)
                {
                    // Part of the last interval overshoots the end time; this subtracts (p.X -
                    // off) times the earlier value to remove it.
                    a += (off - p.X) * prior.Y;
                    break;
                }
            }

            // A window whose start equals its clamped end divides by zero. The result is then NaN
            // or infinity rather than an exception.
            return a / (off - foff);
        }

        /// <summary>
        /// Load a list of signal markers from the binary source.
        /// </summary>
        private static List<SignalMark> LoadMarkers(BinaryReader reader)
        {
            int markerCount = ReadCount(reader, 2 * sizeof(double)); // Number of signal markers...
            Tracer.WriteLine(TraceLevel.Info, "Loading " + markerCount + " signal history markers", true);
            var signalMarkers = new List<SignalMark>();
            for (int loop = 0; loop < markerCount; loop++)
            {
                double markerStart = reader.ReadDouble();
                double markerEnd = reader.ReadDouble();
                signalMarkers.Add(new SignalMark(markerStart, markerEnd));
            }

            return signalMarkers;
        }

        /// <summary>
        /// Load RPM from binary file.
        /// </summary>
        private static List<PointD> LoadRpm(BinaryReader reader)
        {
            int rpmCount = ReadCount(reader, 2 * sizeof(double)); // Number of rpm markers...
            Tracer.WriteLine(TraceLevel.Info, "Loading " + rpmCount + " RPM markers", true);
            var rpm = new List<PointD>();
            for (int loop = 0; loop < rpmCount; loop++)
            {
                double xValue = reader.ReadDouble();
                double yValue = reader.ReadDouble();
                rpm.Add(new PointD(xValue, yValue));
            }

            return rpm;
        }
        
        /// <summary>
        /// Load RPM from binary file, where each sample is saved with a count of values.
        /// </summary>
        private static List<PointD> LoadRpmV3(BinaryReader reader)
        {
            // Each RPM entry is a time, a value count and at least one value, so the smallest
            // entry is 2 * 8 + 4 = 20 bytes; that minimum is what the count is checked against.
            int rpmCount = ReadCount(reader, 2 * sizeof(double) + sizeof(int)); // Number of rpm markers...
            Tracer.WriteLine(TraceLevel.Info, "Loading " + rpmCount + " RPM markers", true);
            var rpm = new List<PointD>();
            for (int loop = 0; loop < rpmCount; loop++)
            {
                double xValue = reader.ReadDouble();
                // Only the first value of each entry is kept; any extra values are read and
                // discarded so the reader stays aligned with the next entry.
                int readCount = ReadCount(reader, sizeof(double));
                if (readCount < 1)
                {
                    throw new InvalidDataException($"Invalid RPM value count {readCount} in recording");
                }
                double firstValue = reader.ReadDouble();
                for (int i = 1; i < readCount; i++) {
                    reader.ReadDouble();
                }
                rpm.Add(new PointD(xValue, firstValue));
            }
            return rpm;
        }

        /// <summary>
        /// Reads an item count and checks it against the data left in the stream.
        /// </summary>
        private static int ReadCount(BinaryReader reader, int itemSize)
        {
            int count = reader.ReadInt32();
            var stream = reader.BaseStream;
            // The count is checked against the bytes left before any allocation, so a corrupt or
            // truncated recording fails with InvalidDataException instead of allocating or looping
            // on a huge or negative count. The multiplication is done in long so that, for
            // example, 300,000,000 items of 16 bytes cannot overflow int and pass the check.
            if (count < 0 || (stream.CanSeek && (long)count * itemSize > stream.Length - stream.Position))
            {
                throw new InvalidDataException($"Invalid item count {count} in recording");
            }

            return count;
        }
        
        /// <summary>
        /// Load road speed from binary file.
        /// </summary>
        private static List<PointD> LoadRoadSpeed(BinaryReader reader, int minor)
        {
            var roadSpeed = new List<PointD>();
            // Recordings older than minor version 4 have no road speed block, so nothing is read
            // and the list stays empty.
            if (minor >= 4)
            {
                int rpmCount = ReadCount(reader, 2 * sizeof(double)); // Number of speed markers...
                Tracer.WriteLine(TraceLevel.Info, $"Loading {rpmCount} speed markers", true);
                roadSpeed = new List<PointD>();
                for (int loop = 0; loop < rpmCount; loop++)
                {
                    // Road speed is stored with Y before X, the opposite of RPM, so this order
                    // must match SaveRoadSpeed.
                    double yValue = reader.ReadDouble();
                    double xValue = reader.ReadDouble();
                    roadSpeed.Add(new PointD(xValue, yValue));
                }
            }

            return roadSpeed;
        }
        
        /// <summary>
        /// Load GearChanges from binary file.
        /// Gears saved before minor version 3 were stored as zero based indexes.
        /// </summary>
        private static List<PointD> LoadGearChanges(BinaryReader reader, int minor)
        {
            int rpmCount = ReadCount(reader, 2 * sizeof(double)); // Number of gear markers...
            Tracer.WriteLine(TraceLevel.Info, "Loading " + rpmCount + " gear changes", true);
            var rpm = new List<PointD>();
            for (int loop = 0; loop < rpmCount; loop++)
            {
                // Gear changes are also stored with Y before X, matching SaveGearChanges.
                double yValue = reader.ReadDouble(); 
                if (minor < 3)
                {
                    // Example: a third gear saved as 2 by a recording older than minor version 3
                    // is read back here as 3.
                    yValue++; // Marker was saved before version 3 and gear saved as zero based index. 
                }

                double xValue = reader.ReadDouble(); 
                rpm.Add(new PointD(xValue, yValue));
            }

            return rpm;
        }

        /// <summary>
        /// Save a list of signals markers to a binary file.
        /// </summary>
        private static void SaveSignalMarkers(IReadOnlyCollection<SignalMark> signalMarkers, BinaryWriter writer)
        {
            int markerCount = signalMarkers.Count;
            Tracer.WriteLine(TraceLevel.Info, "Saving " + markerCount + " Markers", true);
            writer.Write(markerCount);

            foreach (SignalMark signalMarker in signalMarkers)
            {
                writer.Write(signalMarker.Start);
                writer.Write(signalMarker.End);
            }
        }
        
        private static void SaveRpm(IReadOnlyCollection<PointD> rpm, BinaryWriter writer)
        {
            int rpmCount = rpm.Count;
            Tracer.WriteLine(TraceLevel.Info, rpmCount + " RPM Markers Saved", true);
            writer.Write(rpmCount);
            foreach (PointD p in rpm)
            {
                writer.Write(p.X);
                // The value count is always written as 1, matching the entry layout that LoadRpmV3
                // expects.
                writer.Write(1);
                writer.Write(p.Y);
            }
        }

        private static void SaveRoadSpeed(IReadOnlyCollection<PointD> roadSpeed, BinaryWriter writer)
        {
            int pointsCount = roadSpeed.Count;
            Tracer.WriteLine(TraceLevel.Info, $"{pointsCount} Road Speed Markers Saved" , true);
            writer.Write(pointsCount);
            foreach (PointD p in roadSpeed)
            {
                writer.Write(p.Y);
                writer.Write(p.X);
            }
        }

        private static void SaveGearChanges(IReadOnlyCollection<PointD> gears,BinaryWriter writer)
        {
            int pointCount = gears.Count;
            Tracer.WriteLine(TraceLevel.Info, $"Number of gear changes {pointCount}",true);
            writer.Write(pointCount);
            foreach (PointD value in gears)
            {
                writer.Write(value.Y);
                writer.Write(value.X);
            }
        }

        /// <summary>
        /// Adds the captured OBD II data to the files to embed.
        /// </summary>
        private static void SaveObdiiData(ISignalHistorySavable signalHistory, Dictionary<string, byte[]> filesToEmbed)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            using (BinaryWriter memoryWriter = new BinaryWriter(memoryStream, Encoding.UTF8, true))
            {
                foreach (var pidData in signalHistory.ObdiiPids)
                {
                    ObdiiCustomPidArray.SaveToBinaryWriter(memoryWriter, pidData.RecordedPidData, pidData.ObdiiCustom);
                }
                byte[] memoryStreamBuffer = memoryStream.ToArray();
                filesToEmbed["CapturedObdiiData.bin"] = memoryStreamBuffer;
            }
        }

        private static int LoadMaxSignalTime(BinaryReader reader, int minor)
        {
            // Recordings older than minor version 4 have no stored maximum signal time, and no
            // bytes are consumed for it.
            if (minor < 4)
            {
                return DefaultMaxSignalTime;
            }

            return reader.ReadInt32();
        }

        private static Signal[] LoadSignalArray(BinaryReader reader, ChannelConfiguration<NvhChannelConfigurationBehaviour> channelConfiguration)
        {
            var channelNos = channelConfiguration.ConfigurationBehaviour.GetVibrationChannels(new NoValidation());
            var signal = new Signal[4];
            foreach (var channelNo in channelNos)
            {
                // Each signal is placed at its channel's index, so the array keeps the fixed four
                // slots and channels that are not configured stay null.
                int index = channelConfiguration.GetChannelIndex(channelNo.ToString()[0]);
                signal[index] = BrivaVik.Signals.Signal.LoadOne(reader);
            }
            return signal;
        }

        /// <summary>
        /// Produces sample times from zero up to the end time at the given step, ending with the end time.
        /// </summary>
        private static IEnumerable<PointD> GetRpm(double end, double step)
        {
            // The end time is always the last sample, even when the step does not land on it
            // exactly.
            for (double time = 0; time < end; time += step)
            {
                yield return new PointD(time, 0);
            }

            yield return new PointD(end, 0);
        }

        ///<summary>
        ///Gets the closest signal marker within the tolerance of the specified time.
        ///</summary>
        private SignalMark GetClosestMarker(double time, double tolerance = 0.2)
        {
            // Only markers within the tolerance (0.2 by default) are considered; the nearest of
            // those is removed.
            var markers = from marker in _signalMarkers
                where Math.Abs(marker.Start - time) < tolerance
                select marker;

            return markers?.ElementAtMin(m => Math.Abs(m.Start - time));
        }

        ///<summary>
        ///Monitors the signal history for any old data and dumps it out of the signal window.
        ///</summary>
        private void ProcessSignalMarkers()
        {
            lock (SignalHistoryLockObject)
            {
                var minimum = RangeX.Low;

                _rpm.RemoveAll(p =>
                    p.X < minimum);
                _roadSpeed.RemoveAll(p =>
                    p.X < minimum);
                _gearChanges.RemoveAll(p =>
                    p.X < minimum);

                // The PID list lock is taken inside the signal history lock; other code that takes
                // both locks must take them in the same order.
                lock (CapturingPidListLockObject)
                {
                    foreach (var obd2Data in CapturingPidList)
                    {

                        var remove =
                            obd2Data.RecordedPidData.RemoveAll(p => p.X < minimum);
                        obd2Data.RecordedPidData = remove;
                    }
                }
            }
        }

        ///<summary>
        ///Multiplies all road speed samples by the scaling factor.
        ///</summary>
        private void ScaleRoadSpeed(double scalingFactor)
        {
            int markerCounter = 0;

            while (markerCounter < _roadSpeed.Count)
            {
                var marker = _roadSpeed[markerCounter];
                marker.Y *= scalingFactor;
                _roadSpeed[markerCounter] = marker;
                markerCounter++;
            }
        }

        /// <summary>
        /// Combines the signals into one, alternately taking the maximum and minimum sample across them.
        /// </summary>
        private Signal MaxSignal(Signal[] signal)
        {
            int count = signal.Length;
            if (count == 0)
            {
                return null;
            }

            if (count == 1)
            {
                return signal.First();
            }

            // The combined signal is only as long as the shortest input.
            var size = signal.Min(s => s.Length);
            var sig = signal.Cast<SignalS>().ToArray();
            var famax = signal.ElementAtMax(s => s.RangeY.Length).CloneEmpty();

            short[] samples = new short[size];
            for (int i = 0; i < size; i++)
            {
                short[] tmp = new short[count];

                for (int j = 0; j < count; j++)
                {
                    // Each channel is rescaled to the Y scale of the channel with the largest Y
                    // range, so the raw short values can be compared directly.
                    tmp[j] = (short)(sig[j].Data[i] * (sig[j].ScaleY / famax.ScaleY));
                }

                // Even samples take the maximum and odd samples the minimum, which keeps both
                // envelope edges of the min/max pairs the aggregation produces.
                short sample = i % 2 != 0 ? tmp.Min() : tmp.Max();
                samples[i] = sample;
            }

            ((SignalS)famax).Data = samples;
            return famax;
        }

        /// <summary>
        /// Creates the aggregator and the aggregated signals of all existing channel signals.
        /// </summary>
        private void Init()
        {
            lock (SignalHistoryLockObject)
            {
                _aggregator = new Aggregator(MarkerFrequency);
                for (int index = 0; index < 4; index++)
                {
                    if (index < _signal.Length && _signal[index] != null)
                    {
                        CreateAggregateSignal(index);
                        ((SignalS)_aggregatedSignals[index].Signal).Data = _aggregator.Aggregate(((SignalS)_signal[index]).Data, index);
                    }
                }
            }
        }

        /// <summary>
        /// Create an aggregated signal object of the channel data from the recording.
        /// </summary>
        private void CreateAggregateSignal(int signalIndex)
        {
            var config = GetBoxConfiguration(signalIndex);

            var isMicrophone = config.Sensor.IsMicrophone;
            double calibrationValue = isMicrophone
                ? 0.045
                : config.CalibrationValue;

            double maximumSamples = (1.0d / _signal[signalIndex].ScaleX) * MaximumSignalTime;

            // The aggregated buffer holds two values per marker interval. Example: with ScaleX
            // 1/44100 s, 50 units of time and a marker frequency of 100, that gives 2 * 22050 =
            // 44100 samples.
            _aggregatedSignals[signalIndex].Signal = _signal[signalIndex].CloneEmpty((2 * (int)(maximumSamples / MarkerFrequency)));
            _aggregatedSignals[signalIndex].Signal.Start = 0;
            _aggregatedSignals[signalIndex].Signal.Length = 0;

            // Each output pair spans MarkerFrequency input samples, so each output sample covers
            // half of that time.
            _aggregatedSignals[signalIndex].Signal.ScaleX = ((_signal[signalIndex].ScaleX * MarkerFrequency) / 2.0d);
            _aggregatedSignals[signalIndex].Signal.ScaleY = _signal[signalIndex].ScaleY / calibrationValue;
            _aggregatedSignals[signalIndex].Signal.UnitY = isMicrophone ? BrivaVik.Units.StaticUnits.Pressure : GForceBase.Instance;
            _aggregatedSignals[signalIndex].IsMic = isMicrophone;
        }

        private void EditSignal(List<PointD> signal, double value, RangeD selectedRegion)
        {
            lock (SignalHistoryLockObject)
            {
                var selectedRange = selectedRegion.Intersection(RangeX);

                foreach (var x in Enumerable.Range(0, signal.Count))
                {
                    if (selectedRange.Includes(signal[x].X))
                    {
                        signal[x] = new PointD(signal[x].X, value);
                    }
                }
            }


        }

        private NvhBoxConfiguration GetBoxConfiguration(int signalIndex)
        {
            var behaviour = _vibrationSettings.ChannelConfig.ConfigurationBehaviour;
            // The channel type is parsed from the Tag of the configuration entry at this index; a
            // Tag that is not numeric throws.
            var channelType = int.Parse((behaviour.GetCurrentConfiguration().ToArray()[signalIndex]).Tag.ToString());
            var interfaceIndex = behaviour.GetInterfaceIndex(channelType);
            return _vibrationSettings.NvhHardwareConfiguration.NvhBoxConfigurations[interfaceIndex];
        }
    }
}
