using System;
using System.Runtime.InteropServices;

namespace Velbebex.Drivers
{
    /// <summary>
    /// Static helper methods for use with the native drivers
    /// </summary>
    public static class DriverTools
    {
        /// <summary>
        /// Gets the OS-specific file name for the specified library
        /// </summary>
        /// <param name="baseName">Base name of the library without specific os naming
        /// <example>FindLibrary("ps2000") in windows returns "ps2000.dll"
        /// <code>The value returned from FindLibrary("ps2000") in Unix returns "libps2000.so"</code>
        /// </example>
        /// </param>
        /// <returns>string containing OS-specific file name</returns>
        public static String FindLibrary(String baseName)
        {
            // Only PlatformID.Unix gets the "lib" prefix and ".so" suffix; every other platform
            // gets ".dll".
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return "lib" + baseName + ".so";
            }

            return baseName + ".dll";
        }

        /// <summary>
        /// Converts version string to Version.
        /// </summary>
        /// <param name="versionString">string in format "X.X.X" where X is an integer</param>
        /// <returns>equivalent Version</returns>
        /// <exception cref="Exception">Thrown if versionString could not be parsed</exception>
        public static Version ParseVersionString(String versionString)
        {
            string _dummy;
            return ParseVersionString(versionString, out _dummy);
        }

        /// <summary>
        /// Converts version string to Version.
        /// </summary>
        /// <param name="versionString">string in format "X.X.X" where X is an integer</param>
        /// <param name="suffix">Suffix after ending number e.g. "a" in "2.0.0a"</param>
        /// <returns>equivalent Version</returns>
        /// <exception cref="Exception">Thrown if versionString could not be parsed</exception>
        public static Version ParseVersionString(String versionString, out string suffix)
        {
            try
            {
                // The suffix is set before anything can throw, so it is assigned on every path
                // that returns normally.
                suffix = null;

                // Commas count as separators too, so "1,2,3" parses the same as "1.2.3".
                String[] ver = versionString.Split(new char[] { '.', ',' });
                for (int i = 0; i < ver.Length; ++i)
                {
                    ver[i] = ver[i].Trim();
                }

                // Extract any suffix e.g. "a" in "2.0.0a"
                String last = ver[ver.Length - 1];
                // The suffix starts at the first non-digit of the last part, e.g. "2.0.0a" gives
                // suffix "a" and last part "0".
                for (int i = 0; i < last.Length; ++i)
                {
                    if (!Char.IsDigit(last[i]))
                    {
                        // Found non-digit char - suffix is the rest of the string
                        suffix = last.Substring(i).Trim();
                        last = last.Substring(0, i); // Remove suffix from this bit
                        break;
                    }
                }
                ver[ver.Length - 1] = last;
                if (last.Length == 0 && ver.Length > 1)
                    Array.Resize(ref ver, ver.Length - 1);

                // Convert to numerical version (ignore revision/build any further digits)
                if (ver.Length == 1)
                    return new Version(Int32.Parse(ver[0]), 0);
                else if (ver.Length == 2)
                    return new Version(Int32.Parse(ver[0]), Int32.Parse(ver[1]));
                else if (ver.Length == 3)
                    return new Version(Int32.Parse(ver[0]), Int32.Parse(ver[1]), Int32.Parse(ver[2]));
                else
                    return new Version(Int32.Parse(ver[0]), Int32.Parse(ver[1]), Int32.Parse(ver[2]), Int32.Parse(ver[3]));
            }
            catch (Exception)
            {
                // Any failure, including a null input or an empty part, is rethrown as a plain
                // Exception, so callers cannot tell the cause by type.
                throw new Exception("Could not parse version from \"" + versionString + "\"");
            }
        }

        /// <summary>
        /// Converts date string to DateTime. E.g. "10Feb09" to 10-Feb-2009.
        /// Because this conversion method was not recognisable the built in conversion methods
        /// are used.
        /// </summary>
        /// <param name="dateString">String in the format "DDMMMYY"</param>
        /// <returns>Corresponding DateTime</returns>
        /// <exception cref="FormatException">Raised when the converison is unsuccessful.</exception>
        public static DateTime ParseDateString(String dateString)
        {
            try
            {
                // Expected Dates format Ex 10Sep07
                return DateTime.ParseExact(dateString, "ddMMMyy", new System.Globalization.CultureInfo("en-GB"));
            }
            catch (FormatException)
            {
                // If the exact "ddMMMyy" form fails, this falls back to the current culture's
                // general parse, which may throw FormatException itself.
                return DateTime.Parse(dateString);
            }
        }

        /// <summary>
        /// Converts pointer to hex string
        /// </summary>
        /// <param name="p">Pointer</param>
        /// <returns>Hex string</returns>
        public unsafe static String PointerToString(void* p)
        {
            if ((IntPtr)p == IntPtr.Zero)
                return null;
            else
                return "0x" + ((int)p).ToString("X8");
        }
    }

    /// <summary>
    /// Provides access to the PS2000 driver
    /// </summary>
    public static class PS2000
    {
        private const String DRIVER_LIBRARY = "ps2000";

        #region Constants

        private const short PS2000_MAX_VALUE = 32767;
        private const short PS2000_MIN_VALUE = -32767;
        /// <summary>
        /// This is the most negative short, one below PS2000_MIN_VALUE, so it cannot be confused
        /// with any real sample.
        /// </summary>
        private const short PS2000_LOST_DATA = -32767 - 1;
        private const int PS2000_MAX_CHANNEL_COUNT = 4;

        #endregion Constants

        #region Structures

        /// <summary>
        /// The struct is exactly two bytes so it marshals to the native functions as a 16-bit
        /// handle passed by value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Size = 2, Pack = 1)]
        public struct DriverHandle : IDisposable
        {
            // Do not serialize this value, when marshalling to unmanaged code - it is illegal to marshal a statically defined struct
            private const Int16 closedHandle = 0;
            private Int16 handle;

            public Int16 UnsafeHandle { get { return handle; } }

            internal DriverHandle(Int16 unsafeHandle)
            {
                handle = unsafeHandle;
            }

            public Boolean IsClosed { get { return handle == closedHandle; } }

            /// <summary>
            /// Zero and negative values count as invalid, so both the closed value and driver error
            /// returns are covered.
            /// </summary>
            public Boolean IsInvalid { get { return handle <= 0; } }

            /// <summary>
            /// Calling Close on a copy leaves the original struct holding its old value, which then
            /// still reads as open.
            /// </summary>
            public void Close() { CloseHandle(); }

            void IDisposable.Dispose() { CloseHandle(); }

            public override Boolean Equals(object obj)
            {
                return obj is DriverHandle && handle.Equals(((DriverHandle)obj).handle);
            }

            public override Int32 GetHashCode()
            {
                return handle.GetHashCode();
            }

            public override String ToString()
            {
                return handle.ToString();
            }

            private void CloseHandle()
            {
                // The native close is skipped for invalid handles, so closing twice or closing a
                // failed open never reaches the driver.
                if (!IsInvalid)
                    PS2000.CloseUnit(this);

                // DriverHandle is a struct, so this only resets the copy that was closed; other
                // copies still hold the old value.
                handle = closedHandle;
            }
        }

        #endregion

        #region Enumerations

        /// <summary>
        /// ps2000 error codes
        /// </summary>
        public enum ErrorCodes : short
        {
            PS2000_OK,
            PS2000_MAX_UNITS_OPENED,
            PS2000_MEM_FAIL,
            PS2000_NOT_FOUND,
            PS2000_FW_FAIL,
            PS2000_NOT_RESPONDING,
            PS2000_CONFIG_FAIL,
            PS2000_OS_NOT_SUPPORTED
        }

        /// <summary>
        /// ets_setting parameter for ps2000_open_unit()
        /// </summary>
        public enum Ets : short
        {
            PS2000_ETS_OFF, // Disable ETS - default setting
            PS2000_ETS_FAST, // Enable ETS in fast mode - provides 128 cycles of data
            PS2000_ETS_SLOW // Enable ETS in slow mode - provides 1280 cycles of data
        }

        /// <summary>
        /// Result of asynchronous ps2000_open_unit()
        /// </summary>
        public enum OpenProgress : short
        {
            PS2000_OPEN_PROGRESS_FAIL = -1,
            PS2000_OPEN_PROGRESS_PENDING = 0,
            PS2000_OPEN_PROGRESS_COMPLETE = 1
        }

        /// <summary>
        /// Non readiness states for ps2000_ready()
        /// </summary>
        public enum ReadyStatus : short
        {
            /// <summary>
            /// Device isn't responding - is it unplugged?
            /// </summary>
            DeviceNotResponding = -1,
            NotReady = 0,
            Ready = 1
        }

        public enum TimeUnits : short
        {
            fs = 0, // femtoseconds
            ps = 1, // picoseconds
            ns = 2, // nanoseconds
            us = 3, // microseconds
            ms = 4, // milliseconds
            s = 5
        }

        public enum TriggerDirection : short
        {
            PS2000_RISING,
            PS2000_FALLING
        }

        /// <summary>
        /// trigger source parameter for ps2000_set_trigger and ps2000_set_pulse_width_trigger
        /// </summary>
        /// <remarks>
        /// IMPORTANT - the order of the values is different to ps3000 equivalent - keep them like this.
        /// </remarks>
        public enum TriggerSources : short
        {
            PS2000_CHANNEL_A,
            PS2000_CHANNEL_B,
            PS2000_CHANNEL_C,
            PS2000_CHANNEL_D,
            PS2000_EXTERNAL,
            PS2000_NONE
        }

        /// <summary>
        /// Specialized for use in ps2000_get_unit_info
        /// </summary>
        public enum UnitInfo : short
        {
            PS2000_DRIVER_VERSION,
            PS2000_USB_VERSION,
            PS2000_HARDWARE_VERSION,
            PS2000_VARIANT_INFO,
            PS2000_BATCH_AND_SERIAL,
            PS2000_CAL_DATE,
            PS2000_ERROR_CODE
        }

        #endregion

        #region Delegates
        public unsafe delegate void GetOverviewBuffersMaxMinDelegate(
            Int16** overviewBuffers,
            Int16 overflow,
            UInt32 triggeredAt,
            Int16 triggered,
            Int16 stopped,
            UInt32 nValues);

        #endregion

        #region P/Invokes

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_open_unit")]
        private static extern short _OpenUnit();

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_open_unit_async")]
        private static extern short _OpenUnitAsync();

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_open_unit_progress")]
        private static extern short _OpenUnitProgress(out short handle, out short progress);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_close_unit")]
        private static extern void CloseUnit(DriverHandle handle);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_set_channel")]
        private static extern short _SetChannel(DriverHandle handle, short channel, short enabled, short dc, short range);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_get_unit_info")]
        private static unsafe extern short __GetUnitInfo(DriverHandle handle, byte* str, short strLength, UnitInfo info);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_flash_led")]
        private static extern short _FlashLed(DriverHandle handle);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_set_trigger")]
        private static extern short _SetTrigger(
            DriverHandle handle,
            TriggerSources source, short threshold, TriggerDirection direction, short delay, short auto_trigger_ms);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_set_trigger2")]
        private static extern short _SetTrigger(
            DriverHandle handle,
            TriggerSources source, short threshold, TriggerDirection direction, float delay, short auto_trigger_ms);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_get_timebase")]
        private static extern short _GetTimebase(
             DriverHandle handle,
            short timebase, int numSamples, out int ns,
            out TimeUnits time_units,
            short oversample, out int max_samples);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_run_streaming")]
        private static extern short _RunStreaming(
            DriverHandle handle,
            short time_interval_ms, int max_samples, short windowed);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_run_block")]
        private static extern short _RunBlock(
            DriverHandle handle,
            int numSamples, short timebase, short oversample, out int time_indisposed);

        /// <returns>DeviceNotResponding means it's unplugged</returns>
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps2000_ready")]
        public static extern ReadyStatus Ready(DriverHandle handle);
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps2000_stop")]
        public static extern void Stop(DriverHandle handle);
        [DllImport(DRIVER_LIBRARY, EntryPoint = "ps2000_get_values")]
        public static extern int GetValues(
            DriverHandle handle,
            short[] buffer_a, short[] buffer_b, short[] buffer_c, short[] buffer_d,
            out short overflow, int no_of_values);


        // Streaming
        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_run_streaming_ns")]
        private static extern short _RunStreamingNs(
            DriverHandle handle,
            uint sample_interval,
            TimeUnits time_units,
            uint max_samples, short auto_stop,
            uint noOfSamplesPerAggregate,
            uint overview_buffer_size);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_get_streaming_last_values")]
        private static extern short _GetStreamingLastValues(
            DriverHandle handle,
            GetOverviewBuffersMaxMinDelegate lpGetOverviewBuffersMaxMin);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_overview_buffer_status")]
        private static extern short _OverviewBufferStatus(DriverHandle handle, out short previous_buffer_overrun);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_get_streaming_values")]
        public unsafe static extern uint GetStreamingValues(
            DriverHandle handle,
            ref double start_time,
                        short[] pbuffer_a_max, short[] pbuffer_a_min,
                        short[] pbuffer_b_max, short[] pbuffer_b_min,
                        short[] pbuffer_c_max, short[] pbuffer_c_min,
                        short[] pbuffer_d_max, short[] pbuffer_d_min,
            out short overflow, out uint triggerAt, out short triggered, uint no_of_values, uint noOfSamplesPerAggregate);

        [DllImport(PS2000.DRIVER_LIBRARY, EntryPoint = "ps2000_get_streaming_values_no_aggregation")]
        public unsafe static extern uint GetStreamingValuesNoAggregation(
            DriverHandle handle,
            ref double start_time,
                    short[] pbuffer_a,
                    short[] pbuffer_b,
                    short[] pbuffer_c,
                    short[] pbuffer_d,
            out short overflow, out uint triggerAt, out short triggered, uint no_of_values);

        #endregion P/Invokes

        /// <summary>
        /// Get driver library file name
        /// </summary>
        /// <remarks>Cannot be a const since the file name is OS dependent</remarks>
        public static String FileName { get { return DriverTools.FindLibrary(PS2000.DRIVER_LIBRARY); } }

        /// <summary>
        /// Get driver version
        /// </summary>
        public static Version Version { get { return PS2000.GetDriverVersion(); } }

        /// <summary>
        /// A zero or negative result is kept as an invalid handle rather than thrown, so callers
        /// must check IsInvalid.
        /// </summary>
        public static DriverHandle OpenUnit() { return new DriverHandle(_OpenUnit()); }

        public static Boolean OpenUnitAsync() { return Convert.ToBoolean(_OpenUnitAsync()); }

        public static Boolean OpenUnitProgress(out DriverHandle handle, out short progress)
        {
            short error_code = 0;
            // The driver writes the new handle into the first out value; a zero or negative value
            // here is an invalid handle.
            Boolean result = Convert.ToBoolean(_OpenUnitProgress(out error_code, out progress));
            handle = new DriverHandle(error_code);
            return result;
        }

        public static Boolean SetChannel(DriverHandle handle, Channels channel, Boolean enabled, Boolean dc, VoltageRanges range)
        {
            // Booleans are sent as 0 or 1 shorts because the native call takes 16-bit flags.
            return Convert.ToBoolean(_SetChannel(handle, (short)channel, Convert.ToInt16(enabled), Convert.ToInt16(dc), (short)range));
        }

        private static short GetUnitInfo_BufferSize = 40;

        public static Boolean GetUnitInfo(DriverHandle handle, out String str, UnitInfo info)
        {
            Int16 strLength = GetUnitInfo_BufferSize;
            return Convert.ToBoolean(_GetUnitInfo(handle, out str, strLength, info));
        }

        private static unsafe short _GetUnitInfo(DriverHandle handle, out String str, short strLength, UnitInfo info)
        {
            // The buffer is allocated at the declared length, so the driver is told exactly how
            // many bytes it may write.
            byte[] _str = new byte[strLength];
            short res = 0;
            fixed (byte* str_ptr = &_str[0])
            {
                res = __GetUnitInfo(handle, str_ptr, strLength, info);
            }

            str = "";
            // A zero result leaves str as an empty string, never null, so callers can test Length
            // without a null check.
            if (res > 0)
            {
                // The copy stops at the first zero byte, or at strLength if the driver filled the
                // buffer without a terminator.
                for (int i = 0; i < strLength; ++i)
                {
                    if (_str[i] == 0)
                        break;
                    // Each byte is widened to a char, so only single-byte text survives;
                    // multi-byte characters come out as separate chars.
                    str += (char)_str[i];
                }

            }

            return res;
        }

        public static Boolean FlashLed(DriverHandle handle)
        {
            return Convert.ToBoolean(_FlashLed(handle));
        }

        public static Boolean SetTrigger(
            DriverHandle handle,
            TriggerSources source,
            short threshold,
            TriggerDirection direction,
            short delay,
            short auto_trigger_ms)
        {
            return Convert.ToBoolean(_SetTrigger(handle, source, threshold, direction, delay, auto_trigger_ms));
        }

        public static Boolean SetTrigger(
            DriverHandle handle,
            TriggerSources source,
            short threshold,
            TriggerDirection direction,
            float delay,
            short auto_trigger_ms)
        {
            return Convert.ToBoolean(_SetTrigger(handle, source, threshold, direction, delay, auto_trigger_ms));
        }

        public static Boolean GetTimebase(
            DriverHandle handle,
            short timebase,
            int numSamples,
            out int ns,
            out TimeUnits time_units,
            short oversample,
            out int max_samples)
        {
            return Convert.ToBoolean(_GetTimebase(handle, timebase, numSamples, out ns, out time_units, oversample, out max_samples));
        }

        public static Boolean RunStreaming(
            DriverHandle handle,
            short time_interval_ms,
            int max_samples,
            bool windowed)
        {
            return Convert.ToBoolean(_RunStreaming(handle, time_interval_ms, max_samples, Convert.ToInt16(windowed)));
        }

        public static Boolean RunBlock(
            DriverHandle handle,
            int numSamples,
            short timebase,
            short oversample,
            out int time_indisposed)
        {
            return Convert.ToBoolean(_RunBlock(handle, numSamples, timebase, oversample, out time_indisposed));
        }

        public static Boolean RunStreamingNs(
            DriverHandle handle,
            uint sample_interval,
            TimeUnits time_units,
            uint max_samples,
            bool auto_stop,
            uint noOfSamplesPerAggregate,
            uint overview_buffer_size)
        {
            return Convert.ToBoolean(_RunStreamingNs(handle, sample_interval, time_units, max_samples, Convert.ToInt16(auto_stop), noOfSamplesPerAggregate, overview_buffer_size));
        }

        public static Boolean GetStreamingLastValues(
            DriverHandle handle,
            GetOverviewBuffersMaxMinDelegate lpGetOverviewBuffersMaxMin)
        {
            return Convert.ToBoolean(_GetStreamingLastValues(handle, lpGetOverviewBuffersMaxMin));
        }

        public static Boolean OverviewBufferStatus(
            DriverHandle handle,
            out Boolean previous_buffer_overrun)
        {
            short status = 0;
            Boolean success = Convert.ToBoolean(_OverviewBufferStatus(handle, out status));
            // Any non-zero status from the driver is reported as an overrun.
            previous_buffer_overrun = Convert.ToBoolean(status);
            return success;
        }

        /// <summary>
        /// Converts timebase to seconds  
        /// </summary>
        /// <param name="ns">Time in nanoseconds</param>
        /// <param name="time_units">Time units value</param>
        /// <returns>Time in seconds</returns>
        public static double ConvertTime(int ns, TimeUnits time_units)
        {
            double nss = (double)ns;
            switch (time_units)
            {
                // Dividing by 10^15 turns a femtosecond count into seconds, e.g. 500 fs gives
                // 5e-13 s.
                case TimeUnits.fs: return nss / 1000000000000000d;
                case TimeUnits.ps: return nss / 1000000000000d;
                case TimeUnits.ns: return nss / 1000000000d;
                // Dividing by 10^6 turns a microsecond count into seconds, e.g. 250 us gives
                // 0.00025 s.
                case TimeUnits.us: return nss / 1000000d;
                case TimeUnits.ms: return nss / 1000d;
                // Seconds and any unlisted unit fall through unchanged.
                default: return nss;
            }
        }

        private static Version GetDriverVersion()
        {
            String driverVersion = null;
            // A handle of 0 is passed so the driver version can be read with no unit open.
            PS2000.GetUnitInfo(new DriverHandle(0), out driverVersion, PS2000.UnitInfo.PS2000_DRIVER_VERSION);
            // This throws if the driver returned nothing parseable; an empty string fails
            // Int32.Parse and is rethrown as a parse Exception.
            return DriverTools.ParseVersionString(driverVersion);
        }
    }

    /// <summary>
    /// Provides access to the TC08 driver
    /// </summary>
    public static class TC08
    {
        private const String DRIVER_LIBRARY = "usbtc08"; // Must be lower-case for if OS is Unix compatibility

        #region Constants

        /// <summary>
        /// 	Max size of character string
        ///     returned by usb_tc08_get_unit_info.
        /// </summary>
        public const Int32 USBTC08_MAX_INFO_CHARS = 256;
        public const Int32 USBTC08_MAX_DATE_CHARS = 9;
        public const Int32 USBTC08_MAX_SERIAL_CHARS = 11;
        public const Int32 USBTC08_MAX_VERSION_CHARS = 12;

        /// <summary>
        /// Maximum time interval for readings in milliseconds
        /// </summary>
        public const Int32 MaxIntervalMs = 65535;
        /// <summary>
        /// Minimum time interval for readings in milliseconds
        /// </summary>
        public const Int32 MinIntervalMs = 100;

        #endregion Constants

        #region Structures

        /// <summary>
        /// Access to these structures is only allowed after usb_tc08_open_unit() has been called otherwise the pointer passed will be null.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public unsafe struct USBTC08_INFO
        {
            /// <summary>
            /// 	Size of structure.
            /// </summary>
            private short size;

            /// <summary>
            /// 	Version of the driver.
            /// </summary>
            private fixed char driverVersion[USBTC08_MAX_VERSION_CHARS];

            public short PicoppVersion;

            /// <summary>
            /// 	Hardware version.
            /// </summary>
            public short HardwareVersion;

            public short Variant;

            /// <summary>
            /// 	Serial number of the device.
            /// </summary>
            private fixed char serial[USBTC08_MAX_SERIAL_CHARS];

            /// <summary>
            /// 	Calibration date of the device in form DDMMMYY ( e.g. 31Jan00 ).
            /// </summary>
            private fixed char calDate[USBTC08_MAX_DATE_CHARS];
        }

        #endregion Structures

        #region Enumerations

        /// <summary>
        /// Parameter for usb_tc08_get_info and usb_tc08_get_unit_info
        /// </summary>
        public enum UnitInfo : short
        {
            USBTC08LINE_DRIVER_VERSION, //The device driver's version number e.g., `9.2.38.--'.
            USBTC08LINE_KERNEL_DRIVER_VERSION, //The kernel device driver's version number e.g., `9.3 Final '.
            USBTC08LINE_HARDWARE_VERSION, //The hardware revision number e.g., `1'.
            USBTC08LINE_VARIANT_INFO, //The unit's variant information.
            USBTC08LINE_BATCH_AND_SERIAL,	// The unit's serial number. 
            USBTC08LINE_CAL_DATE //The unit's calibration date.
        }

        /// <summary>
        /// Identifies channels
        /// </summary>
        /// <remarks>
        /// Parameter for usb_tc08_set_channel
        /// </remarks>
        public enum Channels : short
        {
            CJC = 0,
            CH1 = 1,
            CH2 = 2,
            CH3 = 3,
            CH4 = 4,
            CH5 = 5,
            CH6 = 6,
            CH7 = 7,
            CH8 = 8
        }

        /// <summary>
        /// Parameter to usb_tc08_get_temp
        /// </summary>
        public enum Units : short
        {
            Centigrade = 0,
            /// <summary>
            /// Celsius has the same value 0 as Centigrade, so both names map to the same driver
            /// unit.
            /// </summary>
            Celsius = 0,
            Fahrenheit = 1,
            Kelvin = 2,
            Rankine = 3
        }

        /// <summary>
        /// The result of asynchronous usb_tc08_open_unit()
        /// </summary>
        public enum Progress : short
        {
            USBTC08_PROGRESS_FAIL = -1, // No unit is opened and you should give up
            USBTC08_PROGRESS_PENDING = 0, // You should wait for another 500ms and check again
            USBTC08_PROGRESS_COMPLETE = 1	// All units found are now ready for use
        }

        /// <summary>
        /// Return value for usb_tc08_get_last_error().
        /// </summary>
        public enum Status : short
        {
            USBTC08_ERROR_OK, // OK, unless high channel number was reported
            USBTC08_ERROR_OS_NOT_SUPPORTED, // OS being used is not supported
            USBTC08_ERROR_NO_CHANNELS_SET, // Channels not set with usb_tc08_set_channel.
            USBTC08_ERROR_INVALID_PARAMETER, // In API call
            USBTC08_ERROR_VARIANT_NOT_SUPPORTED, // You need a different version of the driver for your hardware
            USBTC08_ERROR_INCORRECT_MODE, // Something wrong with enum/command for pending USB Command
            USBTC08_ERROR_ENUMERATION_INCOMPLETE, // During async open call in progress
            USBTC08_ERROR_NOT_RESPONDING, // Driver didn't respond when trying to open - is it unplugged?
            USBTC08_ERROR_FW_FAIL, // Error writing firmware to device during opening
            USBTC08_ERROR_CONFIG_FAIL, // Error setting the config in the device during opening
            USBTC08_ERROR_NOT_FOUND, // Could not find a device with matching PID/VID
            USBTC08_ERROR_THREAD_FAIL, // Failed to create a reader thread in user space (when calling some open command)
            USBTC08_ERROR_PIPE_INFO_FAIL, // Can't read device endpoint info (tc08 hardware has 2 "pipes")
            USBTC08_ERROR_NOT_CALIBRATED, // hardware lacks cold-junction sensor? driver supposes hardware should have one
            USBTC08_ERROR_PICOPP_TOO_OLD, // no longer used
            USBTC08_ERROR_COMMUNICATION // Driver got a badly-formatted response from the device (I/O issue?)
        }

        #endregion

        #region Delegates

        public unsafe delegate void GetOverviewBuffersMaxMinDelegate(
            Int16** overviewBuffers,
            Int16 overflow,
            UInt32 triggeredAt,
            Int16 triggered,
            Int16 stopped,
            UInt32 nValues);

        #endregion

        #region P/Invokes

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_set_channel")]
        private static extern Int16 _SetChannel(DriverHandle handle, Channels channel, byte tc_type);

        #region usb_tc08_run

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_run")]
        public static extern Int32 Run(DriverHandle handle, Int32 interval_ms);

        #endregion

        #region usb_tc08_get_temp

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_temp")]
        private static extern Int32 _GetTemp(DriverHandle handle, Single[] temp_buffer, Int32[] times_ms_buffer, Int32 maxCount, out Int16 overflow, Int16 channel, Units units, Int16 fillMissing);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_temp")]
        unsafe private static extern Int32 _GetTemp(DriverHandle handle, Single* temp_buffer, Int32* times_ms_buffer, Int32 maxCount, out Int16 overflow, Int16 channel, Units units, Int16 fillMissing);

        #endregion

        [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_temp_deskew")]
        public static extern Int32 GetTempDeskew(short handle, Single[] temp_buffer, Int32[] times_ms_buffer, Int32 maxCount, out Int16 overflow, Int16 channel, Int16 units, Int16 fillMissing);

        #region usb_tc08_get_single

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_single")]
        private static extern Int16 _GetSingle(DriverHandle handle, Single[] temp, out UInt16 overflow_flags, Units units);

        #endregion
        #region usb_tc08_open_unit

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_open_unit")]
        private static extern Int16 _OpenUnit();

        #endregion usb_tc08_open_unit

        #region usb_tc08_open_unit_async

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_open_unit_async")]
        public static extern Int16 OpenUnitAsync();

        #endregion usb_tc08_open_unit_async

        #region usb_tc08_open_unit_progress

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_open_unit_progress")]
        public static extern Int16 OpenUnitProgress(out DriverHandle handle, out Int16 percent_progress);

        #endregion usb_tc08_open_unit_progress

        #region usb_tc08_close_unit

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_close_unit")]
        private static extern Int16 CloseUnit(Int16 handle);

        #endregion

        #region usb_tc08_stop

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_stop")]
        public static extern Int16 Stop(DriverHandle handle);

        #endregion

        #region usb_tc08_set_mains

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_set_mains")]
        public static extern Int16 SetMains(DriverHandle handle, Int16 sixty_hertz);

        #endregion

        #region usb_tc08_get_minimum_interval_ms

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_minimum_interval_ms")]
        public static extern Int32 GetMinimumIntervalMs(DriverHandle handle);

        #endregion

        #region usb_tc08_get_unit_info

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_unit_info")]
        public static extern Int16 GetUnitInfo(DriverHandle handle, ref USBTC08_INFO info);

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_unit_info2")]
        private static unsafe extern Int16 __GetUnitInfo(Int16 handle, byte* str, Int16 strLength, UnitInfo info);

        #endregion

        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_formatted_info")]
        public static unsafe extern Int16 __GetFormattedInfo(DriverHandle handle, byte* unit_info, Int16 string_length);
        [DllImport(DRIVER_LIBRARY, EntryPoint = "usb_tc08_get_last_error")]
        public static extern Status GetLastError(DriverHandle handle);

        #endregion P/Invokes

        #region Non-native methods

        public static Version Version { get { return TC08.GetDriverVersion(); } }

        /// <summary>
        /// Get driver library file name
        /// </summary>
        /// <remarks>Cannot be a const since the file name is OS dependent</remarks>
        public static String FileName { get { return DriverTools.FindLibrary(TC08.DRIVER_LIBRARY); } }

        public static Boolean SetChannel(DriverHandle handle, Channels channel, Char tc_type)
        {
            // The char is cast to one byte, so only single-byte thermocouple type letters pass
            // through unchanged.
            return Convert.ToBoolean(_SetChannel(handle, channel, (byte)tc_type));
        }

        public static Int32 GetTemp(
            DriverHandle handle, Single[] temp_buffer, Int32[] times_ms_buffer,
            Int32 maxCount, out Int16 overflow, Int16 channel, Units units, Boolean fillMissing)
        {
            return _GetTemp(handle, temp_buffer, times_ms_buffer, maxCount, out overflow, channel, units, Convert.ToInt16(fillMissing));
        }

        unsafe public static Int32 GetTemp(
            DriverHandle handle, Single[] temp_buffer, Int32[] times_ms_buffer, Int32 offset,
            Int32 maxCount, out Int16 overflow, Int16 channel, Units units, Boolean fillMissing)
        {
            // Both arrays must hold maxCount slots past offset, e.g. lengths 100 and 120 with
            // offset 10 allow maxCount up to 90.
            if (Math.Min(temp_buffer.Length, times_ms_buffer.Length) - offset < maxCount)
                throw new ArgumentException("Buffer is too small. " + Environment.NewLine + "Math.Min(temp_buffer.Length,times_ms_buffer.Length)-offset < maxCount");

            // Pinning at offset lets the driver write straight into the middle of the arrays
            // without a copy.
            fixed (Single* temp_buffer_ptr = &temp_buffer[offset])
            fixed (int* times_ms_buffer_ptr = &times_ms_buffer[offset])
            {
                return _GetTemp(handle, temp_buffer_ptr, times_ms_buffer_ptr, maxCount, out overflow, channel, units, Convert.ToInt16(fillMissing));
            }
        }

        public static Boolean GetSingle(
                        DriverHandle handle,
                        Single[] temp,
                        out UInt16 overflow_flags,
                        Units units)
        {
            // Nine slots are required, one for the cold junction (CJC = 0) and one for each of CH1
            // to CH8.
            if (temp.Length < 9)
                throw new ArgumentException("temp.Length<9", "temp");
            return Convert.ToBoolean(_GetSingle(handle, temp, out overflow_flags, units));
        }

        /// <summary>
        /// A zero or negative result is kept as an invalid handle rather than thrown, so callers
        /// must check IsInvalid.
        /// </summary>
        public static DriverHandle OpenUnit() { return new DriverHandle(TC08._OpenUnit()); }

        public static Boolean GetUnitInfo(DriverHandle handle, out String str, UnitInfo info)
        {
            Int16 strLength = USBTC08_MAX_INFO_CHARS;
            return Convert.ToBoolean(_GetUnitInfo(handle, out str, strLength, info));
        }

        private unsafe static Int16 _GetUnitInfo(DriverHandle handle, out String str, Int16 strLength, UnitInfo info)
        {
            byte[] _str = new byte[strLength];
            short res = 0;
            fixed (byte* str_ptr = &_str[0])
            {
                // The raw short is passed here because this native entry point takes an Int16
                // handle, not the struct.
                res = __GetUnitInfo(handle.UnsafeHandle, str_ptr, strLength, info);
            }
            str = "";
            if (res > 0)
            {
                for (int i = 0; i < strLength; ++i)
                {
                    if (_str[i] == 0)
                        break;
                    str += (char)_str[i];
                }

            }

            return res;
        }

        private unsafe static Int16 _GetFormattedInfo(DriverHandle handle, out String str, Int16 strLength)
        {
            // The buffer is five times strLength, but only the first strLength bytes are read back
            // and only strLength is passed to the driver.
            byte[] _str = new byte[strLength * 5];
            short res = 0;
            fixed (byte* str_ptr = &_str[0])
            {
                res = __GetFormattedInfo(handle, str_ptr, strLength);
            }
            str = "";
            if (res > 0)
            {
                for (int i = 0; i < strLength; ++i)
                {
                    if (_str[i] == 0)
                        break;
                    str += (char)_str[i];
                }

            }

            return res;
        }

        public static Boolean GetFormattedInfo(DriverHandle handle, out string str)
        {
            return Convert.ToBoolean(_GetFormattedInfo(handle, out str, TC08.USBTC08_MAX_INFO_CHARS));
        }

        #endregion

        #region Helper functions

        private static Version GetDriverVersion()
        {
            String driverVersion = null;
            // A handle of 0 is passed so the driver version can be read with no unit open.
            TC08.GetUnitInfo(new DriverHandle(0), out driverVersion, UnitInfo.USBTC08LINE_DRIVER_VERSION);
            return DriverTools.ParseVersionString(driverVersion);
        }

        #endregion Helper functions

        [StructLayout(LayoutKind.Sequential, Size = 2, Pack = 1)]
        public struct DriverHandle : IDisposable
        {
            // Do not serialize this value, when marshalling to unmanaged code - it is illegal to marshal a statically defined struct
            private const Int16 closedHandle = 0;
            private Int16 handle;

            public Int16 UnsafeHandle { get { return handle; } }

            internal DriverHandle(Int16 unsafeHandle)
            {
                handle = unsafeHandle;
            }

            public Boolean IsClosed { get { return handle == closedHandle; } }

            public Boolean IsInvalid { get { return handle <= 0; } }

            public void Close() { CloseHandle(); }

            void IDisposable.Dispose() { CloseHandle(); }

            public override Boolean Equals(object obj)
            {
                return obj is DriverHandle && handle.Equals(((DriverHandle)obj).handle);
            }

            public override Int32 GetHashCode()
            {
                return handle.GetHashCode();
            }

            public override String ToString()
            {
                return handle.ToString();
            }

            private void CloseHandle()
            {
                // The native close is skipped for invalid handles, so closing twice or closing a
                // failed open never reaches the driver.
                if (!IsInvalid)
                    TC08.CloseUnit(handle);

                // DriverHandle is a struct, so this only resets the copy that was closed; other
                // copies still hold the old value.
                handle = closedHandle;
            }
        }

        /// <remarks>
        /// aka automatic driver
        /// </remarks>
        [Obsolete]
        public static class Legacy
        {
            [Obsolete]
            public const Int32 MAX_TC08_UNITS = 64;
            [Obsolete]
            public const Int32 CHANNELS_PER_TC08 = 8;

            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_legacy_run")]
            [Obsolete]
            public static extern Int16 Run(DriverHandle handle);
            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_legacy_set_channel")]
            [Obsolete]
            public static extern Int16 SetChannel(DriverHandle handle, Int16 channel, Char tc_type, Int16 filter_factor, Int16 offset, Int16 slope);
            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_legacy_get_temp")]
            [Obsolete]
            public static extern Int16 GetTemp(out Int64 temp, Int16 handle, UInt16 channel, UInt16 filtered);
            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_legacy_get_cold_junction")]
            [Obsolete]
            public static extern Int16 GetColdJunction(out Int64 temp, DriverHandle handle);
            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_legacy_get_driver_version")]
            [Obsolete]
            public static extern Int16 GetDriverVersion();
            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "usb_tc08_legacy_get_version")]
            [Obsolete]
            public static extern Int16 GetVersion(out Int16 version, DriverHandle handle);
            [DllImport(TC08.DRIVER_LIBRARY, EntryPoint = "legacy_get_cycle")]
            [Obsolete]
            public static extern Int16 GetCycle(out Int64 cycle, DriverHandle handle);
        }
    }
}
