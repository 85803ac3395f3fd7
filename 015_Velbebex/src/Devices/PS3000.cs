/*
 * Drives one oscilloscope unit through the native driver wrapper and exposes it as a BaseDevice
 * with channels, a trigger and a time base. The static constructor reads the driver version once
 * and hooks the series-wide connect and remove notifications. Each instance checks that version,
 * opens the unit through BeginOpen and EndOpen, reads the variant, and builds the matching
 * channel, trigger and time-base objects. Start sends channel, time-base and trigger settings to
 * the driver and then launches block or streaming capture; GetData reads the results back as
 * scaled signals. In fast streaming, the driver calls back into GetOverviewBuffersMaxMin, which
 * fills per-channel arrays that GetFastStreamingData then hands out. Most driver calls run under
 * BaseDevice.DriverLock.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Collections.Generic;
using Velbebex.Drivers;
using BrivaVik.Units;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Velbebex.Common;
using Velbebex.Common.DalDefinitions;
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Settings;
using Velbebex.Devices.Triggers;

namespace Velbebex.Devices {

  /// <summary>GarraRio 3000 Series</summary>
  public sealed class PS3000 : BaseDevice {

    #region Fields

    /// <summary>
    /// Starts false, so the static constructor skips both the trace-file setup and the DomainUnload
    /// hook.
    /// </summary>
    private static readonly bool TRACE = false;
    private static readonly StreamWriter tracer = null;

    /// <summary>
    /// Specifies the minimum PS3000 driver version supported.
    /// </summary>
    private static readonly Version DRIVER_MIN_VERSION = new Version(3, 2, 6, 0);

    /// <summary>
    /// The PS3000 driver version.
    /// </summary>
    private static readonly Version version = null;

    /// <summary>
    /// Used to notify the client when the device is connected or removed.
    /// </summary>
    private static VelbebexEvent pe;

    private const int MIN_TIMEBASE = 4;

    /// <summary>
    /// The acquisition mode used with the driver, kept in step with captureMode by SetMode. SetMode
    /// maps Block capture to Block and Streaming capture to FastStreaming.
    /// </summary>
    private enum Modes {
      Block = 0,
      [Obsolete]
      LegacyStreaming = 1,
      FastStreaming = 2
    }

    private Modes mode;
    private PS3000Channel[] channels;
    private PS3000Trigger trigger;
    private PS3000TimeBase timeBase;
    /// <summary>
    /// Kept in a field so that the delegate handed to native code by GetStreamingLastValues stays
    /// reachable for as long as the device object lives.
    /// </summary>
    private Drivers.PS3000.GetOverviewBuffersMaxMinDelegate getScopeSamples;
    /// <summary>
    /// Set by the streaming callback when the driver reports an auto stop. GetFastStreamingData
    /// checks it after each read and calls Stop.
    /// </summary>
    private bool autoStopped;
    /// <summary>
    /// There are four slots, indexed by channel number, for both raw and min/max data.
    /// GetOverviewBuffersMaxMin fills them, and GetFastStreamingData takes each filled slot and
    /// resets it to null.
    /// </summary>
    private short[][] rawStreamValues;
    private RangeS[][] adcStreamValues;

    #endregion Fields

    #region Construction/destruction

    /// <summary>
    /// Runs once per AppDomain, before the first use of the class. The ProcessExit handler is
    /// registered first so that the event source is disposed even when later steps fail.
    /// </summary>
    static PS3000() {
      AppDomain.CurrentDomain.ProcessExit += new EventHandler(AppDomain_OnProcessExit);

      if (TRACE) {
        try {
          tracer = new StreamWriter(typeof(PS3000).ToString() + ".trace");
        } catch (Exception) {
          TRACE = false;
        }
        if (TRACE) {
          try {
            AppDomain.CurrentDomain.DomainUnload += new EventHandler(AppDomain_DomainUnload);
          } catch (Exception) {
            TRACE = false;
            tracer.Close();
            tracer = null;
          }
        }
      }

      // A failure here is swallowed on purpose. The null version it leaves behind is reported by
      // the instance constructor, where the caller can see it.
      try {
        version = Drivers.PS3000.Version;
      } catch (Exception) { }


      try {
        pe = new VelbebexEvent(new NorleFen.DalDefinitions.DeviceSeries[] { NorleFen.DalDefinitions.DeviceSeries.PS3000 });
        pe.Connect += new EventHandler<VelbebexEventData>(VelbebexEvent_OnConnect);
        pe.Remove += new EventHandler<VelbebexEventData>(VelbebexEvent_OnRemove);
      } catch (COMException) {
        pe = null;
      } catch (Exception) {
        pe = null;
      }
    }

    /// <summary>
    /// Disposes the shared event source at process exit. Errors are ignored because the process is
    /// ending anyway.
    /// </summary>
    private static void AppDomain_OnProcessExit(object sender, EventArgs e) {
      if (pe != null) {
        try {
          pe.Dispose();
          pe = null;
        } catch (Exception) { /* bye bye ! */ }
      }
    }

    private static void AppDomain_DomainUnload(object sender, EventArgs e) {
      if (TRACE) {
        try {
          tracer.Close();
        } catch (Exception) { /* bye bye ! */ }
      }
    }

    /// <summary>
    /// Refuses to build a device when the driver version is unknown or older than
    /// DRIVER_MIN_VERSION. No unit is opened here; that happens later through BeginOpen and
    /// EndOpen.
    /// </summary>
    public unsafe PS3000()
      : base() {
      // We check that we have a good enough version of the DLL.
      if (version == null) {
        throw new ConverterDriverErrorException("Could not get the version of " + Drivers.PS3000.FileName);
      } else if (version < DRIVER_MIN_VERSION) {
        throw new ConverterDriverVersionException("The version of " + Drivers.PS3000.FileName + " is " +
            version.ToString() + ", minimum version supported is " + DRIVER_MIN_VERSION.ToString());
      }
      getScopeSamples = new Drivers.PS3000.GetOverviewBuffersMaxMinDelegate(GetOverviewBuffersMaxMin);

      rawStreamValues = new short[4][];
      adcStreamValues = new RangeS[4][];
      // Subscribes to the static OnRemoval event. Because of this, every live instance pings its
      // own unit whenever any unit of the series is removed, and only the unit that no longer
      // answers is marked Disconnected.
      OnRemoval += new EventHandler(PS3000_onRemoval);
    }

    /// <summary>
    /// Ping turns a failed LED flash into the Disconnected state. Exceptions are swallowed because
    /// this handler runs from the removal notification, where no caller can act on them.
    /// </summary>
    private void PS3000_onRemoval(object sender, EventArgs e) {
      try {
        Ping();
      } catch (Exception) { }
    }

    /// <summary>
    /// Lets a device that was never disposed still stop and close its unit when it is collected.
    /// </summary>
    ~PS3000() {
      Dispose();
    }

    #endregion Construction/destruction

    #region Public members

    public static string DriverFilename {
      get { return Drivers.PS3000.FileName; }
    }

    public override Version DriverVersion {
      get { return Drivers.PS3000.Version; }
    }

    /// <summary>
    /// Forwards the series-wide notification with a null sender and null arguments, so subscribers
    /// cannot tell which unit it concerns.
    /// </summary>
    private static void VelbebexEvent_OnConnect(object sender, VelbebexEventData e) {
      if (OnConnection != null) {
        OnConnection(null, null);
      }
    }

    private static void VelbebexEvent_OnRemove(object sender, VelbebexEventData e) {
      if (OnRemoval != null) {
        OnRemoval(null, null);
      }
    }

    /// <summary>
    /// Sets rerouted fix 
    /// </summary>
    /// <param name="fix">Specifies the rerouted fix to apply.</param>
    /// <param name="value">The value to associate with <paramref name="fix"/></param>
    [DllImport("ps3000.dll", EntryPoint = "ps3000_apply_fix")]
    public static extern void ApplyFix(int fix, short value);

    /// <summary>
    /// Sets rerouted fix on an open unit.
    /// </summary>
    /// <param name="handle">The handle of the unit.</param>
    /// <param name="pa">The address of the fix.</param>
    /// <param name="val">The value to associate with <paramref name="pa"/></param>
    [DllImport("ps3000.dll", EntryPoint = "ps3000_apply_fixEx")]
    private static extern short ApplyFixEx(
        DriverHandle handle,
        uint pa,
        ushort val);

    /// <summary>
    /// These constants are passed unchanged to ApplyFixEx by NvhEnabled. The query code and the
    /// enable code both go to the same address.
    /// </summary>
    private const uint ADD_ON_SWITCH_ADDRESS = 0xB89DF041;
    private const ushort QUERY_ADD_ON = 20586;
    private const ushort ENABLE_ADD_ON = 55423;

    public static event EventHandler OnConnection;

    public static event EventHandler OnRemoval;

    #endregion Public members

    #region IConverter members

    /// <summary>
    /// Stays at its default value until EndOpen has read the variant and the batch/serial string
    /// from the unit.
    /// </summary>
    private VelbebexDeviceInformation deviceInfo = default;
    public override VelbebexDeviceInformation Information {
      get { return deviceInfo; }
    }

    private VelbebexDeviceCapabilities capabilities = default;

    #region State

    /// <summary>
    /// Gets or sets what the converter is currently doing.
    /// </summary>
    public override DeviceStates State {
      // Reading State has side effects: in block mode it polls the driver and may move Running to
      // Open, raising OnDataReady. Code that must not poll reads the state field directly.
      get {
        RefreshState();
        return state;
      }
      // Raises OnStateHasChanged only on a real change, so setting the same state twice produces
      // no events.
      protected set {
        if (state != value) {
          state = value;
          OnStateHasChanged(this, null);
        }
      }
    }
    #endregion State

    public override bool IsDataAvailable {
      get { return mode == Modes.FastStreaming; }
    }

    public override ITimeBase TimeBase {
      get { return timeBase; }
    }

    public override ITrigger Trigger {
      get { return trigger; }
    }

    /// <summary>
    /// Returns a new read-only view over the current channels array on each call. The view does not
    /// copy the channels.
    /// </summary>
    public override IList<IChannel> Channel {
      get { return new PS3000ChannelCollection(this); }
    }

    /// <summary>
    /// Counts channels C and D too on four-channel units, as they share the memory.
    /// </summary>
    private int EnabledChannelCount {
      // Channels C and D are counted only when the array has them, so two-channel units never
      // index past the end of it.
      get {
        int count = 0;
        if (channels[0].enabled) {
          count++;
        }
        if (channels[1].enabled) {
          count++;
        }
        if (channels.Length > 2 && channels[2].enabled) {
          count++;
        }
        if (channels.Length > 3 && channels[3].enabled) {
          count++;
        }
        return count;
      }
    }

    #region Capabilities

    private CaptureModes captureMode = CaptureModes.Block;

    /// <summary>
    /// The handle must be valid, and SetMode also requires the Open state. You cannot switch mode
    /// while a capture is running.
    /// </summary>
    public override CaptureModes CaptureMode {
      get { return captureMode; }
      set {
        AssertConnect();
        SetMode(value);
      }
    }

    /// <summary>
    /// Gets or sets whether the NVH add-on is enabled. It can only be enabled, not disabled.
    /// </summary>
    public override bool NvhEnabled {
      // Sends the query code to the add-on address and reads any nonzero reply as enabled.
      get {
        // Get whether enabled.
        short val = 0;
        lock (BaseDevice.DriverLock) {
          val = ApplyFixEx(handle, ADD_ON_SWITCH_ADDRESS, QUERY_ADD_ON);
        }
        return val != 0;
      }
      // Assigning false does nothing, because the driver is only ever sent the enable code.
      set {
        if (value) {
          // Enable NVH mode.
          lock (BaseDevice.DriverLock) {
            ApplyFixEx(handle, ADD_ON_SWITCH_ADDRESS, ENABLE_ADD_ON);
          }
        }
      }
    }

    /// <summary>
    /// Returns early when the mode is unchanged, so setting the current mode is allowed even while
    /// the device is running.
    /// </summary>
    private void SetMode(CaptureModes newMode) {
      if (captureMode == newMode) {
        return;
      }
      if (State != DeviceStates.Open) {
        throw new NotSupportedException("Converter is not idle, stop converter before changing mode.");
      }
      // Block capture does not use aggregation, so it is reset to 1. This keeps
      // GetFastStreamingData and the streaming start on the raw-sample path after a later switch
      // back to streaming.
      if (newMode == CaptureModes.Block) {
        timeBase.aggregation = 1;
        captureMode = newMode;
        mode = Modes.Block;
        return;
      }
      if (newMode == CaptureModes.Streaming) {
        captureMode = newMode;
        mode = Modes.FastStreaming;
        return;
      }
      throw new ArgumentException("Unknown mode.", "newMode");
    }

    #endregion Capabilities

    #region Clock

    private int resolution = 0;

    #endregion Clock

    #region Stop

    /// <summary>
    /// Stop and RefreshState skip their driver calls while this flag is true.
    /// </summary>
    private volatile bool hasDriverStopped = false;
    #endregion Stop

    #region CloseUnit

    public override void CloseUnit() {
      lock (BaseDevice.DriverLock) {
        Drivers.PS3000.CloseUnit(handle);
      }
    }

    #region IDisposable members

    /// <summary>
    /// Stops a running capture before closing. All exceptions are swallowed, because this also runs
    /// from the finalizer.
    /// </summary>
    public override void Dispose() {
      try {
        if (State == DeviceStates.Running) {
          Stop();
        }
        Close();
      } catch (Exception) { /* bye bye ! */ }
    }

    #endregion IDisposable members

    #endregion CloseUnit

    #region Open

    /// <summary>
    /// Opens the unit through the driver's asynchronous open and progress calls. A static lock lets
    /// only one open be in progress at a time across all instances.
    /// </summary>
    private class AsyncOpenResultEx : AsyncOpenResult<PS3000> {
      private static readonly object syncRoot = new object();
      private static bool s_isThreadLocked = false;

      internal AsyncOpenResultEx(PS3000 device) : base(device) {
        lock (syncRoot) {
          // Blocks a second open until the previous result is disposed; Dispose pulses the monitor
          // to wake it.
          if (s_isThreadLocked) {    // Don't return and open unit again if lock is there.
            Monitor.Wait(syncRoot);
          }
          s_isThreadLocked = true;
        }
      }

      protected override AsyncOpenResult<PS3000>.OpenResult OpenUnitAsync() {
        Drivers.PS3000.OpenUnitAsync();
        return OpenResult.Success;
      }

      protected override AsyncOpenResult<PS3000>.ProgressResult OpenUnitProgress(out short progressPercent) {
        // The progress call writes the new handle directly into the device. A finished open that
        // leaves the handle closed or invalid counts as a failure.
        bool done = (bool)Drivers.PS3000.OpenUnitProgress(out Device.handle, out progressPercent);
        if (done) {
          if (Device.handle.IsClosed || Device.handle.IsInvalid) {
            return ProgressResult.Failed;
          } else {
            return ProgressResult.Complete;
          }
        } else {
          return ProgressResult.Pending;
        }
      }

      /// <summary>
      /// Releases the static open lock and wakes one waiting constructor. EndOpen calls this, so
      /// the next open can start as soon as this result has been handled.
      /// </summary>
      public override void Dispose() {
        base.Dispose();
        lock (syncRoot) {
          s_isThreadLocked = false;
          Monitor.Pulse(syncRoot);
        }
      }
    }

    /// <summary>
    /// Marks the device Opening before the async result is created. The result's constructor may
    /// block until an earlier open has been disposed.
    /// </summary>
    public AsyncOpenResult<PS3000> BeginOpen() {
      State = DeviceStates.Opening;
      return new AsyncOpenResultEx(this);
    }

    /// <summary>
    /// The result must belong to this device and must be complete. A failed open leaves the device
    /// Closed, and only a successful open goes on to query the unit.
    /// </summary>
    public void EndOpen(AsyncOpenResult<PS3000> result) {
      if (!object.ReferenceEquals(result.Device, this)) {
        throw new ArgumentException("result does not belong to this device.", "result");
      }
      if (!result.IsCompleted) {
        throw new InvalidOperationException("Result is not completed.");
      }

      switch (result.State) {
        case AsyncOpenResult<PS3000>.States.Failed:
          State = DeviceStates.Closed;
          break;
        case AsyncOpenResult<PS3000>.States.Success:
          State = DeviceStates.Open;
          break;
      }
      // Disposing here releases the shared open lock before the slower unit-info queries run.
      result.Dispose();

      // If Open sets all of the constant parameters of the unit
      // AND sets other variable factors, this procedure should
      // really be part of the Open command, inside the driver.

      if (State == DeviceStates.Open) {
        try {       // Gets information about the scope
          // The variant string must parse as an integer. If parsing fails, or the batch/serial
          // string has no '/', FailAndClose marks the device Disconnected, closes it and throws.
          this.resolution = int.Parse(GetUnitInfo(Drivers.PS3000.UnitInfo.PS3000_VARIANT_INFO));
          // The part before the '/' is used as the batch and the part after it as the serial;
          // ToString prints both.
          string[] u = GetUnitInfo(Drivers.PS3000.UnitInfo.PS3000_BATCH_AND_SERIAL).Split('/');
          deviceInfo = new VelbebexDeviceInformation(
            "GarraRio3000", this.resolution.ToString(), "", u[0], u[1],
            "GarraRio " + this.resolution.ToString());
        } catch (Exception) {
          FailAndClose(new ConverterException("Error while getting unit info"));
        }

        int maxMemory, maxSamplingRate;
        int nChannels;
        // The numeric variant selects memory size, maximum sampling rate and channel count. An
        // unlisted variant throws NotSupportedException, after the state has already been set to
        // Open.
        switch (resolution) {
          case 3204:
            maxMemory = 0x3E800;
            maxSamplingRate = 50000000;
            nChannels = 2;
            break;
          case 3205:
            maxMemory = 0x7D000;
            maxSamplingRate = 100000000;
            nChannels = 2;
            break;
          case 3206:
            maxMemory = 0xFA000;
            maxSamplingRate = 200000000;
            nChannels = 2;
            break;
          case 3223:
          case 3224:
            maxMemory = 0x7D000;
            maxSamplingRate = 20000000;
            nChannels = 2;
            break;
          case 3423:
          case 3424:
          case 3425:
            maxMemory = 0x7D000;
            maxSamplingRate = 20000000;
            nChannels = 4;
            break;
          default:
            throw new NotSupportedException(
              string.Format("Converter type PS{0} is not supported.", deviceInfo.ProductType));
        }
        capabilities = new VelbebexDeviceCapabilities(maxMemory, maxSamplingRate);

        trigger = new PS3000Trigger();
        // Must come after capabilities is assigned, because the time-base constructor reads
        // MemoryLength to set its default count.
        timeBase = new PS3000TimeBase(this);
        channels = new PS3000Channel[nChannels];
        for (int i = 0; i < nChannels; ++i) {
          // Names the channels 'A' + i, which gives "Channel A" to "Channel D". Each channel
          // chooses its range table from the same variant number.
          channels[i] = new PS3000Channel(resolution, "Channel " + (char)('A' + i));
        }
        State = DeviceStates.Open;
      }
    }

    #endregion Open

    #region Ping

    /// <summary>
    /// Does a ping to see if the connection to the device is still up,
    /// and change its status accordingly.
    /// </summary>
    public override void Ping() {
      // Only an open, idle unit is pinged. Reading State first refreshes a running block capture,
      // which may itself switch the device to Open.
      if (State == DeviceStates.Open) {
        try {
          bool result = false;
          lock (BaseDevice.DriverLock) {
            result = (bool)Drivers.PS3000.FlashLed(handle);
          }
          if (!result) {
            State = DeviceStates.Disconnected;
          }
        } catch (Exception e) {
          HandleError(e);
        }
      }
    }

    #endregion Ping

    #region Channels

    public override void DisableAllChannels() {
      AssertConnect();
      Thread.Sleep(100);
      if (State != DeviceStates.Open) {
        throw new InvalidOperationException("Device is not idle.");
      }
      foreach (PS3000Channel channel in channels) {
        channel.Disable();
      }
    }

    /// <summary>
    /// Clears the probe before setting the range, because ToChannelRange converts the range through
    /// the probe when one is set. Each channel then gets its widest range, which is the last entry
    /// of its table.
    /// </summary>
    public override void ResetAllChannels() {
      AssertConnect();
      if (State != DeviceStates.Open) {
        throw new InvalidOperationException("Device is not idle.");
      }
      foreach (PS3000Channel channel in channels) {
        channel.Probe = null;
        channel.Range = channel.AvailableRanges[channel.AvailableRanges.Length - 1];
        channel.Disable();
      }
    }

    #endregion Channels

    #region Start

    /// <summary>
    /// At least one channel must be enabled and the device must be Open. ConfigureDevice then
    /// pushes all settings before the mode-specific start.
    /// </summary>
    public override void Start() {
      AssertConnect();
      bool anyEnabled = false;
      foreach (PS3000Channel channel in channels) {
        if (channel.Enabled) {
          anyEnabled = true;
          break;
        }
      }
      if (!anyEnabled) {
        throw new ConverterException("All channels are disabled");
      }
      if (State != DeviceStates.Open) {
        throw new ConverterException("Converter is not idle, stop converter before starting it.");
      }
      ConfigureDevice();
      if (mode == Modes.Block) {
        StartBlock();
        return;
      }
      if (mode == Modes.FastStreaming) {
        StartFastStreaming();
        return;
      }
      if (mode == Modes.LegacyStreaming) {
        StartLegacyStreaming();
        return;
      }
      throw new ConverterException("Unknown mode");
    }

    private void StartBlock() {
      bool started = false;
      int timeIndisposed = 0;
      try {
        lock (BaseDevice.DriverLock) {
          // Requests timeBase.Count samples at the current timebase. The timeIndisposed output is
          // not used.
          started = (bool)Drivers.PS3000.RunBlock(handle, (int)timeBase.Count, timeBase.timebase, 1, out timeIndisposed);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      // When the start fails, the driver's error code decides the outcome. A not-responding unit
      // becomes Disconnected; any other code is traced and reported as
      // ArgumentOutOfRangeException.
      if (!started) {
        Drivers.PS3000.ErrorCodes errorCode = GetErrorCode();
        if (errorCode == Drivers.PS3000.ErrorCodes.PS3000_NOT_RESPONDING) {
          State = DeviceStates.Disconnected;
          throw new ConverterDisconnectedException();
        }
        Tracer.WriteLine(TraceLevel.Info, string.Format("Warning:PS3000.StartBlock(): errorCode={0}", errorCode), true);
        throw new ArgumentOutOfRangeException();
      }
      State = DeviceStates.Running;
    }

    /// <summary>
    /// Starts fast streaming. While the device is Running, the driver feeds samples through the
    /// getScopeSamples callback.
    /// </summary>
    private void StartFastStreaming() {
      bool started = false;
      try {
        autoStopped = false;
        SIUnit interval = new SIUnit(1d / timeBase.Rate);
        // The interval is sent one unit smaller than its SI prefix, scaled by 1000. The prefix
        // checks below match this: a micro-scale interval is sent as nanoseconds, a milli-scale
        // one as microseconds.
        uint sampleInterval = (uint)Math.Round(interval.Value / interval.Prefix.InvScale * 1000d);
        Definitions.ReportedTimeUnits timeUnits;
        if (interval.Prefix == SIPrefix.Micro) {
          timeUnits = Definitions.ReportedTimeUnits.NanoSeconds;
        } else if (interval.Prefix == SIPrefix.Nano) {
          timeUnits = Definitions.ReportedTimeUnits.PicoSeconds;
        } else if (interval.Prefix == SIPrefix.Milli) {
          timeUnits = Definitions.ReportedTimeUnits.MicroSeconds;
        } else if (interval.Prefix == SIPrefix.NoPrefix) {
          timeUnits = Definitions.ReportedTimeUnits.MilliSeconds;
        } else if (interval.Prefix == SIPrefix.Kilo) {
          timeUnits = Definitions.ReportedTimeUnits.Seconds;
        } else {
          throw new ConverterException("Sampling rate (" + new Frequency(timeBase.Rate).ToString() + ") is out of range");
        }
        // The driver stops streaming on its own in block capture mode or when a trigger source is
        // set. Free-running streaming without a trigger keeps going until Stop.
        bool autoStop = captureMode == CaptureModes.Block || !(trigger.Source is NoTrigger);
        lock (BaseDevice.DriverLock) {
          // In streaming mode the aggregation factor is sent, and the overview buffer size is
          // count / aggregation, raised to at least 15000. For example, 1,000,000 samples with
          // aggregation 10 asks for 100,000, while aggregation 100 gives 10,000, which is raised
          // to 15000.
          started = (bool)Drivers.PS3000.RunStreamingNs(handle, sampleInterval, timeUnits, (uint)timeBase.count, (BOOL)autoStop,
            (uint)(captureMode == CaptureModes.Block ? timeBase.count : timeBase.aggregation),
            (uint)Math.Max(15000, captureMode == CaptureModes.Block ? 1 : timeBase.count / timeBase.aggregation));
        }
      } catch (Exception e) {
        HandleError(e);
      }
      if (!started) {
        CheckErrors();
        throw new ArgumentOutOfRangeException();
      }
      State = DeviceStates.Running;
    }

    [Obsolete("Used only by Modes.LegacyStreaming, which is obsolete.")]
    private void StartLegacyStreaming() {
      AssertConnect();
      bool windowed = false;
      bool started = false;
      try {
        lock (BaseDevice.DriverLock) {
          started = (bool)Drivers.PS3000.RunStreaming(handle, (short)(1000d / timeBase.Rate), timeBase.count, (BOOL)windowed);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      if (!started) {
        CheckErrors();
        throw new ArgumentOutOfRangeException();
      }
      State = DeviceStates.Running;
    }

    #endregion Start

    #region GetData

    /// <summary>
    /// Block capture refuses to read while the state field is still Running. Streaming returns live
    /// callback data while running and, once stopped, the driver's stored unaggregated values.
    /// </summary>
    public override Signal[] GetData() {
      if (captureMode == CaptureModes.Block) {
        if (state == DeviceStates.Running) {
          throw new ConverterBusyException();
        }
        if (mode == Modes.Block) {
          return GetBlockData();
        }
        throw new ConverterHasNoDataException();
      }
      if (captureMode == CaptureModes.Streaming) {
        if (mode == Modes.LegacyStreaming && State == DeviceStates.Running) {
          return GetStreamingData();
        }
        if (mode == Modes.FastStreaming) {
          if (state == DeviceStates.Running) {
            return GetFastStreamingData();
          }
          return GetStreamingDataNoAggregation();
        }
        throw new ConverterHasNoDataException();
      }
      throw new ConverterException("CaptureMode is not suported");
    }

    private Signal[] GetBlockData() {
      CheckErrors();
      if (state == DeviceStates.Running) {
        throw new ConverterBusyException();
      }
      int nChannels = channels.Length;
      // Always has four slots, so disabled or absent channels pass null buffers to GetValues.
      short[][] buffers = new short[4][];
      for (int i = 0; i < nChannels; i++) {
        if (channels[i].Enabled) {
          buffers[i] = new short[timeBase.count];
        }
      }
      short overflow = 0;
      int points = 0;
      try {
        lock (BaseDevice.DriverLock) {
          points = Drivers.PS3000.GetValues(handle, buffers[0], buffers[1], buffers[2], buffers[3], out overflow, timeBase.count);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      // A short read with a not-responding error, or with no error at all, marks the device
      // Disconnected and throws. Other error codes are only traced, and the short data is still
      // returned.
      if (points != timeBase.count) {
        Tracer.WriteLine(TraceLevel.Info, string.Format("Warning: PS3000.GetDataBlock(): points!=timebase.count ({0}!={1})", points, timeBase.count), true);
        Drivers.PS3000.ErrorCodes errorCode = GetErrorCode();
        if (errorCode == Drivers.PS3000.ErrorCodes.PS3000_NOT_RESPONDING) {
          State = DeviceStates.Disconnected;
          throw new ConverterDisconnectedException();
        }
        if (errorCode == Drivers.PS3000.ErrorCodes.PS3000_OK) {
          State = DeviceStates.Disconnected;
          throw new ConverterDisconnectedException();
        }
        Tracer.WriteLine(TraceLevel.Info, string.Format("Warning: PS3000.GetDataBlock(): ErrorCode={0}", errorCode), true);
      }
      // The result is indexed by channel number, with null for each disabled channel.
      SignalS[] signals = new SignalS[channels.Length];
      double interval = 1d / timeBase.Rate;
      for (int i = 0; i < nChannels; i++) {
        if (channels[i].Enabled) {
          // Each raw count is scaled by the channel range's Length divided by 65535. A probe, if
          // set, then converts the signal in place.
          SignalS signal = new SignalS(points, interval, channels[i].Range.Length / 65535d, buffers[i]);
          signal.UnitX = StaticUnits.Time;
          signal.UnitY = StaticUnits.Voltage;
          if (channels[i].Probe != null) {
            channels[i].Probe.ConvertI(signal);
          }
          signals[i] = signal;
        }
      }
      return signals;
    }

    [Obsolete("Used only by Modes.LegacyStreaming, which is obsolete.")]
    private Signal[] GetStreamingData() {
      AssertConnect();
      if (mode != Modes.LegacyStreaming) {
        throw new ConverterException("Converter not in streaming mode");
      }
      int nChannels = channels.Length;
      for (int i = 0; i < nChannels; i++) {
        if (channels[i].Enabled) {
          rawStreamValues[i] = new short[timeBase.count];
        }
      }
      while (State == DeviceStates.Running) {
        Thread.Sleep(0);
      }
      short overflow = 0;
      int points = 0;
      try {
        lock (BaseDevice.DriverLock) {
          points = Drivers.PS3000.GetValues(handle, rawStreamValues[0], rawStreamValues[1], rawStreamValues[2], rawStreamValues[3], out overflow, timeBase.count);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      SignalS[] signals = new SignalS[nChannels];
      double interval = 1d / timeBase.Rate;
      for (int i = 0; i < nChannels; i++) {
        if (channels[i].Enabled) {
          SignalS signal = new SignalS(points, interval, channels[i].Range.Length / 65535d, rawStreamValues[i]);
          signal.UnitX = StaticUnits.Time;
          signal.UnitY = StaticUnits.Voltage;
          signals[i] = signal;
        }
      }
      return signals;
    }

    /// <summary>
    /// Runs the error check first, so a not-responding unit is stopped and marked Disconnected
    /// before any read.
    /// </summary>
    private Signal[] GetFastStreamingData() {
      CheckErrors();
      if (mode != Modes.FastStreaming) {
        throw new ConverterException("Converter not in fast streaming mode");
      }
      short valuesCount = 0;
      Signal[] signals = new Signal[channels.Length];
      try {
        lock (BaseDevice.DriverLock) {
          // Hands getScopeSamples to the driver, which delivers new samples through
          // GetOverviewBuffersMaxMin into rawStreamValues or adcStreamValues.
          valuesCount = Drivers.PS3000.GetStreamingLastValues(handle, getScopeSamples);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      // Stops the device as soon as the callback has reported an auto stop. The data already
      // collected is still returned below.
      if (autoStopped) {
        Stop();
      }
      // With aggregation 1 each entry is a raw sample. Otherwise each entry is a min/max pair
      // spanning aggregation samples, so the interval grows: a 1 MHz rate with aggregation 100
      // gives 100 µs per pair.
      if (timeBase.aggregation == 1) {
        double interval = 1d / timeBase.Rate;
        for (int i = 0; i < signals.Length; i++) {
          if (channels[i].Enabled) {
            SignalS signal = null;
            if (valuesCount > 0 && rawStreamValues[i] != null) {
              signal = new SignalS(rawStreamValues[i], interval, channels[i].Range.Length / 65535d);
              // Clearing the slot makes sure each delivered block is returned only once. A later
              // call with no new data gets an empty signal.
              rawStreamValues[i] = null;
            } else {
              signal = new SignalS(new short[0], interval, channels[i].Range.Length / 65535d);
            }
            signal.UnitX = StaticUnits.Time;
            signal.UnitY = StaticUnits.Voltage;
            if (channels[i].Probe != null) {
              channels[i].Probe.ConvertI(signal);
            }
            signals[i] = signal;
          }
        }
      } else {
        double interval = 1d / timeBase.Rate * timeBase.aggregation;
        for (int i = 0; i < signals.Length; i++) {
          if (channels[i].Enabled) {
            SignalRS signal = null;
            if (valuesCount > 0 && adcStreamValues[i] != null) {
              signal = new SignalRS(adcStreamValues[i], interval, channels[i].Range.Length / 65535d);
              adcStreamValues[i] = null;
            } else {
              signal = new SignalRS(new RangeS[0], interval, channels[i].Range.Length / 65535d);
            }
            signal.UnitX = StaticUnits.Time;
            signal.UnitY = StaticUnits.Voltage;
            if (channels[i].Probe != null) {
              channels[i].Probe.ConvertI(signal);
            }
            signals[i] = signal;
          }
        }
      }
      return signals;
    }

    /// <summary>
    /// Reads values stored by the driver after streaming has ended. The trigger delay is passed in
    /// nanoseconds, and the signal length is capped at timeBase.Count.
    /// </summary>
    private Signal[] GetStreamingDataNoAggregation() {
      AssertConnect();
      int nChannels = channels.Length;
      short[][] buffers = new short[4][];
      uint triggeredAt;
      short overflow;
      BOOL triggered;
      for (int i = 0; i < nChannels; i++) {
        if (channels[i].Enabled) {
          buffers[i] = new short[timeBase.count];
        }
      }
      // Reads the state field, not State, so it does not poll. It waits for another thread to move
      // the device out of Running.
      while (state == DeviceStates.Running) {
        Thread.Sleep(0);
      }
      uint valuesCount = 0u;
      // Converts the trigger delay from seconds to nanoseconds. When no trigger is set, zero is
      // sent.
      double triggerDelay = trigger.Source is NoTrigger ? 0d : trigger.Delay * 1e+09;
      try {
        lock (BaseDevice.DriverLock) {
          valuesCount = Drivers.PS3000.GetStreamingValuesNoAggregation(handle, ref triggerDelay,
            buffers[0], buffers[1], buffers[2], buffers[3], out overflow, out triggeredAt, out triggered, (uint)timeBase.count);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      double interval = 1d / timeBase.Rate;
      SignalS[] signals = new SignalS[channels.Length];
      for (int i = 0; i < channels.Length; i++) {
        if (channels[i].Enabled) {
          // This path scales counts by Range.High / 32767, not by Length / 65535 as the other read
          // paths do.
          SignalS signal = new SignalS((int)Math.Min((long)valuesCount, (long)timeBase.count), interval, channels[i].Range.High / 32767d, buffers[i]);
          signal.UnitX = StaticUnits.Time;
          signal.UnitY = StaticUnits.Voltage;
          if (channels[i].Probe != null) {
            channels[i].Probe.ConvertI(signal);
          }
          signals[i] = signal;
        }
      }
      return signals;
    }

    /// <summary>
    /// Called by the driver during GetStreamingLastValues. It copies the native overview buffers
    /// into managed arrays so they can be read after the callback returns.
    /// </summary>
    private unsafe void GetOverviewBuffersMaxMin(short** overviewBuffers, short overflow, uint triggeredAt, short triggered, short autoStop, uint nValues) {
      Tracer.WriteLine(TraceLevel.Info, string.Format("PS3000.GetOverviewBuffers({0},{1},{2},{3},{4},{5})",
        new object[] { PointerToString(overviewBuffers), overflow, triggeredAt, triggered, autoStop, nValues }), true);
      // Data that arrives when the device is not Running is dropped, and the previous contents of
      // the slots are kept.
      if (State == DeviceStates.Running) {
        if (Convert.ToBoolean(autoStop)) {
          autoStopped = true;
        }
        if (timeBase.aggregation == 1) {
          for (int channel = 0; channel < channels.Length; channel++) {
            // The native buffers come in pairs per channel: index channel*2 holds maxima and
            // channel*2+1 holds minima. With aggregation 1 only the first buffer of each pair is
            // read.
            short* buffer = overviewBuffers[channel * 2];
            if (buffer != null) {
              rawStreamValues[channel] = new short[(int)nValues];
              for (int i = 0; i < nValues; i++) {
                rawStreamValues[channel][i] = buffer[i];
              }
            } else {
              rawStreamValues[channel] = null;
            }
          }
          return;
        }
        for (int channel = 0; channel < channels.Length; channel++) {
          short* maxBuffer = overviewBuffers[channel * 2];
          short* minBuffer = overviewBuffers[channel * 2 + 1];
          // A channel gets min/max data only when both of its buffers are present. Otherwise its
          // slot is cleared.
          if (maxBuffer != null && minBuffer != null) {
            adcStreamValues[channel] = new RangeS[(int)nValues];
            for (int i = 0; i < nValues; i++) {
              adcStreamValues[channel][i] = new RangeS(maxBuffer[i], minBuffer[i]);
            }
          } else {
            adcStreamValues[channel] = null;
          }
        }
      }
    }

    /// <summary>
    /// Formats the pointer as hexadecimal for the trace line in the callback.
    /// </summary>
    private static unsafe string PointerToString(void* pointer) {
      return "0x" + ((int)pointer).ToString("x");
    }

    #endregion GetData

    #region Stop

    /// <summary>
    /// Stops only when the device is in some state other than Disconnected, Closed or Open, such as
    /// Running or Opening. After the driver stop, the device is set back to Open.
    /// </summary>
    public override void Stop() {
      if (State != DeviceStates.Disconnected
          && State != DeviceStates.Closed
          && State != DeviceStates.Open) {
        if (!hasDriverStopped) {
          try {
            lock (BaseDevice.DriverLock) {
              Drivers.PS3000.Stop(handle);
            }
          } catch (Exception e) {
            HandleError(e);
          }
          State = DeviceStates.Open;
        }
      }
    }

    /// <summary>
    /// Called by every read of State. In block mode it asks the driver whether the capture has
    /// finished.
    /// </summary>
    private void RefreshState() {
      if (state == DeviceStates.Running) {
        if (mode == Modes.Block) {
          if (!hasDriverStopped) {
            try {
              Drivers.PS3000.ReadyStatus ready = Drivers.PS3000.ReadyStatus.NotReady;
              lock (BaseDevice.DriverLock) {
                ready = Drivers.PS3000.Ready(handle);
              }
              if (ready == Drivers.PS3000.ReadyStatus.DeviceNotResponding) {
                State = DeviceStates.Disconnected;
              } else if (ready == Drivers.PS3000.ReadyStatus.Ready) {
                State = DeviceStates.Open;
                // The state is set to Open before OnDataReady is raised, so handlers that call
                // GetData do not hit ConverterBusyException.
                OnDataReady(this, EventArgs.Empty);
              }
            } catch (Exception e) {
              HandleError(e);
            }
          }
        } else if (mode == Modes.LegacyStreaming) {
          throw new NotImplementedException();
        }
      }
    }

    #endregion Stop

    public override string ToString() {
      return string.Format("PS{0} ({1}/{2})", resolution, deviceInfo.Batch, deviceInfo.Serial);
    }

    #region SetTrigger

    /// <summary>
    /// Sends every channel's settings to the driver, then checks the timebase (block mode only),
    /// then sets the trigger. Any channel the driver rejects stops the sequence with an exception.
    /// </summary>
    private void ConfigureDevice() {
      for (int i = 0; i < channels.Length; i++) {
        bool retVal = false;
        try {
          lock (BaseDevice.DriverLock) {
            // The channel's array index is used as the driver's channel number. Coupling is sent
            // as a flag that is true for DC.
            retVal = (bool)Drivers.PS3000.SetChannel(handle, (Definitions.Channel)i,
              (BOOL)channels[i].Enabled,
              (BOOL)(channels[i].coupling == ChannelCouplings.DC),
              channels[i].voltRange);
          }
        } catch (Exception e) {
          HandleError(e);
        }
        if (!retVal) {
          throw new ConverterException("Argument out of range when setting channel");
        }
      }
      if (mode == Modes.Block) {
        SetTimeBase();
      }
      SetTrigger();
    }

    private void SetTrigger() {
      bool retVal = false;

      // The trigger direction is passed through unchanged; threshold and delay are converted to
      // driver units by the helpers.
      TriggerThresholdDirection triggerSlope = trigger.Mode;
      short triggerDelay = GetTriggerDelay();
      try {
        lock (BaseDevice.DriverLock) {
          retVal = (bool)Drivers.PS3000.SetTrigger(handle,
              GetTriggerSource(),
              GetTriggerThreshold(),
              triggerSlope,
              triggerDelay,
              (short)(trigger.AutoTrigger * 1000d));
        }
      } catch (Exception e) {
        HandleError(e);
      }
      if (!retVal) {
        throw new ConverterException("Could not set trigger");
      }
    }

    /// <summary>
    /// Turns the delay into a negated percentage of the capture window (Count / Rate). With 1000
    /// samples at 1 MHz the window is 1 ms, so a 0.5 ms delay gives -50. Values beyond ±100 throw.
    /// </summary>
    private short GetTriggerDelay() {
      double delay = -(100d * trigger.Delay / (timeBase.Count / timeBase.Rate));
      if (delay < -100d || 100d < delay) {
        throw new ConverterException("Trigger.Delay");
      }
      return (short)delay;
    }

    /// <summary>
    /// Maps the trigger level onto the 16-bit ADC scale of the source channel. On a ±5 V range, 2.5
    /// V gives 2.5 / 5 * 32767 = 16383.5, which is truncated to 16383.
    /// </summary>
    private short GetTriggerThreshold() {
      ITriggerSource source = trigger.Source;
      if (source == null || source is NoTrigger) {
        return 0;
      }
      if (source is IChannel) {
        IChannel channel = (IChannel)source;
        if (channel.Range.Excludes(trigger.Value)) {
          throw new ConverterException("Trigger.Value must be in range " + channel.Range);
        }
        return (short)(trigger.Value / channel.Range.High * 32767d);
      }
      throw new NotImplementedException();
    }

    /// <summary>
    /// Finds channel sources by reference against this device's channels. A channel from another
    /// device, or an unknown source type, throws ArgumentException.
    /// </summary>
    private Drivers.PS3000.TriggerSources GetTriggerSource() {
      ITriggerSource source = trigger.Source;
      if (source is PS3000Channel) {
        PS3000Channel channel = (PS3000Channel)source;
        if (channels.Length > 0 && channel == channels[0]) {
          return Drivers.PS3000.TriggerSources.PS3000_CHANNEL_A;
        }
        if (channels.Length > 1 && channel == channels[1]) {
          return Drivers.PS3000.TriggerSources.PS3000_CHANNEL_B;
        }
        if (channels.Length > 2 && channel == channels[2]) {
          return Drivers.PS3000.TriggerSources.PS3000_CHANNEL_C;
        }
        if (channels.Length > 3 && channel == channels[3]) {
          return Drivers.PS3000.TriggerSources.PS3000_CHANNEL_D;
        }
        throw new ArgumentException("TriggerSource", "Could not convert \"" + source.ToString() + "\" to TriggerSource!");
      }
      if (source == null || source is NoTrigger) {
        return Drivers.PS3000.TriggerSources.PS3000_NONE;
      }
      if (source is ExternalTrigger) {
        return Drivers.PS3000.TriggerSources.PS3000_EXTERNAL;
      }
      throw new ArgumentException("TriggerSource", "Could not convert \"" + source.ToString() + "\" to TriggerSource!");
    }

    #endregion SetTrigger

    #region SetTimeBase

    /// <summary>
    /// Asks the driver whether the current timebase and sample count are valid. The outputs
    /// (maximum samples, time units, segment) are discarded; only the success flag is used.
    /// </summary>
    private void SetTimeBase() {
      int maxSamples = 0;
      Definitions.ReportedTimeUnits timeUnits = Definitions.ReportedTimeUnits.FemtoSeconds;
      int segmentIndex = 0;
      bool retVal = false;

      try {
        lock (BaseDevice.DriverLock) {
          retVal = (bool)Drivers.PS3000.GetTimebase(handle, timeBase.timebase, timeBase.count,
            out maxSamples, out timeUnits, 1, out segmentIndex);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      if (!retVal) {
        throw new ConverterException("Could not set timebase");
      }
    }

    #endregion SetTimeBase

    #region Helpers

    /// <summary>
    /// Because HandleError always throws, this returns a value only when the driver call succeeded.
    /// </summary>
    private string GetUnitInfo(Drivers.PS3000.UnitInfo info) {
      string result = null;
      try {
        lock (BaseDevice.DriverLock) {
          Drivers.PS3000.GetUnitInfo(handle, out result, info);
        }
      } catch (Exception e) {
        HandleError(e);
      }
      return result;
    }

    /// <summary>
    /// Parses the driver's error-code text into the error enum. Any failure, including a missing or
    /// non-numeric string, becomes ConverterDriverException.
    /// </summary>
    private Drivers.PS3000.ErrorCodes GetErrorCode() {
      try {
        return (Drivers.PS3000.ErrorCodes)(short)int.Parse(GetUnitInfo(Drivers.PS3000.UnitInfo.PS3000_ERROR_CODE));
      } catch (Exception) {
        throw new ConverterDriverException("Unable to get error code");
      }
    }

    /// <summary>
    /// Checks Disconnected on the raw field, then Open and Running through State. Those two checks
    /// can poll the driver again while a block capture runs.
    /// </summary>
    private void OnStateHasChanged(object sender, EventArgs e) {
      if (state == DeviceStates.Disconnected) {
        OnDisconnected(sender, e);
        return;
      }
      if (State == DeviceStates.Open) {
        OnConnected(sender, e);
        return;
      }
      if (State == DeviceStates.Running) {
        OnStateRunning(this, null);
      }
    }

    /// <summary>
    /// An invalid handle means Disconnected and a closed handle means Closed. Each case throws, so
    /// callers go on only when the handle is usable.
    /// </summary>
    private void AssertConnect() {
      if (handle.IsInvalid) {
        State = DeviceStates.Disconnected;
        throw new ConverterDisconnectedException();
      }
      if (handle.IsClosed) {
        State = DeviceStates.Closed;
        throw new ConverterNotFoundException();
      }
    }

    /// <summary>
    /// A not-responding unit is stopped and marked Disconnected; fatal setup errors close the
    /// device. The closing AssertConnect then turns either outcome into an exception.
    /// </summary>
    private void CheckErrors() {
      switch (GetErrorCode()) {
        case Drivers.PS3000.ErrorCodes.PS3000_NOT_RESPONDING:
          if (State == DeviceStates.Running) {
            Stop();
          }
          State = DeviceStates.Disconnected;
          break;
        case Drivers.PS3000.ErrorCodes.PS3000_MAX_UNITS_OPENED:
        case Drivers.PS3000.ErrorCodes.PS3000_MEM_FAIL:
        case Drivers.PS3000.ErrorCodes.PS3000_FW_FAIL:
        case Drivers.PS3000.ErrorCodes.PS3000_CONFIG_FAIL:
        case Drivers.PS3000.ErrorCodes.PS3000_OS_NOT_SUPPORTED:
        case Drivers.PS3000.ErrorCodes.PS3000_NOT_FOUND:
          Close();
          break;
      }
      AssertConnect();
    }

    /// <summary>
    /// Always throws. Missing-DLL and missing-entry-point errors first mark the device Disconnected
    /// and close it, and every other exception is rethrown. Callers therefore never get past their
    /// catch block after a driver failure.
    /// </summary>
    private void HandleError(Exception e) {
      if (e is DllNotFoundException) {
        FailAndClose(new ConverterDriverNotFoundException());
        return;
      }
      if (e is EntryPointNotFoundException) {
        FailAndClose(new ConverterDriverVersionException());
        return;
      }
      throw e;
    }

    /// <summary>
    /// Sets Disconnected before closing so that listeners see the disconnection, then throws the
    /// given exception.
    /// </summary>
    private void FailAndClose(Exception e) {
      State = DeviceStates.Disconnected;
      Close();
      throw e;
    }

    #endregion Helpers

    #endregion IConverter members

    #region Nested types

    /// <summary>
    /// A view over the device's channels array, exposed as an IList. Only indexing, Count, CopyTo
    /// and enumeration read data; the mutating members throw.
    /// </summary>
    public sealed class PS3000ChannelCollection : IList<IChannel> {
      internal PS3000 device;

      internal PS3000ChannelCollection(PS3000 device) {
        this.device = device;
      }

      public IChannel this[int index] {
        get { return device.channels[index]; }
        set { throw new Exception("The method or operation is not implemented."); }
      }

      public int IndexOf(IChannel item) {
        throw new Exception("The method or operation is not implemented.");
      }

      void IList<IChannel>.Insert(int index, IChannel item) {
        throw new NotSupportedException();
      }

      void IList<IChannel>.RemoveAt(int index) {
        throw new NotSupportedException();
      }

      void ICollection<IChannel>.Add(IChannel item) {
        throw new NotSupportedException();
      }

      void ICollection<IChannel>.Clear() {
        throw new NotSupportedException();
      }

      public bool Contains(IChannel item) {
        throw new NotImplementedException();
      }

      public void CopyTo(IChannel[] array, int arrayIndex) {
        for (int i = 0; i < device.channels.Length; i++) {
          array[arrayIndex + i] = device.channels[i];
        }
      }

      public int Count {
        get { return device.channels.Length; }
      }

      bool ICollection<IChannel>.IsReadOnly {
        get { return true; }
      }

      bool ICollection<IChannel>.Remove(IChannel item) {
        throw new NotSupportedException();
      }

      public IEnumerator<IChannel> GetEnumerator() {
        return ((IEnumerable<IChannel>)device.channels).GetEnumerator();
      }

      System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return device.channels.GetEnumerator();
      }
    }

    /// <summary>
    /// One input channel. It keeps the enabled flag, probe, coupling and driver range enum that
    /// ConfigureDevice sends to the driver.
    /// </summary>
    public sealed class PS3000Channel : IChannel, ITriggerSource, IProbeSource {
      /// <summary>
      /// In each table the last entry is the widest range. ResetAllChannels and ToChannelRange
      /// depend on this order.
      /// </summary>
      private static readonly RangeD[] Ranges3204 = new RangeD[] {
        new RangeD(-0.02, 0.02), new RangeD(-0.05, 0.05), new RangeD(-0.1, 0.1), new RangeD(-0.2, 0.2),
        new RangeD(-0.5, 0.5), new RangeD(-1d, 1d), new RangeD(-2d, 2d), new RangeD(-5d, 5d),
        new RangeD(-10d, 10d), new RangeD(-20d, 20d) };
      private static readonly RangeD[] Ranges3224 = new RangeD[] {
        new RangeD(-0.02, 0.02), new RangeD(-0.05, 0.05), new RangeD(-0.1, 0.1), new RangeD(-0.2, 0.2),
        new RangeD(-0.5, 0.5), new RangeD(-1d, 1d), new RangeD(-2d, 2d), new RangeD(-5d, 5d),
        new RangeD(-10d, 10d), new RangeD(-20d, 20d) };
      /// <summary>
      /// Same as the other tables, plus one more ±50 V entry at the end.
      /// </summary>
      private static readonly RangeD[] Ranges3223 = new RangeD[] {
        new RangeD(-0.02, 0.02), new RangeD(-0.05, 0.05), new RangeD(-0.1, 0.1), new RangeD(-0.2, 0.2),
        new RangeD(-0.5, 0.5), new RangeD(-1d, 1d), new RangeD(-2d, 2d), new RangeD(-5d, 5d),
        new RangeD(-10d, 10d), new RangeD(-20d, 20d), new RangeD(-50d, 50d) };

      internal readonly string name;
      private readonly RangeD[] availableRanges;
      private readonly IProbe[] builtInProbes = new IProbe[0];
      internal bool enabled;
      internal IProbe probe;
      internal ChannelCouplings coupling;
      /// <summary>
      /// The driver range starts at the 20 V enum value until Range or Set assigns another.
      /// </summary>
      internal ChannelRange voltRange = ChannelRange.Range_20V;

      public event EventHandler ProbeChanged;
      public event EventHandler EnabledChanged;

      /// <summary>
      /// The variant number selects the range table. Variants 3223 and 3423 get the table with the
      /// extra ±50 V entry, and an unlisted variant throws.
      /// </summary>
      internal PS3000Channel(int variant, string name) {
        this.name = name;
        enabled = false;
        switch (variant) {
          case 3204:
          case 3205:
          case 3206:
            availableRanges = Ranges3204;
            break;
          case 3223:
          case 3423:
            availableRanges = Ranges3223;
            break;
          case 3224:
          case 3424:
          case 3425:
            availableRanges = Ranges3224;
            break;
          default:
            throw new NotSupportedException(string.Format("Converter type PS{0} is not supported.", variant));
        }
      }

      public string Name {
        get { return name; }
      }

      public RangeD[] AvailableRanges {
        get { return availableRanges; }
      }

      public bool Enabled {
        get { return enabled; }
        set {
          if (enabled != value) {
            enabled = value;
            OnEnabledChanged();
          }
        }
      }

      /// <summary>
      /// The getter converts the stored driver enum back to a range. The setter goes through
      /// ToChannelRange, so an assigned range may come back clipped.
      /// </summary>
      public RangeD Range {
        get { return ChannelRangeConverter.ToRange(voltRange); }
        set { voltRange = ToChannelRange(value); }
      }

      public IProbe Probe {
        get { return probe; }
        set {
          if (probe != value) {
            probe = value;
            OnProbeChanged();
          }
        }
      }

      public void Set(ChannelRange voltRange, ChannelCouplings dc) {
        throw new NotImplementedException("Only needs to be used for intelligent probes.");
      }

      /// <summary>
      /// Sets the range first, so any probe already set is applied during conversion. The coupling
      /// takes effect on the next ConfigureDevice.
      /// </summary>
      public void Set(RangeD range, ChannelCouplings dc) {
        Range = range;
        coupling = dc;
      }

      public void Enable() {
        Enabled = true;
      }

      public void Disable() {
        Enabled = false;
      }

      public IProbe GetBuiltInProbe(string name) {
        foreach (IProbe builtInProbe in builtInProbes) {
          if (builtInProbe.Name == name) {
            return builtInProbe;
          }
        }
        return null;
      }

      /// <summary>
      /// Clips the requested range to the widest available range before converting it to the driver
      /// enum. With a probe, the range is first converted back through the probe and then uses the
      /// probe-range conversion.
      /// </summary>
      private ChannelRange ToChannelRange(RangeD range) {
        if (probe == null) {
          return ChannelRangeConverter.FromRange(availableRanges[availableRanges.Length - 1].Intersection(range));
        }
        return ChannelRangeConverter.FromProbeRange(availableRanges[availableRanges.Length - 1].Intersection(probe.InvConvert(range)));
      }

      private void OnProbeChanged() {
        if (ProbeChanged != null) {
          ProbeChanged(this, null);
        }
      }

      private void OnEnabledChanged() {
        if (EnabledChanged != null) {
          EnabledChanged(this, null);
        }
      }
    }

    /// <summary>
    /// Holds the trigger settings that SetTrigger and the streaming paths read. Each setter
    /// compares the new value with the current one before storing it.
    /// </summary>
    public sealed class PS3000Trigger : ITrigger {
      public static readonly ITriggerSource NoTrigger = new NoTrigger();

      internal double value;
      internal TriggerThresholdDirection mode;
      internal double delay;
      internal double autoTrigger;
      /// <summary>
      /// Starts as the shared NoTrigger instance. The "is NoTrigger" checks elsewhere therefore
      /// treat a new trigger as unset.
      /// </summary>
      internal ITriggerSource source = NoTrigger;

      public ITriggerSource Source {
        get { return source; }
        set {
          if (source != value) {
            source = value;
            OnTriggerChanged(null);
          }
        }
      }

      public TriggerThresholdDirection Mode {
        get { return mode; }
        set {
          if (mode != value) {
            mode = value;
            OnTriggerChanged(null);
          }
        }
      }

      public double Value {
        get { return this.value; }
        set {
          if (this.value != value) {
            this.value = value;
            OnTriggerChanged(null);
          }
        }
      }

      /// <summary>
      /// Read-only here. GetTriggerDelay and the unaggregated streaming read both use this value.
      /// </summary>
      public double Delay {
        get { return delay; }
      }

      public double AutoTrigger {
        get { return autoTrigger; }
        set {
          if (autoTrigger != value) {
            autoTrigger = value;
            OnTriggerChanged(null);
          }
        }
      }

      private void OnTriggerChanged(EventArgs e) {
      }
    }

    /// <summary>
    /// The sampling settings: a driver timebase code, where each step halves the rate, plus a
    /// sample count and an aggregation factor.
    /// </summary>
    public sealed class PS3000TimeBase : ITimeBase {
      internal PS3000 device;
      internal short timebase;
      internal int count;
      internal int aggregation = 1;

      public PS3000TimeBase(PS3000 device) {
        this.device = device;
        timebase = 0;
        // The count starts at the whole memory length. This is why EndOpen builds capabilities
        // before creating the time base.
        count = (int)device.capabilities.MemoryLength;
      }

      /// <summary>
      /// The lowest rate comes from the largest timebase code and the highest rate from the
      /// smallest allowed code, so the range runs low to high.
      /// </summary>
      public RangeD RateLimits {
        get { return new RangeD(ToRate(TimebaseLimits.High), ToRate(TimebaseLimits.Low)); }
      }

      /// <summary>
      /// The getter is derived from the timebase code, so a rate set between codes reads back as
      /// the nearest power-of-two division of the maximum rate.
      /// </summary>
      public double Rate {
        get { return ToRate(timebase); }
        set {
          if (RateLimits.Excludes(value)) {
            throw new ArgumentOutOfRangeException("value", "Rate must be positive.");
          }
          short newTimebase = ToTimebase(value);
          if (timebase != newTimebase) {
            timebase = newTimebase;
          }
        }
      }

      /// <summary>
      /// The memory is shared by the enabled channels. If MemoryLength were 500,000 with two
      /// channels enabled, the limit would be 250,000; with none enabled it divides by 1.
      /// </summary>
      public RangeL CountLimits {
        get { return new RangeL(0L, device.capabilities.MemoryLength / Math.Max(1, device.EnabledChannelCount)); }
      }

      public long Count {
        get { return count; }
        set {
          if (CountLimits.Excludes(value)) {
            throw new ArgumentOutOfRangeException("value", "Count must be within CountLimits.");
          }
          if (count != value) {
            count = (int)value;
          }
        }
      }

      /// <summary>
      /// The aggregation factor can be at most the sample count, so each aggregated point covers at
      /// least one sample.
      /// </summary>
      private RangeI AggregationLimits {
        get { return new RangeI(1, count); }
      }

      public int Aggregation {
        get { return aggregation; }
        set {
          if (AggregationLimits.Excludes(value)) {
            throw new ArgumentOutOfRangeException("value");
          }
          aggregation = value;
        }
      }

      /// <summary>
      /// More enabled channels raise the smallest allowed timebase code: 0 or 1 channels allow code
      /// 0, 2 channels code 1, 3 or 4 channels code 2. The largest code is 19 in every case.
      /// </summary>
      private RangeS TimebaseLimits {
        get {
          short minTimebase = -1;
          int enabledChannels = 0;
          foreach (PS3000Channel channel in device.channels) {
            if (channel.Enabled) {
              enabledChannels++;
            }
          }
          switch (enabledChannels) {
            case 0:
            case 1:
              minTimebase = 0;
              break;
            case 2:
              minTimebase = 1;
              break;
            case 3:
            case 4:
              minTimebase = 2;
              break;
            default:
              throw new InvalidOperationException();
          }
          short maxTimebase = 19;
          return new RangeS(minTimebase, maxTimebase);
        }
      }

      /// <summary>
      /// Checks only the 2^21 (2,097,152) sample cap. It bypasses RateLimits and CountLimits, so
      /// the driver checks in SetTimeBase are the remaining validation.
      /// </summary>
      public void Set(double rate, long count) {
        if (count > Math.Pow(2d, 21d)) {
          throw new ArgumentOutOfRangeException("count", "count should be less than 2M");
        }
        timebase = ToTimebase(rate);
        this.count = (int)count;
      }

      /// <summary>
      /// Rate is the maximum block rate divided by 2^timebase. At 200,000,000 Hz, code 3 gives
      /// 25,000,000 Hz.
      /// </summary>
      private double ToRate(short timebase) {
        return device.capabilities.MaxSamplingRateBlock / Math.Pow(2d, timebase);
      }

      /// <summary>
      /// Rounds log2(maxRate / rate) to the nearest code: 30 MHz against 200 MHz gives log2(6.67) ≈
      /// 2.74, which rounds to 3. A NaN rate, or a code below the channel-dependent minimum,
      /// returns that minimum.
      /// </summary>
      private short ToTimebase(double rate) {
        short result = (short)Math.Round(Math.Log(device.capabilities.MaxSamplingRateBlock / rate, 2d));
        if (double.IsNaN(rate) || result < TimebaseLimits.Low) {
          return TimebaseLimits.Low;
        }
        return result;
      }
    }

    #endregion Nested types
  }
}
