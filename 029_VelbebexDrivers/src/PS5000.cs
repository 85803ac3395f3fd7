using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Velbebex.Drivers
{
    /// <summary>
    /// 8-bit Digital scope oscilloscope driver.
    /// </summary>
    public static class PS5000
    {
        /// <summary>
        /// The maximum oversample that can be configured for 8-bit mode. 
        /// Set oversample to this number to check for valid timebases in 8-bit mode
        /// </summary>
        private const int PS5000_MAX_OVERSAMPLE_8BIT = 256;
        /// <summary>
        /// The maximum sample value for 8-bit modes.
        /// </summary>
        private const int PS5000_MAX_VALUE = 32512;
        /// <summary>
        /// The minimum sample value for 8-bit modes.
        /// </summary>
        private const int PS5000_MIN_VALUE = -32512;
        /// <summary>
        /// The sample value to represent data that was not acquired by the hardware (e.g. if timebase is incompatible with
        /// 8-bit mode or the buffer is too small for the number of samples requested).
        /// </summary>
        private const int PS5000_LOST_DATA = -32768;
        /// <summary>
        /// The maximum sample value for 14-bit mode when external signals are input.
        /// </summary>
        private const int PS5000_EXT_MAX_VALUE = 32767;
        /// <summary>
        /// The minimum sample value for 14-bit mode when external signals are input.
        /// </summary>
        private const int PS5000_EXT_MIN_VALUE = -32767;
        /// <summary>
        /// The maximum number of pulse width qualifier counts available to any device.
        /// </summary>
        private const int MAX_PULSE_WIDTH_QUALIFIER_COUNT = 16777215;
        /// <summary>
        /// The maximum number of delay counts available to any device. The delay counter 
        /// values will increment with the associated digitizers sampling rate 
        /// (8 ns with a 125MS/s device)
        /// </summary>
        private const int MAX_DELAY_COUNT = 8388607;
        /// <summary>
        /// Maximum size of arbitrary buffer.
        /// </summary>
        private const int MAX_SIG_GEN_BUFFER_SIZE = 8192;
        /// <summary>
        /// Minimum size of arbitrary buffer.
        /// </summary>
        private const int MIN_SIG_GEN_BUFFER_SIZE = 10;
        /// <summary>
        /// Minimum dwell count
        /// </summary>
        private const int MIN_DWELL_COUNT = 10;
        /// <summary>
        /// Maximum number of sweeps or shots.
        /// </summary>
        private const int MAX_SWEEPS_SHOTS = 1073741823;
        /// <summary>
        /// Maximum frequency allowed for a sine wave.
        /// </summary>
        private const float PS5000_SINE_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Maximum frequency allowed for a square wave.
        /// </summary>
        private const float PS5000_SQUARE_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Maximum frequency allowed for a triangle wave.
        /// </summary>
        private const float PS5000_TRIANGLE_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Maximum frequency allowed for a sinc wave.
        /// </summary>
        private const float PS5000_SINC_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Maximum frequency allowed for a ramp wave.
        /// </summary>
        private const float PS5000_RAMP_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Maximum frequency allowed for a half sine wave.
        /// </summary>
        private const float PS5000_HALF_SINE_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Maximum frequency allowed for a gaussian wave.
        /// </summary>
        private const float PS5000_GAUSSIAN_MAX_FREQUENCY = 20000000.0f;
        /// <summary>
        /// Minimum frequency
        /// </summary>
        private const float PS5000_MIN_FREQUENCY = 0.03f;
        /// <summary>
        /// The most sensitive gain or the largest measured voltage. Hardware dependent
        /// </summary>
        private const VoltageRanges PS5000_MAX_RANGES = VoltageRanges.Range50V;
        /// <summary>
        /// The name of the driver library. Used in P/Invoke
        /// </summary>
        private const string DRIVER_LIBRARY = "ps5000";
        /// <summary>
        /// The hardware resolution in bits.
        /// </summary>
        private const int PS5000_HARDWARE_RESOLUTION = 8;
        /// <summary>
        /// The length of the device memory in samples.
        /// </summary>
        private const long PS5000_MEMORY_LENGTH = 128000000L;
        /// <summary>
        /// The maximum sampling rate in samples per second.
        /// </summary>
        private const long PS5000_MAX_SAMPLING_RATE = 1000000000L;
        /// <summary>
        /// The number of input channels.
        /// </summary>
        private const int PS5000_CHANNEL_COUNT = 2;
        /// <summary>
        /// Whether channels are DC coupled by default.
        /// </summary>
        private const bool PS5000_DEFAULT_DC_COUPLED = false;
        /// <summary>
        /// Gets the name of the driver library location.
        /// </summary>
        public static string FileName
        {
            // The lookup runs on every access, using the same library name that the DllImport
            // attributes bind to.
            get { return DriverTools.FindLibrary(DRIVER_LIBRARY); }
        }

        /// <summary>
        /// Gets the version number of the driver library.
        /// </summary>
        public static Version Version
        {
            // Each read of this property calls into the driver again. The value is not cached.
            get { return GetDriverVersion(); }
        }
        
        #region Unit Enum

        public enum SweepTypes : int
        {
            UP = 0,
            DOWN,
            UPDOWN,
            DOWNUP,
            /// <summary>
            /// MAX_SWEEP_TYPES is one past the last real sweep type and counts them. It is not a
            /// valid setting.
            /// </summary>
            MAX_SWEEP_TYPES
        }

        public enum SignalGeneratorTriggerTypes : int
        {
            SIGGEN_RISING = 0,
            SIGGEN_FALLING,
            SIGGEN_GATE_HIGH,
            SIGGEN_GATE_LOW
        }

        public enum SignalGeneratorTriggerSources : int
        {
            SIGGEN_NONE = 0,
            SIGGEN_SCOPE_TRIG,
            SIGGEN_AUX_IN,
            SIGGEN_EXT_IN,
            SIGGEN_SOFT_TRIG
        }

        public enum SignalGeneratorIndexModes : int
        {
            SINGLE = 0,
            DUAL,
            QUAD,
            /// <summary>
            /// MAX_INDEX_MODES counts the modes above it and is not itself a mode.
            /// </summary>
            MAX_INDEX_MODES
        }

        /// <summary>
        /// This enum is backed by short to match the waveType parameter of SetSigGenBuiltIn, but
        /// that method still takes a plain short, so callers must cast.
        /// </summary>
        public enum WAVE_TYPE : short
        {
            PS5000_SINE = 0,
            PS5000_SQUARE,
            PS5000_TRIANGLE,
            PS5000_RAMP_UP,
            PS5000_RAMP_DOWN,
            PS5000_SINC,
            PS5000_GAUSSIAN,
            PS5000_HALF_SINE,
            PS5000_DC_VOLTAGE,
            PS5000_WHITE_NOISE,
            /// <summary>
            /// MAX_WAVE_TYPES counts the wave types and is not a usable wave.
            /// </summary>
            MAX_WAVE_TYPES
        }

        public enum ThresholdModes : int
        {
            Level = 0,
            Window
        }

        public enum TriggerStates : int
        {
            /// <summary>
            /// The numeric values are what the driver reads, so their order must stay as declared.
            /// </summary>
            DontCare = 0,
            True,
            False
        }

        public enum PulseWidthTypes : int
        {
            PW_TYPE_NONE = 0,
            PW_TYPE_LESS_THAN,
            PW_TYPE_GREATER_THAN,
            PW_TYPE_IN_RANGE,
            PW_TYPE_OUT_OF_RANGE
        }

        public enum TimeUnits : int
        {
            PS4000_FS = 0,
            PS4000_PS,
            PS4000_NS,
            PS4000_US,
            PS4000_MS,
            PS4000_S,
            /// <summary>
            /// The last member counts the units and is not a unit.
            /// </summary>
            PS4000_MAX_TIME_UNITS
        }

        public enum EtsModes : int
        {
            PS5000_ETS_OFF = 0,        // ETS disabled
            PS5000_ETS_FAST,           // Return ETS data in the order it was captured
            PS5000_ETS_SLOW,           // Return ETS data in repetitive time order
            /// <summary>
            /// PS5000_ETS_MODES_MAX counts the ETS modes and is not a mode.
            /// </summary>
            PS5000_ETS_MODES_MAX
        }

        /// <summary>
        /// These values are cast to short when passed as downSampleRatioMode, so the numbers shown
        /// are what the driver receives.
        /// </summary>
        public enum PostProcessingModes : int
        {
            None = 0,
            Aggregate = 1,
            Decimate = 2
        }
        #endregion

        #region Structs

        /// <summary>
        /// Condition structure for the trigger logic of aScope device.
        /// If all states are set to TriggerState::DontCare then triggering is 
        ///  disabled for that input.
        /// 
        /// This structure allows you to set trigger conditions for any or all 
        /// of the input channels. 
        /// These conditions are then linked together using SetTriggerChannelConditions
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerConditions
        {
            /// <summary>
            /// Sequential layout with Pack = 1 passes these fields in declaration order. The order
            /// has to match what the driver expects, so reordering or inserting a field changes the
            /// meaning of every later one.
            /// </summary>
            public TriggerStates ChannelA;
            public TriggerStates ChannelB;
            public TriggerStates ChannelC;
            public TriggerStates ChannelD;
            public TriggerStates External;
            public TriggerStates Auxiliary;
            public TriggerStates PulseWidthQualifier;

            /// <summary>
            /// Puts the same state on all seven inputs. Passing DontCare gives the all-ignore
            /// condition described above.
            /// </summary>
            public TriggerConditions(TriggerStates all)
                : this(all, all, all, all, all, all, all) { }

            public TriggerConditions(TriggerStates channelA, TriggerStates channelB, TriggerStates channelC, TriggerStates channelD,
                TriggerStates external, TriggerStates auxiliary, TriggerStates pulseWidthQualifier)
            {
                ChannelA = channelA;
                ChannelB = channelB;
                ChannelC = channelC;
                ChannelD = channelD;
                External = external;
                Auxiliary = auxiliary;
                PulseWidthQualifier = pulseWidthQualifier;
            }

            /// <summary>
            /// Returns a string representation of the object
            /// </summary>
            /// <returns>String with Channel A, B, C, D, External Auxiliary and 
            /// Pulse Width Qualifier values</returns>
            public override string ToString()
            {
                return string.Format("(A: {0}, B: {1}, C: {2}, D: {3}, Ext: {4}, Aux: {5}, Pwq: {6})",
                    ChannelA, ChannelB, ChannelC, ChannelD, External, Auxiliary, PulseWidthQualifier);
            }
        }

        /// <summary>
        /// Condition structure for the Pulse Width qualifier in a scope device.
        /// If all states are set to TriggerState::DontCare then Pulse Width qualifier 
        /// is disabled for that input. 
        /// 
        /// Each member of the structure can be set to TriggerState::DontCare, 
        /// TriggerState::True and TriggerState::False.
        /// 
        /// The PulseWidthQualifierConditions points to an array of one or more of these structures. 
        /// You can set up as many of these as required to go in your PulseWidthQualifierConditions 
        /// structure and pass in by reference with the condition count the PulseWidthQualifierConditions.
        /// 
        /// If you pass in multiple conditions in a PulseWidthQualifierConditions then they will be ORed together. 
        /// Within the structures themselves the channel values will be ANDed together. 
        /// You can only set "TriggerState::DontCare" or "TriggerState::True".
        /// 
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PulseWidthQualifierConditions
        {
            /// <summary>
            /// As with TriggerConditions, field order and packing form the native layout and must
            /// not be changed.
            /// </summary>
            public TriggerStates ChannelA;
            public TriggerStates ChannelB;
            public TriggerStates ChannelC;
            public TriggerStates ChannelD;
            public TriggerStates External;
            public TriggerStates Auxiliary;

            /// <summary>
            /// Puts the same state on all six inputs.
            /// </summary>
            public PulseWidthQualifierConditions(TriggerStates all)
                : this(all, all, all, all, all, all) { }

            public PulseWidthQualifierConditions(TriggerStates channelA, TriggerStates channelB, TriggerStates channelC, TriggerStates channelD, TriggerStates external, TriggerStates auxiliary)
            {
                ChannelA = channelA;
                ChannelB = channelB;
                ChannelC = channelC;
                ChannelD = channelD;
                External = external;
                Auxiliary = auxiliary;
            }
        }

        /// <summary>
        /// Trigger channel properties structure.
        /// 
        /// Each voltage trigger channel is configured using a 
        /// TriggerChannelProperties structure. These properties are then linked with
        /// further settings using the SetTriggerChannelConditions function.
        /// 
        /// The values Upper and Lower are relevant if the Mode is set to 
        /// ThresholdMode::Window. If Mode is set to ThresholdMode::Level then just use 
        /// Upper.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerChannelProperties1
        {
            /// <summary>
            /// The upper threshold at which the trigger will fire (when using vertical user units)
            /// </summary>
            public short Upper;
            /// <summary>
            /// The lower threshold at which the trigger will re-arm  (when using vertical user units)
            /// </summary>
            public short Lower;
            /// <summary>
            /// Hysteresis for the threshold
            /// </summary>
            public ushort Hysteresis;
            /// <summary>
            /// The channel to which these properties apply.
            /// </summary>
            public Channels Channel;
            /// <summary>
            /// The triggering method to be used by the trigger on the given channel
            /// </summary>
            public ThresholdModes Mode;

            /// <summary>
            /// Construct a new trigger channel property instance.
            /// </summary>
            /// <param name="channel">The channel which the trigger property belongs.</param>
            /// <param name="mode">The threshold triggering mode for the channel.</param>
            /// <param name="both">Upper and lower value for the property.</param>
            /// <param name="hysteresis">Hysteresis for the triggering.</param>
            public TriggerChannelProperties1(Channels channel, ThresholdModes mode, short both, ushort hysteresis)
                : this(channel, mode, both, both, hysteresis) { }

            /// <summary>
            /// Construct a new trigger channel property instance.
            /// </summary>
            /// <param name="channel">The channel which the trigger property belongs.</param>
            /// <param name="mode">The threshold triggering mode for the channel.</param>
            /// <param name="upper">Upper value for the property.</param>
            /// <param name="lower">Lower value for the property.</param>
            /// <param name="hysteresis">Hysterisis for the triggering.</param>
            public TriggerChannelProperties1(Channels channel, ThresholdModes mode, short upper, short lower, ushort hysteresis)
            {
                // The single-value constructor above routes here with upper equal to lower.
                Upper = upper;
                Lower = lower;
                Hysteresis = hysteresis;
                Channel = channel;
                Mode = mode;
            }

            public override string ToString()
            {
                // Hysteresis is argument 4 and appears in both the upper and lower groups, because
                // one value applies to both thresholds.
                return string.Format("({0}: {1} U:({2},{4}) L:({3},{4}))",
                    Channel, Mode, Upper, Lower, Hysteresis);
            }
        }

        /// <summary>
        /// The structure encapsulating a PS5000 device handle. A device handle identify a unique 
        /// device connected to the system.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2)]
        public struct DriverHandle : IDisposable
        {
            /// <summary>
            /// The value used to indicate that a driver handle has been closed.
            /// </summary>
            private const short closedHandle = 0;

            /// <summary>
            /// The device handle value to use with GarraRio 5000 driver calls.
            /// </summary>
            private short handle;

            /// <summary>
            /// Gets the unsafe handle used to represent the driver handle by the driver.
            /// </summary>
            public short UnsafeHandle { get { return handle; } }

            /// <summary>
            /// Creates a new instance of <see cref="DriverHandle"/> with the specified handle.
            /// </summary>
            /// <param name="unsafeHandle">The handle to use with driver function calls.</param>
            internal DriverHandle(short unsafeHandle)
            {
                // Only this assembly can wrap a raw value. Public code gets handles from OpenUnit
                // or OpenUnitProgress.
                handle = unsafeHandle;
            }

            /// <summary>
            /// Gets a value indicating whether the handle has been closed.
            /// </summary>
            public bool IsClosed { get { return handle == closedHandle; } }

            /// <summary>
            /// Gets a value indicating whether <see cref="DriverHandle"/> is invalid.
            /// </summary>
            public bool IsInvalid { get { return handle <= 0; } }

            /// <summary>
            /// Marks the driver as no longer in use and closes the driver connection to the device.
            /// </summary>
            public void Close()
            { 
                // Close and Dispose share one path, so mixing them on the same variable still
                // closes the unit at most once.
                CloseHandle();
            }

            /// <summary>
            /// Releases all resources used by <see cref="DriverHandle"/>.
            /// </summary>
            void IDisposable.Dispose()
            {
                // Called through the interface, this works on the variable a using statement
                // holds. A boxed copy closes only itself.
                CloseHandle();
            }

            public override bool Equals(object obj)
            {
                // Two handles are equal when their raw driver values match, so a closed handle
                // equals any other closed handle.
                return (obj is DriverHandle) && handle.Equals(((DriverHandle)obj).handle);
            }

            public override int GetHashCode()
            {
                return handle.GetHashCode();
            }

            /// <summary>
            /// Returns the numeric handle converted to a string.
            /// </summary>
            /// <returns>A string representation of the driver handle.</returns>
            public override string ToString()
            {
                return handle.ToString();
            }

            /// <summary>
            /// Releases the resources held by this handle.
            /// </summary>
            private void CloseHandle()
            {
                // Attempt to close the handle if it is valid, regardless of the
                // handle was closed or not.
                if (!IsInvalid) CloseUnit(this);
                // The handle is marked closed whatever CloseUnit returned, so a second Close or
                // Dispose does nothing. DriverHandle is a struct, though, so only this copy
                // changes. Other copies keep the old value and would close the unit again.
                handle = closedHandle;
            }
        }
        #endregion
        #region Delegates

        /// <summary>
        /// This callback function must be written by you to name and save the streaming mode data.
        /// The arguments <c>startIndex</c> and <c>noOfSamples</c> indicate that the driver has provided data
        /// for <c>noOfSamples</c> values, starting at index <c>startIndex</c> in the buffers passed
        /// to the <see cref="SetDataBuffers"/> function. The handle argument specifies the device.
        /// This function is used in streaming mode with <see cref="GetStreamingLatestValues"/> only.
        /// </summary>
        public delegate void ps5000DataReady(DriverHandle handle, int noOfSamples, short overflow,
                                             uint triggerAt, short triggered, IntPtr pParameter);

        /// <summary>
        /// This callback function must be written by you to name and save the streaming data.
        /// The arguments <c>startIndex</c> and <c>noOfSamples</c> indicate that the driver has provided data
        /// for <c>noOfSamples</c> values, starting at index <c>startIndex</c> in the buffers passed
        /// to the <see cref="SetDataBuffers"/> function. The handle argument specifies the device.
        /// This function is used in streaming mode with <see cref="RunStreaming"/> only. Use pwq as the
        /// pwq argument to RunStreaming
        /// </summary>
        public delegate void ps5000StreamingReady(DriverHandle handle, int noOfSamples, uint startIndex,
                                                  short overflow, uint triggerAt, short triggered,
                                                  short autoStop, IntPtr pParameter);

        /// <summary>
        /// The prototype for the function called by the driver when a block is ready for collection.
        /// This function can be used both for block mode capture and rapid block mode capture as the last parameter, nRapidCaptures, 
        /// is optional and unused except for rapid block captures. You write this function and register it with the 
        /// <see cref="RunBlock"/> function using the wrapper.
        /// 
        /// If polling, it should call the velbebexGetValues wrapper. If using callbacks, it should copy the data 
        /// and schedule a processing function if needed. See note for GetValuesAsynch in the Programmers Guide 
        /// about scheduling processing functions and their dependencies.
        /// 
        /// You should not make the callback function itself perform any work as it is called by the library 
        /// from a different thread. It should only be used to signal the main application thread that the block is ready.
        /// </summary>
        public delegate void ps5000BlockReady(DriverHandle handle, VelbebexStatus status, IntPtr pParameter);
        #endregion Delegates
        /// <summary>
        /// This function opens a GarraRio 5000 Series device.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000OpenUnit")]
        public static extern VelbebexStatus OpenUnit(out DriverHandle handle);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000OpenUnitAsync")] 
        public static extern VelbebexStatus OpenUnitAsync(out short status);

        /// <summary>
        /// The raw completion flag is a short, which the public wrapper converts to bool.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000OpenUnitProgress")]
        private static extern VelbebexStatus _OpenUnitProgress(out DriverHandle handle, out short progressPercent, out short complete);

        /// <summary>
        /// This function opens a garrario device.
        /// </summary>
        public static VelbebexStatus OpenUnitProgress(out DriverHandle handle, out short progressPercent, out bool complete)
        {
            // Starts at zero, so complete reads false unless the driver writes a nonzero value.
            short completeValue = 0;

            // The conversion sits in a finally block, so the out parameter complete is always
            // assigned, even when the native call throws (for example when the library cannot be
            // loaded). A nonzero value from the driver becomes true.
            try { return _OpenUnitProgress(out handle, out progressPercent, out completeValue); }
            finally { complete = Convert.ToBoolean(completeValue); }
        }

        /// <summary>
        /// This function closes the connection to the device.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000CloseUnit")]
        public static extern VelbebexStatus CloseUnit(DriverHandle handle);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetUnitInfo")]
        private static extern unsafe VelbebexStatus _GetUnitInfo(DriverHandle handle, byte* infoStr, short strLength, out short requiredSize, VelbebexInfo info);

        /// <summary>
        /// This function flashes the LED on the front of the scope without blocking the calling thread. To check the 
        /// state of the LED in order to see whether flashing has completed, use the <see cref="IsLedFlashing"/> function..
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000FlashLed")]
        public static extern VelbebexStatus FlashLed(DriverHandle handle, short start);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000IsLedFlashing")] 
        public static extern VelbebexStatus IsLedFlashing(DriverHandle handle, out short status);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000MemorySegments")] 
        public static extern VelbebexStatus MemorySegments(DriverHandle handle, ushort nSegments, out int nMaxSamples);

        /// <summary>
        /// The native function takes short flags, so SetChannel below converts its bool arguments.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetChannel")]
        private static extern VelbebexStatus _SetChannel(DriverHandle handle, Channels channel, short enabled, short dc, VoltageRanges range);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetTimebase")]
        public static extern VelbebexStatus GetTimebase(DriverHandle handle, uint timebase, int noSamples, out int timeIntervalNanoseconds, short oversample, out int maxSamples, ushort segmentIndex);

        /// <summary>
        /// nConditions must match the array length, and SetPulseWidthQualifier below derives it
        /// that way.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetPulseWidthQualifier")]
        private static extern VelbebexStatus _SetPulseWidthQualifier(DriverHandle handle, PulseWidthQualifierConditions[] conditions, short nConditions, TriggerDirections2 direction, uint lower, uint upper, PulseWidthTypes type);
        
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetSigGenArbitrary")] 
        public static extern VelbebexStatus SetSigGenArbitrary(DriverHandle handle,
                                                           int offsetVoltage,
                                                           uint pkToPk,
                                                           uint startDeltaPhase,
                                                           uint stopDeltaPhase,
                                                           uint deltaPhaseIncrement,
                                                           uint dwellCount,
                                                           short[] arbitraryWaveform,
                                                           int arbitraryWaveformSize,
                                                           short sweepType,
                                                           short whiteNoise,
                                                           short indexMode,
                                                           uint shots,
                                                           uint sweeps,
                                                           short triggerType,
                                                           short triggerSource,
                                                           short extInThreshold);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetSigGenBuiltIn")]
        public static extern VelbebexStatus SetSigGenBuiltIn(DriverHandle handle,
                                                         int offsetVoltage,
                                                         uint pkToPk,
                                                         short waveType,
                                                         float startFrequency,
                                                         float stopFrequency,
                                                         float increment,
                                                         double dwellTime,
                                                         short sweepType,
                                                         short whiteNoise,
                                                         uint shots,
                                                         uint sweeps,
                                                         short triggerType,
                                                         short triggerSource,
                                                         short extInThreshold);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SigGenSoftwareControl")] 
        public static extern VelbebexStatus SigGenSoftwareControl(DriverHandle handle, short state);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetEts")] 
        public static extern VelbebexStatus SetEts(DriverHandle handle, PS5000.EtsModes mode, short etsCycles, short etsInterleave, out int sampleTimePicoseconds);

        /// <summary>
        /// This overload marshals one structure by reference.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetTriggerChannelProperties")] 
        private static extern VelbebexStatus _SetTriggerChannelProperties(DriverHandle handle, ref TriggerChannelProperties1 channelProperties, short nChannelProperties, short auxOutputEnable, long autoTriggerMilliseconds);

        /// <summary>
        /// This overload marshals an array. Both overloads bind the same native entry point.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetTriggerChannelProperties")]
        private static extern VelbebexStatus _SetTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties1[] channelProperties, short nChannelProperties, short auxOutputEnable, long autoTriggerMilliseconds);


        /// <summary>
        /// The caller supplies nConditions, which must not exceed the array length. The public
        /// wrapper below derives it from the array.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetTriggerChannelConditions")]
        public static extern VelbebexStatus _SetTriggerChannelConditions(DriverHandle handle, TriggerConditions[] conditions, short nConditions);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetTriggerChannelDirections")]
        public static extern VelbebexStatus SetTriggerChannelDirections(DriverHandle handle, TriggerDirections2 channelA, TriggerDirections2 channelB, TriggerDirections2 channelC, TriggerDirections2 channelD, TriggerDirections2 ext, TriggerDirections2 aux);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetTriggerDelay")] 
        public static extern VelbebexStatus SetTriggerDelay(DriverHandle handle, uint delay);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000IsTriggerOrPulseWidthQualiferEnabled")] 
        private static extern VelbebexStatus _IsTriggerOrPulseWidthQualiferEnabled(DriverHandle handle, out short triggerEnabled, out short pulseWidthQualiferEnabled);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetTriggerTimeOffset")] 
        public static extern VelbebexStatus GetTriggerTimeOffset(DriverHandle handle, out uint timeUpper, out uint timeLower, out TimeUnits timeUnits, ushort segmentIndex);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetTriggerTimeOffset64")]
        public static extern VelbebexStatus GetTriggerTimeOffset64(DriverHandle handle, out long time, out TimeUnits timeUnits, ushort segmentIndex);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetEtsTimeBuffer")] 
        public static extern VelbebexStatus SetEtsTimeBuffer(DriverHandle handle, long[] buffer, int bufferLth);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetEtsTimeBuffers")] 
        public static extern VelbebexStatus SetEtsTimeBuffers(DriverHandle handle, uint[] timeUpper, uint[] timeLower, int bufferLth);

        /// <summary>
        /// This function starts collecting data in block mode.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000RunBlock")]
        public static extern VelbebexStatus RunBlock(DriverHandle handle,
                                                 int noOfPreTriggerSamples,
                                                 int noOfPostTriggerSamples,
                                                 uint timebase,
                                                 short oversample,
                                                 out int timeIndisposedMs,
                                                 ushort segmentIndex,
                                                 ps5000BlockReady callbackFunction,
                                                 IntPtr pParameter);
        
        /// <summary>
        /// Starts the operation of the device in streaming mode with user provided
        /// buffers.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000RunStreaming")]
        private static extern VelbebexStatus _RunStreaming(
            DriverHandle handle,
            ref uint sampleInterval,
            TimeUnits sampleIntervalTimeUnits,
            uint maxPreTriggerSamples,
            uint maxPostPreTriggerSamples,
            short autoStop,
            uint downSampleRatio,
            uint overviewBufferSize);

        /// <summary>
        /// Start the device collecting data in streaming mode, without supplying buffers.
        /// </summary>
        /// <param name="sampleInterval">Sets the required interval between samples.</param>
        /// <param name="sampleIntervalTimeUnits">Sets the time unit for the sample interval.</param>
        /// <param name="maxPreTriggerSamples">The size of the pre trigger buffer.</param>
        /// <param name="maxPostPreTriggerSamples">The size of the post trigger buffer.</param>
        /// <param name="autoStop">True to stop automatically once the buffer is filled,
        /// false to continue streaming until stopped manually.</param>
        /// <param name="downSampleRatio">The down sampling factor that will be applied to 
        /// the raw samples captured by the device. For example with a downsampling factor 
        /// set to 10, from 10 raw samples the device will aggregate them into a single 
        /// sample using the defined aggregation mode, such the average, min etc.</param>
        /// <param name="overviewBufferSize">The size of the device internal overview buffer.</param>
        /// <returns>VELBEBEX_OK if the call succeeds. The sampleInterval argument will indicate the 
        /// actual time step between samples.</returns>
        public static VelbebexStatus RunStreaming(DriverHandle handle, ref uint sampleInterval, PS5000.TimeUnits sampleIntervalTimeUnits,
            uint maxPreTriggerSamples, uint maxPostPreTriggerSamples, bool autoStop, uint downSampleRatio, uint overviewBufferSize)
        {
            // Convert.ToInt16 maps true to 1 and false to 0, the integer flag the native call
            // takes.
            return _RunStreaming(handle, ref sampleInterval, sampleIntervalTimeUnits, maxPreTriggerSamples, maxPostPreTriggerSamples,
                Convert.ToInt16(autoStop), downSampleRatio, overviewBufferSize);
        }

        /// <summary>
        /// Instructs the driver to return the next block of values to a block previously
        /// set via <see cref="SetDataBuffers"/>. Call this each time the callback
        /// function is called until all requested samples have been aggregated.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetStreamingLatestValues")]
        public static extern VelbebexStatus GetStreamingLatestValues(DriverHandle handle, ps5000StreamingReady callbackFunction, IntPtr pParameter);

        /// <summary>
        /// Instructs the driver to return the next block of values to a block previously
        /// set via <see cref="SetDataBuffers"/>. Call this each time the callback
        /// function is called until all requested samples have been aggregated.
        /// </summary>
        /// <param name="callbackFunction">The method to call</param>
        /// <returns>VELBEBEX_OK if all OK.</returns>
        public static VelbebexStatus GetStreamingLatestValues(DriverHandle handle, ps5000StreamingReady callbackFunction)
        {
            // Passes IntPtr.Zero, so the callback's pParameter receives zero. The delegate must
            // stay referenced for as long as the driver may call it.
            return GetStreamingLatestValues(handle, callbackFunction, IntPtr.Zero);
        }
        
        /// <summary>
        /// This function gets the number of samples available after data 
        /// reduction. Call it after <see cref="Stop(DriverHandle)"/> to find how 
        /// many new samples are available or during data collection to find 
        /// how many samples are available since the last call to 
        /// ps5000GetStreamingLatestValues().  Used in streaming mode only.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000NoOfStreamingValues")] 
        public static extern VelbebexStatus NoOfStreamingValues(DriverHandle handle, out uint noOfValues);

        /// <summary>
        /// Used in streaming mode only.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetMaxDownSampleRatio")] 
        private static extern VelbebexStatus _GetMaxDownSampleRatio(DriverHandle handle, uint noOfUnaggreatedSamples, out uint maxDownSampleRatio, short downSampleRatioMode, ushort segmentIndex);

        /// <summary>
        /// Instructs the driver to return the next block of values to a block previously
        /// set via <see cref="SetDataBuffers(DriverHandle, Channels, short[], int)"/>. 
        /// Call this each time the callback function is called until all requested 
        /// samples have been aggregated.
        /// </summary>
        /// <param name="handle">Device handle</param>
        /// <param name="channel">The channel for which to set the data buffer</param>
        /// <param name="buffer">Buffer array</param>
        /// <param name="bufferLth">Buffer array length</param>
        /// <returns>VELBEBEX_OK if all OK.</returns>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetDataBuffer")]
        public static extern VelbebexStatus SetDataBuffer(
            DriverHandle handle, 
            Channels channel, 
            short[] buffer, 
            int bufferLth);

        /// <summary>
        /// Instructs the driver to return the next block of values to a block previously
        /// set via <see cref="SetDataBuffers(DriverHandle, Channels, short[], short[])"/>. 
        /// Call this each time the callback function is called until all requested 
        /// samples have been aggregated.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000SetDataBuffers")]
        public static extern VelbebexStatus SetDataBuffers(DriverHandle handle, Channels channel, short[] bufferMax, short[] bufferMin, int bufferLth);

        
        /// <summary>
        /// Instructs the driver to return the next block of values to a block previously
        /// set via <see cref="SetDataBuffers(DriverHandle, Channels, short[], int)"/>. 
        /// Call this each time the callback function is called until all requested 
        /// samples have been aggregated.
        /// </summary>
        public static VelbebexStatus SetDataBuffer(DriverHandle handle, Channels channel, short[] buffer)
        {
            // The driver is told the full array length, so it may fill every element.
            return SetDataBuffer(handle, channel, buffer, buffer.Length);
        }

        /// <summary>
        /// Instructs the driver to return the next block of values to a block previously
        /// set via <see cref="SetDataBuffers(DriverHandle, Channels, short[], short[], int)"/>. 
        /// Call this each time the callback function is called until all requested 
        /// samples have been aggregated.
        /// </summary>
        public static VelbebexStatus SetDataBuffers(DriverHandle handle, Channels channel, short[] bufferMax, short[] bufferMin)
        {
            int bufferLth = bufferMax.Length;
            // Both buffers must have the same length, because only one length goes to the driver
            // and it fills both to that size.
            if (bufferLth != bufferMin.Length) throw new ArgumentException("bufferMax and bufferMin has to be same length!");
            return SetDataBuffers(handle, channel, bufferMax, bufferMin, bufferLth);
        }

        /// <summary>
        /// Retrieves the captured values from the driver into the buffers previously
        /// set via <see cref="SetDataBuffers(DriverHandle, Channels, short[], short[], int)"/>.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetValues")] 
        private static extern VelbebexStatus _GetValues(DriverHandle handle,
                                                    uint startIndex,
                                                    ref uint noOfSamples,
                                                    uint downSampleRatio,
                                                    short downSampleRatioMode,
                                                    ushort segmentIndex,
                                                    out short overflow);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000GetValuesAsync")] 
        private static extern VelbebexStatus _GetValuesAsync(DriverHandle handle,
                                                         uint startIndex,
                                                         uint noOfSamples,
                                                         uint downSampleRatio,
                                                         short downSampleRatioMode,
                                                         ushort segmentIndex,
                                                         ps5000StreamingReady callbackFunction,
                                                         IntPtr pParameter);
        
        /// <summary>
        /// Stops collecting samples.
        /// </summary>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps5000Stop")]
        public static extern VelbebexStatus Stop(DriverHandle handle);

        /// <summary>
        /// Returns information about a device
        /// </summary>
        /// <param name="handle">Device Handle</param>
        /// <param name="info">Type of information requested by this function.</param>
        /// <param name="str">string buffer</param>
        /// <returns></returns>
        public static VelbebexStatus GetUnitInfo(DriverHandle handle, out string str, VelbebexInfo info)
        {
            unsafe
            {
                short requiredSize;
                // The first call passes a null buffer and zero length only to learn how many bytes
                // the string needs. The real read happens below, once a buffer of that size
                // exists.
                var status = _GetUnitInfo(handle, null, 0, out requiredSize, info);
                // On failure str is set to null, so callers must check the status before using the
                // string.
                if (status != VelbebexStatus.Ok) { str = null; return status; }

                // The buffer is sized exactly to requiredSize, and the same length is passed back
                // to the driver so it cannot write past the end.
                var buffer = new byte[requiredSize];
                // Pinning keeps the garbage collector from moving the array while the driver
                // writes into it through the raw pointer.
                fixed (byte* str_ = &buffer[0])
                    status = _GetUnitInfo(handle, str_, requiredSize, out requiredSize, info);


                // Each byte becomes one char, so only single-byte text comes through unchanged.
                // Decoding stops at the first NUL, so the terminator and anything after it are
                // dropped.
                var sb = new StringBuilder(requiredSize);
                for (int i = 0; i < requiredSize; i++)
                {
                    if (buffer[i] == '\0') break;
                    else sb.Append((char)buffer[i]);
                }
                str = sb.ToString();
                // This returns the status of the second call, the one that filled the buffer, not
                // the size query.
                return status;
            }
        }

        public static VelbebexStatus SetChannel(DriverHandle handle, Channels channel, bool enabled, bool dc, VoltageRanges range)
        {
            // The enabled and dc flags are converted to 1 or 0 for the native call.
            return _SetChannel(handle, channel, Convert.ToInt16(enabled), Convert.ToInt16(dc), range);
        }

        public static VelbebexStatus SetPulseWidthQualifier(DriverHandle handle, PulseWidthQualifierConditions[] conditions, TriggerDirections2 direction, uint lower, uint upper, PulseWidthTypes type)
        {
            // A null array is sent as a count of zero rather than throwing, so the driver receives
            // no conditions.
            var nConditions = (short)(conditions == null ? 0 : conditions.Length);
            return _SetPulseWidthQualifier(handle, conditions, nConditions, direction, lower, upper, type);
        }

        public static VelbebexStatus SetTriggerChannelProperties(DriverHandle handle, ref TriggerChannelProperties1 channelProperties, short nChannelProperties, bool auxOutputEnable, long autoTriggerMilliseconds)
        {
            // Takes one structure by reference. nChannelProperties comes from the caller and is
            // not checked against anything.
            return _SetTriggerChannelProperties(handle, ref channelProperties, nChannelProperties, Convert.ToInt16(auxOutputEnable), autoTriggerMilliseconds);
        }

        public static VelbebexStatus SetTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties1[] channelProperties, short nChannelProperties, bool auxOutputEnable, long autoTriggerMilliseconds)
        {
            // The count is passed as given, not taken from the array length, so it must not exceed
            // channelProperties.Length.
            return _SetTriggerChannelProperties(handle, channelProperties, nChannelProperties, Convert.ToInt16(auxOutputEnable), autoTriggerMilliseconds);
        }

        public static VelbebexStatus SetTriggerSource(DriverHandle handle, Channels channel)
        {
            // Every input starts as DontCare, and the one selected channel is then set to True. A
            // channel outside the listed cases leaves all inputs DontCare, which the
            // TriggerConditions notes describe as triggering disabled.
            PS5000.TriggerConditions condition = new PS5000.TriggerConditions(PS5000.TriggerStates.DontCare);
            switch (channel)
            {
                case Channels.ChannelA: condition.ChannelA = PS5000.TriggerStates.True; break;
                case Channels.ChannelB: condition.ChannelB = PS5000.TriggerStates.True; break;
                case Channels.ChannelC: condition.ChannelC = PS5000.TriggerStates.True; break;
                case Channels.ChannelD: condition.ChannelD = PS5000.TriggerStates.True; break;
                case Channels.External: condition.External = PS5000.TriggerStates.True; break;
                case Channels.Auxiliary: condition.Auxiliary = PS5000.TriggerStates.True; break;
                default: break;
            }
            // Passes a single condition, so the driver sees a count of one.
            return SetTriggerChannelConditions(handle, condition);
        }

        /// <summary>
        /// Set trigger conditions to select trigger sources for block mode capture.
        /// </summary>
        public static VelbebexStatus SetTriggerChannelConditions(DriverHandle handle, params TriggerConditions[] conditions)
        {
            // With params, a call with no conditions arrives as an empty array and a count of
            // zero. An explicit null also gives zero. The cast to short limits the count to 32767.
            var nConditions = (short)(conditions == null ? 0 : conditions.Length);
            return _SetTriggerChannelConditions(handle, conditions, nConditions);
        }

        public static VelbebexStatus IsTriggerOrPulseWidthQualiferEnabled(DriverHandle handle, out bool triggerEnabled, out bool pulseWidthQualiferEnabled)
        {
            short triggerValue,
                pulseWidthQualiferValue;

            var status = _IsTriggerOrPulseWidthQualiferEnabled(handle, out triggerValue, out pulseWidthQualiferValue);
            // Any nonzero value from the driver is read as true.
            triggerEnabled = Convert.ToBoolean(triggerValue);
            pulseWidthQualiferEnabled = Convert.ToBoolean(pulseWidthQualiferValue);
            return status;
        }
        
        /// <summary>
        /// Returns the maximum downsampling ratio that can be used for a given number of samples.
        /// </summary>
        public static VelbebexStatus GetMaxDownSampleRatio(DriverHandle handle, uint noOfUnaggreatedSamples, out uint maxDownSampleRatio, PostProcessingModes downSampleRatioMode, ushort segmentIndex)
        {
            // The enum value is cast to short because the native parameter is declared as short.
            return _GetMaxDownSampleRatio(handle, noOfUnaggreatedSamples, out maxDownSampleRatio, (short)downSampleRatioMode, segmentIndex);
        }

        /// <summary>
        /// This function is used to get the time and voltage data values during block mode
        /// or select streaming mode captures.
        /// </summary>
        public static VelbebexStatus GetValues(DriverHandle handle, uint startIndex, ref uint noOfSamples, uint downSampleRatio, PostProcessingModes downSampleRatioMode, ushort segmentIndex, out short overflow)
        {
            // noOfSamples is passed by reference, so on return it holds the value the driver
            // writes back.
            return _GetValues(handle, startIndex, ref noOfSamples, downSampleRatio, (short)downSampleRatioMode, segmentIndex, out overflow);
        }

        /// <summary>
        /// Used in streaming, block and rapid block mode only.
        /// </summary>
        public static VelbebexStatus GetValuesAsync(DriverHandle handle, uint startIndex, uint noOfSamples, uint downSampleRatio, PostProcessingModes downSampleRatioMode, ushort segmentIndex, ps5000StreamingReady callbackFunction, IntPtr pParameter)
        {
            // The driver may invoke the callback after this call returns, so the caller must keep
            // a reference to the delegate until then or the garbage collector can reclaim it.
            return _GetValuesAsync(handle, startIndex, noOfSamples, downSampleRatio, (short)downSampleRatioMode, segmentIndex, callbackFunction, pParameter);
        }

        // Attempts to get the current driver version from the driver
        private static Version GetDriverVersion()
        {
            string version = null;
            // Handle 0 is the value DriverHandle treats as closed. The query therefore goes out
            // with no open unit, and the returned status is ignored. If the call fails, version
            // stays null when it reaches ParseVersionString.
            GetUnitInfo(new DriverHandle(0), out version, VelbebexInfo.DriverVersion);
            return DriverTools.ParseVersionString(version);
        }

        private static object driverLock = new object();
    }
}
