/*
 * Declares bindings to the native "ps4000" library, plus thin managed wrappers that turn Boolean
 * and enum arguments into the Int16 values the native entry points take, derive array counts, and
 * read text out of byte buffers. The structs use sequential layout with Pack = 1, so their field
 * order is the layout handed to native code, whether passed by value, by ref or as arrays. A
 * DriverHandle returned by OpenUnit is passed to every later call, and closing it calls CloseUnit
 * only for a positive handle value before resetting it to zero. The Version property queries
 * GetUnitInfo with a zero handle, and FileName resolves the library file through DriverTools.
 */
using System;
using System.Security;
using System.Text;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Velbebex.Drivers
{
    public static class PS4000
    {

        #region Constants

        private const VoltageRanges PS4000_DEFAULT_RANGE = VoltageRanges.Range100V;
        private const Int32 PS4000_MAX_OVERSAMPLE_8BIT = 256;   // max value for averaging low level stitching
        /// <summary>
        /// Sample values are bounded by plus or minus 32512, which is narrower than the Int16
        /// range, so PS4000_LOST_DATA at -32768 (Int16.MinValue) can never be mistaken for a real
        /// reading.
        /// </summary>
        private const Int32 PS4000_MAX_VALUE = 32512;
        private const Int32 PS4000_MIN_VALUE = -32512;
        private const Int32 PS4000_LOST_DATA = -32768;  // error code returned from ADC
        /// <summary>
        /// The external range reaches plus or minus 32767, so it is wider than the channel range
        /// above by 255 counts at each end.
        /// </summary>
        private const Int32 PS4000_EXT_MAX_VALUE = 32767;
        private const Int32 PS4000_EXT_MIN_VALUE = -32767;
        /// <summary>
        /// 16777215 is 2^24 - 1 and the delay limit 8388607 below is 2^23 - 1, so both are the
        /// largest values that fit in 24 and 23 bits.
        /// </summary>
        private const Int32 MAX_PULSE_WIDTH_QUALIFIER_COUNT = 16777215;
        private const Int32 MAX_DELAY_COUNT = 8388607;
        private const Int32 MAX_SIG_GEN_BUFFER_SIZE = 8192;
        private const Int32 MIN_SIG_GEN_BUFFER_SIZE = 10;
        private const Int32 MIN_DWELL_COUNT = 10;
        /// <summary>
        /// Evaluates to 2^30 - 1 = 1073741823.
        /// </summary>
        private const Int32 MAX_SWEEPS_SHOTS = ((1 << 30) - 1);
        private const Single PS4000_SINE_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_SQUARE_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_TRIANGLE_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_SINC_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_RAMP_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_HALF_SINE_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_GAUSSIAN_MAX_FREQUENCY = 20000000.0f;
        private const Single PS4000_MIN_FREQUENCY = 0.03f;
        /// <summary>
        /// Every DllImport and the FileName property use this name, and the runtime loader adds the
        /// platform's file naming when it resolves it, for example ps4000.dll on Windows.
        /// </summary>
        private const String DRIVER_LIBRARY = "ps4000";
        private const Int32 PS4000_HARDWARE_RESOLUTION = 8;
        private const Int64 PS4000_MEMORY_LENGTH = 128000000;
        private const Int64 PS4000_MAX_SAMPLING_RATE = 1000000000;
        private const Int32 PS4000_CHANNEL_COUNT = 2;
        private const Boolean PS4000_DEFAULT_DC_COUPLED = false;

        #endregion

        #region Interop

        #region Data types

        /// <summary>
        /// Native layout for one trigger condition: seven int-sized enum fields in this exact order
        /// with no padding, so reordering or inserting a field changes what the native side reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerConditions
        {
            public TriggerStates ChannelA;
            public TriggerStates ChannelB;
            public TriggerStates ChannelC;
            public TriggerStates ChannelD;
            public TriggerStates External;
            public TriggerStates Auxiliary;
            public TriggerStates PulseWidthQualifier;

            /// <summary>
            /// Sets all seven fields, the pulse-width-qualifier field included, to one state;
            /// SetTriggerSource starts from DontCare here and then raises a single field to True.
            /// </summary>
            public TriggerConditions(TriggerStates all)
                : this(all, all, all, all, all, all, all)
            { }

            public TriggerConditions(TriggerStates channelA, TriggerStates channelB, TriggerStates channelC, TriggerStates channelD, TriggerStates external, TriggerStates auxiliary, TriggerStates pulseWidthQualifier)
            {
                this.ChannelA = channelA;
                this.ChannelB = channelB;
                this.ChannelC = channelC;
                this.ChannelD = channelD;
                this.External = external;
                this.Auxiliary = auxiliary;
                this.PulseWidthQualifier = pulseWidthQualifier;
            }

            public override String ToString()
            {
                return String.Format("(A: {0}, B: {1}, C: {2}, D: {3}, Ext: {4}, Aux: {5}, Pwq: {6})", this.ChannelA, this.ChannelB, this.ChannelC, this.ChannelD, this.External, this.Auxiliary, this.PulseWidthQualifier);
            }
        }

        /// <summary>
        /// Same per-source layout as TriggerConditions without the trailing pulse-width-qualifier
        /// field, so the two structs cannot be swapped when passed as arrays.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PulseWidthQualifierConditions
        {
            public TriggerStates ChannelA;
            public TriggerStates ChannelB;
            public TriggerStates ChannelC;
            public TriggerStates ChannelD;
            public TriggerStates External;
            public TriggerStates Auxiliary;

            public PulseWidthQualifierConditions(TriggerStates all)
                : this(all, all, all, all, all, all)
            { }

            public PulseWidthQualifierConditions(TriggerStates channelA, TriggerStates channelB, TriggerStates channelC, TriggerStates channelD, TriggerStates external, TriggerStates auxiliary)
            {
                this.ChannelA = channelA;
                this.ChannelB = channelB;
                this.ChannelC = channelC;
                this.ChannelD = channelD;
                this.External = external;
                this.Auxiliary = auxiliary;
            }
        }

        /// <summary>
        /// Field order is upper threshold, its hysteresis, lower threshold, its hysteresis, then
        /// channel and mode; the constructors take channel and mode first but must store them last
        /// to match this layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerChannelProperties2
        {
            public Int16 Upper;
            public UInt16 UpperHysteresis;
            public Int16 Lower;
            public UInt16 LowerHysteresis;
            public Channels Channel;
            public ThresholdModes Mode;

            /// <summary>
            /// Uses one threshold for both levels: (ChannelA, mode, 1000, 50) yields Upper = Lower
            /// = 1000 and both hysteresis values 50.
            /// </summary>
            public TriggerChannelProperties2(Channels channel, ThresholdModes mode, Int16 both, UInt16 hysteresis)
                : this(channel, mode, both, both, hysteresis)
            { }

            /// <summary>
            /// Passes the single hysteresis value to both the upper and lower hysteresis fields.
            /// </summary>
            public TriggerChannelProperties2(Channels channel, ThresholdModes mode, Int16 upper, Int16 lower, UInt16 hysteresis)
                : this(channel, mode, upper, hysteresis, lower, hysteresis)
            { }

            public TriggerChannelProperties2(Channels channel, ThresholdModes mode, Int16 upper, UInt16 upperHysteresis, Int16 lower, UInt16 lowerHysteresis)
            {
                this.Upper = upper;
                this.UpperHysteresis = upperHysteresis;
                this.Lower = lower;
                this.LowerHysteresis = lowerHysteresis;
                this.Channel = channel;
                this.Mode = mode;
            }

            public override String ToString()
            {
                return String.Format("({0}: {1} U:({2},{3}) L:({4},{5}))", this.Channel, this.Mode, this.Upper, this.UpperHysteresis, this.Lower, this.LowerHysteresis);
            }
        }

        /// <summary>
        /// Explicit Size = 2 makes the struct marshal exactly like the native 16-bit handle, so it
        /// can appear directly in signatures and as an out parameter. As a value type each copy
        /// holds its own number: closing one copy zeroes only that copy, and other copies keep the
        /// old value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2)]
        public struct DriverHandle : IDisposable
        {
            /// <summary>
            /// Zero marks a closed handle; IsClosed tests for exactly this value.
            /// </summary>
            private const Int16 closedHandle = 0;

            private Int16 handle;

            public Int16 UnsafeHandle
            {
                get { return this.handle; }
            }

            internal DriverHandle(Int16 unsafeHandle)
            {
                this.handle = unsafeHandle;
            }

            public Boolean IsClosed { get { return this.handle == closedHandle; } }

            /// <summary>
            /// Negative values also count as invalid, so CloseHandle skips the native call for them
            /// as well as for zero.
            /// </summary>
            public Boolean IsInvalid { get { return this.handle <= 0; } }

            public void Close()
            {
                this.CloseHandle();
            }

            void IDisposable.Dispose()
            {
                this.CloseHandle();
            }

            public override Boolean Equals(Object obj)
            {
                // Two handles are equal only when they hold the same raw number; a closed handle
                // equals any other closed handle.
                return (obj is DriverHandle) && this.handle.Equals(((DriverHandle)obj).handle);
            }

            public override Int32 GetHashCode()
            {
                return this.handle.GetHashCode();
            }

            public override String ToString()
            {
                return this.handle.ToString();
            }

            /// <summary>
            /// Calls CloseUnit only for a positive handle, then resets the number to zero in every
            /// case, so a second Close on the same variable makes no native call. The status
            /// returned by CloseUnit is discarded.
            /// </summary>
            private void CloseHandle()
            {
                if (!this.IsInvalid)
                    CloseUnit(this);

                this.handle = closedHandle;
            }
        }

        public enum EtsModes : int
        {
            PS4000_ETS_OFF = 0,
            PS4000_ETS_FAST = 1, // Version for capture times upto 10 ms
            PS4000_ETS_SLOW = 2, // Version for capture times greater than 10 ms
            PS4000_ETS_MODES_MAX = 3
        }

        public enum HoldOffTypes : int
        {
            Time = 0
        }

        public enum PostProcessingModes : int
        {
            None = 0,
            Aggregate = 1,
            Decimate = 2
        }

        public enum Probes : int
        {
            None = 0,
            CurrentClamp10A = 1,
            CurrentClamp1000A = 2,
            TemperatureSensor = 3,
            CurrentMeasuringDevice = 4,
            PressureSensor50Bar = 5,
            PressureSensor5Bar = 6,
            OpticalSwitch = 7,
            Unknown = 8       // Function call failed as not supported by this device
        }

        public enum PulseWidthTypes : int
        {
            PW_TYPE_NONE = 0,
            PW_TYPE_LESS_THAN = 1,
            PW_TYPE_GREATER_THAN = 2,
            PW_TYPE_IN_RANGE = 3,
            PW_TYPE_OUT_OF_RANGE = 4
        }

        public enum SignalGeneratorIndexModes : int
        {
            SINGLE = 0,
            DUAL = 1,
            QUAD = 2,
            MAX_INDEX_MODES = 3
        }

        public enum SignalGeneratorTriggerSources : int
        {
            SIGGEN_NONE = 0,
            SIGGEN_SCOPE_TRIG = 1, // Scope trig = trigger out; AWG trig = digital input
            SIGGEN_AUX_IN = 2,
            SIGGEN_EXT_IN = 3, // EXT on 4000-Series probes
            SIGGEN_SOFT_TRIG = 4
        }

        public enum SignalGeneratorTriggerTypes : int
        {
            SIGGEN_RISING = 0,
            SIGGEN_FALLING = 1,
            SIGGEN_GATE_HIGH = 2,
            SIGGEN_GATE_LOW = 3
        }

        public enum SweepTypes : int
        {
            UP = 0,
            DOWN = 1,
            UPDOWN = 2,
            DOWNUP = 3,
            MAX_SWEEP_TYPES = 4
        }

        public enum TriggerStates : int
        {
            DontCare = 0,
            True = 1,
            False = 2
        }

        public enum WaveTypes : int
        {
            PS4000_SINE = 0,
            PS4000_SQUARE = 1,
            PS4000_TRIANGLE = 2,
            PS4000_RAMP_UP = 3,
            PS4000_RAMP_DOWN = 4,
            PS4000_SINC = 5,
            PS4000_GAUSSIAN = 6,
            PS4000_HALF_SINE = 7,
            PS4000_DC_VOLTAGE = 8,
            PS4000_WHITE_NOISE = 9,
            MAX_WAVE_TYPES = 10
        }

        /// <summary>
        /// The native library calls back through these delegate types. The caller must keep the
        /// delegate instance referenced until the callback has run, because the marshalled function
        /// pointer becomes invalid once the delegate is garbage collected.
        /// </summary>
        public delegate void ps4000BlockReady(DriverHandle handle, VelbebexStatus status, IntPtr pParameter);

        public delegate void ps4000DataReady(DriverHandle handle, Int32 noOfSamples, Int16 overflow, UInt32 triggerAt, Int16 triggered, IntPtr pParameter);

        public delegate void ps4000StreamingReady(DriverHandle handle, Int32 noOfSamples, UInt32 startIndex, Int16 overflow, UInt32 triggerAt, Int16 triggered, Int16 autoStop, IntPtr pParameter);

        #endregion

        #region Methods
        /// <summary>
        /// Fills the two-byte DriverHandle directly through the out parameter.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000OpenUnit")]
        public static extern VelbebexStatus OpenUnit(out DriverHandle handle);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000OpenUnitAsync")]
        public static extern VelbebexStatus OpenUnitAsync(out Int16 status);

        /// <summary>
        /// Kept private; OpenUnitProgress wraps it and converts the Int16 completion flag into a
        /// Boolean.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000OpenUnitProgress")]
        private static extern VelbebexStatus _OpenUnitProgress(out DriverHandle handle, out Int16 progressPercent, out Int16 complete);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000CloseUnit")]
        public static extern VelbebexStatus CloseUnit(DriverHandle handle);

        /// <summary>
        /// Takes a raw byte pointer rather than an array so that GetUnitInfo can pass null with
        /// length zero and receive only the required size.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetUnitInfo")]
        private static extern unsafe VelbebexStatus _GetUnitInfo(DriverHandle handle, byte* infoStr, Int16 strLength, out Int16 requiredSize, VelbebexInfo info);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000FlashLed")]
        public static extern VelbebexStatus FlashLed(DriverHandle handle, Int16 start);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000IsLedFlashing")]
        public static extern VelbebexStatus IsLedFlashing(DriverHandle handle, out Int16 status);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000MemorySegments")]
        public static extern VelbebexStatus MemorySegments(DriverHandle handle, UInt16 nSegments, out Int32 nMaxSamples);

        /// <summary>
        /// The native call takes Int16 flags for enabled and DC coupling; SetChannel converts
        /// Booleans to 1 or 0.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetChannel")]
        private static extern VelbebexStatus _SetChannel(DriverHandle handle, Channels channel, Int16 enabled, Int16 dc, VoltageRanges range);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetTimebase")]
        public static extern VelbebexStatus GetTimebase(DriverHandle handle, UInt32 timebase, Int32 noSamples, out Int32 timeIntervalNanoseconds, Int16 oversample, out Int32 maxSamples, UInt16 segmentIndex);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetPulseWidthQualifier")]
        private static extern VelbebexStatus _SetPulseWidthQualifier(DriverHandle handle, PulseWidthQualifierConditions[] conditions, Int16 nConditions, TriggerDirections2 direction, UInt32 lower, UInt32 upper, PulseWidthTypes type);

        /// <summary>
        /// Mode, type and source parameters are plain Int16 values here, so callers cast the
        /// matching enums (SweepTypes, SignalGeneratorIndexModes, SignalGeneratorTriggerTypes,
        /// SignalGeneratorTriggerSources) themselves. The waveform length is passed separately and
        /// must agree with the array.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetSigGenArbitrary")]
        public static extern VelbebexStatus SetSigGenArbitrary(DriverHandle handle, Int32 offsetVoltage, UInt32 pkToPk, UInt32 startDeltaPhase, UInt32 stopDeltaPhase, UInt32 deltaPhaseIncrement, UInt32 dwellCount, Int16[] arbitraryWaveform, Int32 arbitraryWaveformSize, Int16 sweepType, Int16 whiteNoise, Int16 indexMode, UInt32 shots, UInt32 sweeps, Int16 triggerType, Int16 triggerSource, Int16 extInThreshold);

        /// <summary>
        /// The waveType argument is a raw Int16, so a WaveTypes value must be cast before the call.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetSigGenBuiltIn")]
        public static extern VelbebexStatus SetSigGenBuiltIn(DriverHandle handle, Int32 offsetVoltage, UInt32 pkToPk, Int16 waveType, Single startFrequency, Single stopFrequency, Single increment, Double dwellTime, Int16 sweepType, Int16 whiteNoise, UInt32 shots, UInt32 sweeps, Int16 triggerType, Int16 triggerSource, Int16 extInThreshold);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SigGenSoftwareControl")]
        public static extern VelbebexStatus SigGenSoftwareControl(DriverHandle handle, Int16 state);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetEts")]
        public static extern VelbebexStatus SetEts(DriverHandle handle, EtsModes mode, Int16 etsCycles, Int16 etsInterleave, out Int32 sampleTimePicoseconds);

        /// <summary>
        /// Both overloads bind the same entry point: this one passes a single struct by reference,
        /// which native code sees as a pointer to one element; nChannelProperties still has to
        /// state the count.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetTriggerChannelProperties")]
        private static extern VelbebexStatus _SetTriggerChannelProperties(DriverHandle handle, ref TriggerChannelProperties2 channelProperties, Int16 nChannelProperties, Int16 auxOutputEnable, Int64 autoTriggerMilliseconds);

        /// <summary>
        /// The array overload passes a pointer to the first element; nChannelProperties is not
        /// derived from the array length and has to be supplied by the caller.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetTriggerChannelProperties")]
        private static extern VelbebexStatus _SetTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties2[] channelProperties, Int16 nChannelProperties, Int16 auxOutputEnable, Int64 autoTriggerMilliseconds);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetTriggerChannelConditions")]
        private static extern VelbebexStatus _SetTriggerChannelConditions(DriverHandle handle, TriggerConditions[] conditions, Int16 nConditions);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetTriggerChannelDirections")]
        public static extern VelbebexStatus SetTriggerChannelDirections(DriverHandle handle, TriggerDirections2 channelA, TriggerDirections2 channelB, TriggerDirections2 channelC, TriggerDirections2 channelD, TriggerDirections2 ext, TriggerDirections2 aux);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetTriggerDelay")]
        public static extern VelbebexStatus SetTriggerDelay(DriverHandle handle, UInt32 delay);

        /// <summary>
        /// Both flags come back as Int16 and are converted to Booleans by the public wrapper.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000IsTriggerOrPulseWidthQualiferEnabled")]
        private static extern VelbebexStatus _IsTriggerOrPulseWidthQualiferEnabled(DriverHandle handle, out Int16 triggerEnabled, out Int16 pulseWidthQualiferEnabled);

        /// <summary>
        /// The offset is returned as two 32-bit halves; GetTriggerTimeOffset64 returns the same
        /// kind of value as a single Int64.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetTriggerTimeOffset")]
        public static extern VelbebexStatus GetTriggerTimeOffset(DriverHandle handle, out UInt32 timeUpper, out UInt32 timeLower, out TimeUnits timeUnits, UInt16 segmentIndex);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetTriggerTimeOffset64")]
        public static extern VelbebexStatus GetTriggerTimeOffset64(DriverHandle handle, out Int64 time, out TimeUnits timeUnits, UInt16 segmentIndex);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetEtsTimeBuffer")]
        public static extern VelbebexStatus SetEtsTimeBuffer(DriverHandle handle, Int64[] buffer, Int32 bufferLth);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetEtsTimeBuffers")]
        public static extern VelbebexStatus SetEtsTimeBuffers(DriverHandle handle, UInt32[] timeUpper, UInt32[] timeLower, Int32 bufferLth);

        /// <summary>
        /// The callback delegate must stay referenced until it has been called, as noted for the
        /// delegate types above.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000RunBlock")]
        public static extern VelbebexStatus RunBlock(DriverHandle handle, Int32 noOfPreTriggerSamples, Int32 noOfPostTriggerSamples, UInt32 timebase, Int16 oversample, out Int32 timeIndisposedMs, UInt16 segmentIndex, ps4000BlockReady callbackFunction, IntPtr pParameter);

        /// <summary>
        /// sampleInterval is passed by ref, so the native side can write a value back into the
        /// caller's variable.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000RunStreaming")]
        private static extern VelbebexStatus _RunStreaming(DriverHandle handle, ref UInt32 sampleInterval, TimeUnits sampleIntervalTimeUnits, UInt32 maxPreTriggerSamples, UInt32 maxPostPreTriggerSamples, Int16 autoStop, UInt32 downSampleRatio, UInt32 overviewBufferSize);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetStreamingLatestValues")]
        public static extern VelbebexStatus GetStreamingLatestValues(DriverHandle handle, ps4000StreamingReady callbackFunction, IntPtr pParameter);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000NoOfStreamingValues")]
        public static extern VelbebexStatus NoOfStreamingValues(DriverHandle handle, out UInt32 noOfValues);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetMaxDownSampleRatio")]
        private static extern VelbebexStatus _GetMaxDownSampleRatio(DriverHandle handle, UInt32 noOfUnaggreatedSamples, out UInt32 maxDownSampleRatio, Int16 downSampleRatioMode, UInt16 segmentIndex);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetDataBuffer")]
        public static extern VelbebexStatus SetDataBuffer(DriverHandle handle, Channels channel, Int16[] buffer, Int32 bufferLth);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetDataBuffers")]
        public static extern VelbebexStatus SetDataBuffers(DriverHandle handle, Channels channel, Int16[] bufferMax, Int16[] bufferMin, Int32 bufferLth);

        /// <summary>
        /// noOfSamples is passed by ref: it carries the requested count in and the native side can
        /// write a different count back.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetValues")]
        private static extern VelbebexStatus _GetValues(DriverHandle handle, UInt32 startIndex, ref UInt32 noOfSamples, UInt32 downSampleRatio, Int16 downSampleRatioMode, UInt16 segmentIndex, out Int16 overflow);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetValuesAsync")]
        private static extern VelbebexStatus _GetValuesAsync(DriverHandle handle, UInt32 startIndex, UInt32 noOfSamples, UInt32 downSampleRatio, Int16 downSampleRatioMode, UInt16 segmentIndex, ps4000StreamingReady callbackFunction, IntPtr pParameter);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000Stop")]
        public static extern VelbebexStatus Stop(DriverHandle handle);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000GetProbe")]
        private static extern VelbebexStatus _GetProbe(DriverHandle handle, out Probes probe);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000SetProbe")]
        private static extern VelbebexStatus _SetProbe(DriverHandle handle, Probes probe, VoltageRanges range);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps4000HoldOff")]
        private static extern VelbebexStatus _SetHoldOff(DriverHandle handle, UInt64 holdoff, HoldOffTypes type);

        #endregion

        #endregion

        #region Wrappers

        #region Public properties

        /// <summary>
        /// Calls DriverTools.FindLibrary on every read; nothing is cached.
        /// </summary>
        public static String FileName
        {
            get
            {
                return DriverTools.FindLibrary(DRIVER_LIBRARY);
            }
        }

        /// <summary>
        /// Calls into the native library on every read through GetDriverVersion, so the library
        /// must be loadable for the getter to return.
        /// </summary>
        public static Version Version
        {
            get
            {
                return GetDriverVersion();
            }
        }

        #endregion

        #region Wrapper methods

        public static VelbebexStatus OpenUnitProgress(out DriverHandle handle, out Int16 progressPercent, out Boolean complete)
        {
            // Starts at zero so complete reads false if the native call throws before writing the
            // flag; the finally block assigns it on both the normal and the exceptional path.
            Int16 completed = 0;
            try { return _OpenUnitProgress(out handle, out progressPercent, out completed); }
            finally { complete = Convert.ToBoolean(completed); }
        }

        /// <summary>
        /// Uses two native calls: the first passes a null buffer and length 0 to learn
        /// requiredSize, and the second fills a buffer of that size. A failed first call returns
        /// its status with str set to null. The result of the second call is returned as it is, and
        /// the string is built from the buffer even when that status is not Ok.
        /// </summary>
        public static unsafe VelbebexStatus GetUnitInfo(DriverHandle handle, out String str, VelbebexInfo info)
        {
            Int16 requiredSize;
            var status = _GetUnitInfo(handle, null, 0, out requiredSize, info);
            if (status != VelbebexStatus.Ok)
            {
                str = null;
                return status;
            }

            var buffer = new Byte[requiredSize];
            // Pins the array so the garbage collector cannot move it while native code writes
            // through the pointer.
            fixed (Byte* buff = &buffer[0])
            {
                status = _GetUnitInfo(handle, buff, requiredSize, out requiredSize, info);
            }

            var builder = new StringBuilder(requiredSize);
            // Each byte is cast straight to Char, so values 0 to 255 map one-to-one to U+0000 to
            // U+00FF with no UTF-8 decoding. Copying stops at the first zero byte: with
            // requiredSize 8 and six text bytes followed by a zero, the result has six characters.
            for (var i = 0; i < requiredSize; i++)
            {
                if (buffer[i] == 0)
                    break;
                builder.Append((Char)buffer[i]);
            }
            str = builder.ToString();
            return status;
        }

        public static VelbebexStatus SetChannel(DriverHandle handle, Channels channel, Boolean enabled, Boolean dc, VoltageRanges range)
        {
            // Convert.ToInt16 turns true into 1 and false into 0, which are the flag values the
            // native call receives.
            return _SetChannel(handle, channel, Convert.ToInt16(enabled), Convert.ToInt16(dc), range);
        }

        public static VelbebexStatus SetPulseWidthQualifier(DriverHandle handle, PulseWidthQualifierConditions[] conditions, TriggerDirections2 direction, UInt32 lower, UInt32 upper, PulseWidthTypes type)
        {
            // A null array gives a count of zero, and null is marshalled as a null pointer.
            Int16 nConditions = (short)(conditions == null ? 0 : conditions.Length);
            return _SetPulseWidthQualifier(handle, conditions, nConditions, direction, lower, upper, type);
        }

        public static VelbebexStatus SetTriggerChannelProperties(DriverHandle handle, ref TriggerChannelProperties2 channelProperties, Int16 nChannelProperties, Boolean auxOutputEnable, Int64 autoTriggerMilliseconds)
        {
            // Only the Boolean is converted; the count is passed exactly as given.
            return _SetTriggerChannelProperties(handle, ref channelProperties, nChannelProperties, Convert.ToInt16(auxOutputEnable), autoTriggerMilliseconds);
        }

        public static VelbebexStatus SetTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties2[] channelProperties, Int16 nChannelProperties, Boolean auxOutputEnable, Int64 autoTriggerMilliseconds)
        {
            return _SetTriggerChannelProperties(handle, channelProperties, nChannelProperties, Convert.ToInt16(auxOutputEnable), autoTriggerMilliseconds);
        }

        /// <summary>
        /// Builds one condition with every source set to DontCare and raises only the requested
        /// channel to True. A Channels value not matched by the switch leaves every field DontCare,
        /// and that condition is still sent. The pulse-width-qualifier field always stays DontCare.
        /// </summary>
        public static VelbebexStatus SetTriggerSource(DriverHandle handle, Channels channel)
        {
            var conditions = new TriggerConditions(TriggerStates.DontCare);
            switch (channel)
            {
                case Channels.ChannelA:
                    conditions.ChannelA = TriggerStates.True; break;
                case Channels.ChannelB:
                    conditions.ChannelB = TriggerStates.True; break;
                case Channels.ChannelC:
                    conditions.ChannelC = TriggerStates.True; break;
                case Channels.ChannelD:
                    conditions.ChannelD = TriggerStates.True; break;
                case Channels.External:
                    conditions.External = TriggerStates.True; break;
                case Channels.Auxiliary:
                    conditions.Auxiliary = TriggerStates.True; break;
            }
            // A single struct binds to the params array of the overload below as a one-element
            // array, so nConditions becomes 1.
            return SetTriggerChannelConditions(handle, conditions);
        }

        public static VelbebexStatus SetTriggerChannelConditions(DriverHandle handle, params TriggerConditions[] conditions)
        {
            // With params, a call with no conditions arrives as an empty array and gives a count
            // of zero; an explicit null also gives zero and is marshalled as a null pointer.
            Int16 nConditions = (short)(conditions == null ? 0 : conditions.Length);
            return _SetTriggerChannelConditions(handle, conditions, nConditions);
        }

        public static VelbebexStatus IsTriggerOrPulseWidthQualiferEnabled(DriverHandle handle, out Boolean triggerEnabled, out Boolean pulseWidthQualiferEnabled)
        {
            Int16 trigger, qualifier;
            // The Boolean conversions below run whatever status is returned, so on failure the
            // outputs reflect whatever the native side left in the Int16 values.
            var status = _IsTriggerOrPulseWidthQualiferEnabled(handle, out trigger, out qualifier);

            triggerEnabled = Convert.ToBoolean(trigger);
            pulseWidthQualiferEnabled = Convert.ToBoolean(qualifier);
            return status;
        }

        public static VelbebexStatus RunStreaming(DriverHandle handle, ref UInt32 sampleInterval, TimeUnits sampleIntervalTimeUnits, UInt32 maxPreTriggerSamples, UInt32 maxPostPreTriggerSamples, Boolean autoStop, UInt32 downSampleRatio, UInt32 overviewBufferSize)
        {
            // autoStop is sent as 1 or 0, and the possibly updated sampleInterval flows back
            // through the ref parameter.
            return _RunStreaming(handle, ref sampleInterval, sampleIntervalTimeUnits, maxPreTriggerSamples, maxPostPreTriggerSamples, Convert.ToInt16(autoStop), downSampleRatio, overviewBufferSize);
        }

        private static VelbebexStatus GetMaxDownSampleRatio(DriverHandle handle, UInt32 noOfUnaggreatedSamples, out UInt32 maxDownSampleRatio, PostProcessingModes downSampleRatioMode, UInt16 segmentIndex)
        {
            // Casting PostProcessingModes to Int16 sends None as 0, Aggregate as 1 and Decimate as
            // 2; the same cast is used by GetValues and GetValuesAsync.
            return _GetMaxDownSampleRatio(handle, noOfUnaggreatedSamples, out maxDownSampleRatio, (Int16)downSampleRatioMode, segmentIndex);
        }

        public static VelbebexStatus GetValues(DriverHandle handle, UInt32 startIndex, ref UInt32 noOfSamples, UInt32 downSampleRatio, PostProcessingModes downSampleRatioMode, UInt16 segmentIndex, out Int16 overflow)
        {
            // The caller's noOfSamples is passed through by ref, so the count written back by the
            // native side reaches the caller.
            return _GetValues(handle, startIndex, ref noOfSamples, downSampleRatio, (Int16)downSampleRatioMode, segmentIndex, out overflow);
        }

        public static VelbebexStatus GetValuesAsync(DriverHandle handle, UInt32 startIndex, UInt32 noOfSamples, UInt32 downSampleRatio, PostProcessingModes downSampleRatioMode, UInt16 segmentIndex, ps4000StreamingReady callbackFunction, IntPtr pParameter)
        {
            // The callback delegate must stay referenced until the native side has invoked it.
            return _GetValuesAsync(handle, startIndex, noOfSamples, downSampleRatio, (Int16)downSampleRatioMode, segmentIndex, callbackFunction, pParameter);
        }

        public static VelbebexStatus GetProbe(DriverHandle handle, out Probes probe)
        {
            return _GetProbe(handle, out probe);
        }

        public static VelbebexStatus SetProbe(DriverHandle handle, Probes probe, VoltageRanges range)
        {
            return _SetProbe(handle, probe, range);
        }

        public static VelbebexStatus SetHoldOff(DriverHandle handle, UInt64 holdoff, HoldOffTypes type)
        {
            return _SetHoldOff(handle, holdoff, type);
        }

        /// <summary>
        /// Derives the length from the array; a null buffer is sent as a null pointer with length
        /// zero.
        /// </summary>
        public static VelbebexStatus SetDataBuffer(DriverHandle handle, Channels channel, Int16[] buffer)
        {
            if (buffer == null)
                return SetDataBuffer(handle, channel, null, 0);
            return SetDataBuffer(handle, channel, buffer, buffer.Length);
        }

        public static VelbebexStatus SetDataBuffers(DriverHandle handle, Channels channel, Int16[] bufferMax, Int16[] bufferMin)
        {
            // Only the case where both buffers are null is sent as null with length zero.
            if ((bufferMax == null) && (bufferMin == null))
                return SetDataBuffers(handle, channel, null, null, 0);

            var length = bufferMax.Length;
            // The two arrays must have equal lengths: for example 1000 and 500 throw
            // ArgumentException before any native call is made.
            if (length != bufferMin.Length)
                throw new ArgumentException("bufferMax and bufferMin has to be same length!");

            return SetDataBuffers(handle, channel, bufferMax, bufferMin, length);
        }

        #endregion

        #region Support methods

        /// <summary>
        /// Queries version text with a handle value of zero rather than an opened unit, and does
        /// not check the returned status. If the call fails, buildString stays null and is passed
        /// to DriverTools.ParseVersionString as it is.
        /// </summary>
        private static Version GetDriverVersion()
        {
            String buildString = null;
            GetUnitInfo(new DriverHandle(0), out buildString, VelbebexInfo.DriverVersion);
            return DriverTools.ParseVersionString(buildString);
        }

        #endregion

        #region Support types

        private static Object driverLock = new Object();

        #endregion

        #endregion
    }

}
