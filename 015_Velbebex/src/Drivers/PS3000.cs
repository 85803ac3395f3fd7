namespace Velbebex.Drivers
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Velbebex.Common.Dal.Settings;
    using Velbebex.Common.DalDefinitions;

    /// <summary>
    /// Wrapper methods for the PS3000 driver.
    /// </summary>
    public static class PS3000
    {
        private const string DriverFileName = "ps3000";

        /// <summary>
        /// The static constructor runs before the first member of this class is used, so the DLL is
        /// preloaded before any DllImport below is resolved.
        /// </summary>
        static PS3000()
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
                // Handle 0 queries the unit opened most recently; if the call fails, the string is
                // empty and ParseVersionString throws.
                GetUnitInfo(new DriverHandle(0), out var result, UnitInfo.PS3000_DRIVER_VERSION);
                return DriverTools.ParseVersionString(result);
            }
        }

        #region Driver Imports

        /// <summary>
        /// ps3000_get_unit_info
        /// 
        /// This function returns information about the unit selected by <paramref name="handle"/>.
        /// </summary>
        /// <param name="handle"><see cref="DriverHandle"/> referencing the open unit. If 0 this refers to the device open last.</param>
        /// <param name="str">Receives the unit information.</param>
        /// <param name="stringLength">The length of the string buffer.</param>
        /// <param name="info"><see cref="UnitInfo"/> Holds a flag corresponding to the requested information.</param>
        [DllImport(DriverFileName)]
        private static extern short ps3000_get_unit_info(DriverHandle handle, StringBuilder str, short stringLength, PS3000.UnitInfo info);

        /// <summary>
        /// Fixed buffer size in characters; longer unit information is truncated by the driver.
        /// </summary>
        private const short MaximumStringLength = 40;

        public static bool GetUnitInfo(DriverHandle handle, out string str, UnitInfo info)
        {
            var builder = new StringBuilder(MaximumStringLength);
            // The driver returns zero on failure, so any non-zero short maps to true.
            var result = Convert.ToBoolean(ps3000_get_unit_info(handle, builder, unchecked((short)builder.Capacity), info));
            // On failure the out string is empty rather than null, unlike PS4000.GetUnitInfo.
            str = result ? builder.ToString() : string.Empty;
            return result;
        }

        /// <summary>
        /// Callback signature for streaming reads; overviewBuffers is a native array of per-channel
        /// buffer pointers and is valid only during the call.
        /// </summary>
        public unsafe delegate void GetOverviewBuffersMaxMinDelegate(
            [In] short** overviewBuffers,
            [In] short overflow,
            [In] uint triggeredAt,
            [In] short triggered,
            [In] short stopped,
            [In] uint nValues);

        /// <summary>
        /// *ps3000_flash_led
        /// This function flashes the LED on the front of the oscilloscope five times.
        /// 
        /// Return value:
        /// * TRUE if successful; FALSE otherwise
        /// </summary>
        /// <param name="handle">handle obtained from <see cref="OpenUnitProgress"/>.
        /// 0 references the device most recently opened, if any</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_flash_led")]
        public static extern BOOL FlashLed(DriverHandle handle);

        /// <summary>
        /// The delegate passed here must stay referenced by the caller while the driver can still
        /// call it, or the garbage collector may free the thunk.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps3000_get_streaming_last_values")]
        public static extern short GetStreamingLastValues(DriverHandle handle, GetOverviewBuffersMaxMinDelegate lpGetOverviewBuffersMaxMin);

        /// <summary>
        /// *ps3000_get_streaming_values_no_aggregation
        /// This function copies raw data and overflow information from the driver to the application, without performing down sampling.
        /// 
        /// Returns 0 on failure, or the number of samples actually received
        /// </summary>
        /// <param name="startTime">On entry, the number of samples that have elapsed since the oscilloscope started sampling.
        /// see remarks in documentation for more info.</param>
        /// <param name="overflow">A bit field containing an overflow flag for each channel.</param>
        /// <param name="triggerAt">The position of the trigger marker. Valid only if triggered is true</param>
        /// <param name="noOfValues">the number of samples the application wishes to receive</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_get_streaming_values_no_aggregation")]
        public static extern uint GetStreamingValuesNoAggregation(DriverHandle handle, ref double startTime,
            [Out][In] short[] pbufferA, [Out][In]short[] pbufferB, [Out][In]short[] pbufferC, [Out][In]short[] pbufferD, out short overflow, out uint triggerAt,
            out BOOL triggered, uint noOfValues);

        /// <summary>
        /// *ps3000_get_timebase
        /// This function calculates the sampling rate and maximum number of samples
        /// for a given timebase under the specified conditions.
        /// 
        /// Returns TRUE or FALSE
        /// </summary>
        /// <param name="handle">Handle of the device</param>
        /// <param name="timebase">The timebase.</param>
        /// <param name="numSamples">The number of samples required.</param>
        /// <param name="oversample">Reserved, set to 0.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_get_timebase")]
        public static extern BOOL GetTimebase(DriverHandle handle, [In] short timebase, [In] int numSamples,
            [Out] out int ns, [Out] out Definitions.ReportedTimeUnits timeUnits, [In] short oversample,
            [Out] out int maxSamples);

        /// <summary>
        /// *ps3000_open_unit_async
        /// This function opens a GarraRio 3000 series scope attached to the computer.
        /// 
        /// Return value:
        /// non-zero if OK; 0 otherwise
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps3000_open_unit_async")]
        public static extern BOOL OpenUnitAsync();

        /// <summary>
        /// *ps3000_open_unit_progress
        /// </summary>
        /// <param name="handle"><see cref="DriverHandle"/> obtained from method.</param>
        /// <param name="progress">The progress of the open operation.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_open_unit_progress")]
        public static extern BOOL OpenUnitProgress(out DriverHandle handle, out short progress);

        /// <summary>
        /// *ps3000_run_block
        /// This function starts collecting data in block mode. If a trigger was
        /// enabled by a call to <see cref="SetTrigger"/>, data will be collected only when
        /// the trigger conditions are met.
        /// You can use the function <see cref="Ready"/> to find out when data collection is
        /// complete.
        /// </summary>
        /// <param name="handle">Handle of the device</param>
        /// <param name="numSamples">The minimum number of samples per channel to collect</param>
        /// <param name="timebase">Equates to: n = 2^timebase.</param>
        /// <param name="oversample">>0 to set oversample.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_run_block")]
        public static extern BOOL RunBlock(DriverHandle handle, [In] int numSamples, [In] short timebase,
                                            [In] short oversample, out int timeIndisposed);

        /// <summary>
        /// *ps3000_run_streaming
        /// This function tells the driver to start parameters of streaming mode.
        /// 
        /// Return values:
        /// Returns TRUE or FALSE
        /// </summary>
        /// <param name="handle">Handle of the device.</param>
        /// <param name="timeIntervalMs">the time interval (in milliseconds) between readings.</param>
        /// <param name="maxSamples">the maximum number of samples the driver can provide for a single request.</param>
        /// <param name="windowed">Selects windowed mode.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_run_streaming")]
        public static extern BOOL RunStreaming(DriverHandle handle, [In] short timeIntervalMs, [In] int maxSamples,
                                                BOOL windowed);

        /// <summary>
        /// The aggregation and overview-buffer sizes are passed straight through; sampleInterval is
        /// read in the units given by timeUnits.
        /// </summary>
        [DllImport(DriverFileName, EntryPoint = "ps3000_run_streaming_ns")]
        public static extern BOOL RunStreamingNs(DriverHandle handle, [In] uint sampleInterval,
                                                   [In] Definitions.ReportedTimeUnits timeUnits, [In] uint maxSamples,
                                                   [In] BOOL autoStop, [In] uint noOfSamplesPerAggregate,
                                                   [In] uint overviewBufferSize);

        /// <summary>
        /// *ps3000_set_channel
        /// This function specifies whether an input channel is to be enabled, its
        /// input coupling type, and the input range.
        /// </summary>
        /// <param name="handle">The device handle.</param>
        /// <param name="channel">The channel to set.</param>
        /// <param name="enabled">TRUE or FALSE</param>
        /// <param name="dc">TRUE or FALSE</param>
        /// <param name="range">The input voltage range.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_set_channel")]
        public static extern BOOL SetChannel(DriverHandle handle, [In] Definitions.Channel channel, BOOL enabled,
                                              BOOL dc, [In] ChannelRange range);

        /// <summary>
        /// *ps3000_set_trigger
        /// This function sets up the trigger conditions on the scope's inputs.
        /// 
        /// Return values:
        /// Returns TRUE or FALSE
        /// </summary>
        /// <param name="handle">Handle of the device</param>
        /// <param name="source">source: One of <see cref="TriggerSources"/>.</param>
        /// <param name="threshold">ADC counts at which the trigger will fire.</param>
        /// <param name="direction">direction in which the source signal crosses the threshold voltage.</param>
        /// <param name="delay">delay between the trigger occurring and the first sample being stored.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_set_trigger")]
        public static extern BOOL SetTrigger(DriverHandle handle, [In] TriggerSources source,
                                              [In] short threshold, [In] TriggerThresholdDirection direction,
                                              [In] short delay, [In] short autoTriggerMs);

        /// <summary>
        /// *ps3000_close_unit
        /// </summary>
        /// <param name="handle">Handle of the device.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_close_unit")]
        public static extern void CloseUnit(DriverHandle handle);

        /// <summary>
        /// *ps3000_get_values
        /// This function returns block-mode data to the buffers.
        /// It must always be preceded by a call to <see cref="RunBlock"/> and
        /// <see cref="Ready"/>.
        /// 
        /// Return values:
        /// the number of values stored in the buffers; 0 if the device is not ready
        /// for the data to be collected.
        /// </summary>
        /// <param name="handle">Handle of the device</param>
        /// <param name="bufferA">The buffer to collect data for channel A values</param>
        /// <param name="bufferB">The buffer to collect data for channel B values</param>
        /// <param name="bufferC">The buffer to collect data for channel C values</param>
        /// <param name="bufferD">The buffer to collect data for channel D values</param>
        /// <param name="overflow">A bit field containing an overflow flag for each channel.</param>
        /// <param name="noOfValues">The number of values to retrieve from the device</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_get_values")]
        public static extern int GetValues(DriverHandle handle, [Out][In]short[] bufferA, [Out][In]short[] bufferB,
            [Out][In]short[] bufferC, [Out][In]short[] bufferD, out short overflow, int noOfValues);

        /// <summary>
        /// *ps3000_ready
        /// Polls the driver to see if it has finished collecting the requested samples
        /// after <see cref="RunBlock"/>.
        ///
        /// Return value:
        /// Device status
        /// </summary>
        /// <param name="handle">Handle of the device.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_ready")]
        public static extern ReadyStatus Ready(DriverHandle handle);

        /// <summary>
        /// *ps3000_stop
        /// This function stops the scope device from sampling data
        /// If this function is called before a trigger event occurs, the
        /// oscilloscope may not contain valid data.
        /// </summary>
        /// <param name="handle">Handle of the device.</param>
        [DllImport(DriverFileName, EntryPoint = "ps3000_stop")]
        public static extern void Stop(DriverHandle handle);

        #endregion

        #region Enums

        /// <summary>
        /// Kinds of information available from <see cref="GetUnitInfo"/>.
        /// </summary>
        public enum UnitInfo : short
        {
            /// <summary>
            /// USB version
            /// </summary>
            PS3000_USB_VERSION = 1,

            /// <summary>
            /// PS3000_DRIVER_VERSION
            /// </summary>
            PS3000_DRIVER_VERSION = 0,

            /// <summary>
            /// PS3000_HARDWARE_VERSION
            /// </summary>
            PS3000_HARDWARE_VERSION = 2,

            /// <summary>
            /// PS3000_VARIANT_INFO
            /// </summary>
            PS3000_VARIANT_INFO = 3,

            /// <summary>
            /// PS3000_BATCH_AND_SERIAL
            /// </summary>
            PS3000_BATCH_AND_SERIAL = 4,

            /// <summary>
            /// PS3000_CAL_DATE
            /// </summary>
            PS3000_CAL_DATE = 5,

            /// <summary>
            /// PS3000_ERROR_CODE
            /// </summary>
            PS3000_ERROR_CODE = 6
        }

        /// <summary>
        /// Enum for identifying the trigger source configuration.
        /// </summary>
        public enum TriggerSources : short
        {
            /// <summary>
            /// Channel A
            /// </summary>
            PS3000_CHANNEL_A, // = 0 

            /// <summary>
            /// Channel B
            /// </summary>
            PS3000_CHANNEL_B, // = 1 

            /// <summary>
            /// Channel C
            /// </summary>
            PS3000_CHANNEL_C, // = 2

            /// <summary>
            /// Channel D
            /// </summary>
            PS3000_CHANNEL_D,  // = 3

            /// <summary>
            /// Trigger signal is applied via the corresponding port on the back of the scope, if available.
            /// </summary>
            PS3000_EXTERNAL,  // = 4

            /// <summary>
            /// No trigger
            /// </summary>
            PS3000_NONE  // = 5
        }


        /// <summary>
        /// Data returned by the UnitInfo.ERROR_CODE info
        /// </summary>
        public enum ErrorCodes : short
        {
            /// <summary>
            /// OK
            /// </summary>
            PS3000_OK = 0, // 0 

            /// <summary>
            /// One or more devices already opened
            /// </summary>
            PS3000_MAX_UNITS_OPENED = 1, // 1 

            /// <summary>
            /// Failed to allocate memory
            /// </summary>
            PS3000_MEM_FAIL = 2, // 2

            /// <summary>
            /// Device not found
            /// </summary>
            PS3000_NOT_FOUND = 3,

            /// <summary>
            /// Error in firmware
            /// </summary>
            PS3000_FW_FAIL = 4,

            /// <summary>
            /// Device failed to respond
            /// </summary>
            PS3000_NOT_RESPONDING = 5,

            /// <summary>
            /// Incorrect configuration
            /// </summary>
            PS3000_CONFIG_FAIL = 6,

            /// <summary>
            /// Operating system not supported
            /// </summary>
            PS3000_OS_NOT_SUPPORTED = 7 // 7
        }
        /// <summary>
        /// Values returned by Ready; a negative value means the device stopped answering, so it
        /// should not be polled further.
        /// </summary>
        public enum ReadyStatus : short
        {
            /// <summary>
            /// Only -1 signals a lost device; treating it as "not ready yet" would poll forever.
            /// </summary>
            DeviceNotResponding = -1,
            NotReady = 0,
            Ready = 1
        }

        #endregion
    }
}
