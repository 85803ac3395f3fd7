/*
 * Drives one converter through the native ps4000a driver. The static constructor reads the
 * installed driver version and subscribes to connection and removal notices. Each instance opens
 * through BeginOpen, polling of the returned AsyncOpenResult, and then EndOpen, which reads unit
 * info and builds the channels, trigger and time base. Start sends channel and trigger setup
 * through SetChannels and runs a block or streaming capture. The driver callbacks mark block
 * completion or copy streamed samples into per-channel arrays, and GetData turns the raw 16-bit
 * counts into signals scaled by each channel's range. Driver access is serialised on DriverLock,
 * and most statuses pass through CheckDriverStatus, which maps not-responding and not-found codes
 * to state changes and exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Velbebex.Common;
using Velbebex.Common.Dal.Adc.Handles;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using Velbebex.Devices.Triggers;
using Velbebex.Drivers;
using NorleFen.DalDefinitions;
using Velbebex.Common.Dal.Settings;
using NorleFen.DalDefinitions.Probes;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using static Velbebex.Common.DalDefinitions.Definitions;
using DriverChannel = Velbebex.Common.DalDefinitions.Definitions.Channel;

namespace Velbebex.Devices
{
	/// <summary>
	/// Device for the GarraRio 4225A & 4425A.
	/// </summary>
	public sealed class PS4000A : BaseDevice, IDriverStatusChecker, IProbeInteractionDevice
	{
		/// <summary>
		/// Passed to the driver in every SetChannel call and to each channel when it is created.
		/// This class never assigns it after initialisation.
		/// </summary>
		private float analogueOffset = 0;

		/// <summary>
		/// Readonly and never assigned, so it stays 0. It is the segment index given to
		/// SetDataBuffer and GetTimebase.
		/// </summary>
		private readonly uint bufferSegmentIndex;

		/// <summary>
		/// GetDeviceInfo hands both rates to VelbebexDeviceCapabilities, as the normal block rate
		/// (32 MS/s) and the oversampled block rate (400 MS/s).
		/// </summary>
		private const long CONST_MAXIMUM_SAMPLING_RATE_BLOCK_NORMAL = 32000000L;
		private const long CONST_MAXIMUM_SAMPLING_RATE_BLOCK_OVERSAMPLING = 400000000L;
		private const int maxChannels = 4;

		private const string DriverDll = "ps4000a.dll";
		/// <summary>
		/// Sent with every ps4000aApplyFixEx call. NvhEnabled pairs it with the query value or the
		/// enable value declared below.
		/// </summary>
		private const uint FixKey = 3097358401;
		private const ushort NvhQueryValue = 20586;
		private const ushort NvhEnableValue = 55423;

		#region Constructor

		// Minimum version of the driver(s) required for successful operation.
		private static readonly Version MINIMUM_VERSION = new Version(1, 0, 0, 0);

		#endregion

		/// <summary>
		/// The installed driver version for this device, or null if it could not be read.
		/// </summary>
		private static readonly Version installedDriverVersion;

		#region Driver Imports

		/// <summary>
		/// Bound directly to the DLL here rather than through the driver wrapper. The plain form
		/// takes no device handle, and the Ex form acts on one open unit.
		/// </summary>
		[DllImport(DriverDll, EntryPoint = "ps4000aApplyFix")]
		private static extern StandardDriverStatusCode ps4000aApplyFix(int fixNo, short value);

		[DllImport(DriverDll, EntryPoint = "ps4000aApplyFixEx")]
		private static extern StandardDriverStatusCode ps4000aApplyFixEx(DriverHandle handle, uint key, ushort value);

		#endregion

		#region Device Note Handler

		/// <summary>
		/// Notifications of device connections and removals.
		/// </summary>
		private static VelbebexEvent deviceEvent;

		/// <summary>
		/// Forwards to the static OnConnection with a null sender and null args, so subscribers
		/// cannot tell which unit arrived.
		/// </summary>
		private static void connection_EventHandler(object sender, VelbebexEventData e)
		{
			if (OnConnection != null)
			{
				// Fire event to the main Engine class
				OnConnection.Invoke(null, null);
			}
		}

		/// <summary>
		/// Same forwarding as the connection handler. Every instance subscribes to OnRemoval in its
		/// constructor, so each one reacts to any removal.
		/// </summary>
		private static void removal_EventHandler(object sender, VelbebexEventData e)
		{
			if (OnRemoval != null)
			{
				OnRemoval.Invoke(null, null);
			}
		}

		#region Handling OnConnection

		/// <summary>
		/// Fired when a device is connected.
		/// </summary>
		public static event EventHandler OnConnection;

		/// <summary>
		/// Fired when a device is removed.
		/// </summary>
		public static event EventHandler OnRemoval;

		#endregion

		/// <summary>
		/// Runs once per process before first use. A failed version read leaves
		/// installedDriverVersion null, and the instance constructor then refuses to build. A
		/// failure creating the notification object leaves deviceEvent null, so OnConnection and
		/// OnRemoval never fire.
		/// </summary>
		static PS4000A()
		{
			AppDomain.CurrentDomain.ProcessExit += processExit_EventHandler;

			try
			{
				// Any exception here is swallowed and the field stays null. The version check is
				// therefore deferred to each constructor call.
				installedDriverVersion = Velbebex.Drivers.PS4000A.Version;
			}
			catch (Exception)
			{
			}

			try
			{
				// One notification object covers both listed device series.
				deviceEvent = new VelbebexEvent(new DeviceSeries[] { DeviceSeries.PS4000A, DeviceSeries.PS4444 });
				deviceEvent.Connect += connection_EventHandler;
				deviceEvent.Remove += removal_EventHandler;
			}
			catch (COMException)
			{
				deviceEvent = null;
			}
			catch (Exception)
			{
				deviceEvent = null;
			}
		}

		/// <summary>
		/// Disposes the notification object at process exit and clears the field, so a second call
		/// finds it null. Errors during disposal are ignored.
		/// </summary>
		private static void processExit_EventHandler(object sender, EventArgs e)
		{
			if (deviceEvent != null)
			{
				try
				{
					deviceEvent.Dispose();
					deviceEvent = null;
				}
				catch (Exception)
				{
				}
			}
		}

		#endregion


		#region Static Functions

		/// <summary>
		/// The device's filename, without the extension ".dll".
		/// </summary>
		public static string DriverFilename
		{
			get { return Velbebex.Drivers.PS4000A.FileName; }
		}

		/// <summary>
		/// The current driver version for this device.
		/// </summary>
		public override Version DriverVersion
		{
			// Unlike installedDriverVersion, this reads the version from the driver on every get,
			// under DriverLock.
			get { lock (DriverLock) { return Velbebex.Drivers.PS4000A.Version; } }
		}

		#endregion

		#region Standard Part 1 - Open & Close

		/// <summary>
		/// Dynamic information about the device: serial number, driver version,
		/// and other miscellaneous bits.
		/// </summary>
		public override VelbebexDeviceInformation Information { get { return information; } }

		/// <summary>
		/// Lists the channels available on a PS4000A device.
		/// </summary>
		public override System.Collections.Generic.IList<IChannel> Channel
		{
			// Each get wraps the same channel array in a new read-only collection. Its contents
			// are therefore whatever GetDeviceInfo last built.
			[System.Diagnostics.DebuggerStepThrough]
			get { return new PS4000AChannelCollection(this); }
		}

		/// <summary>
		/// Returns the state of the device.
		/// </summary>
		public override DeviceStates State
		{
			// Reading State also finishes a block capture. CheckRunning moves a Running device to
			// Open once the block callback has set blockCompleted.
			get
			{
				CheckRunning();
				return state;
			}

			// StateChanged and its events run only on an actual change. Setting the current state
			// again does nothing.
			protected set
			{
				if (state != value)
				{
					state = value;
					StateChanged(value);
				}
			}
		}

		/// <summary>
		/// Returns true if data, acquired by an overview buffer, is available to the device.
		/// Only applies to Polling Mode (Streaming).
		/// </summary>
		public override bool IsDataAvailable
		{
			// Always false in block mode. In streaming mode it only reflects that a capture is
			// running, not that new samples have arrived.
			get
			{
				if (captureMode ==  CaptureModes.Streaming)
				{
					if (state == DeviceStates.Running)
					{
						return true;
					}
				}
				return false;
			}
		}

		#endregion

		#region Standard Part 3 - Setup Operation

		/// <summary>
		/// Concerns the trigger setup and acquisition.
		/// </summary>
		public override ITrigger Trigger { [System.Diagnostics.DebuggerStepThrough] get { return trigger; } }
		private PS4000ATrigger trigger;

		/// <summary>
		/// Concerns the time base of the device (sampling rate & number of samples).
		/// Sample Count is the number of samples per channel.
		/// Maximum Sample Count dependent on available memory.
		/// </summary>
		public override ITimeBase TimeBase { [System.Diagnostics.DebuggerStepThrough] get { return time; } }
		private PS4000ATimeBase time;

		/// <summary>
		/// Defaults to block capture. Start, GetData and SetChannels all branch on it.
		/// </summary>
		private CaptureModes captureMode = CaptureModes.Block;

		/// <summary>
		/// Dictates if the device is to start a block or streaming capture.
		/// </summary>
		public override CaptureModes CaptureMode
		{
			get { return captureMode; }

			// CaptureModeChanged is raised only when the value differs.
			set
			{
				if (captureMode != value)
				{
					captureMode = value;
					RaiseCaptureModeChanged();
				}
			}
		}

		#endregion

		#region Instance Variables

		/// <summary>
		/// Hold "0" and 0 until GetDeviceInfo reads the unit. A variant of 0 makes ToString leave
		/// out the variant part.
		/// </summary>
		private string deviceSeries = "0";
		private int deviceVariant = 0;

		private VelbebexDeviceInformation information;
		private VelbebexDeviceCapabilities capabilities;

		/// <summary>
		/// Built by GetDeviceInfo. Its length comes from the series string, and the item output
		/// arrays are sized to match it.
		/// </summary>
		private PS4000AChannel[] channel;
		private ushort memorySegment;
		/// <summary>
		/// Sent to the driver's MemorySegments call on every time-base change.
		/// </summary>
		private ushort segmentCount = 1;

		/// <summary>
		/// While true, Stop neither calls the driver nor changes the state.
		/// </summary>
		private volatile bool reportPing;
		/// <summary>
		/// Number of channels
		/// </summary>
		private int Channel_Calculate
		{
			// Counts how many of channels A and B are enabled. RateLimits and CountLimits divide
			// by it, so enabling both halves the maximum rate and sample count. When neither is
			// enabled, the callers' Math.Max keeps the divisor at 1.
			get
			{
			    byte enabledChannels = 0;
			    if (channel[0].enabled)
				    enabledChannels++;
			    if (channel[1].enabled)
				    enabledChannels++;
			    return enabledChannels;
			}
		}

		#region ItemOutputs

		/// <summary>
		/// Buffers handed to the driver.
		/// </summary>
		private BufferPair<PinnedArray<short>>[] itemOutputBlock;
		/// <summary>
		/// Declaration of itemOutput arrays used in Streaming.
		/// </summary>
		private BufferPair<short[]>[] itemOutputStreaming;

		#endregion

		#region Overview
		/// <summary>
		/// Set by the block callback, cleared by Start, and read by CheckRunning when State is
		/// read.
		/// </summary>
		private bool blockCompleted;
		/// <summary>
		/// Keeping the delegates in fields keeps them alive for as long as the device object. The
		/// native driver needs that while it can still call back through them.
		/// </summary>
		private Velbebex.Drivers.PS4000A.Ps4000aBlockReady blockReady;
		private Velbebex.Drivers.PS4000A.Ps4000aStreamingReady streamingReady;
		// Set by the streaming callback, so a read after GetValuesAsync waits for its data.
		private readonly AutoResetEvent streamingDelivered = new AutoResetEvent(false);
		#endregion

		#region Probes
		/// <summary>
		/// Created only for the two series recognised in GetDeviceInfo. CalibrateChannel uses it
		/// without a null check.
		/// </summary>
		private DeviceProbeModel probeModel;
		/// <summary>
		/// One slot per channel. ProbeStatusUpdated fills it and GetChannelProbeStatuses returns
		/// it.
		/// </summary>
		private IDeviceProbeStatus[] c_dataConverterBackupList;
		private IDisposable runningConnectionDisposable;
		/// <summary>
		/// Driver handle object given to DeviceProbeModel through probeInteractionDeviceHandle.
		/// </summary>
		private readonly DeviceHandle probeDeviceHandle = new PS4000ADriver();
		#endregion

		#endregion

		#region Constructors & Destructors

		/// <summary>
		/// Configures the internal state.
		/// </summary>
		public PS4000A()
		{
			if (installedDriverVersion == null)
			{
				throw new ConverterDriverErrorException("Could not get the version of " + Velbebex.Drivers.PS4000A.FileName);
			}
			else
			{
				if (installedDriverVersion < MINIMUM_VERSION)
				{
					throw new ConverterDriverVersionException("The version of " + Velbebex.Drivers.PS4000A.FileName + " is " +
						installedDriverVersion.ToString() + ", minimum version supported is " +
						MINIMUM_VERSION.ToString());
				}
			}

			// Binds the instance callbacks once. Every RunBlock, GetValuesAsync and
			// GetStreamingLatestValues call reuses these same delegates.
			this.blockReady = this.driverBlockCompleted;
			this.streamingReady = this.driverStreamingCompleted;

			// On any removal notice this instance pings itself. The ping closes and marks the
			// device if the driver no longer answers.
			OnRemoval += removalNotificationEventHandler;
		}

		/// <summary>
		/// Closes the device upon destruction.
		/// </summary>
		~PS4000A()
		{
			// The finaliser reuses Dispose, which swallows every exception, so finalisation does
			// not throw.
			Dispose();
		}

		#endregion

		#region Standard Part 7 - Qualifier & Calibration Operation
		/// <summary>
		/// Applies/Removes various minor fixes in the driver
		/// </summary>
		/// <param name="fixNo">Fix number.</param>
		/// <param name="value">Fix value.</param>
		public static void ApplyFix(int fixNo, short value)
		{
			// Static and outside DriverLock, because this entry point takes no device handle.
			ps4000aApplyFix(fixNo, value);
		}

	/// <summary>
	/// Dictates if the driver/device is in NVH mode.
	/// </summary>
	public override bool NvhEnabled
	{
		get
		{
			lock (DriverLock)
			{
				// The query value is sent with FixKey, and an OK status is read as "NVH mode on".
				return (ps4000aApplyFixEx(this.handle, FixKey, NvhQueryValue) == StandardDriverStatusCode.VELBEBEX_OK);
			}
		}

		set
		{
			lock (DriverLock)
			{
				// Only true reaches the driver. Assigning false sends nothing.
				if (value == true) ps4000aApplyFixEx(this.handle, FixKey, NvhEnableValue);
			}
		}
	}
	#endregion

	#region BeginOpenUnitAsync

	/// <summary>
	/// Serialises opens across all instances. A second open's constructor blocks until the first
	/// result is disposed, so only one driver open is in progress at a time.
	/// </summary>
	public class AsyncOpenResult : Velbebex.Devices.AsyncOpenResult<PS4000A>
	{
		private static object StaticLock = new object();
		private static bool isBusy = false;

		internal AsyncOpenResult(PS4000A device)
			: base(device)
		{
			lock (StaticLock)
			{
				// Monitor.Wait releases StaticLock while blocked and takes it back when Dispose
				// pulses.
				if (isBusy)
					System.Threading.Monitor.Wait(StaticLock);

				isBusy = true;
			}
		}

		protected override OpenResult OpenUnitAsync()
		{
			lock (DriverLock)
			{
				// Only starts the open. The handle arrives later through OpenUnitProgress, which
				// writes it into Device.handle.
				if (Velbebex.Drivers.PS4000A.OpenUnitAsync(out short status, null) ==	StandardDriverStatusCode.VELBEBEX_OK)
					return OpenResult.Success;
				else
					return OpenResult.DriverError;
			}
		}

		protected override ProgressResult OpenUnitProgress(out short progress)
		{
			lock (DriverLock)
			{
				// Writes the driver's handle straight into the device. A negative progress value
				// is only traced; the status alone decides the result.
				StandardDriverStatusCode status = Velbebex.Drivers.PS4000A.OpenUnitProgress(out Device.handle, out progress, out BOOL complete);
				if (progress < 0)
					Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Error: PS4000.AsyncOpenResult.OpenUnitProgress(): Progress={progress}", true);
				switch (status)
				{
					case StandardDriverStatusCode.VELBEBEX_OK:
						// Completion with a closed or invalid handle still counts as failure.
						if ((bool)complete)
						{
							if ((Device.handle.IsClosed == true) || (Device.handle.IsInvalid == true))
								return ProgressResult.Failed;
							else
								return ProgressResult.Complete;
						}
						else
							return ProgressResult.Pending;

					case StandardDriverStatusCode.VELBEBEX_USB3_0_DEVICE_NON_USB3_0_PORT:
						// A USB 3.0 unit on a slower port is switched to the other power source
						// and then treated like OK.
						Velbebex.Drivers.PS4000A.ChangePowerSource(Device.handle, StandardDriverStatusCode.VELBEBEX_USB3_0_DEVICE_NON_USB3_0_PORT);

						if ((bool)complete)
						{
							if ((Device.handle.IsClosed == true) || (Device.handle.IsInvalid == true))
							{
								return ProgressResult.Failed;
							}
							else
							{
								return ProgressResult.Complete;
							}
						}
						else
						{
							return ProgressResult.Pending;
						}
					// Any other status fails the open after tracing the status and handle.
					default:
					{
						Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, $"Warning: PS4000.AsyncOpenResult.OpenUnitProgress(): Status={status} Handle={Device.handle}", true);
						return ProgressResult.Failed;
					}
				}
			}
		}

		/// <summary>
		/// Frees the open slot and wakes one waiting constructor, after the base result has been
		/// disposed.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();

			lock (StaticLock)
			{
				isBusy = false;
				Monitor.Pulse(StaticLock);
			}
		}
	}

	/// <summary>
	/// Marks the device Opening before the result is created. The result's constructor may block
	/// while another open is outstanding.
	/// </summary>
	public Velbebex.Devices.AsyncOpenResult<PS4000A> BeginOpen()
	{
		this.State = DeviceStates.Opening;

		return new AsyncOpenResult(this);
	}

	#endregion

	#region EndOpenUnitAsync
	/// <summary>
	/// First call after BeginOpenUnitAsync - must call this function after pinging status until it is complete.
	/// </summary>
	public void EndOpen(Velbebex.Devices.AsyncOpenResult<PS4000A> result)
	{
		// The result must belong to this device and must have finished; otherwise no state
		// changes.
		if (!object.ReferenceEquals(result.Device, this))
			throw new ArgumentException("result does not belong to this device.", nameof(result));
		else if (!result.IsCompleted)
			throw new InvalidOperationException("Result is not completed.");

		// Failed and DriverError close the device and Success opens it. Any other result state
		// leaves it Opening.
		switch (result.State)
		{
			case Velbebex.Devices.AsyncOpenResult<PS4000A>.States.Failed:
			case Velbebex.Devices.AsyncOpenResult<PS4000A>.States.DriverError:
				this.State = DeviceStates.Closed;
				break;
			case Velbebex.Devices.AsyncOpenResult<PS4000A>.States.Success:
				this.State = DeviceStates.Open;
				break;
		}

		// Disposed before GetDeviceInfo, so other devices can begin opening while this one reads
		// its unit info.
		result.Dispose();

		if (this.State == DeviceStates.Open)
			GetDeviceInfo();
	}
	#endregion

	#region Ping
	/// <summary>
	/// Pings the device to check if it's still connected.
	/// If the device is not connected, then closes the device
	/// and throws an exception.
	/// </summary>
	public override void Ping()
	{
		// Acts only while Open. A not-responding or not-found status turns into a disconnect or
		// close through CheckDriverStatus, and OptimiseExceptions then rethrows or maps the error.
		if (State == DeviceStates.Open)
		{
			try {
				lock (DriverLock) { CheckDriverStatus(Velbebex.Drivers.PS4000A.FlashLed(handle, 0)); }
			} catch(Exception error) {
				OptimiseExceptions(error);
			}
		}
	}
	#endregion

	#region CloseUnit

	/// <summary>
	/// Closes the device.
	/// </summary>
	public override void CloseUnit()
	{
		// Only closes the driver handle. State is not changed here.
		lock (DriverLock) { Velbebex.Drivers.PS4000A.CloseUnit(handle); }
	}

	#endregion

	#region DisableAllChannels

	/// <summary>
	/// Disables all channels of the device.
	/// </summary>
	public override void DisableAllChannels()
	{
		// CheckOpen throws for a closed or invalid handle. After the 100 ms pause, reading State
		// also applies any finished block capture through CheckRunning.
		CheckOpen();

		System.Threading.Thread.Sleep(100);

		if (State != DeviceStates.Open)
		{
			// A disconnected device returns quietly. Any state other than Open or Disconnected is
			// refused.
			if (State == DeviceStates.Disconnected)
				return;
			else
				throw new InvalidOperationException("Device is not idle.");
		}

		for (int c = 0; c < channel.Length; c++)
		{
			channel[c].Disable();
		}
	}

	#endregion

	#region ResetAllChannels

	/// <summary>
	/// Removes the probes, selects the widest range and disables all channels.
	/// </summary>
	public override void ResetAllChannels()
	{
		// Unlike DisableAllChannels, there is no pause, and a disconnected device throws as well.
		CheckOpen();

		if (State != DeviceStates.Open)
			throw new InvalidOperationException("Device is not idle.");

		for (int c = 0; c < channel.Length; c++)
		{
			channel[c].Probe = null;

			channel[c].Range = channel[c].AvailableRanges[channel[c].AvailableRanges.Length - 1];

			channel[c].Disable();
		}
	}
	#endregion

	#region CalibrateChannelAsync

	/// <summary>
	/// Hands calibration to the probe model, which exists only for the two recognised series.
	/// </summary>
	public override CalibrationProcessResult CalibrateChannel(int channelIndex)
	{
		return probeModel.Calibrator.CalibrateProbe(channelIndex, true);
	}

	#endregion

	#region RunBlock

	/// <summary>
	/// Starts a block capture from the time base's pre- and post-trigger counts and timebase code.
	/// blockReady is called when the block is done. OK moves the state to Running, and any other
	/// non-throwing status returns it to Open.
	/// </summary>
	private void prv_RunBlock()
	{
		CheckOpen();

		try
		{
			int timeIndisposed = 0;

			lock (DriverLock)
			{
				// The driver's time-indisposed output is not used after this call.
				if (CheckDriverStatus(Velbebex.Drivers.PS4000A.RunBlock(this.handle, time.PreTrigger, time.PostTrigger, time.timebase, out timeIndisposed, memorySegment, blockReady , IntPtr.Zero)) == StandardDriverStatusCode.VELBEBEX_OK)
				{
					State = DeviceStates.Running;
				}
				else
				{
					State = DeviceStates.Open;
				}
			}
		}
		catch (ConverterException)
		{
			// Converter exceptions, including those thrown by CheckDriverStatus, pass through
			// unchanged. Other errors go to OptimiseExceptions.
			throw;
		}
		catch (Exception error)
		{
			OptimiseExceptions(error);
		}
	}
	#endregion

	#region RunStreaming
	/// <summary>
	/// RunStreaming - Overview Buffer init.
	/// </summary>
	private void prv_RunStreaming()
	{
		// Registers one pinned buffer set per channel, or null for a disabled channel. It then
		// converts the rate to an interval and unit pair and starts streaming.
		StandardDriverStatusCode status = StandardDriverStatusCode.VELBEBEX_OK;

		try
		{
			lock (DriverLock)
			{
				for (int c = 0; c < channel.Length; c++) {
				    DownSamplingMode downSamplingMode = (time.Aggregation > 1) ? DownSamplingMode.Aggregate : DownSamplingMode.None;
				    if (channel[c].Enabled)
				    {
					    if (time.Aggregation == 1)
					    {
							// Without aggregation, a single pinned array serves as both Maximum
							// and Minimum, so the callback's Minimum copy reads the same samples.
							itemOutputBlock[c] = new BufferPair<PinnedArray<short>>(new PinnedArray<short>((int)time.sampleCount));
							status =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffer(handle, (DriverChannel)c, itemOutputBlock[c].Maximum.Target, bufferSegmentIndex, downSamplingMode));
					    }
					    else
					    {
						    itemOutputBlock[c] = new BufferPair<PinnedArray<short>>(new PinnedArray<short>((int)time.sampleCount), new PinnedArray<short>((int)time.sampleCount));
						    status =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffers(handle, (DriverChannel)c, itemOutputBlock[c].Maximum.Target, itemOutputBlock[c].Minimum.Target, downSamplingMode));
					    }
				    }
				    else
				    {
						// A disabled channel has its buffer cleared by passing null.
						status = CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffer(handle, (DriverChannel)c, null, bufferSegmentIndex, downSamplingMode));
				    }

				    if (status != StandardDriverStatusCode.VELBEBEX_OK) throw new ConverterDriverErrorException(status.ToString());
			    }
			}

			// Sample period in seconds with an SI prefix chosen for its size.
			SIUnit t = new SIUnit(1/time.Rate);
			// The interval is given to the driver in thousandths of the prefixed unit (InvScale holds
			// the prefix's scale, e.g. 1e-6 for micro). Example: 1
			// MS/s gives 1 µs, so the value sent is 1000.
			uint sampleInterval = (uint)(Math.Round(t.Value / t.Prefix.InvScale * 1000));

			ReportedTimeUnits units;
			// The value is in thousandths of the prefixed unit, so the unit sent to the driver is the
			// one below the interval's prefix (1 µs is sent as 1000 ns). Rates whose interval falls
			// outside the handled prefixes are rejected.
			if (t.Prefix == SIPrefix.Micro)
				units = ReportedTimeUnits.NanoSeconds;
			else if (t.Prefix == SIPrefix.Nano)
				units = ReportedTimeUnits.PicoSeconds;
			else if (t.Prefix == SIPrefix.Milli)
				units = ReportedTimeUnits.MicroSeconds;
			else if (t.Prefix == SIPrefix.NoPrefix)
				units = ReportedTimeUnits.MilliSeconds;
			else if (t.Prefix == SIPrefix.Kilo)
				units = ReportedTimeUnits.Seconds;
			else
				throw new ConverterException("Sampling rate (" + new Frequency(time.Rate).ToString() + ") is out of range");

			// Sent as 1 or 0. It is 1 in block mode, or when the trigger has a real source rather
			// than NoTrigger.
			bool runImmediatly = (CaptureMode == CaptureModes.Block) || !(trigger.Source is NoTrigger);

			// In block mode, the sample count and a final argument of 15000 are sent. In streaming
			// mode, the aggregation and max(15000, sampleCount / Aggregation) are sent instead.
			// For example, 100000 samples at aggregation 4 gives 25000. The down-sampling mode is
			// Aggregate whenever the aggregation is above 1.
			lock (DriverLock) status = CheckDriverStatus(Velbebex.Drivers.PS4000A.RunStreaming(this.handle, ref sampleInterval, units, (uint)time.PreTrigger, (uint)time.PostTrigger, (short)(runImmediatly ? 1 : 0), (CaptureMode == CaptureModes.Block) ? time.sampleCount : (uint)time.Aggregation, (time.Aggregation > 1) ? DownSamplingMode.Aggregate : DownSamplingMode.None, (uint)Math.Max(150 * 100, (CaptureMode == CaptureModes.Block) ? 1L : (long)time.sampleCount / time.Aggregation)));

			if (status != StandardDriverStatusCode.VELBEBEX_OK)
				throw new ConverterDriverErrorException(status.ToString());

			State = DeviceStates.Running;
		}
		catch (Exception error)
		{
			OptimiseExceptions(error);
		}
	}
	#endregion

	/// <summary>
	/// Requires an Open device with at least one enabled channel. The driver is configured through
	/// SetChannels before the capture mode is chosen.
	/// </summary>
	public override void Start()
	{
		CheckOpen();

		switch (State)
		{
			case DeviceStates.Open:
				break;
			case DeviceStates.Disconnected:
				throw new ConverterDisconnectedException();
			default:
				throw new ConverterException("Converter is not idle, stop converter before starting it.");
		}

		if (!channel.Any(ch => ch.Enabled))
			throw new ConverterException("All channels are disabled");

		SetChannels();
		// Cleared before running, so the flag left by the previous capture doesn't make the next
		// State read drop straight back to Open.
		blockCompleted = false;

		if (CaptureMode == CaptureModes.Block)
		{
			prv_RunBlock();
		}
		else if (CaptureMode == CaptureModes.Streaming)
		{
			if (State == DeviceStates.Disconnected)
			{
				throw new ConverterDisconnectedException();
			}
			else if (State != DeviceStates.Open)
			{
				throw new ConverterException("Converter is not idle, stop converter before starting it.");
			}

			prv_RunStreaming();
		}
		else
		{
			throw new ConverterException("Unknown mode");
		}
	}

	/// <summary>
	/// Acts only when the state is neither the enum default, Disconnected nor Open, and reportPing
	/// is false. OptimiseExceptions always throws, so Open is set only after a successful driver
	/// stop.
	/// </summary>
	public override void Stop()
	{
		if (this.State != default(DeviceStates))
		{
			if (this.State != DeviceStates.Disconnected)
			{
				if (this.State != DeviceStates.Open)
				{
					if (reportPing == false)
					{
						try
						{
							lock (DriverLock) { CheckDriverStatus(Velbebex.Drivers.PS4000A.Stop(handle)); }
						}
						catch (Exception error)
						{
							OptimiseExceptions(error);
						}

						State = DeviceStates.Open;
					}
				}
			}
		}
	}

	/// <summary>
	/// Dispatches on the current mode. Any mode other than Block or Streaming throws.
	/// </summary>
	public override BrivaVik.Signals.Signal[] GetData()
	{
		switch (CaptureMode)
		{
			case CaptureModes.Block:
				return GetDataBlock();

			case CaptureModes.Streaming:
				return GetDataOverview();

		    default:
			    throw new InvalidOperationException($"{nameof(CaptureMode)}={CaptureMode}");
		}
	}

	/// <summary>
	/// Block mode only.
	/// Returns a SignalS[].
	/// </summary>
	private BrivaVik.Signals.Signal[] GetDataBlock()
	{
		// Counts every channel, not only the enabled ones. The loops skip disabled channels
		// themselves.
		int activeChannels = this.channel.Length;

		// We need to set the same variables up for each channel
		uint overView = (uint)time.Aggregation;
		DownSamplingMode mode = (overView > 1) ? DownSamplingMode.Aggregate : DownSamplingMode.None;

		#region Assigning Buffers - Block

		// Sized for four channels and indexed by channel number. Disabled channels keep a null
		// buffer and a default GCHandle.
		short[][] buffer = new short[4][];
		System.Runtime.InteropServices.GCHandle[] pinHandle = new System.Runtime.InteropServices.GCHandle[4];

		for (int c = 0; c < activeChannels; c++)
		{
			if (this.channel[c].Enabled)
			{
				buffer[c] = new short[(int)time.sampleCount];
				// Pinned so the driver can write into the array until GetValues returns. The
				// finally block below unpins it, and the managed array then goes to SignalS.
				pinHandle[c] = System.Runtime.InteropServices.GCHandle.Alloc(buffer[c], System.Runtime.InteropServices.GCHandleType.Pinned);

				// Sets a user-manipulable array to the driver (a "pointer" to a created array)
				try
				{
					lock (DriverLock) CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffer(this.handle, (DriverChannel)c, buffer[c], bufferSegmentIndex, mode));
				}
				catch (Exception error)
				{
					// Free memory if an exception has occurred
					for (int c1 = 0; c1 <= c; c1++)
					{
						if (this.channel[c1].Enabled && pinHandle[c1].IsAllocated)
							pinHandle[c1].Free();
					}
					OptimiseExceptions(error);
				}
			}
		}

		#endregion

		#region Assigning Data to Itemouts - Block

		short overflow = 0;
		// Ceiling of sampleCount / Aggregation. For example, 1000 samples at aggregation 3 gives
		// 333 + 1 = 334 points.
		uint timingSamples = time.sampleCount / overView;

		if (((long)time.sampleCount % time.Aggregation) > 0) timingSamples++;

		long timeIndisposedMs = 0;
		ReportedTimeUnits timeUnits = 0;

		try
		{
			lock (DriverLock)
			{
				// timingSamples is passed by ref. Its value after the call sets the length of each
				// returned signal.
				CheckDriverStatus(Velbebex.Drivers.PS4000A.GetValues(this.handle, 0U, ref timingSamples, overView, mode, memorySegment, out overflow));
				CheckDriverStatus(Velbebex.Drivers.PS4000A.GetTriggerTimeOffset64(this.handle, out timeIndisposedMs, out timeUnits, memorySegment));
			}
		}
		catch (Exception error)
		{
			OptimiseExceptions(error);
		}
		finally
		{
			// Free all data written into the buffers
			for (int c = 0; c < activeChannels; c++)
			{
				if (this.channel[c].Enabled)
				{
					if (pinHandle[c].IsAllocated)
						pinHandle[c].Free();
				}
			}
		}

		#endregion

		SignalS[] outputs = new SignalS[this.channel.Length];

		// Holds 1/Rate, the seconds per raw sample.
		double frequency = 1 / time.Rate;

		// Time step between output points. For example, aggregation 4 at 1 MS/s gives 4 µs.
		double signalSampling = frequency * time.Aggregation;
		// Time zero is put at the trigger point. Example: with 1000 samples, PreTrigger is 500,
		// and at 1 MS/s the offset is -500 µs; PreTrigger counts raw samples.
		double signalOffset = -(frequency * time.PreTrigger);

		for (int c = 0; c < activeChannels; c++)
		{
			if (this.channel[c].Enabled)
			{
				// Volts per count over the full 16-bit span. For example, a range of length 20 V
				// gives 20 / 65535 ≈ 0.000305 V per count.
				double dResult = (double)this.channel[c].HardwareRange.Length / (double)ushort.MaxValue;

				BrivaVik.Signals.SignalS Ss = new BrivaVik.Signals.SignalS((int)timingSamples, signalSampling, dResult, buffer[c]);
				Ss.UnitX = StaticUnits.Time;
				Ss.UnitY = StaticUnits.Voltage;
				// The probe conversion runs before OffsetX is set, so the time offset is applied
				// to the converted signal.
				if (this.channel[c].Probe != null) { this.channel[c].Probe.ConvertI(Ss); }
				Ss.OffsetX = signalOffset;
				outputs[c] = Ss;
			}
		}

		return outputs;
	}

	/// <summary>
	/// Streaming mode only.
	/// Returns a SignalS[] or SignalRS[].
	/// </summary>
	private BrivaVik.Signals.Signal[] GetDataOverview()
	{
		// When Running, this asks the driver for the latest streamed data, which the callback
		// appends. Otherwise it re-registers buffers, requests stored values with GetValuesAsync,
		// and waits for the callback before building signals.
		StandardDriverStatusCode status = StandardDriverStatusCode.VELBEBEX_OK;
		int activeChannels = this.channel.Length;
		uint overView = (uint)time.Aggregation;
		DownSamplingMode mode = (overView > 1) ? DownSamplingMode.Aggregate : DownSamplingMode.None;		// Turns aggregation on or off depending on the ratio

		#region Assigning Timebase - Streaming

		// Same ceiling as in block mode. For example, 10 samples at aggregation 4 gives 3 points.
		uint timingSamples = time.sampleCount / overView;
		if (((long)time.sampleCount % time.Aggregation) > 0) timingSamples++;

		long timeIndisposedMs = 0;
		ReportedTimeUnits timeUnits = 0;

		#endregion

		// Reinitialise the itemOutput
		for (int c = 0; c < this.channel.Length; c++)
		{
			this.itemOutputStreaming[c].Maximum = null;
			this.itemOutputStreaming[c].Minimum = null;
		}

		#region Assigning Data to Itemouts - Streaming

		if (State == DeviceStates.Running)
		{
			try
			{
				// This path does not wait on streamingDelivered. Whatever the callback has
				// appended by the time the call returns is used.
				lock (DriverLock) status =	CheckDriverStatus(Velbebex.Drivers.PS4000A.GetStreamingLatestValues(this.handle, streamingReady , new System.IntPtr(0)));
			}
			catch (Exception error)
			{
				OptimiseExceptions(error);
			}
		}
		else
		{
			try
			{
				lock (DriverLock)
				{
					// Same buffer registration as prv_RunStreaming, so the callback finds pinned
					// arrays for every enabled channel.
					for (int c = 0; c < channel.Length; c++)
					{
						if (this.channel[c].Enabled)
						{
							if (time.Aggregation == 1)
							{
								itemOutputBlock[c] = new BufferPair<PinnedArray<short>>(new PinnedArray<short>((int)time.sampleCount));
								status =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffer(handle, (DriverChannel)c, itemOutputBlock[c].Maximum.Target, bufferSegmentIndex, mode));
							}
							else
							{
								itemOutputBlock[c] = new BufferPair<PinnedArray<short>>(new PinnedArray<short>((int)time.sampleCount), new PinnedArray<short>((int)time.sampleCount));
								status =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffers(handle, (DriverChannel)c, itemOutputBlock[c].Maximum.Target, itemOutputBlock[c].Minimum.Target, mode));
							}
						}
						else
						{
							status =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetDataBuffer(this.handle, (DriverChannel)c, null, bufferSegmentIndex, mode));
						}

						if (status != StandardDriverStatusCode.VELBEBEX_OK) throw new ConverterDriverErrorException(status.ToString());
					}
				}
			}
			catch (Exception error)
			{
				OptimiseExceptions(error);
			}


			try
			{
				lock (DriverLock)
				{
					// Reset before the request, so a Set from an earlier callback cannot release
					// the wait below early.
					streamingDelivered.Reset();
					// Requests timingSamples points from index 0 of the stored capture, at the
					// current aggregation.
					status = CheckDriverStatus(Velbebex.Drivers.PS4000A.GetValuesAsync(this.handle, 0U, timingSamples, overView, mode, memorySegment, streamingReady , IntPtr.Zero));
					CheckDriverStatus(Velbebex.Drivers.PS4000A.GetTriggerTimeOffset64(this.handle, out timeIndisposedMs, out timeUnits, memorySegment));
				}
			}
			catch (Exception error)
			{
				OptimiseExceptions(error);
			}
			// The driver delivers the fetched values through the callback; wait for it outside the lock.
			if (status == StandardDriverStatusCode.VELBEBEX_OK) streamingDelivered.WaitOne();
		}
		#endregion

		double frequency = 1/time.Rate;
		double signalSampling = frequency * time.Aggregation;

		// Streaming signals start at time zero rather than at a trigger-relative offset.
		double signalOffset = 0;

		BrivaVik.Signals.Signal[] outputs = null;

		// array of signals each channel has a "range" of samples, where each range should be the size of the aggregation, exception is the last range which may be smaller
		if (time.Aggregation == 1)
		{
			// Without aggregation, each enabled channel becomes a SignalS built from the Maximum
			// array. If no callback delivered data, it is an empty signal.
			outputs = new SignalS[this.channel.Length];
			for (int c = 0; c < activeChannels; c++)
			{
				if (this.channel[c].Enabled)
				{
					SignalS Ss = null;
					double dResult = (double)this.channel[c].HardwareRange.Length / (double)ushort.MaxValue;

					if (this.itemOutputStreaming[c].Maximum != null)
					{
						Ss = new BrivaVik.Signals.SignalS(this.itemOutputStreaming[c].Maximum, signalSampling, dResult);
					}
					else
					{
						Ss = new BrivaVik.Signals.SignalS(0, signalSampling, dResult);
					}
					Ss.UnitX = StaticUnits.Time;
					Ss.UnitY = StaticUnits.Voltage;
					if (this.channel[c].Probe != null) { this.channel[c].Probe.ConvertI(Ss); }
					Ss.OffsetX = signalOffset;
					outputs[c] = Ss;
				}
			}
		}
		else
		{
			// With aggregation, each point pairs the Minimum and Maximum of one aggregation
			// interval. The scale here comes from DriverRange through ChannelRangeConverter, not
			// from HardwareRange.
			outputs = new SignalRS[this.channel.Length];
			for (int c = 0; c < activeChannels; c++)
			{
				if (this.channel[c].Enabled)
				{
					SignalRS Ss = null;
					double dResult = (double)ChannelRangeConverter.ToRange(this.channel[c].DriverRange).Length / (double)ushort.MaxValue;

					if (this.itemOutputStreaming[c].Maximum != null && this.itemOutputStreaming[c].Minimum != null)
					{
						// Sized from Maximum. The callback always grows Minimum and Maximum by the
						// same count, so both have this length.
						RangeS[] s = new RangeS[this.itemOutputStreaming[c].Maximum.Length];
						for (int t = 0; t < s.Length; t++)
						{
							s[t] = new RangeS(this.itemOutputStreaming[c].Minimum[t], this.itemOutputStreaming[c].Maximum[t]);
						}
						Ss = new BrivaVik.Signals.SignalRS(s, signalSampling, dResult);
					}
					else
					{
						Ss = new BrivaVik.Signals.SignalRS(0, signalSampling, dResult);
					}
					Ss.UnitX = StaticUnits.Time;
					Ss.UnitY = StaticUnits.Voltage;
					if (this.channel[c].Probe != null) { this.channel[c].Probe.ConvertI(Ss); }
					Ss.OffsetX = signalOffset;
					outputs[c] = Ss;
				}
			}
		}

		return outputs;
	}

	/// <summary>
	/// Closes the instance of the device down.
	/// </summary>
	public override void Dispose()
	{
		// Releases the probe subscription and model, stops a running capture, and closes the
		// device. Any exception is swallowed, which lets the finaliser call this.
		try
		{
			runningConnectionDisposable?.Dispose();
			probeModel?.Dispose();
			if (this.State == DeviceStates.Running)
				Stop();
			this.Close();
		}
		catch (Exception)
		{
		}
	}

	public override string ToString()
	{
		// For example, series "X" with batch B and serial S gives "PSX (B/S)", and variant 2 gives
		// "PSX/2 (B/S)".
		if (this.deviceVariant == 0)
		{
			return string.Format("PS{0} ({1}/{2})", this.deviceSeries, this.information.Batch, this.information.Serial);
		}
		else
		{
			return string.Format("PS{0}/{1} ({2}/{3})", this.deviceSeries, this.deviceVariant, this.information.Batch, this.information.Serial);
		}
	}

	#region Other Methods

	private void CheckRunning()
	{
		// blockCompleted stays true until Start clears it, so every State read in between keeps
		// the device at Open.
		if (blockCompleted == true)
		{
			State = DeviceStates.Open;
		}
	}

	#region DeviceDetails

	private string GetSeriesDetails()
	{
		lock (DriverLock)
		{
			string series;
			// Keeps the part of the variant string before the first "/". For example, "ABC/2"
			// gives "ABC".
			CheckDriverStatus(Velbebex.Drivers.PS4000A.GetUnitInfo(handle, out series, InfoType.VariantInfo));
			return series.Split('/')[0];	// The part before the "/"
		}
	}

	private int GetDeviceVariant()
	{
		string variant;
		lock (DriverLock)
		{
			CheckDriverStatus(Velbebex.Drivers.PS4000A.GetUnitInfo(handle, out variant, InfoType.VariantInfo));
			// Parses the number after the "/". A non-numeric suffix makes int.Parse throw, and
			// GetDeviceInfo's catch then removes the device.
			if (variant.Contains("/"))
				return int.Parse(variant.Split('/')[1]);	// The number after the "/"
			else
				return 0;	// Catches GarraRios without variants
		}
	}

	private string[] GetDateAndVersions()
	{
		lock (DriverLock)
		{
			string[] VersionAndDate;
			// Splits the batch-and-serial text on "/" and pads it to at least two parts. For
			// example, "AB12/0034" gives ["AB12","0034"], and text without "/" gives [text, ""].
			CheckDriverStatus(Velbebex.Drivers.PS4000A.GetUnitInfo(handle, out string UnitInfo, InfoType.BatchAndSerial));

			List<string> Version = UnitInfo.Split('/').ToList();
			while (Version.Count < 2)
			{
				Version.Add(string.Empty);
			}
			VersionAndDate = Version.ToArray();
			return VersionAndDate;
		}
	}

	private void StateChanged(DeviceStates state)
	{
		// Only Disconnected, Open and Running raise an event. Other states change silently.
		if (state == DeviceStates.Disconnected)
		{
			OnDisconnected(this, null);
		}
		else if (state == DeviceStates.Open)
		{
			OnConnected(this, null);
		}
		else if (state == DeviceStates.Running)
		{
			OnStateRunning(this, null);
		}
	}

	private void removalNotificationEventHandler(object sender, EventArgs e)
	{
		// Ping errors are swallowed so one device's failure doesn't interrupt the removal notice
		// for the others.
		try
		{
			Ping();
		}
		catch (Exception)
		{
			return;
		}
	}
	#endregion

	#region Other Function

	/// <summary>
	/// Gets GarraRio versions and nomenclatures.
	/// </summary>
	private void GetDeviceInfo()
	{
		// RemoveDevice always throws, so everything after the catch runs only when all three
		// unit-info reads succeed.
		try
		{
			deviceSeries = GetSeriesDetails();
			deviceVariant = GetDeviceVariant();
			string[] versionAndDate = GetDateAndVersions();

			// The variant is written with three digits, so 2 becomes "002".
			information = new VelbebexDeviceInformation("GarraRio4000a", deviceSeries.ToString(), deviceVariant.ToString("D3"), versionAndDate[0], versionAndDate[1], "GarraRio " + deviceSeries);

			// Only these two series strings get intelligent probe support, with four and two
			// probes. Any other series has no probe model.
			if (deviceSeries == "4425A")
			{
				InitialiseIntelligentProbes(4);
			}
			else if (deviceSeries == "4225A")
			{
				InitialiseIntelligentProbes(2);
			}
		}
		catch (Exception)
		{
			RemoveDevice(new ConverterException("Error while getting unit info"));
		}

		long normalSampling = CONST_MAXIMUM_SAMPLING_RATE_BLOCK_NORMAL;
		long oversampledSampling = CONST_MAXIMUM_SAMPLING_RATE_BLOCK_OVERSAMPLING;

		// The channel count is the digit in the series string's second character. A series whose
		// second character is '2' gets two channels.
		int enabledChannels = int.Parse(this.deviceSeries.ToString()[1].ToString());

		c_dataConverterBackupList = new IDeviceProbeStatus[enabledChannels];

		capabilities = new VelbebexDeviceCapabilities(normalSampling, oversampledSampling);

		trigger = new PS4000ATrigger(this);
		time = new PS4000ATimeBase(this);
		// Channels, item-output arrays and the probe status list all share this length. Every
		// per-channel loop relies on that.
		channel = new PS4000AChannel[enabledChannels];

		for (int c = 0; c < channel.Length; c++)
		{
			channel[c] = CreateChannel(this, c, this.analogueOffset);
		}

		itemOutputBlock = new BufferPair<PinnedArray<short>>[channel.Length];
		itemOutputStreaming = new BufferPair<short[]>[channel.Length];

		// Set last, so OnConnected fires only after the trigger, time base and channels exist.
		State = DeviceStates.Open;
	}

	private void InitialiseIntelligentProbes(int numberOfProbes)
	{
		// Builds the probe model on the driver handle object and subscribes to its probe status
		// stream. Dispose releases that subscription.
		probeModel = new DeviceProbeModel(probeInteractionDeviceHandle, numberOfProbes, this, false);

		runningConnectionDisposable = probeModel?.Probes.Subscribe(ProbeStatusUpdated);
	}

	/// <summary>
	/// device.CreateChannel - Creates a new channel.
	/// </summary>
	/// <param name="device">IConverter device - target device.</param>
	/// <param name="index">int index - Line index, from zero.</param>
	/// <param name="analogueOffset">float analogueOffset - Analogue offset of the channel.</param>
	/// <returns>Line of specified number.</returns>
	public static PS4000AChannel CreateChannel(IConverter device, int index, float analogueOffset)
	{
		// Names channels by letter from 'A' (code 65). For example, index 2 gives "Channel C".
		return new PS4000AChannel(device, index, string.Format("Channel {0}", (char)(65 + index)), analogueOffset);
	}

	/// <summary>
	/// UnitsToTrigger - Determines trigger index based on enabled channels.
	/// </summary>
	/// <param name="channelCount">Channel count - Usually the device's channel array length.</param>
	/// <returns>Trigger index.</returns>
	private static int UnitsToTrigger(int channelCount)
	{
		// Maps a channel count of 1 to 2 and a count of 2 to 3. Any other count gives -1.
		switch (channelCount)
		{
			// 1 channel
			case 1:
				{
					return 2;
				}
			// 2 channels
			case 2:
				{
					return 3;
				}
			default:
				{
					return -1;
				}
		}
	}

	#endregion

	#endregion

	#region Driver Callbacks

	/// <summary>
	/// Callback for BlockMode device when active.
	/// </summary>
	private void driverBlockCompleted(Velbebex.Drivers.DriverHandle handle, StandardDriverStatusCode status, IntPtr parameter)
	{
		// The status argument is ignored. The flag alone lets the next State read move the device
		// from Running to Open.
		blockCompleted = true;

		// Notify listeners
		OnDataReady(this, EventArgs.Empty);
	}

	/// <summary>
	/// Reports the first channel flagged in the overflow bit mask, or 0 if none.
	/// </summary>
	private void prv_OverflowHandler(short overflow)
	{
		// The lowest set bit wins. For example, an overflow of 6 (bits 2 and 4) reports channel 2
		// only.
		if ((overflow & 1) == 1)
		{
			OnOverRange(1, null);
		}
		else if ((overflow & 2) == 2)
		{
			OnOverRange(2, null);
		}
		else if ((overflow & 4) == 4)
		{
			OnOverRange(3, null);
		}
		else if ((overflow & 8) == 8)
		{
			OnOverRange(4, null);
		}
		else
		{
			OnOverRange(0, null);
		}
	}

	/// <summary>
	/// Callback for OverviewMode device when active.
	/// </summary>
	private void driverStreamingCompleted(Velbebex.Drivers.DriverHandle handle, int noOfSamples, uint startIndex, short overflow, uint triggerAt, short triggered, short AutoStop, IntPtr parameter)
	{
		// While Running, each call appends the new samples. While Open, after GetValuesAsync, the
		// arrays are replaced. Both copy from the pinned driver buffers starting at startIndex.
		if (state == DeviceStates.Running)
		{
			prv_OverflowHandler(overflow);

			for (int c = 0; c < channel.Length; c++)
			{
				if (channel[c].Enabled)
				{
					if (itemOutputStreaming[c].Maximum == null)
					{
						itemOutputStreaming[c].Maximum = new short[noOfSamples];
					}
					else
					{
						// Grows the array by the new count. For example, 100 stored samples plus a
						// 50-sample callback resize it to 150, with the new data written from
						// index 100.
						Array.Resize(ref itemOutputStreaming[c].Maximum, itemOutputStreaming[c].Maximum.Length + noOfSamples);
					}

					// Updates ItemOutputs by appending blockcontents in realtime
					Array.Copy(itemOutputBlock[c].Maximum.Target, (int)startIndex, itemOutputStreaming[c].Maximum, itemOutputStreaming[c].Maximum.Length - noOfSamples, noOfSamples);

					if (itemOutputStreaming[c].Minimum == null)
					{
						itemOutputStreaming[c].Minimum = new short[noOfSamples];
					}
					else
					{
						Array.Resize(ref itemOutputStreaming[c].Minimum, itemOutputStreaming[c].Minimum.Length + noOfSamples);
					}

					// Without aggregation, Minimum.Target is the same array as Maximum.Target, so
					// both copies hold the same samples.
					Array.Copy(itemOutputBlock[c].Minimum.Target, (int)startIndex, itemOutputStreaming[c].Minimum, itemOutputStreaming[c].Minimum.Length - noOfSamples, noOfSamples);
				}
			}
		}
		else if (state == DeviceStates.Open)
		{
			for (int c = 0; c < channel.Length; c++)
			{
				if (channel[c].Enabled)
				{
					// Updates ItemOutputs by replacing blockcontents each time
					itemOutputStreaming[c].Maximum = new short[noOfSamples];
					// The destination index works out to 0 here, because the array was just
					// created with noOfSamples elements.
					Array.Copy(itemOutputBlock[c].Maximum.Target, (int)startIndex, itemOutputStreaming[c].Maximum, itemOutputStreaming[c].Maximum.Length - noOfSamples, noOfSamples);

					itemOutputStreaming[c].Minimum = new short[noOfSamples];
					Array.Copy(itemOutputBlock[c].Minimum.Target, (int)startIndex, itemOutputStreaming[c].Minimum, itemOutputStreaming[c].Minimum.Length - noOfSamples, noOfSamples);
				}
			}
		}

		// Signalled after all copies, so a reader waiting in GetDataOverview sees complete arrays.
		streamingDelivered.Set();

		// Notify listeners
		OnDataReady(this, EventArgs.Empty);
	}

	/// <summary>
	/// Event fired when capture mode is set.
	/// </summary>
	public event EventHandler CaptureModeChanged;

	/// <summary>
	/// Raises the CaptureModeChanged event
	/// </summary>
	private void RaiseCaptureModeChanged()
	{
		// Raised with this device as sender and null event args.
		if (CaptureModeChanged != null)
			CaptureModeChanged(this, null);
	}
	#endregion

	/// <summary>
	/// Checks if the driver handle is still valid.
	/// </summary>
	private void CheckOpen()
	{
		// A closed handle means the unit was never opened or was closed, so the state becomes
		// Closed. An invalid handle is treated as a lost device.
		if (handle.IsClosed)
		{
			State = DeviceStates.Closed;
			throw new ConverterNotFoundException();
		}

		if (handle.IsInvalid)
		{
			State = DeviceStates.Disconnected;
			throw new ConverterDisconnectedException();
		}
	}

	/// <summary>
	/// Three codes become exceptions. Not-responding marks the device Disconnected, and not-found
	/// closes it first. Every other status, including failures, is returned for the caller to
	/// compare with OK.
	/// </summary>
	public StandardDriverStatusCode CheckDriverStatus(StandardDriverStatusCode error)
	{
		if (error == StandardDriverStatusCode.VELBEBEX_NOT_RESPONDING)
		{
			State = DeviceStates.Disconnected;
			throw new ConverterDisconnectedException();
		}
		else if (error == StandardDriverStatusCode.VELBEBEX_NOT_FOUND)
		{
			Close();
			throw new ConverterNotFoundException();
		}
		else if (error == StandardDriverStatusCode.VELBEBEX_INVALID_CALL)
		{
			throw new ConverterDriverErrorException(error.ToString());
		}

		return error;
	}

	private void SetChannels()
	{
		StandardDriverStatusCode error = StandardDriverStatusCode.VELBEBEX_OK;

		// Each channel is sent to the driver before the timebase and trigger, and a non-OK status
		// stops the loop at that channel.
		for (int c = 0; c < channel.Length; c++)
		{
			try
			{
				lock (DriverLock)
				{
					if (channel[c].Enabled)
					{
						// The driver's dc argument is 1 for DC coupling, so an AC channel sends 0.
						error =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetChannel(this.handle, (DriverChannel)c, (BOOL)true, (short)(channel[c].AC ? 0 : 1), channel[c].DriverRange, analogueOffset));
					} else
					{
						// A disabled channel is still sent, with DC coupling, the 100 V range and
						// enabled set to false.
						error =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetChannel(this.handle, (DriverChannel)c, (BOOL)false, 1, ChannelRange.eOneHundredVolts, analogueOffset));
					}
				}
			}
			catch (Exception exception)
			{
				// OptimiseExceptions always throws, so the status check below only sees statuses
				// that were returned normally.
				OptimiseExceptions(exception);
			}

			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterWithStatusException(string.Format("Argument out of range when setting channel: Channel {0}, status {1}, offset {2}, range {3}", c, error, analogueOffset, channel[c].DriverRange), error);
			}
		}

		if (captureMode == CaptureModes.Block)
		{
			int sampleIndisposed = 0;
			int maximumSamples = 0;

			try
			{
				lock (DriverLock)
				{
					// In block mode this checks that the timebase supports time.Count samples. The
					// interval and maximum-sample outputs are not kept.
					error =	CheckDriverStatus(Velbebex.Drivers.PS4000A.GetTimebase(this.handle, time.timebase, (int)time.Count, out sampleIndisposed, out maximumSamples, bufferSegmentIndex));
				}
			}
			catch (Exception exception)
			{
				OptimiseExceptions(exception);
			}

			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterException("Could not set timebase");
			}
		}

		#region "Setting the Trigger"

		if (Trigger.Source is PS4000AChannel)
		{
			try
			{
				// Builds one properties entry per channel from the channel's own threshold counts
				// and hysteresis.
				Velbebex.Drivers.PS4000A.TriggerChannelProperties2[] props = new Velbebex.Drivers.PS4000A.TriggerChannelProperties2[this.channel.Length];
				for (int c = 0; c < channel.Length; c++)
				{
					props[c] = new Velbebex.Drivers.PS4000A.TriggerChannelProperties2((DriverChannel)c, TriggerThresholdMode.Level, channel[c].UpperThresholdCounts, channel[c].UpperHysteresis, (ushort)(channel[c].autoTrigger + 1000));
				}

				// This status is not passed through CheckDriverStatus. It is only compared with OK
				// below.
				lock (DriverLock) error =	Velbebex.Drivers.PS4000A.SetTriggerChannelProperties(this.handle, props, (short)(props.Length), (BOOL)false, (int)((trigger as PS4000ATrigger).AutoTrigger * 1000));
			}
			catch (Exception exception)
			{
				OptimiseExceptions(exception);
			}

			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterException("Could not set trigger channel properties");
			}

			try
			{
				// Sends the trigger direction for the source channel alone. Its properties are
				// then sent with the level scaled by 1000, so a Value of 0.5 gives 500 for both
				// Lower and Upper.
				Velbebex.Drivers.PS4000A.PS4000A_ThresholdDirection channelDirection = new Velbebex.Drivers.PS4000A.PS4000A_ThresholdDirection();
				channelDirection.Direction = (Trigger as PS4000ATrigger).DriverDirection;
				channelDirection.Source = (PS4000A_Channel)((PS4000AChannel)(Trigger.Source)).ChannelIndex;

				Velbebex.Drivers.PS4000A.TriggerChannelProperties2 prop = new Velbebex.Drivers.PS4000A.TriggerChannelProperties2();
				prop.Channel = (DriverChannel)((PS4000AChannel)(Trigger.Source)).ChannelIndex;
				prop.Lower = (short)(((Trigger as PS4000ATrigger).Value * 1000));
				prop.Upper = (short)(((Trigger as PS4000ATrigger).Value * 1000));

				lock (DriverLock)
				{
					CheckDriverStatus(Velbebex.Drivers.PS4000A.SetTriggerChannelDirections(this.handle, new Velbebex.Drivers.PS4000A.PS4000A_ThresholdDirection[] {channelDirection} , (short)1));
					CheckDriverStatus(Velbebex.Drivers.PS4000A.SetTriggerChannelProperties(this.handle, new Velbebex.Drivers.PS4000A.TriggerChannelProperties2[] {prop} , (short)1, (BOOL)false, 0));
				}
			}
			catch (Exception exception)
			{
				OptimiseExceptions(exception);
			}

			// The calls above do not assign error, so this check sees the status left by the
			// earlier SetTriggerChannelProperties call. Failures in the block above surface as
			// exceptions from CheckDriverStatus.
			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterException("Could not set trigger channel directions");
			}

			try
			{
				lock (DriverLock)
				{
					error =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetTriggerSource(this.handle, (DriverChannel)((PS4000AChannel)(Trigger.Source)).ChannelIndex));
				}
			}
			catch (Exception exception)
			{
				OptimiseExceptions(exception);
			}

			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterException("Could not set trigger source");
			}

			try
			{
				lock (DriverLock)
				{
					// The trigger delay is always set to 0.
					error =	CheckDriverStatus(Velbebex.Drivers.PS4000A.SetTriggerDelay(this.handle, 0));
				}
			}
			catch (Exception exception)
			{
				OptimiseExceptions(exception);
			}

			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterException("Could not set trigger delay");
			}
		}
		else
		{
			try
			{
				lock (DriverLock)
				{
					// With no channel source, null is passed as the trigger conditions.
					error = CheckDriverStatus(Velbebex.Drivers.PS4000A.SetTriggerChannelConditions(this.handle, null));
				}
			}
			catch (Exception exception)
			{
				OptimiseExceptions(exception);
			}

			if (error != StandardDriverStatusCode.VELBEBEX_OK)
			{
				throw new ConverterException("Could not set trigger source");
			}
		}
		#endregion
	}

	/// <summary>
	/// Processes driver error code caught when erroring.
	/// </summary>
	private void OptimiseExceptions(Exception handle)
	{
		// Missing-DLL and missing-entry-point errors remove the device and throw the mapped
		// converter exception. Any other exception is rethrown, so this method never returns
		// normally.
		if (handle is DllNotFoundException)
		{
			RemoveDevice(new ConverterDriverNotFoundException());
		}
		else if (handle is EntryPointNotFoundException)
		{
			RemoveDevice(new ConverterDriverVersionException());
		}
		else
		{
			throw handle;
		}
	}

	/// <summary>
	/// Marks the device as disconnected, closes it and throws the given exception.
	/// </summary>
	private void RemoveDevice(Exception e)
	{
		// The state changes before Close, so OnDisconnected fires while the device can still be
		// inspected. The given exception is always thrown.
		State = DeviceStates.Disconnected;
		
		Close();
		
		throw e;
	}

	#region Standard Part 8: Probes
	private DeviceHandle probeInteractionDeviceHandle { get
		{
			return probeDeviceHandle;
		}
	}

	/// <summary>
	/// Registered under DriverLock and logged through FunctionLog. The driver status is returned
	/// unchanged.
	/// </summary>
	public StandardDriverStatusCode SetProbeInteractionCallback(ProbeInteractions callback)
	{
		lock(DriverLock)
		{
			using(new Velbebex.Common.FunctionLog("SetProbeInteractionCallback"))
			{
				return Velbebex.Drivers.PS4000A.SetProbeInteractionCallback(handle, callback);
			}
		}
	}

	public StandardDriverStatusCode SetProbeUserActionCallback(ProbeUserActionCallback callback)
	{
		// Always reports that this device does not support user-action callbacks, without calling
		// the driver.
		return StandardDriverStatusCode.VELBEBEX_NOT_SUPPORTED_BY_THIS_DEVICE;
	}

	public Tuple<StandardDriverStatusCode, bool> ProbeRequiresCalibration(Velbebex.Common.DalDefinitions.Definitions.Channel channel)
	{
		lock(DriverLock)
		{
			using(new Velbebex.Common.FunctionLog("ProbeRequiresCalibration"))
			{
				// The driver writes a probe count into the one-element array. A non-zero count
				// means the probe on that channel needs calibration.
				ushort[] numberOfProbes = new ushort[1];
				var res = Velbebex.Drivers.PS4000A.CalibrateProbe(handle, Definitions.TranslateToPS4000AChannel(channel), numberOfProbes);
				var requires = numberOfProbes[0] > 0;
				return Tuple.Create(res, requires);
			}
		}
	}

	public StandardDriverStatusCode CalibrateProbe(Velbebex.Common.DalDefinitions.Definitions.Channel channel)
	{
		lock(DriverLock)
		{
			using(new Velbebex.Common.FunctionLog("CalibrateProbe"))
			{
				// Passing null asks for calibration itself rather than the count that
				// ProbeRequiresCalibration reads.
				return Velbebex.Drivers.PS4000A.CalibrateProbe(handle, Definitions.TranslateToPS4000AChannel(channel), null);
			}
		}
	}

	#region Intelligent Device dataConverter Backup
	private void ProbeStatusUpdated(VelbebexConnectStatusUpdate s)
	{
		// Updates that arrive before GetDeviceInfo has sized the list are dropped.
		if (s == null || c_dataConverterBackupList == null)
			return;

		foreach (var en in s.DeviceProbes)
		{
			// The channel enum value is the slot index. A later status for the same channel
			// overwrites the earlier one.
			c_dataConverterBackupList[(int)en.Channel] = en;
		}
		OnIntelligentProbeStateChanged();
	}

	/// <summary>
	/// Populates an array with a device's "last connected" state.
	/// </summary>
	/// <returns>An array where Channel == ConnectedState.</returns>
	public override IDeviceProbeStatus[] GetChannelProbeStatuses()
	{
		// Returns the live array, not a copy. A slot stays null until its channel reports a
		// status.
		return c_dataConverterBackupList;
	}
	#endregion
	#endregion

	#region Nested Types

	/// <summary>
	/// Read-only view of the device's channels.
	/// </summary>
	public sealed class PS4000AChannelCollection : IList<IChannel>, ICollection<IChannel>, IEnumerable<IChannel>, System.Collections.IEnumerable
	{
		internal PS4000A device;

		public int Count
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.device.channel.Length; }
		}

		/// <summary>
		/// The setter always throws. The explicit IList setter forwards to it, so writes through
		/// either interface are refused.
		/// </summary>
		public IChannel this[int index]
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.device.channel[index]; }
			set { throw new NotSupportedException(); }
		}

		IChannel IList<IChannel>.this[int index]
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this[index]; }
			set { this[index] = value; }
		}

		[System.Diagnostics.DebuggerStepThrough]
		internal PS4000AChannelCollection(PS4000A device)
		{
			this.device = device;
		}

		public bool Contains(IChannel item)
		{
			// Contains, and the explicit ICollection Contains that forwards to it, throw for every
			// item.
			throw new Exception("The method or operation is not implemented.");
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			// Both enumerators walk the device's channel array directly, in channel order.
			return this.device.channel.GetEnumerator();
		}

		bool ICollection<IChannel>.Contains(IChannel item)
		{
			return Contains(item);
		}

		void ICollection<IChannel>.CopyTo(IChannel[] array, int arrayIndex)
		{
			// Copies the channels in order from arrayIndex onward. The target array must have room
			// for all of them.
			for (int i = 0; i < this.device.channel.Length; i++)
			{
				array[arrayIndex + i] = this.device.channel[i];
			}
		}

		int IList<IChannel>.IndexOf(IChannel item)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		IEnumerator<IChannel> IEnumerable<IChannel>.GetEnumerator()
		{
			return ((IEnumerable<IChannel>)this.device.channel).GetEnumerator();
		}

		void IList<IChannel>.Insert(int index, IChannel item)
		{
			throw new NotSupportedException("Collection is read only.");
		}

		void IList<IChannel>.RemoveAt(int index)
		{
			throw new NotSupportedException("Collection is read only.");
		}

		void ICollection<IChannel>.Add(IChannel item)
		{
			throw new NotSupportedException("Collection is read only.");
		}

		void ICollection<IChannel>.Clear()
		{
			throw new NotSupportedException("Collection is read only.");
		}

		bool ICollection<IChannel>.Remove(IChannel item)
		{
			throw new NotSupportedException("Collection is read only.");
		}

		bool ICollection<IChannel>.IsReadOnly
		{
			get { return true; }
		}
	}

	/// <summary>
	/// Trigger settings of the device.
	/// </summary>
	private sealed class PS4000ATrigger : ITrigger
	{
		/// <summary>
		/// Default source for every new trigger. prv_RunStreaming tests the source with "is
		/// NoTrigger" to choose its start flag.
		/// </summary>
		public static readonly ITriggerSource NoTriggerSource = new NoTrigger();

		private PS4000A device;
		private double value;
		private double autoTrigger;
		private ITriggerSource source = NoTriggerSource;
		private ThresholdDirection direction = ThresholdDirection.Rising;

		public PS4000ATrigger(PS4000A device)
		{
			this.device = device;
		}

		public TriggerThresholdDirection Mode
		{
			set
			{
				// Only Falling selects a falling edge. Every other value, including Rising,
				// results in Rising.
				ThresholdDirection newDirection = ThresholdDirection.Rising;
				switch (value)
				{
					case TriggerThresholdDirection.Rising:
						newDirection = ThresholdDirection.Rising;
						break;
					case TriggerThresholdDirection.Falling:
						newDirection = ThresholdDirection.Falling;
						break;
				}

				if (direction != newDirection)
				{
					direction = newDirection;
				}
			}
		}

		public ThresholdDirection DriverDirection
		{
			get { return direction; }
		}

		public double AutoTrigger
		{
			get { return autoTrigger; }
			set { autoTrigger = value; }
		}

		public ITriggerSource Source
		{
			get { return this.source; }
			set
			{
				if (this.source != value)
				{
					this.source = value;
				}
			}
		}

		public double Value
		{
			get { return this.value; }
			set
			{
				// The raw value is stored as given. Each channel's upper and lower thresholds get
				// that channel's Range.Limit of it. SetChannels later sends Value × 1000 as the
				// trigger level.
				if (this.value != value)
				{
					this.value = value;
					for (int c = 0; c < this.device.channel.Length; c++)
					{
						this.device.channel[c].UpperThreshold = ((Range)this.device.channel[c].Range).Limit(value);
						this.device.channel[c].LowerThreshold = ((Range)this.device.channel[c].Range).Limit(value);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sampling rate, sample count and aggregation of the device.
	/// </summary>
	public sealed class PS4000ATimeBase : ITimeBase
	{
		internal PS4000A device;
		/// <summary>
		/// timebase holds the driver's timebase code, not a rate. Rate converts in both directions,
		/// and aggregation starts at 1.
		/// </summary>
		internal uint timebase;
		internal uint sampleCount;
		internal int aggregation = 1;

		public PS4000ATimeBase(PS4000A device)
		{
			this.device = device;
		}

		public RangeD RateLimits
		{
			// The upper limit is the capability's maximum block rate divided by the number of
			// enabled channels among A and B. With both enabled, a maximum of R becomes R/2.
			get { return new RangeD(0d, (double)device.capabilities.MaxSamplingRateBlock / Math.Max(1, device.Channel_Calculate)); }
		}

		public double Rate
		{
			get { return TimebaseToRate(timebase); }
			set
			{
				// NaN is rejected before the range check. The rate is then stored as a timebase
				// code, so reading Rate back returns TimebaseToRate of that code.
				if (double.IsNaN(value))
					throw new ArgumentException("Rate must not be set to NaN", nameof(value));

				if (RateLimits.Excludes(value))
					throw new ArgumentOutOfRangeException(nameof(value));

				uint newTimebase = RateToTimebase(value);
				if (timebase != newTimebase)
				{
					timebase = newTimebase;
					OnTimeBaseChanged(this, null);
				}
			}
		}

		public RangeL CountLimits
		{
			// Memory length divided by the same enabled-channel count as RateLimits.
			get { return new RangeL(0L, device.capabilities.MemoryLength / Math.Max(1, device.Channel_Calculate)); }
		}

		public long Count
		{
			get { return sampleCount; }
			set
			{
				if (CountLimits.Excludes(value))
					throw new ArgumentOutOfRangeException(nameof(value));

				if ((long)sampleCount != value)
				{
					// Narrowed to uint after the limit check. OnTimeBaseChanged runs only on an
					// actual change.
					sampleCount = (uint)value;
					OnTimeBaseChanged(this, null);
				}
			}
		}

		private RangeI AggregationLimits
		{
			// Aggregation must lie between 1 and the current sample count. Changing it does not
			// call OnTimeBaseChanged.
			get { return new RangeI(1, (int)sampleCount); }
		}

		public int Aggregation
		{
			get { return aggregation; }
			set
			{
				if (AggregationLimits.Excludes(value))
					throw new ArgumentOutOfRangeException(nameof(value));

				if (aggregation != value)
				{
					aggregation = value;
				}
			}
		}

		internal int PreTrigger
		{
			// Half the samples, rounded with Math.Round's default to-even rule. For example, 1001
			// samples gives 500.5, which rounds to 500, so PostTrigger is 501.
			get { return (int)Math.Round(sampleCount / 2d); }
		}

		internal int PostTrigger
		{
			get { return (int)((long)sampleCount - PreTrigger); }
		}

		public void Set(double rate, long count)
		{
			Set(rate, count, 1);
		}

		/// <summary>
		/// The rate is checked and the timebase possibly updated before the count is checked. An
		/// out-of-range count therefore throws after the timebase may already have changed.
		/// OnTimeBaseChanged runs at most once.
		/// </summary>
		public void Set(double rate, long count, int oversample)
		{
			bool changed = false;

			if (RateLimits.Excludes(rate))
				throw new ArgumentOutOfRangeException(nameof(rate));

			uint newTimebase = RateToTimebase(rate);
			if (timebase != newTimebase)
			{
				timebase = newTimebase;
				changed = true;
			}

			if (CountLimits.Excludes(count))
				throw new ArgumentOutOfRangeException(nameof(count));

			if ((long)sampleCount != count)
			{
				sampleCount = (uint)count;
				changed = true;
			}

			if (changed)
				OnTimeBaseChanged(this, null);
		}

		private double TimebaseToRate(uint timebase)
		{
			// With M the maximum block rate, codes 0 to 3 give M/(code+1). Codes 4 and above give
			// M/8/(code−2), so code 10 gives M/64.
			if (timebase >= 4u)
				return device.capabilities.MaxSamplingRateBlock / 8d / (timebase - 2u);

			return device.capabilities.MaxSamplingRateBlock / (timebase + 1u);
		}

		private uint RateToTimebase(double rate)
		{
			// At or above M/8, the code is the floor of log2(M/rate), so rate M gives 0. Below
			// M/8, it is the floor of M/(8·rate)+2, so rate M/80 gives 12, and TimebaseToRate maps
			// 12 back to M/80.
			if (rate >= device.capabilities.MaxSamplingRateBlock / 8d)
				return (uint)(Math.Log(1d / rate * device.capabilities.MaxSamplingRateBlock) / Math.Log(2d));

			return (uint)(1d / rate * device.capabilities.MaxSamplingRateBlock / 8d + 2d);
		}

		private void OnTimeBaseChanged(object sender, EventArgs e)
		{
			lock (DriverLock)
			{
				int maxSamples;
				// Reapplies the segment count to the driver after every timebase or count change.
				// The maximum-sample output is not kept.
				Velbebex.Drivers.PS4000A.MemorySegments(device.handle, device.segmentCount, out maxSamples);
			}
		}
	}

	/// <summary>
	/// Maximum and minimum buffers of one channel.
	/// </summary>
	private struct BufferPair<T>
	{
		/// <summary>
		/// Because this is a struct, writes such as itemOutputStreaming[c].Maximum change the array
		/// element in place. Copying an element to a local first would leave the array unchanged.
		/// </summary>
		public T Maximum;
		public T Minimum;

		/// <summary>
		/// Both fields then reference the same buffer object, which is how unaggregated capture
		/// shares one pinned array.
		/// </summary>
		public BufferPair(T buffer)
			: this(buffer, buffer)
		{
		}

		public BufferPair(T maximum, T minimum)
		{
			this.Maximum = maximum;
			this.Minimum = minimum;
		}
	}

	#endregion
}
}
