namespace Velbebex.Drivers
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Velbebex.Common.Dal.Settings;
    using Velbebex.Common.DalDefinitions;

    /// <summary>
    /// Wrapper methods for the PS4000 driver.
    /// </summary>
    public static class PS4000
    {
        /// <summary>
        /// Bare name used by every DllImport in this class; the DLL is preloaded by path in the
        /// static constructor below.
        /// </summary>
        private const string DriverFileName = "ps4000";

        /// <summary>
        /// Forces LoadDll to run before the first P/Invoke into the ps4000 library.
        /// </summary>
        static PS4000()
        {
            LibraryLoader.LoadDll(DriverFileName);
        }

        /// <summary>
        /// Gets the file name of the Driver
        /// </summary>
        /// <value>The name of the driver file's.</value>
        public static string FileName => DriverTools.FindLibrary(DriverFileName);

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>The version.</value>
        public static Version Version
        {
            get
            {
                // Handle 0 is passed without opening a unit; the status is ignored, so a null
                // result makes ParseVersionString throw.
                GetUnitInfo(new DriverHandle(0), out var result, InfoType.DriverVersion);
                return DriverTools.ParseVersionString(result);
            }
        }

        #region Driver Imports

        /// <summary>
        /// PSAPI short ps4000GetUnitInfo
        /// </summary>
        /// <param name="handle">The device's handle</param>
        /// <param name="str">String buffer in which the requested information will be placed
        /// If NULL, the function will return the number of bytes required to hold the information.</param>
        /// <param name="stringLength">The length of the string buffer (in bytes) including the space for the terminating NUL character.
        /// If 0, the function will return the number of bytes required to hold the information.</param>
        /// <param name="requiredSize">Filled with the number of bytes required to hold all the information.</param>
        /// <param name="info">The kind of information requested.</param>
        [DllImport(DriverFileName)]
        private static extern StandardDriverStatusCode ps4000GetUnitInfo(DriverHandle handle, StringBuilder str, short stringLength,
                                                       out short requiredSize, [In] InfoType info);

        /// <summary>
        /// Retrieves information about the unit, first querying the required buffer size.
        /// </summary>
        /// <param name="handle">The device's handle</param>
        /// <param name="str">Receives the requested information, or null on failure.</param>
        /// <param name="info">The kind of information requested.</param>
        public static StandardDriverStatusCode GetUnitInfo(DriverHandle handle, out string str, InfoType info)
        {
            // The first call passes a null buffer and length 0 so that the driver reports only the
            // size it needs.
            short requiredSize;
            var status = ps4000GetUnitInfo(handle, null, 0, out requiredSize, info);
            if (status != StandardDriverStatusCode.Ok)
            {
                str = null;
                return status;
            }
            // StringBuilder capacity counts characters while the driver gives a byte count
            // including the terminator, so the buffer is at least large enough.
            var builder = new StringBuilder(requiredSize);
            // The status of the second call is returned as-is; the string is filled even when that
            // call fails, and may then be empty.
            status = ps4000GetUnitInfo(handle, builder, requiredSize, out requiredSize, info);
            str = builder.ToString();
            return status;
        }

        /// <summary>
        /// PSAPI short __stdcall ps4000GetValues
        /// </summary>
        /// <param name="handle">Handle of the device</param>
        /// <param name="startIndex">The zero-based index of the first sample to be retrieved.</param>
        /// <param name="noOfSamples">number of samples to be retrieved.</param>
        /// <param name="downSampleRatio">the downsampling factor that will be applied to the raw data.</param>
        /// <param name="downSampleRatioMode">which downsampling mode to use.</param>
        /// <param name="segmentIndex">the index of the segment</param>
        /// <param name="overflow">returns a set of flags that indicate whether an overvoltage
        /// has occurred on any of the channels</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000GetValues")]
        public static extern StandardDriverStatusCode GetValues(DriverHandle handle, uint startIndex, ref uint noOfSamples,
                                                   uint downSampleRatio, PostProcessingModes downSampleRatioMode, UInt16 segmentIndex, out short overflow);

        /// <summary></summary>
        /// <param name="start">1 = start flashing; -1 = stop flashing</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000FlashLed")]
        public static extern StandardDriverStatusCode FlashLed(DriverHandle handle, short start);

        /// <summary>
        /// The delegate and any memory behind pParameter must outlive the asynchronous call until
        /// the callback has fired.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000GetValuesAsync")]
        public static extern StandardDriverStatusCode GetValuesAsync(DriverHandle handle, UInt32 startIndex, UInt32 noOfSamples, UInt32 downSampleRatio,
                                                        PS4000.PostProcessingModes downSampleRatioMode, ushort segmentIndex,
                                                        PS4000.Ps4000StreamingReady callbackFunction, IntPtr pParameter);

        /// <summary>
        /// PSAPI_SETCALL short ps4000OpenUnitProgress
        /// Progress can be monitored in the function's parameter list, while status
        /// can be monitored by polling the return value.
        ///
        /// Open a device but do not wait until all devices are ready.
        /// </summary>
        /// <param name="handle">Receives the device handle.</param>
        /// <param name="progressPercent">returns the approximate percentage progress</param>
        /// <param name="complete">
        /// 0 if the function is still busy
        /// 1 if it has completed
        /// </param>
        [DllImport(DriverFileName, EntryPoint = "ps4000OpenUnitProgress")]
        public static extern StandardDriverStatusCode OpenUnitProgress(out DriverHandle handle, out short progressPercent, out BOOL complete);

        /// <summary>
        /// sampleInterval is passed by ref because the driver writes back the interval it actually
        /// uses.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000RunStreaming")]
        public static extern StandardDriverStatusCode RunStreaming(DriverHandle handle, ref UInt32 sampleInterval,
                                                      Definitions.ReportedTimeUnits sampleIntervalTimeUnits,
                                                      UInt32 maxPreTriggerSamples, UInt32 maxPostPreTriggerSamples,
                                                      BOOL autoStop, UInt32 downSampleRatio, UInt32 overviewBufferSize);

        /// <summary>
        /// PSAPI short ps4000SetChannel
        /// </summary>
        /// <param name="handle">The device's handle</param>
        /// <param name="channel">The channel to set.</param>
        /// <param name="enabled">TRUE to enable <paramref name="channel"/>; FALSE to disable</param>
        /// <param name="dc">TRUE enables DC coupling; FALSE enables AC coupling</param>
        /// <param name="range">The range to set.</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000SetChannel")]
        public static extern StandardDriverStatusCode SetChannel(DriverHandle handle, [In] Definitions.Channel channel, BOOL enabled, BOOL dc, [In] ChannelRange range);

        /// <summary>
        /// Probe and range are passed as given, with no check here that they are compatible.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000SetProbe")]
        public static extern StandardDriverStatusCode SetProbe(DriverHandle handle, [In] Probes probe, [In] ChannelRange range);

        /// <summary>
        /// PSAPI short ps4000SetTriggerChannelConditions
        /// </summary>
        /// <param name="handle">The device's handle</param>
        /// <param name="conditions">An array of <see cref="TriggerConditions"/>
        /// specifying the conditions needed to trigger.</param>
        /// <param name="nConditions">The number of <see cref="TriggerConditions"/> structures in <paramref name="conditions"/> array.</param>
        [DllImport(DriverFileName)]
        private static extern StandardDriverStatusCode ps4000SetTriggerChannelConditions(DriverHandle handle, [In] [Out] TriggerConditions[] conditions, int nConditions);

        /// <summary>
        /// PSAPI short ps4000SetTriggerChannelProperties
        /// This function is used to enable or disable triggering and set its parameters.
        /// </summary>
        /// <param name="channelProperties">An array of <see cref="TriggerChannelProperties2"/>
        /// structures (unless <paramref name="numChannelProperties"/> is 0).</param>
        /// <param name="numChannelProperties">The number of elements in the array.
        /// 0 if no trigger channel properties are being set.</param>
        /// <param name="auxOutputEnable">1 to enable the trigger output signal, 0 to disable.</param>
        /// <param name="autoTriggerMilliseconds">the time for which the device will wait for a trigger before timing out.
        /// If 0, the device will wait indefinitely for a trigger.</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000SetTriggerChannelProperties")]
        public static extern StandardDriverStatusCode SetTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties2[] channelProperties,
                                                                      short numChannelProperties, BOOL auxOutputEnable,
                                                                      int autoTriggerMilliseconds);

        /// <summary>
        /// Close the unit here before disposing the handle; DriverHandle.Close only zeroes the
        /// managed value.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000CloseUnit")]
        public static extern StandardDriverStatusCode CloseUnit(DriverHandle handle);

        /// <summary>
        /// The callback runs during this call; keep the delegate referenced until the call returns.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000GetStreamingLatestValues")]
        public static extern StandardDriverStatusCode GetStreamingLatestValues(DriverHandle handle, PS4000.Ps4000StreamingReady callbackFunction, IntPtr pParameter);

        /// <summary>
        /// PSAPI short ps4000GetTimebase
        /// </summary>
        /// <param name="handle">The device's handle</param>
        /// <param name="timebase">The timebase required</param>
        /// <param name="noSamples">The number of samples required</param>
        /// <param name="timeIntervalNanoseconds">Returns the time interval between the samples in nanoseconds</param>
        /// <param name="oversample">The oversample multiplier</param>
        /// <param name="maxSamples">Returns the maximum number of samples</param>
        /// <param name="segmentIndex">the index of the memory segment</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000GetTimebase")]
        public static extern StandardDriverStatusCode GetTimebase(DriverHandle handle, uint timebase, int noSamples, out int timeIntervalNanoseconds,
                                                   [In] short oversample, [Out] out int maxSamples, UInt16 segmentIndex);

        /// <summary>
        /// PSAPI short ps4000GetTriggerTimeOffset64
        /// 
        /// Retrieves the time offset between the first sample and the trigger point.
        /// </summary>
        /// <param name="handle">the device handle</param>
        /// <param name="time">on exit contains the time of the trigger from the start of the capture</param>
        /// <param name="timeUnits">on exit indicates the units for <paramref name="time"/></param>
        /// <param name="segmentIndex">the index of the segment from which to retrieve the time offset</param>
        /// <remarks>For block-mode capture, this function must be called immediately after obtaining
        /// block-mode data from the driver with <see cref="GetValues"/>.
        /// </remarks>
        [DllImport(DriverFileName, EntryPoint = "ps4000GetTriggerTimeOffset64")]
        public static extern StandardDriverStatusCode GetTriggerTimeOffset64(DriverHandle handle, out long time, [Out] out Definitions.ReportedTimeUnits timeUnits, UInt16 segmentIndex);

        /// <summary>
        /// PSAPI psNN00_StatusCode psNN00_MemorySegments
        ///
        /// Sets the number of memory segments that will be
        /// used.
        ///
        /// and returns the number of samples available per segment.
        /// </summary>
        /// <param name="handle">The device handle.</param>
        /// <param name="nSegments">The number of segments to be used</param>
        /// <param name="nMaxSamples">The number of samples available per segment.</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000MemorySegments")]
        public static extern StandardDriverStatusCode MemorySegments(DriverHandle handle, [In] UInt16 nSegments,
            [Out] out int nMaxSamples);

        /// <summary>
        /// status is an out parameter separate from the returned code; the open then finishes
        /// through OpenUnitProgress.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000OpenUnitAsync")]
        public static extern StandardDriverStatusCode OpenUnitAsync([Out] out short status);

        /// <summary>
        /// callbackFunction is called from a driver thread after the block completes, so the caller
        /// must keep the delegate alive until then.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps4000RunBlock")]
        public static extern StandardDriverStatusCode RunBlock(DriverHandle handle, int noOfPreTriggerSamples, int noOfPostTriggerSamples,
            uint timebase, short oversample, out int timeIndisposedMs,
            UInt16 segmentIndex, PS4000.Ps4000BlockReady callbackFunction, IntPtr pParameter);

        /// <summary>
        /// PSAPI StatusCode ps4000SetDataBuffer
        /// Tells the driver where to store the data, either unprocessed
        /// or downsampled, that will be returned after the next call to one of
        /// the GetValues functions.
        /// </summary>
        /// <param name="handle">Handle of the device</param>
        /// <param name="channel">type of channel used for the capture.</param>
        /// <param name="buffer">Your data buffer</param>
        /// <param name="bufferLth">the size of your data buffer</param>
        [DllImport(DriverFileName, EntryPoint = "ps4000SetDataBuffer")]
        public static extern StandardDriverStatusCode SetDataBuffer(DriverHandle handle, Definitions.Channel channel,
            short[] buffer, int bufferLth);

        /// <summary>
        /// A null buffer is sent with length 0, which lets a caller detach a buffer for the
        /// channel.
        /// </summary>
        public static StandardDriverStatusCode SetDataBuffer(DriverHandle handle, Definitions.Channel channel, short[] buffer)
        {
            // The array is pinned only for the call, yet the driver writes to it later during
            // GetValues; the caller must keep it fixed and alive until data is read.
            var length = (buffer == null ? 0 : buffer.Length);
            return PS4000.SetDataBuffer(handle, channel, buffer, length);
        }

        [DllImport(DriverFileName, EntryPoint = "ps4000SetDataBuffers")]
        public static extern StandardDriverStatusCode SetDataBuffers(DriverHandle handle, Definitions.Channel channel, short[] bufferMax,
            short[] bufferMin, int bufferLth);

        /// <summary>
        /// Max and min buffers must both be null or be the same length, because only one length is
        /// passed to the driver.
        /// </summary>
        public static StandardDriverStatusCode SetDataBuffers(DriverHandle handle, Definitions.Channel channel, short[] bufferMax,
            short[] bufferMin)
        {
            // Both null detaches the buffers; one null with the other set is rejected.
            bool noBuffers = ((bufferMax == null) && (bufferMin == null));
            var equalBuffers = ((bufferMax != null) && (bufferMin != null) && (bufferMax.Length == bufferMin.Length));
            // For example, lengths 1000 and 1000 pass, while 1000 and 500, or 1000 and null, throw
            // ArgumentException.
            if (noBuffers == false && equalBuffers == false)
                throw new ArgumentException("bufferMax and bufferMin must either be both null or have to be same length");
            // With no buffers the length is 0; otherwise both lengths are equal, so bufferMax's
            // length serves.
            var length = (bufferMax == null ? 0 : bufferMax.Length);
            return PS4000.SetDataBuffers(handle, channel, bufferMax, bufferMin, length);
        }

        [DllImport(DriverFileName, EntryPoint = "ps4000SetTriggerChannelDirections")]
        public static extern StandardDriverStatusCode SetTriggerChannelDirections(DriverHandle handle, Definitions.ThresholdDirection channelA,
            Definitions.ThresholdDirection channelB, Definitions.ThresholdDirection channelC, Definitions.ThresholdDirection channelD,
            Definitions.ThresholdDirection ext,
            Definitions.ThresholdDirection aux);

        /// <summary>
        /// ps4000SetTriggerConditions
        /// </summary>
        /// <param name="handle">device handle</param>
        /// <param name="conditions">The trigger conditions to apply.</param>
        public static StandardDriverStatusCode SetTriggerChannelConditions(DriverHandle handle, params TriggerConditions[] conditions)
        {
            // A null conditions array is sent with count 0, which leaves no channel conditions
            // set.
            var length = ((conditions == null) ? 0 : conditions.Length);
            return PS4000.ps4000SetTriggerChannelConditions(handle, conditions, length);
        }

        /// <summary>
        ///  Sets the channel that should publish the trigger signal.
        /// </summary>
        /// <param name="handle">device handle</param>
        /// <param name="channel">The channel for which to enable triggering</param>
        public static StandardDriverStatusCode SetTriggerSource(DriverHandle handle, Definitions.Channel channel)
        {
            // Every input starts as DONT_CARE, so only the chosen channel takes part in the
            // trigger.
            var conditions = new TriggerConditions(Definitions.TriggerState.DONT_CARE);
            // A channel with no case here leaves every field DONT_CARE, so the call clears all
            // conditions instead of failing.
            switch (channel)
            {
                case Definitions.Channel.A:
                    conditions.ChannelA = Definitions.TriggerState.TRUE;
                    break;

                case Definitions.Channel.B:
                    conditions.ChannelB = Definitions.TriggerState.TRUE;
                    break;

                case Definitions.Channel.C:
                    conditions.ChannelC = Definitions.TriggerState.TRUE;
                    break;

                case Definitions.Channel.D:
                    conditions.ChannelD = Definitions.TriggerState.TRUE;
                    break;

                case Definitions.Channel.External:
                    conditions.External = Definitions.TriggerState.TRUE;
                    break;

                case Definitions.Channel.Auxilliary:
                    conditions.Auxiliary = Definitions.TriggerState.TRUE;
                    break;
            }
            // The driver takes an array even for a single condition set.
            TriggerConditions[] tc = { conditions };
            return SetTriggerChannelConditions(handle, tc);
        }

        [DllImport(DriverFileName, EntryPoint = "ps4000SetTriggerDelay")]
        public static extern StandardDriverStatusCode SetTriggerDelay(DriverHandle handle, uint delay);

        [DllImport(DriverFileName, EntryPoint = "ps4000Stop")]
        public static extern StandardDriverStatusCode Stop(DriverHandle handle);

        #endregion

        #region Enums

        /// <summary>
        /// Field order and Pack = 1 must match the native struct; reordering or adding fields
        /// breaks the layout the driver reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerChannelProperties2
        {
            /// <summary>
            /// the ADC count at which the trigger will fire
            /// </summary>
            public Int16 Upper;

            /// <summary>
            /// The high hysteresis, for hysteresis above the threshold
            /// </summary>
            public UInt16 UpperHysteresis;

            /// <summary>
            /// The ADC count at which the trigger will fire
            /// </summary>
            public Int16 Lower;

            /// <summary>
            /// The low hysteresis, for hysteresis below the threshold
            /// </summary>
            public UInt16 LowerHysteresis;

            /// <summary>
            /// Channel and Mode follow the four threshold fields; their enum sizes set the width of
            /// the native struct.
            /// </summary>
            public Definitions.Channel Channel;

            public TriggerThresholdMode Mode;

            /// <summary>
            /// One hysteresis value is used for both the upper and the lower threshold.
            /// </summary>
            public TriggerChannelProperties2(Definitions.Channel channel, TriggerThresholdMode mode, Int16 upper, Int16 lower, ushort hysteresis)
            {
                Upper = upper;
                UpperHysteresis = hysteresis;
                Lower = lower;
                LowerHysteresis = hysteresis;
                Channel = channel;
                Mode = mode;
            }

            public override string ToString()
            {
                return $"({Channel}: {Mode} U:({Upper},{UpperHysteresis}) L:({Lower},{LowerHysteresis}))";
            }
        }

        /// <summary>
        /// Field order must match the native struct: A, B, C, D, external, aux, then pulse width
        /// qualifier.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct TriggerConditions
        {
            /// <summary>
            /// The condition on Channel A that will cause a trigger event.
            /// If a field is set to <see cref="Definitions.TriggerState.DONT_CARE"/> then that field is not used to produce the trigger.
            /// </summary>
            public Definitions.TriggerState ChannelA;

            /// <summary>
            /// The condition on Channel B that will cause a trigger event.
            /// </summary>
            public Definitions.TriggerState ChannelB;

            /// <summary>
            /// The condition on Channel C that will cause a trigger event.
            /// </summary>
            public Definitions.TriggerState ChannelC;

            /// <summary>
            /// The condition on Channel D that will cause a trigger event.
            /// </summary>
            public Definitions.TriggerState ChannelD;

            /// <summary>
            /// The condition on the external trigger input that will cause a trigger event.
            /// </summary>
            public Definitions.TriggerState External;

            /// <summary>
            /// The condition on the aux trigger input that will cause a trigger event.
            /// </summary>
            public Definitions.TriggerState Auxiliary;

            /// <summary>
            /// The state of pulse width qualifier that will cause a trigger event.
            /// </summary>
            public Definitions.TriggerState PulseWidthQualifier;


            /// <summary>
            /// Sets all seven fields to one state, for example DONT_CARE as a starting point before
            /// enabling one source.
            /// </summary>
            public TriggerConditions(Definitions.TriggerState all)
                : this(all, all, all, all, all, all, all)
            {
            }

            /// <summary>
            /// Private, so callers start from the single-state constructor and then set individual
            /// fields.
            /// </summary>
            private TriggerConditions(Definitions.TriggerState channelA,
                Definitions.TriggerState channelB, Definitions.TriggerState channelC, Definitions.TriggerState channelD,
                Definitions.TriggerState ExternalTrigger, Definitions.TriggerState auxTrigger,
                Definitions.TriggerState pwqTrigger)
            {
                this.ChannelA = channelA;
                this.ChannelB = channelB;
                this.ChannelC = channelC;
                this.ChannelD = channelD;
                this.External = ExternalTrigger;
                this.Auxiliary = auxTrigger;
                this.PulseWidthQualifier = pwqTrigger;
            }

            public override string ToString()
            {
                return
                    $"(A: {ChannelA}, B: {ChannelB}, C: {ChannelC}, D: {ChannelD}, Ext: {External}, Aux: {Auxiliary}, Pwq: {PulseWidthQualifier})";
            }
        }

        /// <summary>
        /// Various Velbebex Probe types
        /// </summary>
        public enum Probes
        {
            /// <summary>
            /// Indeterminate state.
            /// </summary>
            None,

            /// <summary>
            /// Velbebex 1 –10 A Current Clamp.
            /// </summary>
            CurrentClamp10A,

            /// <summary>
            /// Velbebex 100–1000 A Current Clamp
            /// </summary>
            CurrentClamp1000A,

            /// <summary>
            /// Velbebex Temperature Sensor, Model TA103
            /// </summary>
            TemperatureSensor,

            /// <summary>
            /// Velbebex Current Measuring Device (+/- 500 mA) Model CP002
            /// </summary>
            CurrentMeasuringDevice,

            /// <summary>
            /// Velbebex Differential Pressure Sensor -50 bar to +50 bar
            /// </summary>
            PressureSensor50Bar,

            /// <summary>
            /// Velbebex Differential Pressure Sensor –5 bar to +5 bar
            /// </summary>
            PressureSensor5Bar,

            /// <summary>
            /// Velbebex Optical Switch
            /// </summary>
            OpticalSwitch,

            /// <summary>
            /// Unknown probe
            /// </summary>
            Unknown
        }

        /// <summary>
        /// Stored as short to match the native parameter width; the numeric order of the members is
        /// what is passed to the driver.
        /// </summary>
        public enum PostProcessingModes : short
        {
            /// <summary>
            /// no down sampling.
            /// Returns raw data values.
            /// </summary>
            None,

            /// <summary>
            /// Aggregates each block of values retrieved by <see cref="PS4000.GetValues"/>.
            /// </summary>
            Aggregate,

            /// <summary>
            /// Reduces every block of values retrieved by <see cref="PS4000.GetValues"/> to one value,
            /// by decimation.
            /// </summary>
            Decimate
        }

        /// <summary>
        /// A callback function declaration for block mode data collection.
        /// </summary>
        /// <param name="handle">The driver returns the handle of the device returning the samples.</param>
        /// <param name="status">Status of the data collection.</param>
        /// <param name="pParameter">A void pointer passed to <see cref="RunBlock"/></param>
        /// <remarks>The callback is invoked when data becomes available.</remarks>
        public delegate void Ps4000BlockReady(DriverHandle handle, StandardDriverStatusCode status, IntPtr pParameter);

        /// <summary>
        /// A callback function declaration for streaming data collection.
        /// </summary>
        /// <param name="handle">The driver returns the handle of the device returning the data.</param>
        /// <param name="noOfSamples">The number of samples that have been collected.</param>
        /// <param name="startIndex">An index to the first valid sample in the buffer passed to <see cref="SetDataBuffer(DriverHandle, Definitions.Channel, short[])"/> or <see cref="SetDataBuffers(DriverHandle, Definitions.Channel, short[], short[])"/>.</param>
        /// <param name="overflow">Returns a set of flags that indicate whether an overvoltage has occurred on any of the channels. Bit 0 denotes ChannelA.</param>
        /// <param name="triggerAt">The index of the sample at which the first trigger event occurred. This is relative to <paramref name="startIndex"/>.</param>
        /// <param name="triggered">Flag indicating if a trigger has occurred. If non-zero then a trigger has occurred, if zero a trigger has not occurred.</param>
        /// <param name="autoStop">Flag indicating if the collection stopped during this call. If non-zero the collection stopped, if 0 the collection is still in progress.</param>
        /// <param name="pParameter">A void pointer passed from the requesting call</param>
        public delegate void Ps4000StreamingReady(
            DriverHandle handle,
            int noOfSamples, uint startIndex,
            short overflow, uint triggerAt, short triggered, short autoStop,
            IntPtr pParameter);

        #endregion
    }
}
