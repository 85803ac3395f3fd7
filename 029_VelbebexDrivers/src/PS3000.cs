/*
 * Wraps the native ps3000 oscilloscope driver. Private extern declarations bind driver entry
 * points, and public wrappers turn the driver's short status codes into bool, map enums to and
 * from raw shorts, and copy out-values back to the caller. Every call after opening takes a
 * DriverHandle, a two-byte struct that marshals as the driver's short handle; Close or Dispose on
 * it calls ps3000_close_unit. Unit information and the driver version are read by copying a
 * zero-terminated byte reply into a fixed 40-byte buffer. The nested structs and enums define the
 * layouts and numeric values handed to the driver.
 */
using System;
using System.Runtime.InteropServices;


namespace Velbebex.Drivers
{
	/// <summary>Provides control and interop services for the DLL driver PS3000.</summary>
	public static class PS3000
	{
		/// <summary>
		/// Library name shared by every DllImport here and by the FileName lookup, so renaming it
		/// redirects all entry points at once.
		/// </summary>
		private const string DRIVER_LIBRARY = "ps3000";
		private const short PS3000_MAX_VALUE = 32767;
		private const short PS3000_MIN_VALUE = -32767;
		private const short PS3000_LOST_DATA = -32768;
		private const int PS3000_MAX_CHANNEL_COUNT = 4;

		/// <summary>
		/// Byte capacity handed to the driver by GetUnitInfo; any reply text is cut to this many
		/// bytes.
		/// </summary>
		private static short GetUnitInfo_BufferSize = 40;

		/// <summary>
		/// The raw short result is wrapped unchanged by OpenUnit, so failure values show up only
		/// through DriverHandle.IsInvalid or IsClosed.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_open_unit")]
		private static extern short _OpenUnit();

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_open_unit_async")]
		private static extern short _OpenUnitAsync();

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_open_unit_progress")]
		private static extern short _OpenUnitProgress(out short handle, out short progress);

		/// <summary>
		/// Private; the only caller is DriverHandle.CloseHandle, which skips it for handles that
		/// are zero or negative.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_close_unit")]
		private static extern void CloseUnit(DriverHandle handle);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_set_channel")]
		private static extern short _SetChannel(DriverHandle handle, short channel, short enabled, short dc, short range);

		/// <summary>
		/// Takes a raw byte pointer so the caller can pin a managed buffer; the driver writes into
		/// at most strLength bytes.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_get_unit_info")]
		private static extern unsafe short __GetUnitInfo(DriverHandle handle, byte* str, short strLength, UnitInfo info);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_flash_led")]
		private static extern short _FlashLed(DriverHandle handle);

		/// <summary>
		/// The two _SetTrigger overloads differ only in the type of delay: a short delay binds to
		/// ps3000_set_trigger, a float delay to ps3000_set_trigger2.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_set_trigger")]
		private static extern short _SetTrigger(DriverHandle handle, TriggerSources source, short threshold, TriggerDirections1 direction, short delay, short auto_trigger_ms);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_set_trigger2")]
		private static extern short _SetTrigger(DriverHandle handle, TriggerSources source, short threshold, TriggerDirections1 direction, float delay, short auto_trigger_ms);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_get_timebase")]
		private static extern short _GetTimebase(DriverHandle handle, short timebase, int numSamples, out int ns, out short time_units, short oversample, out int max_samples);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_set_ets")]
		private static extern int _SetEts(DriverHandle handle, short mode, short ets_cycles, short ets_interleave);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_run_streaming")]
		private static extern short _RunStreaming(DriverHandle handle, short time_interval_ms, int max_samples, short windowed);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_run_block")]
		private static extern short _RunBlock(DriverHandle handle, int numSamples, short timebase, short oversample, out int time_indisposed);

		/// <summary>
		/// The driver's short result marshals straight into ReadyStatus because that enum is backed
		/// by short.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_ready")]
		public static extern ReadyStatus Ready(DriverHandle handle);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_stop")]
		public static extern void Stop(DriverHandle handle);

		/// <summary>
		/// Public extern with no wrapper: the four arrays are marshalled as given and the int count
		/// is returned as is.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_get_values")]
		public static extern int GetValues(DriverHandle handle, short[] buffer_a, short[] buffer_b, short[] buffer_c, short[] buffer_d, out short overflow, int no_of_values);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_run_streaming_ns")]
		private static extern short _RunStreamingNs(DriverHandle handle, uint sample_interval, short time_units, uint max_samples, short auto_stop, uint noOfSamplesPerAggregate, uint overview_buffer_size);

		/// <summary>
		/// The delegate is marshalled as a native function pointer; if the driver calls it after
		/// this returns, the caller must keep the delegate referenced so the garbage collector does
		/// not free it.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_get_streaming_last_values")]
		private static extern short _GetStreamingLastValues(DriverHandle handle, GetOverviewBuffersMaxMinDelegate lpGetOverviewBuffersMaxMin);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_overview_buffer_status")]
		private static extern short _OverviewBufferStatus(DriverHandle handle, out short previous_buffer_overrun);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_get_streaming_values")]
		public static extern uint GetStreamingValues(DriverHandle handle, ref double start_time, short[] pbuffer_a_max, short[] pbuffer_a_min, short[] pbuffer_b_max, short[] pbuffer_b_min, short[] pbuffer_c_max, short[] pbuffer_c_min, short[] pbuffer_d_max, short[] pbuffer_d_min, out short overflow, out uint triggerAt, out short triggered, uint no_of_values, uint noOfSamplesPerAggregate);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_get_streaming_values_no_aggregation")]
		private static extern uint _GetStreamingValuesNoAggregation(DriverHandle handle, ref double start_time, short[] pbuffer_a, short[] pbuffer_b, short[] pbuffer_c, short[] pbuffer_d, out short overflow, out uint triggerAt, out short triggered, uint no_of_values);

		/// <summary>
		/// Same entry point as the float _SetTrigger overload, but with source and direction as
		/// plain shorts instead of enums.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000_set_trigger2")]
		private static extern short _ps3000_set_trigger(DriverHandle handle, short source, short threshold, short direction, float delay, short auto_trigger_ms);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000SetAdvTriggerChannelProperties")]
		private static extern short _SetAdvTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties[] channelProperties, short nChannelProperties, int autoTriggerMilliseconds);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000SetAdvTriggerChannelConditions")]
		private static extern short _SetAdvTriggerChannelConditions(DriverHandle handle, TriggerConditions[] conditions, short nConditions);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000SetAdvTriggerChannelDirections")]
		private static extern short _SetAdvTriggerChannelDirections(DriverHandle handle, TriggerDirections1 channelA, TriggerDirections1 channelB, TriggerDirections1 channelC, TriggerDirections1 channelD, TriggerDirections1 ext);

		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000SetPulseWidthQualifier")]
		private static extern short _SetPulseWidthQualifier(DriverHandle handle, PulseWidthQualifierConditions[] conditions, short nConditions, TriggerDirections1 direction, uint lower, uint upper, PulseWidthTypes type);

		/// <summary>
		/// Takes a bare short handle instead of DriverHandle, so callers pass
		/// DriverHandle.UnsafeHandle.
		/// </summary>
		[DllImport(DRIVER_LIBRARY, EntryPoint = "ps3000SetAdvTriggerDelay")]
		private static extern short _SetAdvTriggerDelay(short handle, uint delay, float preTriggerDelay);

		/// <summary>Gets the full path of the driver library.</summary>
		public static string FileName
		{
			get { return DriverTools.FindLibrary(DRIVER_LIBRARY); }
		}

		/// <summary>Gets the version of the driver library.</summary>
		public static Version Version
		{
			// Re-queries the driver on every read; nothing is cached.
			get { return GetDriverVersion(); }
		}

		public static DriverHandle OpenUnit()
		{
			return new DriverHandle(_OpenUnit());
		}

		public static bool OpenUnitAsync()
		{
			// Convert.ToBoolean maps any nonzero short, including negative values, to true.
			return Convert.ToBoolean(_OpenUnitAsync());
		}

		public static bool OpenUnitProgress(out DriverHandle handle, out short progress)
		{
			// Wraps the raw handle even when the call fails, so callers must check the returned
			// bool or the handle's IsInvalid.
			short rawHandle = 0;
			bool result = Convert.ToBoolean(_OpenUnitProgress(out rawHandle, out progress));
			handle = new DriverHandle(rawHandle);
			return result;
		}

		public static bool SetChannel(DriverHandle handle, Channels channel, bool enabled, bool dc, VoltageRanges range)
		{
			// Enums are cast to their raw short values and each bool becomes 1 or 0 through
			// Convert.ToInt16.
			return Convert.ToBoolean(_SetChannel(handle, (short)channel, Convert.ToInt16(enabled), Convert.ToInt16(dc), (short)range));
		}

		public static bool GetUnitInfo(DriverHandle handle, out string str, UnitInfo info)
		{
			// Copies the shared size into a local so the whole call works with one consistent
			// length.
			short bufferSize = GetUnitInfo_BufferSize;
			return Convert.ToBoolean(_GetUnitInfo(handle, out str, bufferSize, info));
		}

		private static unsafe short _GetUnitInfo(DriverHandle handle, out string str, short strLength, UnitInfo info)
		{
			// strLength must be at least 1, since taking &buffer[0] on an empty array throws
			// IndexOutOfRangeException.
			byte[] buffer = new byte[strLength];
			short result = 0;
			// Pins the array so the garbage collector cannot move it while the driver writes
			// through the pointer.
			fixed (byte* bufferPointer = &buffer[0])
			{
				result = __GetUnitInfo(handle, bufferPointer, strLength, info);
			}
			// On a zero or negative driver result the out string stays empty and the buffer is not
			// read.
			str = "";
			if (result > 0)
			{
				// Stops at the first zero byte or at strLength, whichever comes first; a reply of
				// bytes 49,46,50,0 gives "1.2".
				for (int index = 0; index < strLength; index++)
				{
					if (buffer[index] == 0)
						break;
					// Each byte becomes one char by direct cast, so the text is read one byte per
					// character without any encoding.
					str = string.Concat(str, (char)buffer[index]);
				}
			}
			return result;
		}

		public static bool FlashLed(DriverHandle handle)
		{
			return Convert.ToBoolean(_FlashLed(handle));
		}

		public static bool SetTrigger(DriverHandle handle, TriggerSources source, short threshold, TriggerDirections1 direction, short delay, short auto_trigger_ms)
		{
			// The short delay picks the ps3000_set_trigger overload; a literal such as 10 binds
			// here and 10f binds to the float wrapper below.
			return Convert.ToBoolean(_SetTrigger(handle, source, threshold, direction, delay, auto_trigger_ms));
		}

		public static bool SetTrigger(DriverHandle handle, TriggerSources source, short threshold, TriggerDirections1 direction, float delay, short auto_trigger_ms)
		{
			return Convert.ToBoolean(_SetTrigger(handle, source, threshold, direction, delay, auto_trigger_ms));
		}

		public static bool GetTimebase(DriverHandle handle, short timebase, int numSamples, out int ns, out TimeUnits timeUnits, short oversample, out int max_samples)
		{
			short rawTimeUnits = 0;
			// The try/finally lets the driver's result be returned directly while timeUnits is
			// still converted from the raw short before the method exits.
			try
			{
				return Convert.ToBoolean(_GetTimebase(handle, timebase, numSamples, out ns, out rawTimeUnits, oversample, out max_samples));
			}
			finally
			{
				timeUnits = (TimeUnits)rawTimeUnits;
			}
		}

		public static int SetEts(DriverHandle handle, EtsModes mode, short etsCycles, short etsInterleave)
		{
			// Unlike most wrappers, the driver's int result is returned raw rather than turned
			// into bool.
			return _SetEts(handle, (short)mode, etsCycles, etsInterleave);
		}

		public static bool RunStreaming(DriverHandle handle, short time_interval_ms, int max_samples, bool windowed)
		{
			return Convert.ToBoolean(_RunStreaming(handle, time_interval_ms, max_samples, Convert.ToInt16(windowed)));
		}

		public static bool RunBlock(DriverHandle handle, int numSamples, short timebase, short oversample, out int time_indisposed)
		{
			return Convert.ToBoolean(_RunBlock(handle, numSamples, timebase, oversample, out time_indisposed));
		}

		public static bool RunStreamingNs(DriverHandle handle, uint sample_interval, TimeUnits time_units, uint max_samples, bool auto_stop, uint noOfSamplesPerAggregate, uint overview_buffer_size)
		{
			// auto_stop is sent as 1 or 0, and time_units as its short enum value.
			return Convert.ToBoolean(_RunStreamingNs(handle, sample_interval, (short)time_units, max_samples, Convert.ToInt16(auto_stop), noOfSamplesPerAggregate, overview_buffer_size));
		}

		public static short GetStreamingLastValues(DriverHandle handle, GetOverviewBuffersMaxMinDelegate lpGetOverviewBuffersMaxMin)
		{
			// Returns the driver's short status without converting it to bool.
			return _GetStreamingLastValues(handle, lpGetOverviewBuffersMaxMin);
		}

		public static bool OverviewBufferStatus(DriverHandle handle, out bool previous_buffer_overrun)
		{
			short overrun;
			bool result = Convert.ToBoolean(_OverviewBufferStatus(handle, out overrun));
			// Any nonzero overrun flag reads as true.
			previous_buffer_overrun = Convert.ToBoolean(overrun);
			return result;
		}

		public static uint GetStreamingValuesNoAggregation(DriverHandle handle, ref double start_time, short[] pbuffer_a, short[] pbuffer_b, short[] pbuffer_c, short[] pbuffer_d, out short overflow, out uint triggerAt, out bool triggered, uint no_of_values)
		{
			short rawTriggered = 0;
			uint result = _GetStreamingValuesNoAggregation(handle, ref start_time, pbuffer_a, pbuffer_b, pbuffer_c, pbuffer_d, out overflow, out triggerAt, out rawTriggered, no_of_values);
			// The raw triggered flag becomes a bool; the uint count from the driver is passed back
			// unchanged.
			triggered = Convert.ToBoolean(rawTriggered);
			return result;
		}

		public static bool ps3000_set_trigger(DriverHandle handle, short source, short threshold, short direction, float delay, short auto_trigger_ms)
		{
			return Convert.ToBoolean(_ps3000_set_trigger(handle, source, threshold, direction, delay, auto_trigger_ms));
		}

		public static bool SetAdvTriggerChannelProperties(DriverHandle handle, TriggerChannelProperties[] channelProperties, short nChannelProperties, int autoTriggerMilliseconds)
		{
			return Convert.ToBoolean(_SetAdvTriggerChannelProperties(handle, channelProperties, nChannelProperties, autoTriggerMilliseconds));
		}

		public static bool SetAdvTriggerChannelConditions(DriverHandle handle, TriggerConditions[] conditions, short nConditions)
		{
			return Convert.ToBoolean(_SetAdvTriggerChannelConditions(handle, conditions, nConditions));
		}

		public static bool SetAdvTriggerChannelDirections(DriverHandle handle, TriggerDirections1 channelA, TriggerDirections1 channelB, TriggerDirections1 channelC, TriggerDirections1 channelD, TriggerDirections1 ext)
		{
			return Convert.ToBoolean(_SetAdvTriggerChannelDirections(handle, channelA, channelB, channelC, channelD, ext));
		}

		public static bool SetPulseWidthQualifier(DriverHandle handle, PulseWidthQualifierConditions[] conditions, short nConditions, TriggerDirections1 direction, uint lower, uint upper, PulseWidthTypes type)
		{
			return Convert.ToBoolean(_SetPulseWidthQualifier(handle, conditions, nConditions, direction, lower, upper, type));
		}

		/// <summary>
		/// No DriverHandle conversion happens here; the short is forwarded as given.
		/// </summary>
		public static bool SetAdvTriggerDelay(short handle, uint delay, float preTriggerDelay)
		{
			return Convert.ToBoolean(_SetAdvTriggerDelay(handle, delay, preTriggerDelay));
		}

		/// <summary>Converts a time value in the given units to seconds.</summary>
		public static double ConvertTime(int ns, TimeUnits time_units)
		{
			double value = ns;
			switch (time_units)
			{
				case TimeUnits.fs:
					return value / 1e+15;
				case TimeUnits.ps:
					return value / 1e+12;
				case TimeUnits.ns:
					return value / 1e+09;
				case TimeUnits.us:
					return value / 1e+06;
				case TimeUnits.ms:
					return value / 1000d;
				// Any other TimeUnits value, including ones not listed, returns the number
				// unchanged.
				default:
					return value;
			}
		}

		private static Version GetDriverVersion()
		{
			string versionString = null;
			// Queries with handle 0 and discards the bool result, so ParseVersionString receives
			// whatever text _GetUnitInfo produced, even after a failed call.
			GetUnitInfo(new DriverHandle(0), out versionString, UnitInfo.PS3000_DRIVER_VERSION);
			return DriverTools.ParseVersionString(versionString);
		}

		/// <summary>
		/// Pack = 1 with six int-backed TriggerStates fields gives a 24-byte record in declared
		/// order; reordering fields changes what the driver reads.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct TriggerConditions
		{
			public TriggerStates channelA;
			public TriggerStates channelB;
			public TriggerStates channelC;
			public TriggerStates channelD;
			public TriggerStates external;
			public TriggerStates pulseWidthQualifier;

			public TriggerConditions(TriggerStates channelA, TriggerStates channelB, TriggerStates channelC, TriggerStates channelD, TriggerStates external, TriggerStates pulseWidthQualifier)
			{
				this.channelA = channelA;
				this.channelB = channelB;
				this.channelC = channelC;
				this.channelD = channelD;
				this.external = external;
				this.pulseWidthQualifier = pulseWidthQualifier;
			}
		}

		/// <summary>
		/// Same per-channel layout as TriggerConditions without the pulse-width field: five 4-byte
		/// fields, 20 bytes in all.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct PulseWidthQualifierConditions
		{
			public TriggerStates channelA;
			public TriggerStates channelB;
			public TriggerStates channelC;
			public TriggerStates channelD;
			public TriggerStates external;

			/// <summary>
			/// Sets all five inputs to one state, e.g. CONDITION_DONT_CARE everywhere before
			/// overriding a single channel.
			/// </summary>
			public PulseWidthQualifierConditions(TriggerStates state)
			{
				channelA = state;
				channelB = state;
				channelC = state;
				channelD = state;
				external = state;
			}

			public PulseWidthQualifierConditions(TriggerStates channelA, TriggerStates channelB, TriggerStates channelC, TriggerStates channelD, TriggerStates external)
			{
				this.channelA = channelA;
				this.channelB = channelB;
				this.channelC = channelC;
				this.channelD = channelD;
				this.external = external;
			}
		}

		/// <summary>
		/// Size = 2 makes the struct marshal exactly as the single short the driver expects
		/// wherever a DriverHandle parameter appears.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1, Size = 2)]
		public struct DriverHandle : IDisposable
		{
			/// <summary>
			/// Zero means closed; IsClosed checks for exactly zero while IsInvalid treats zero and
			/// every negative value as unusable.
			/// </summary>
			private const short closedHandle = 0;
			private short handle;

			public short UnsafeHandle
			{
				get { return handle; }
			}

			internal DriverHandle(short unsafeHandle)
			{
				handle = unsafeHandle;
			}

			public bool IsClosed
			{
				get { return handle == closedHandle; }
			}

			public bool IsInvalid
			{
				// For a handle of -1, IsClosed is false but IsInvalid is true, so Close skips the
				// driver call and only resets the value to 0.
				get { return handle <= closedHandle; }
			}

			public void Close()
			{
				CloseHandle();
			}

			/// <summary>
			/// Explicit implementation, so Dispose is reached only through IDisposable, as in a
			/// using statement; both it and Close lead to CloseHandle.
			/// </summary>
			void IDisposable.Dispose()
			{
				CloseHandle();
			}

			public override bool Equals(object obj)
			{
				// Two handles are equal when their raw short values match, so a copy compares
				// equal to the original.
				return obj is DriverHandle && handle.Equals(((DriverHandle)obj).handle);
			}

			public override int GetHashCode()
			{
				return handle.GetHashCode();
			}

			public override string ToString()
			{
				return handle.ToString();
			}

			/// <summary>
			/// Because DriverHandle is a struct, this resets only the copy it runs on; other copies
			/// keep the old number and still report open.
			/// </summary>
			private void CloseHandle()
			{
				if (!IsInvalid)
					CloseUnit(this);
				handle = closedHandle;
			}
		}

		public enum ErrorCodes : short
		{
			PS3000_OK = 0,
			PS3000_MAX_UNITS_OPENED = 1,
			PS3000_MEM_FAIL = 2,
			PS3000_NOT_FOUND = 3,
			PS3000_FW_FAIL = 4,
			PS3000_NOT_RESPONDING = 5,
			PS3000_CONFIG_FAIL = 6,
			PS3000_OS_NOT_SUPPORTED = 7,
		}

		/// <summary>
		/// Signature must match the driver's callback exactly; short** receives the driver's array
		/// of buffer pointers for the callback to read.
		/// </summary>
		public unsafe delegate void GetOverviewBuffersMaxMinDelegate(short** overviewBuffers, short overflow, uint triggeredAt, short triggered, short stopped, uint nValues);

		public enum OpenProgress : short
		{
			PS3000_OPEN_PROGRESS_FAIL = -1,
			PS3000_OPEN_PROGRESS_PENDING = 0,
			PS3000_OPEN_PROGRESS_COMPLETE = 1,
		}

		/// <summary>
		/// Backed by int to match the width of the pulse-width type parameter passed to
		/// _SetPulseWidthQualifier.
		/// </summary>
		public enum PulseWidthTypes : int
		{
			PW_TYPE_NONE = 0,
			PW_TYPE_LESS_THAN = 1,
			PW_TYPE_GREATER_THAN = 2,
			PW_TYPE_IN_RANGE = 3,
			PW_TYPE_OUT_OF_RANGE = 4,
		}

		public enum ReadyStatus : short
		{
			DeviceNotResponding = -1,
			NotReady = 0,
			Ready = 1,
		}

		/// <summary>
		/// Pack = 1 keeps the four 2-byte fields back to back in declared order before
		/// thresholdMode.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct TriggerChannelProperties
		{
			public short thresholdMajor;
			public short thresholdMinor;
			public ushort hysteresis;
			public short channel;
			public ThresholdModes thresholdMode;
		}

		/// <summary>
		/// Backed by short, so values pass to the trigger entry points without a cast.
		/// </summary>
		public enum TriggerSources : short
		{
			PS3000_CHANNEL_A = 0,
			PS3000_CHANNEL_B = 1,
			PS3000_CHANNEL_C = 2,
			PS3000_CHANNEL_D = 3,
			PS3000_EXTERNAL = 4,
			PS3000_NONE = 5,
		}

		/// <summary>
		/// Backed by int, so every condition field in the packed structs takes four bytes.
		/// </summary>
		public enum TriggerStates : int
		{
			CONDITION_DONT_CARE = 0,
			CONDITION_TRUE = 1,
			CONDITION_FALSE = 2,
			CONDITION_MAX = 3,
		}

		/// <summary>
		/// Selects which text _GetUnitInfo asks for; GetDriverVersion uses PS3000_DRIVER_VERSION.
		/// </summary>
		public enum UnitInfo : short
		{
			PS3000_DRIVER_VERSION = 0,
			PS3000_USB_VERSION = 1,
			PS3000_HARDWARE_VERSION = 2,
			PS3000_VARIANT_INFO = 3,
			PS3000_BATCH_AND_SERIAL = 4,
			PS3000_CAL_DATE = 5,
			PS3000_ERROR_CODE = 6,
		}
	}
}
