/*
 * Wraps a native oscilloscope driver as a device object. The device is opened asynchronously,
 * configured through channel, trigger and time-base objects, and then captures data in block or
 * streaming mode. Opening runs BeginOpen, then a gated AsyncOpenResult that polls the driver for a
 * handle, then EndOpen, which reads unit info and builds the channels, trigger and time base; all
 * three read and write back into the device's fields. Start pushes channel, time-base and trigger
 * settings to the driver before running. Driver callbacks mark block completion or copy streamed
 * samples out of pinned buffers, and GetData turns the raw 16-bit counts into scaled voltage
 * signals. Most native calls are made under DriverLock, and their status codes pass through
 * CheckDriverStatus, which turns selected codes into exceptions and state changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using Velbebex;
using Velbebex.Common;
using Velbebex.Common.DalDefinitions;
using Velbebex.Drivers;
using NorleFen.DalDefinitions;

namespace Velbebex.Devices
{
  public sealed class PS4000 : BaseDevice, IDeviceSeriesSupportsIEPE
  {
    #region Constants
    private const ChannelRange minimumRange = ChannelRange.Range_50MV;
    private const ChannelRange maximumRange = ChannelRange.Range_100V;
    /// <summary>
    /// Memory depth and top sampling rate passed into the capabilities object in OpenUnitComplete,
    /// whose limits the time base reads and divides by the enabled channel count.
    /// </summary>
    private const long memoryLength = 32000000;
    private const long maxSamplingRate = 80000000;
    private const int channelCount = 4;
    private const bool bandwidthLimiter = false;
    private const int limitMaximum = 32764;
    private const int limitMinimum = -32764;
    /// <summary>
    /// Clamp bounds for trigger threshold counts: calculateThreshold scales volts to ±32767 and
    /// then limits the result to ±32764 through this range.
    /// </summary>
    private static readonly BrivaVik.Ranges.RangeI limitRange = new BrivaVik.Ranges.RangeI( limitMinimum, limitMaximum );
    #endregion
    #region Static methods and fields
    /// <summary>
    /// Input voltage spans indexed by channel range code. HardwareRange reads
    /// VoltRanges[(int)_hardwareRange], and its setter stores the matching index back as a
    /// ChannelRange, so the order here must match those codes. A vibration-sensor probe raises the
    /// stored code by 18, which the getter subtracts before indexing.
    /// </summary>
    private static readonly BrivaVik.Ranges.RangeD[] VoltRanges = new BrivaVik.Ranges.RangeD[] {
      new BrivaVik.Ranges.RangeD( -0.01,  0.01 ),
      new BrivaVik.Ranges.RangeD( -0.02,  0.02 ),
      new BrivaVik.Ranges.RangeD( -0.05,  0.05 ),
      new BrivaVik.Ranges.RangeD( -0.1,   0.1  ),
      new BrivaVik.Ranges.RangeD( -0.2,   0.2  ),
      new BrivaVik.Ranges.RangeD( -0.5,   0.5  ),
      new BrivaVik.Ranges.RangeD( -1,     1    ),
      new BrivaVik.Ranges.RangeD( -2,     2    ),
      new BrivaVik.Ranges.RangeD( -5,     5    ),
      new BrivaVik.Ranges.RangeD( -10,   10    ),
      new BrivaVik.Ranges.RangeD( -20,   20    ),
      new BrivaVik.Ranges.RangeD( -50,   50    ),
      new BrivaVik.Ranges.RangeD( -100, 100    )
    };
    /// <summary>
    /// Compared in the instance constructor with the version read once in the static constructor; a
    /// null driverVersion there means the read failed.
    /// </summary>
    private static readonly System.Version minDriverVersion = new System.Version( 1, 0, 0, 0 );
    private static System.Version driverVersion = null;
    /// <summary>
    /// Native connect/remove notifier shared by all instances. It is null when it could not be
    /// created, and then OnConnection and OnRemoval are not raised from it.
    /// </summary>
    private static VelbebexEvent @event;
    [DllImport( "ps4000.dll", EntryPoint = "ps4000ApplyFix" )]
    private static extern StandardDriverStatusCode ApplyFixImpl( int fixNo, short value );
    [DllImport( "ps4000.dll", EntryPoint = "ps4000ApplyFixEx" )]
    private static extern StandardDriverStatusCode EnableFeatureImpl( Drivers.DriverHandle handle, uint key, ushort value );
    /// <summary>
    /// Reports through hasCurrentSource whether the channel has a current source; the channel
    /// constructor uses a nonzero result to offer vibration and resistance probes.
    /// </summary>
    [DllImport( "ps4000.dll", EntryPoint = "ps4000HasCurrentSource" )]
    private static extern StandardDriverStatusCode HasCurrentSource( Drivers.DriverHandle handle, Definitions.Channel channel, out short hasCurrentSource );
    public static String DriverFilename
    {
      get {
        return Drivers.PS4000.FileName;
      }
    }
    public override Version DriverVersion
    {
      get {
        return Drivers.PS4000.Version;
      }
    }
    /// <summary>
    /// Relays the native connect notification to the static OnConnection event with a null sender
    /// and null arguments, so handlers can't tell which unit connected.
    /// </summary>
    private static void onConnection( Object sender, VelbebexEventData e )
    {
      if( OnConnection!=null )
        OnConnection( null, null );
    }
    /// <summary>
    /// Each instance subscribes PS4000_OnRemoval to the event raised here, so one removal makes
    /// every live device ping its own unit.
    /// </summary>
    private static void onRemoval( Object sender, VelbebexEventData e )
    {
      if( OnRemoval!=null )
        OnRemoval( null, null );
    }
    public static event EventHandler OnConnection;
    public static event EventHandler OnRemoval;
    public event EventHandler CaptureModeChanged;
    #endregion
    #region IDeviceSeriesSupportsIEPE Member
    /// <summary>
    /// Returns the zero-based channel indexes usable with IEPE sensors, chosen by ProductVariant.
    /// The listed variants use channels 1 and 2 when the unit has three or more channels, and 0 and
    /// 1 otherwise; any other variant gets an empty array. It needs OpenUnitComplete to have run,
    /// since Information and _channels are set there.
    /// </summary>
    public Int32[] IEPEChannelIndexes
    {
      get {
        switch( Information.ProductVariant ) {
          case "02":
          case "05":
          case "08":
          case "09":
          case "10":
            if( _channels.Count()>=3 )
              return new Int32[] { 1, 2 };
            else
              return new Int32[] { 0, 1 };
          default:
            return new Int32[] { };
        }
      }
    }
    #endregion
    #region Static Constructor and Finalizer
    /// <summary>
    /// Runs once before first use. It hooks process exit to dispose the native notifier, and it
    /// reads the driver version with any failure swallowed, so the missing driver is reported by
    /// the instance constructor rather than during type initialization.
    /// </summary>
    static PS4000()
    {
      AppDomain.CurrentDomain.ProcessExit += new EventHandler( Application_ApplicationExit );

      try {
        driverVersion = Drivers.PS4000.Version;
      }
      catch( Exception ) {
      }

      // A failure to create the notifier, COM or otherwise, leaves @event null; the type still
      // initializes, and devices work without connect/remove events.
      try {
        @event =
          new VelbebexEvent( new[] { DeviceSeries.GarraRio4000 } );
        @event.Connect +=
          new System.EventHandler<VelbebexEventData>( onConnection );
        @event.Remove +=
          new System.EventHandler<VelbebexEventData>( onRemoval );
      }
      catch( System.Runtime.InteropServices.COMException ) {
        @event = null;
      }
      catch( Exception ) {
        @event = null;
      }
    }
    /// <summary>
    /// Disposes the shared notifier at process exit; errors are swallowed so shutdown continues.
    /// </summary>
    private static void Application_ApplicationExit( Object sender, EventArgs e )
    {
      if( @event!=null ) {
        try {
          @event.Dispose();
          @event = null;
        }
        catch( Exception ) {
        }
      }
    }
    #endregion
    #region Fields
    /// <summary>
    /// Selects the path that Start and GetData take; Block is the default.
    /// </summary>
    private CaptureModes captureMode = CaptureModes.Block;
    private VelbebexDeviceInformation _information;
    private VelbebexDeviceCapabilities capabilities;
    private PS4000Channel[] _channels;
    private PS4000Trigger _trigger;
    private PS4000TimeBase timeBase;
    /// <summary>
    /// Read by Stop, which skips the driver Stop call while this is true.
    /// </summary>
    private volatile bool dataReady;
    private int _variant;
    private int _subVariant;
    /// <summary>
    /// Memory segment passed to RunBlock, GetValues, GetValuesAsync and GetTriggerTimeOffset64.
    /// Nothing in this class assigns it, so it keeps 0.
    /// </summary>
    private ushort segmentIndex;
    /// <summary>
    /// Segment count the time base sends to the driver through MemorySegments whenever the rate or
    /// the count changes.
    /// </summary>
    private ushort memorySegments = 1;
    /// <summary>
    /// Per-channel buffers registered with the driver for streaming and GetValuesAsync. The driver
    /// writes into them after the registering call returns, so this field keeps them referenced
    /// until StreamingDataHandler copies the values out. With aggregation 1, Max and Min are the
    /// same array.
    /// </summary>
    private BufferPair<PinnedArray<short>>[] pinnedArrays;
    /// <summary>
    /// Per-channel copies built up by StreamingDataHandler and read by GetDataStreaming, which
    /// clears them at the start of each call.
    /// </summary>
    private BufferPair<short[]>[] streamingDataBuffers;
    /// <summary>
    /// Set by the block-ready callback and turned into the Open state by UpdateState on the next
    /// State read; Start clears it before each capture.
    /// </summary>
    private Boolean blockCaptureComplete = false;
    #region Read-only
    /// <summary>
    /// The callback delegates are created once in the constructor and held in fields. The garbage
    /// collector could otherwise collect them while the native driver still holds them as function
    /// pointers.
    /// </summary>
    private readonly Drivers.PS4000.Ps4000BlockReady dataReadyHandler;
    private readonly Drivers.PS4000.Ps4000StreamingReady dataStreamingReadyHandler;
    // Set by the streaming callback, so a read after GetValuesAsync waits for its data.
    private readonly AutoResetEvent streamingDelivered = new AutoResetEvent( false );
    #endregion
    #region HW Driver Enable Feature Magic Numbers
    private const UInt32 VelbebexEEProgramming = 0xB89DF041;
    private const UInt16 NvhStatusMagicNumber = 0x506A;
    private const UInt16 NvhEnableMagicNumber = 0xD87F;
    #endregion
    #endregion
    #region Properties
    public override VelbebexDeviceInformation Information
    {
      get {
        return _information;
      }
    }
    /// <summary>
    /// Returns a new read-only view on each access. The view reads _channels at call time, so it
    /// reflects the array built by OpenUnitComplete.
    /// </summary>
    public override System.Collections.Generic.IList<IChannel> Channel
    {
      [DebuggerStepThrough]
      get {
        return new PS4000ChannelCollection( this );
      }
    }
    /// <summary>
    /// Reading the state first folds in a finished block capture through UpdateState, so callers
    /// polling State see Open once the block-ready callback has fired. The setter raises
    /// Device_StateChanged only when the value actually changes.
    /// </summary>
    public override DeviceStates State
    {
      get {
        UpdateState();
        return state;
      }
      protected set {
        if( state!=value ) {
          state = value;
          Device_StateChanged( this, null );
        }
      }
    }
    /// <summary>
    /// Only streaming mode reports available data, and only while Running. Block mode always
    /// returns false here and signals completion through the state instead.
    /// </summary>
    public override Boolean IsDataAvailable
    {
      get {
        if( CaptureMode==CaptureModes.Streaming )
          return state==DeviceStates.Running;

        return false;
      }
    }
    public override ITrigger Trigger
    {
      [DebuggerStepThrough]
      get {
        return _trigger;
      }
    }
    public override ITimeBase TimeBase {
      [DebuggerStepThrough]
      get {
        return timeBase;
      }
    }
    public override CaptureModes CaptureMode
    {
      get {
        return captureMode;
      }
      // Assigning a different mode raises CaptureModeChanged; assigning the current mode raises
      // nothing.
      set {
        if( captureMode!=value ) {
          captureMode = value;
          OnCaptureModeChanged();
        }
      }
    }
    #region Non-Public
    private int enabledChannelCount
    {
      get {
        int count = 0;
        if( _channels[ 0 ]._enable )
          ++count;
        if( _channels[ 1 ]._enable )
          ++count;
        return count;
      }
    }
    #endregion
    #endregion
    #region Constructor and Destructor
    /// <summary>
    /// Refuses to build a device when the static constructor could not read the driver version, or
    /// when that version is below 1.0.0.0. Both exceptions name the driver file.
    /// </summary>
    public PS4000()
    {
      if( driverVersion==null )
        throw new ConverterDriverErrorException( "Could not get the version of " + Drivers.PS4000.FileName );
      if( driverVersion<minDriverVersion )
        throw new ConverterDriverVersionException( "The version of " + Drivers.PS4000.FileName + " is " + driverVersion.ToString() + ", minimum version supported is " + minDriverVersion.ToString() );

      dataReadyHandler = new Drivers.PS4000.Ps4000BlockReady( DataHandler );
      dataStreamingReadyHandler = new Drivers.PS4000.Ps4000StreamingReady( StreamingDataHandler );

      // Subscribes to the static removal event, so any unit removal makes this instance ping its
      // own unit.
      OnRemoval += new EventHandler( PS4000_OnRemoval );
    }
    /// <summary>
    /// The finalizer falls back to Dispose, which stops a running capture, closes the unit and
    /// swallows any errors.
    /// </summary>
    ~PS4000()
    {
      Dispose();
    }
    #endregion
    /// <summary>
    /// Passes both arguments straight to the driver entry point without checking the returned
    /// status.
    /// </summary>
    public static void ApplyFix( int fixNo, short value )
    {
      ApplyFixImpl( fixNo, value );
    }
    /// <summary>
    /// The getter returns true when the driver answers the status query with OK. The setter sends
    /// the enable request only for true; setting false makes no driver call.
    /// </summary>
    public override Boolean NvhEnabled
    {
      get {
        lock( DriverLock ) {
          return EnableFeatureImpl( handle, VelbebexEEProgramming, NvhStatusMagicNumber ) == StandardDriverStatusCode.VELBEBEX_OK;
        }
      }
      set {
        lock( DriverLock ) {
          if( value )
            EnableFeatureImpl( handle, VelbebexEEProgramming, NvhEnableMagicNumber );
        }
      }
    }
    #region Methods
    #region Public
    /// <summary>
    /// First half of the open sequence: moves the state to Opening and creates the result object,
    /// whose constructor blocks while another open is outstanding.
    /// </summary>
    public AsyncOpenResult<PS4000> BeginOpen()
    {
      State = DeviceStates.Opening;
      return new AsyncOpenResult( this );
    }
    /// <summary>
    /// Second half of the open sequence. It accepts only a completed result created for this
    /// device. DriverError and Failed map to Closed and Success maps to Open. Disposing the result
    /// releases the open gate for the next waiting device before unit info is read.
    /// </summary>
    public void EndOpen( AsyncOpenResult<PS4000> result )
    {
      if( result.Device!=this )
        throw new ArgumentException( "result does not belong to this device.", "result" );
      if( result.IsCompleted==false )
        throw new InvalidOperationException( "Result is not completed." );

      switch( result.State ) {
        case Velbebex.Devices.AsyncOpenResult<PS4000>.States.DriverError:
        case Velbebex.Devices.AsyncOpenResult<PS4000>.States.Failed:
          State = DeviceStates.Closed;
          break;
        case Velbebex.Devices.AsyncOpenResult<PS4000>.States.Success:
          State = DeviceStates.Open;
          break;
      }

      result.Dispose();

      // Unit info, channels, trigger and time base are built only on success, so after a failed
      // first open _channels and timeBase stay null.
      if( State==DeviceStates.Open )
        OpenUnitComplete();
    }
    /// <summary>
    /// Flashes the unit's LED as a liveness check while Open. A not-responding or not-found status
    /// goes through CheckDriverStatus, which marks the device Disconnected or closes it and throws;
    /// HandleException then maps or rethrows that exception.
    /// </summary>
    public override void Ping()
    {
      if( State==DeviceStates.Open ) {
        try {
          lock( DriverLock ) {
            CheckDriverStatus( Drivers.PS4000.FlashLed( this.handle, 0 ) );
          }
        }
        catch( Exception e ) {
          HandleException( e );
        }
      }
    }
    public override void CloseUnit()
    {
      lock( DriverLock )
        Drivers.PS4000.CloseUnit( this.handle );
    }
    /// <summary>
    /// Checks the handle, waits 100 ms, then requires the Open state before disabling each channel.
    /// Each Disable call sends the setting to the driver at once.
    /// </summary>
    public override void DisableAllChannels()
    {
      CheckState();

      Thread.Sleep( 100 );

      if( State!=DeviceStates.Open )
        throw new InvalidOperationException( "Device is not idle." );

      for( int i = 0 ; i<_channels.Length ; i++ )
        _channels[ i ].Disable();
    }
    /// <summary>
    /// Returns every channel to no probe, the last (widest) entry of AvailableRanges, and disabled.
    /// Probe is cleared before Range is set, so a vibration-sensor offset of 18 is removed first
    /// and the new range is stored in the plain band.
    /// </summary>
    public override void ResetAllChannels()
    {
      CheckState();
      if( State!=DeviceStates.Open )
        throw new InvalidOperationException( "Device is not idle." );

      for( int i = 0 ; i<_channels.Length ; i++ ) {
        _channels[ i ].Probe = null;
        _channels[ i ].Range = _channels[ i ].AvailableRanges[ _channels[ i ].AvailableRanges.Length - 1 ];
        _channels[ i ].Disable();
      }
    }

    /// <summary>
    /// Starts a block capture with the time base's pre/post-trigger split, timebase id and
    /// oversample; the driver calls dataReadyHandler when the block is done. An OK status moves the
    /// state to Running; any other status that does not throw moves it back to Open.
    /// </summary>
    private void StartBlock()
    {
      CheckState();

      try {
        int timeIndisposedMs = 0; // Returned by driver.

        lock( DriverLock )
          if( CheckDriverStatus( Drivers.PS4000.RunBlock(
            handle,
            timeBase.preTriggerSamples,
            timeBase.postTriggerSamples,
            timeBase.timebaseId,
            timeBase.oversample,
            out timeIndisposedMs,
            segmentIndex,
            dataReadyHandler,
            IntPtr.Zero
          ) )==StandardDriverStatusCode.VELBEBEX_OK )
            State = DeviceStates.Running;
          else
            State = DeviceStates.Open;
      }
      catch( ConverterException ) {
        // Converter exceptions raised by CheckDriverStatus pass through unchanged. Other
        // exceptions go to HandleException, which maps missing-DLL and missing-entry-point errors.
        throw;
      }
      catch( Exception e ) {
        HandleException( e );
      }
    }
    /// <summary>
    /// Registers a buffer per channel, converts the rate into a driver interval and unit, then
    /// starts streaming. Each buffer holds totalSamples values. Disabled channels get a null
    /// buffer, so the driver writes nothing for them.
    /// </summary>
    private void StartStreaming()
    {
      StandardDriverStatusCode driverStatus = StandardDriverStatusCode.VELBEBEX_OK;

      try {
        lock( DriverLock ) {
          for( int i = 0 ; i<_channels.Length ; i++ ) {
            if( _channels[ i ].Enabled ) {
              // Without aggregation, one pinned array serves as both Max and Min, since
              // BufferPair's one-argument constructor stores the same object twice. With
              // aggregation, the driver fills separate maximum and minimum arrays.
              if( timeBase.Aggregation==1 ) {
                pinnedArrays[ i ] = new BufferPair<PinnedArray<short>>( new PinnedArray<short>( (int)timeBase.totalSamples ) );
                driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetDataBuffer( this.handle, (Definitions.Channel)i, pinnedArrays[ i ].Max.Target ) );
              }
              else {
                pinnedArrays[ i ] = new BufferPair<PinnedArray<short>>( new PinnedArray<short>( (int)timeBase.totalSamples ), new PinnedArray<short>( (int)timeBase.totalSamples ) );
                driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetDataBuffers( this.handle, (Definitions.Channel)i, pinnedArrays[ i ].Max.Target, pinnedArrays[ i ].Min.Target ) );
              }
            }
            else
              driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetDataBuffer( this.handle, (Definitions.Channel)i, (short[])null ) );

            if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK ) {
              throw new ConverterDriverErrorException( driverStatus.ToString() );
            }
          }
        }

        // The sample period is expressed in its SI prefix and then multiplied by 1000. The unit
        // picked for the driver must agree with that scaling: the one below the prefix.
        BrivaVik.Units.SIUnit timeIntervalUnit = new BrivaVik.Units.SIUnit( 1.0 / timeBase.Rate );
        // Example: a 1 MHz rate gives a 1 µs period with prefix Micro, so timeInterval is 1000 and
        // the unit is nanoseconds. A 1 kHz rate gives 1 ms with prefix Milli, so the interval is
        // 1000 in microseconds. Any prefix other than the five handled below makes the rate out of
        // range.
        uint timeInterval = (uint)Math.Round( ( (BrivaVik.Units.Unit)timeIntervalUnit ).Value / timeIntervalUnit.Prefix.InvScale * 1000.0 );
        Definitions.ReportedTimeUnits timeUnits;
        if( timeIntervalUnit.Prefix==BrivaVik.Units.SIPrefix.Micro )
          timeUnits = Definitions.ReportedTimeUnits.PS4000_NS;
        else if( timeIntervalUnit.Prefix==BrivaVik.Units.SIPrefix.Nano )
          timeUnits = Definitions.ReportedTimeUnits.PS4000_PS;
        else if( timeIntervalUnit.Prefix==BrivaVik.Units.SIPrefix.Milli )
          timeUnits = Definitions.ReportedTimeUnits.PS4000_US;
        else if( timeIntervalUnit.Prefix==BrivaVik.Units.SIPrefix.NoPrefix )
          timeUnits = Definitions.ReportedTimeUnits.PS4000_MS;
        else if( timeIntervalUnit.Prefix==BrivaVik.Units.SIPrefix.Kilo )
          timeUnits = Definitions.ReportedTimeUnits.PS4000_S;
        else
          throw new ConverterException( "Sampling rate (" + new BrivaVik.Units.Frequency( timeBase.Rate ).ToString() + ") is out of range" );

        // The driver stops by itself in block mode, or when a trigger source is set. Free-running
        // streaming with no trigger keeps going until Stop.
        Boolean autoStop = captureMode==CaptureModes.Block || !( _trigger.Source is NoTrigger );

        // The last two values depend on the mode. In block mode the driver gets totalSamples, and
        // the final argument is 1 raised to the 15000 floor. In streaming it gets the aggregation
        // factor and totalSamples/Aggregation, raised to at least 15000. Example: 100000 samples
        // with aggregation 4 give 4 and 25000; with aggregation 10 they give 10 and 15000.
        lock( DriverLock )
          driverStatus =
            CheckDriverStatus(
              Drivers.PS4000.RunStreaming(
                handle,
                ref timeInterval,
                timeUnits,
                (uint)timeBase.preTriggerSamples,
                (uint)timeBase.postTriggerSamples,
                (BOOL)autoStop,
                (uint)( captureMode==CaptureModes.Block ? (int)timeBase.totalSamples : timeBase.Aggregation ),
                (uint)Math.Max( 15000L, captureMode==CaptureModes.Block ? 1L : (long)timeBase.totalSamples/timeBase.Aggregation )
              )
            );

        if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterDriverErrorException( driverStatus.ToString() );
        else {
          State = DeviceStates.Running;
        }
      }
      catch( Exception e ) {
        HandleException( e );
      }
    }
    /// <summary>
    /// Requires the Open state (Disconnected and every other state throw) and at least one enabled
    /// channel. It then pushes channel, time-base and trigger settings through SetChannels before
    /// starting the chosen mode, so the run uses the current settings.
    /// </summary>
    public override void Start()
    {
      CheckState();

      switch( State ) {
        case DeviceStates.Open:
          break;

        case DeviceStates.Disconnected:
          throw new ConverterDisconnectedException();

        default:
          throw new ConverterException( "Converter is not idle, stop converter before starting it." );
      }

      // Throws only when every existing channel is disabled. Each nested test treats a missing
      // channel index as disabled, so a two-channel unit is decided by channels A and B alone.
      if( _channels.Length==0 || !_channels[ 0 ].Enabled )
        if( _channels.Length<=1 || !_channels[ 1 ].Enabled )
          if( _channels.Length<=2 || !_channels[ 2 ].Enabled )
            if( _channels.Length<=3 || !_channels[ 3 ].Enabled )
              throw new ConverterException( "All channels are disabled" );

      SetChannels();

      // Cleared before starting, so a completion flag left by the previous block doesn't at once
      // return the state to Open.
      blockCaptureComplete = false;

      switch( captureMode ) {
        case CaptureModes.Block:
          StartBlock();
          break;
        case CaptureModes.Streaming:
          if( State==DeviceStates.Disconnected )
            throw new ConverterDisconnectedException();
          if( State!=DeviceStates.Open )
            throw new ConverterException( "Converter is not idle, stop converter before starting it." );

          StartStreaming();
          break;
        default:
          throw new ConverterException( "Unknown mode" );
      }
    }
    /// <summary>
    /// Acts only on a capture in progress (a state other than Closed, Disconnected or Open) and
    /// only while dataReady is false. A failing driver call throws out of HandleException before
    /// the state is set to Open.
    /// </summary>
    public override void Stop()
    {
      if( State!=DeviceStates.Closed && State!=DeviceStates.Disconnected && State!=DeviceStates.Open ) {
        if( !dataReady ) {
          try {
            lock( DriverLock )
              CheckDriverStatus( Drivers.PS4000.Stop( this.handle ) );
          }
          catch( Exception e ) {
            HandleException( e );
          }

          State = DeviceStates.Open;
        }
      }
    }
    /// <summary>
    /// Dispatches on CaptureMode. The result has one slot per channel, and the slots of disabled
    /// channels hold null.
    /// </summary>
    public override BrivaVik.Signals.Signal[] GetData()
    {
      switch( captureMode ) {
        case CaptureModes.Block:
          return GetDataBlock();
        case CaptureModes.Streaming:
          return GetDataStreaming();
        default:
          throw new InvalidOperationException( string.Format( "CaptureMode={0}", captureMode ) );
      }
    }
    /// <summary>
    /// Reads a finished block. It pins a fresh totalSamples-long array for each enabled channel and
    /// registers it, asks the driver to fill the arrays with GetValues, unpins them, and wraps each
    /// array in a scaled signal.
    /// </summary>
    private BrivaVik.Signals.Signal[] GetDataBlock()
    {
      int channelCount = _channels.Length; // Avoid "calling of Get property on each call in a loop" warning.
      // The aggregation factor is also the down-sampling ratio passed to GetValues.
      uint samplesPerChannel = (uint)timeBase.Aggregation;

#region Data Buffers
      short[][] dataBuffers = new short[ 4 ][];
      GCHandle[] dataBufferHandles = new GCHandle[ 4 ];
      for( int channelIndex = 0 ; channelIndex<channelCount ; channelIndex++ ) {
        if( _channels[ channelIndex ].Enabled ) {
          dataBuffers[ channelIndex ] = new short[ (int)timeBase.totalSamples ];
          // Pinned so the driver can write into the array through the pointer it was given. The
          // pin is released in the finally below, only after GetValues has returned.
          dataBufferHandles[ channelIndex ] = GCHandle.Alloc( dataBuffers[ channelIndex ], GCHandleType.Pinned );

          try {
            lock( DriverLock )
              CheckDriverStatus(
                global::Velbebex.Drivers.PS4000.SetDataBuffer(
                  handle,
                  (Definitions.Channel)channelIndex,
                  dataBuffers[ channelIndex ],
                  dataBuffers[ channelIndex ].Length
                )
              );
          }
          catch( Exception e ) {
            // Unpin previously pinned buffers.
            for( int j = 0 ; j<=channelIndex ; j++ )
              if( _channels[ j ].Enabled && dataBufferHandles[ j ].IsAllocated )
                dataBufferHandles[ j ].Free();

            // After unpinning what was pinned so far, HandleException always throws, so the method
            // stops here and no buffer stays pinned.
            HandleException( e );
          }
        }
      }
#endregion
#region Get Data
      short overflow = 0;
      // Number of values after aggregation, rounded up: 1000 samples with aggregation 3 give 333,
      // plus 1 for the remainder, so 334.
      uint clippedTotalSamples = timeBase.totalSamples / samplesPerChannel;
      if( (long)timeBase.totalSamples % timeBase.Aggregation > 0 ) ++clippedTotalSamples;
      long timeOffsetPicoseconds = 0;
      Definitions.ReportedTimeUnits timeOffsetPicosecondsUnits = 0;
      try {
        lock( DriverLock ) {
          // GetValues updates clippedTotalSamples by ref with the count actually returned, and
          // that count later sizes each signal.
          CheckDriverStatus(
            global::Velbebex.Drivers.PS4000.GetValues(
              handle,
              0, // Start offset: Current place in memory.
              ref clippedTotalSamples,
              samplesPerChannel,
              samplesPerChannel>1 ? global::Velbebex.Drivers.PS4000.PostProcessingModes.Aggregate : global::Velbebex.Drivers.PS4000.PostProcessingModes.None,
              segmentIndex,
              out overflow
            )
          );
          CheckDriverStatus(
            global::Velbebex.Drivers.PS4000.GetTriggerTimeOffset64( handle, out timeOffsetPicoseconds, out timeOffsetPicosecondsUnits, segmentIndex )
          );
        }
      }
      catch( Exception e ) {
        HandleException( e );
      }
      finally {
        // Unpins every handle that was allocated, whether or not the driver calls succeeded.
        for( int channelIndex = 0 ; channelIndex<channelCount ; channelIndex++ )
          if( _channels[ channelIndex ].Enabled && dataBufferHandles[ channelIndex ].IsAllocated )
            dataBufferHandles[ channelIndex ].Free();
      }
#endregion
      BrivaVik.Signals.SignalS[] signals = new BrivaVik.Signals.SignalS[ this._channels.Length ];
      // With aggregation, each output point covers samplesPerChannel sample periods: at 1 MS/s and
      // aggregation 4, the points are 4 µs apart.
      Double intervalSeconds = ( 1.0/timeBase.Rate )*samplesPerChannel;
      // Time zero is placed at the trigger: the first point sits preTriggerSamples sample periods
      // before it.
      Double windowStart = -( ( 1.0/timeBase.Rate )*timeBase.preTriggerSamples );
      for( int channelIndex = 0 ; channelIndex<channelCount ; channelIndex++ ) {
        BrivaVik.Signals.SignalS signal = null;
        if( _channels[ channelIndex ].Enabled ) {
          // The scale is volts per count: the hardware range's Length divided by 65535.
          signal =
            new BrivaVik.Signals.SignalS(
              (Int32)clippedTotalSamples,
              intervalSeconds,
              _channels[ channelIndex ].HardwareRange.Length/65535.0,
              dataBuffers[ channelIndex ]
            );

          signal.UnitX = BrivaVik.Units.StaticUnits.Time;
          signal.UnitY = BrivaVik.Units.StaticUnits.Voltage;

          if( _channels[ channelIndex ].Probe!=null )
            _channels[ channelIndex ].Probe.ConvertI( signal );

          signal.OffsetX = windowStart;

        }
        signals[ channelIndex ] = signal;
      }

      return signals;
    }
    /// <summary>
    /// Builds signals from whatever StreamingDataHandler has collected. While Running, it asks the
    /// driver for the latest values, which arrive through the callback. Otherwise it registers the
    /// buffers again, fetches the stored capture with GetValuesAsync and waits for the callback.
    /// The result is SignalS without aggregation, and SignalRS of min/max pairs with it.
    /// </summary>
    private BrivaVik.Signals.Signal[] GetDataStreaming()
    {
      StandardDriverStatusCode driverStatus = StandardDriverStatusCode.VELBEBEX_OK;
      int channelCount = _channels.Length; // Avoid "calling of Get property on each call in a loop" warning.
      uint samplesPerChannel = (uint)timeBase.Aggregation;

      uint clippedTotalSamples = timeBase.totalSamples / samplesPerChannel;
      if( ( (long)timeBase.totalSamples % timeBase.Aggregation )>0 )
        ++clippedTotalSamples;
      long timeOffsetPicoseconds = 0;
      Definitions.ReportedTimeUnits timeOffsetPicosecondsUnits = 0;

      // Discards what was collected before this call, so the returned signals hold only values the
      // callback copies from here on.
      for( int channelIndex = 0 ; channelIndex<channelCount ; channelIndex++ ) {
        streamingDataBuffers[ channelIndex ].Max = null;
        streamingDataBuffers[ channelIndex ].Min = null;
      }

      if( this.State==DeviceStates.Running ) {
        try {
          lock( DriverLock )
            driverStatus = CheckDriverStatus( Drivers.PS4000.GetStreamingLatestValues( this.handle, dataStreamingReadyHandler, new IntPtr( 0 ) ) );
        }
        catch( Exception e ) {
          HandleException( e );
        }
      }
      else {
        try {
          lock( DriverLock ) {
            for( int i = 0 ; i<_channels.Length ; i++ ) {
              if( _channels[ i ].Enabled ) {
                if( timeBase.Aggregation==1 ) {
                  pinnedArrays[ i ] = new BufferPair<PinnedArray<short>>( new PinnedArray<short>( (int)timeBase.totalSamples ) );
                  driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetDataBuffer( this.handle, (Definitions.Channel)i, pinnedArrays[ i ].Max.Target ) );
                }
                else {
                  pinnedArrays[ i ] = new BufferPair<PinnedArray<short>>( new PinnedArray<short>( (int)timeBase.totalSamples ), new PinnedArray<short>( (int)timeBase.totalSamples ) );
                  driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetDataBuffers( this.handle, (Definitions.Channel)i, pinnedArrays[ i ].Max.Target, pinnedArrays[ i ].Min.Target ) );
                }
              }
              else
                driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetDataBuffer( this.handle, (Definitions.Channel)i, (short[])null ) );

              if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK ) {
                throw new ConverterDriverErrorException( driverStatus.ToString() );
              }
            }
          }
        }
        catch( Exception e ) {
          HandleException( e );
        }
        try {
          lock( DriverLock ) {
            // StreamingDataHandler sets the event on every delivery, so a signal left by earlier
            // callbacks is cleared here; WaitOne below then waits for this fetch.
            streamingDelivered.Reset();
            driverStatus = CheckDriverStatus(
              Drivers.PS4000.GetValuesAsync(
                this.handle,
                0,	// start address
                clippedTotalSamples,
                samplesPerChannel,
                samplesPerChannel>1 ? Drivers.PS4000.PostProcessingModes.Aggregate : Drivers.PS4000.PostProcessingModes.None,
                segmentIndex,
                dataStreamingReadyHandler,
                IntPtr.Zero
              )
            );

            CheckDriverStatus(
              Drivers.PS4000.GetTriggerTimeOffset64( handle, out timeOffsetPicoseconds, out timeOffsetPicosecondsUnits, segmentIndex )
            );
          }
        }
        catch( Exception e ) {
          HandleException( e );
        }
        // The driver delivers the fetched values through the callback; wait for it outside the lock.
        if( driverStatus==StandardDriverStatusCode.VELBEBEX_OK )
          streamingDelivered.WaitOne();
      }

      Double intervalSeconds = ( 1.0/timeBase.Rate )*(Int32)samplesPerChannel;
      // Streaming signals start at time zero; unlike block data, they are not shifted back by the
      // pre-trigger samples.
      Double windowStart = 0.0;

      BrivaVik.Signals.Signal[] signals = null;

      if( timeBase.Aggregation==1 ) {
        signals = new BrivaVik.Signals.SignalS[ _channels.Length ];
        for( int channelIndex = 0 ; channelIndex<channelCount ; channelIndex++ ) {
          if( _channels[ channelIndex ].Enabled ) {
            BrivaVik.Signals.SignalS signal = null;
            double volts = _channels[ channelIndex ].HardwareRange.Length / 65535.0;
            // If the callback delivered nothing for this channel, an empty signal still fills the
            // slot.
            if( streamingDataBuffers[ channelIndex ].Max!=null )
              signal = new BrivaVik.Signals.SignalS( streamingDataBuffers[ channelIndex ].Max, intervalSeconds, volts );
            else
              signal = new BrivaVik.Signals.SignalS( 0, intervalSeconds, volts );

            signal.UnitX = BrivaVik.Units.StaticUnits.Time;
            signal.UnitY = BrivaVik.Units.StaticUnits.Voltage;

            if( _channels[ channelIndex ].Probe!=null )
              _channels[ channelIndex ].Probe.ConvertI( signal );

            signal.OffsetX = windowStart;
            signals[ channelIndex ] = signal;
          }
        }
      }
      else {
        signals = new BrivaVik.Signals.SignalRS[ _channels.Length ];
        for( int channelIndex = 0 ; channelIndex<channelCount ; channelIndex++ ) {
          if( _channels[ channelIndex ].Enabled ) {
            BrivaVik.Signals.SignalRS signal = null;
            double volts = ChannelRangeConverter.ToRange( _channels[ channelIndex ]._hardwareRange ).Length / 65535.0;
            if( streamingDataBuffers[ channelIndex ].Max!=null && streamingDataBuffers[ channelIndex ].Min!=null ) {
              // Pairs each minimum with the maximum at the same index. Min and Max grow together
              // in StreamingDataHandler, so Max's length serves for both.
              BrivaVik.Ranges.RangeS[] array = new BrivaVik.Ranges.RangeS[ streamingDataBuffers[ channelIndex ].Max.Length ];
              for( int j = 0 ; j<array.Length ; j++ )
                array[ j ] = new BrivaVik.Ranges.RangeS( streamingDataBuffers[ channelIndex ].Min[ j ], streamingDataBuffers[ channelIndex ].Max[ j ] );

              signal = new BrivaVik.Signals.SignalRS( array, intervalSeconds, volts );
            }
            else
              signal = new BrivaVik.Signals.SignalRS( 0, intervalSeconds, volts );

            signal.UnitX = BrivaVik.Units.StaticUnits.Time;
            signal.UnitY = BrivaVik.Units.StaticUnits.Voltage;

            if( _channels[ channelIndex ].Probe!=null )
              _channels[ channelIndex ].Probe.ConvertI( signal );

            signal.OffsetX = windowStart;
            signals[ channelIndex ] = signal;
          }
        }
      }

      return signals;
    }
    /// <summary>
    /// Stops a running capture and closes the unit, swallowing every exception; the finalizer also
    /// calls this.
    /// </summary>
    public override void Dispose()
    {
      try {
        if( State==DeviceStates.Running )
          Stop();
        Close();
      }
      catch( Exception ) {
      }
    }
    /// <summary>
    /// Formats as PS, the variant and batch/serial, adding /sub-variant when that is nonzero:
    /// variant 4323 with sub-variant 2 gives PS4323/2 (batch/serial).
    /// </summary>
    public override String ToString()
    {
      return
        _subVariant==0
          ? String.Format( "PS{0} ({1}/{2})", _variant, _information.Batch, _information.Serial )
          : String.Format( "PS{0}/{1} ({2}/{3})", _variant, _subVariant, _information.Batch, _information.Serial );
    }
    #endregion
    #region Non-Public
    /// <summary>
    /// Turns the block-complete flag into the Open state. The flag stays set until Start clears it,
    /// so repeated reads keep the state at Open.
    /// </summary>
    private void UpdateState()
    {
      if( blockCaptureComplete ) {
        State = DeviceStates.Open;
      }
    }
    /// <summary>
    /// Parses the number before the first slash of the variant string, e.g. 4323 from 4323/2. A
    /// non-numeric string throws, and OpenUnitComplete catches that.
    /// </summary>
    private int GetVariant()
    {
      String info;
      CheckDriverStatus( Drivers.PS4000.GetUnitInfo( handle, out info, InfoType.VariantInfo ) );
      return int.Parse( info.Split( '/' )[ 0 ] );
    }
    /// <summary>
    /// Returns the number after the slash, or 0 when the string has no slash.
    /// </summary>
    private int GetSubVariant()
    {
      String info;
      CheckDriverStatus( Drivers.PS4000.GetUnitInfo( handle, out info, InfoType.VariantInfo ) );
      if( info.Contains( "/" ) )
        return int.Parse( info.Split( '/' )[ 1 ] );
      return 0;
    }
    /// <summary>
    /// Splits the batch-and-serial info at slashes; OpenUnitComplete uses the first two parts as
    /// batch and serial.
    /// </summary>
    private String[] GetBatchAndSerials()
    {
      String info;
      CheckDriverStatus( Drivers.PS4000.GetUnitInfo( handle, out info, InfoType.BatchAndSerial ) );
      return info.Split( '/' );
    }
    #region StateChanged Event Handlers
    /// <summary>
    /// Maps the new state to a base-class notification. Disconnected, Open and Running each raise
    /// one; other states raise nothing.
    /// </summary>
    private void Device_StateChanged( Object sender, EventArgs e )
    {
      if( State==DeviceStates.Disconnected )
        OnDisconnected( sender, e );
      else if( State==DeviceStates.Open )
        OnConnected( sender, e );
      else if( State==DeviceStates.Running )
        OnStateRunning( this, null );
    }
    /// <summary>
    /// Pings on any removal notice. Ping's CheckDriverStatus marks this device Disconnected, or
    /// closes it, when its own unit no longer answers. Any exception is swallowed, so one device's
    /// failure doesn't reach the event's other handlers.
    /// </summary>
    private void PS4000_OnRemoval( Object sender, EventArgs e )
    {
      try {
        Ping();
      }
      catch( Exception ) {
      }
    }
    #endregion
    #region OpenUnitComplete
    /// <summary>
    /// Runs after a successful open. It reads variant, sub-variant, batch and serial, then builds
    /// the capabilities, trigger, time base and one channel per input. A failed info read marks the
    /// device Disconnected, closes it and throws through HandleDeviceException.
    /// </summary>
    private void OpenUnitComplete()
    {
      try {
        _variant = GetVariant();
        _subVariant = GetSubVariant();
        String[] temp = GetBatchAndSerials();
        _information =
          new VelbebexDeviceInformation(
            "GarraRio4000",
            _variant.ToString(),
            _subVariant.ToString( "D2" ),
            temp[ 0 ],
            temp[ 1 ],
            "GarraRio " + _variant.ToString()
          );
      }
      catch( Exception ) {
        HandleDeviceException( new ConverterException( "Error while getting unit info" ) );
      }

      Int64 maxMemory = memoryLength;
      Int64 maxSampleRate = maxSamplingRate;

      int channelCount;
      // The channel count is the second digit of the variant, so 4323 gives 3. Variant 4323 with
      // sub-variant 2 is fixed at 4.
      if( _variant==4323 && _subVariant==2 )
        channelCount = 4;
      else
        channelCount = int.Parse( _variant.ToString().Substring( 1, 1 ) );

      capabilities = new VelbebexDeviceCapabilities( maxMemory, maxSampleRate );

      _trigger = new PS4000Trigger( this );
      timeBase = new PS4000TimeBase( this );

      // Channels are named A, B, C and so on by index. The buffer arrays are sized to match, so
      // index i refers to the same input everywhere. Each channel constructor queries the driver
      // for a current source.
      _channels = new PS4000Channel[ channelCount ];
      for( int i=0 ; i<_channels.Length ; i++ )
        _channels[ i ] = new PS4000Channel( this, i, "Channel " + ( (char)( 'A' + i ) ) );
      pinnedArrays = new BufferPair<PinnedArray<short>>[ _channels.Length ];
      streamingDataBuffers = new BufferPair<short[]>[ _channels.Length ];

      State = DeviceStates.Open;
    }
    #endregion

    /// <summary>
    /// Maps a sub-variant of unit 4323 to the channel that carries the built-in probe. Sub-variant
    /// 1 uses index 2 and sub-variant 2 uses index 3; any other gives -1, which matches no channel.
    /// </summary>
    private static int intelligentProbeChannelIndex( int variant )
    {
      switch( variant ) {
        case 1:
          return 2;
        case 2:
          return 3;
        default:
          return -1;
      }
    }

    /// <summary>
    /// Block-ready driver callback: sets the completion flag read by UpdateState and raises
    /// OnDataReady. The status argument is not examined.
    /// </summary>
    private void DataHandler( Drivers.DriverHandle handle, StandardDriverStatusCode driverStatus, IntPtr parameter )
    {
      blockCaptureComplete = true;
      OnDataReady( this, EventArgs.Empty );
    }
    /// <summary>
    /// Reports one over-range channel, and the lowest set bit wins. Overflow 0x6 sets the bits for
    /// channels 2 and 3 and reports 2; no set bit reports 0.
    /// </summary>
    private void ShowOverRange( Int16 overflow )
    {
      if( ( overflow&0x1 ) == 0x1 )
        OnOverRange( 1, null );
      else if( ( overflow&0x2 ) == 0x2 )
        OnOverRange( 2, null );
      else if( ( overflow&0x4 ) == 0x4 )
        OnOverRange( 3, null );
      else if( ( overflow&0x8 ) == 0x8 )
        OnOverRange( 4, null );
      else
        OnOverRange( 0, null );
    }
    /// <summary>
    /// Streaming callback. While Running, it appends noOfSamples values from each enabled channel's
    /// pinned buffer, starting at startIndex, to the collected arrays: 500 stored values plus 200
    /// new ones resize the array to 700 and fill positions 500 to 699. In Open, after
    /// GetValuesAsync, it replaces the arrays instead.
    /// </summary>
    private void StreamingDataHandler( Drivers.DriverHandle completedHandle, int noOfSamples, uint startIndex, Int16 overflow, uint triggerAt, Int16 triggered, Int16 autoStop, IntPtr cbParameter )
    {
      if( this.state == DeviceStates.Running ) {
        ShowOverRange( overflow );

        for( int i=0 ; i<_channels.Length ; i++ ) {
          if( _channels[ i ].Enabled ) {
            if( streamingDataBuffers[ i ].Max == null )
              streamingDataBuffers[ i ].Max = new Int16[ noOfSamples ];
            else
              Array.Resize<Int16>( ref streamingDataBuffers[ i ].Max, streamingDataBuffers[ i ].Max.Length+noOfSamples );
            // Min is copied as well as Max. With aggregation 1 both pinned arrays are the same
            // object, so the two copies hold the same values.
            Array.Copy( pinnedArrays[ i ].Max.Target, (Int32)startIndex, streamingDataBuffers[ i ].Max, streamingDataBuffers[ i ].Max.Length-noOfSamples, noOfSamples );
            if( streamingDataBuffers[ i ].Min == null )
              streamingDataBuffers[ i ].Min = new Int16[ noOfSamples ];
            else
              Array.Resize<Int16>( ref streamingDataBuffers[ i ].Min, streamingDataBuffers[ i ].Min.Length+noOfSamples );
            Array.Copy( pinnedArrays[ i ].Min.Target, (Int32)startIndex, streamingDataBuffers[ i ].Min, streamingDataBuffers[ i ].Min.Length-noOfSamples, noOfSamples );
          }
        }
      }
      else if( this.state == DeviceStates.Open ) {
        // This is from the last call to GetValuesAsync.
        for( int i=0 ; i<_channels.Length ; i++ ) {
          if( _channels[ i ].Enabled ) {
            streamingDataBuffers[ i ].Max = new Int16[ noOfSamples ];
            Array.Copy( pinnedArrays[ i ].Max.Target, (Int32)startIndex, streamingDataBuffers[ i ].Max, streamingDataBuffers[ i ].Max.Length-noOfSamples, noOfSamples );
            streamingDataBuffers[ i ].Min = new Int16[ noOfSamples ];
            Array.Copy( pinnedArrays[ i ].Min.Target, (Int32)startIndex, streamingDataBuffers[ i ].Min, streamingDataBuffers[ i ].Min.Length-noOfSamples, noOfSamples );
          }
        }
      }
      // Set even when nothing was copied, which releases GetDataStreaming's wait.
      streamingDelivered.Set();
      OnDataReady( this, EventArgs.Empty );
    }
    private void OnCaptureModeChanged()
    {
      if( CaptureModeChanged != null )
        CaptureModeChanged( this, null );
    }
    /// <summary>
    /// Pushes each channel's settings, checks the block time base, then sets or clears the trigger.
    /// Each failing driver status becomes a ConverterException. Start calls this just before a
    /// capture begins.
    /// </summary>
    private void SetChannels()
    {
      StandardDriverStatusCode driverStatus = StandardDriverStatusCode.VELBEBEX_OK;

      for( int i = 0 ; i < _channels.Length ; i++ )
      {
        try
        {
          // On unit 4323 the built-in-probe channel is set through SetProbe instead of SetChannel.
          // An optical-sensor probe selects the optical switch; no probe, or a probe that isn't
          // built in, selects no probe; other built-in types throw. A disabled probe channel gets
          // no driver call.
          lock( DriverLock )
            if(
              _variant==4323
              &&
              i==intelligentProbeChannelIndex( this._subVariant )
            ) {
              if( _channels[ i ].Enabled ) {
                if( _channels[ i ].Probe is PS4000Channel.TPS4000ChannelProbe ) {
                  if( ( (PS4000Channel.TPS4000ChannelProbe)_channels[ i ].Probe ).Type == PS4000Channel.PS4000Probes.OpticalSensor ) {
                    driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetProbe( handle, global::Velbebex.Drivers.PS4000.Probes.OpticalSwitch, ChannelRange.Range_5V ) );
                  }
                  else
                    throw new NotSupportedException( String.Format( "Channel {0} does not support {1} as a probe.", this.Channel[ i ].Name, ( (PS4000Channel.TPS4000ChannelProbe)_channels[ i ].Probe ).Type ) );
                }
                else
                  driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetProbe( handle, global::Velbebex.Drivers.PS4000.Probes.None, ChannelRange.Range_5V ) );
              }
            }
            else if( _channels[ i ].Enabled ) {
              driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetChannel( handle, (Definitions.Channel)i, (BOOL)true, (BOOL)_channels[ i ]._useDC, _channels[ i ]._hardwareRange ) );
            }
            else {
              // Disabled channels are sent with DC off and the 100 V range, the same values
              // UpdateSettings uses.
              driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetChannel( handle, (Definitions.Channel)i, (BOOL)false, (BOOL)false, ChannelRange.Range_100V ) );
            }
        }
        catch( Exception e )
        {
          HandleException( e );
        }

        if( driverStatus != StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Argument out of range when setting channel" );
      }

      if( captureMode == CaptureModes.Block )
      {
        #region non_streaming
        // Asks the driver whether timebaseId, totalSamples and oversample fit together in segment
        // 0; a non-OK status stops the start. The local segmentIndex hides the field of the same
        // name.
        int timeIntervalNanoseconds = 0;
        int maxSamples = 0;
        UInt16 segmentIndex = 0;
        try
        {
          lock ( DriverLock )
            driverStatus =
              CheckDriverStatus(
                global::Velbebex.Drivers.PS4000.GetTimebase(
                  handle,
                  timeBase.timebaseId,
                  (int)timeBase.totalSamples,
                  out timeIntervalNanoseconds,
                  timeBase.oversample,
                  out maxSamples,
                  segmentIndex
                )
              );
        }
        catch( Exception e )
        {
          HandleException( e );
        }

        if (driverStatus != StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Could not set timebase" );

        #endregion
      }

      // With a channel as trigger source, level triggering is configured on every channel, then
      // the directions, the source and a zero delay. Any other source clears the trigger
      // conditions by passing null.
      if( _trigger.Source is PS4000Channel ) {
        try {
          global::Velbebex.Drivers.PS4000.TriggerChannelProperties2[] triggerChannelProperties = new global::Velbebex.Drivers.PS4000.TriggerChannelProperties2[ _channels.Length ];
          for( int i=0 ; i<_channels.Length ; ++i ) {
            // Thresholds are the channel's voltage thresholds scaled to counts. The hysteresis
            // count is offset by 1000 and cast to 16 bits, so a hysteresis of 50 counts is sent as
            // 1050.
            triggerChannelProperties[ i ] =
              new global::Velbebex.Drivers.PS4000.TriggerChannelProperties2(
                (Definitions.Channel)i,
                Velbebex.Common.Dal.Settings.TriggerThresholdMode.Level,
                _channels[ i ].upperThreshold,
                _channels[ i ].lowerThreshold,
                (UInt16)( _channels[ i ].hysteresis+1000 )
              );
          }
          lock( DriverLock ) {
            // AutoTrigger is multiplied by 1000 and truncated to Int32: 0.25 becomes 250.
            driverStatus =
              global::Velbebex.Drivers.PS4000.SetTriggerChannelProperties(
                handle,
                triggerChannelProperties,
                (Int16)triggerChannelProperties.Length,
                (BOOL)false,
                (Int32)( _trigger.AutoTrigger*1000 ) // In ms.
              );
          }
        }
        catch( Exception e ) {
          HandleException( e );
        }

        if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Could not set trigger channel properties" );

        try {
          lock( DriverLock ) {
            // Directions are passed per input. Two-channel units send A and B and NONE for the
            // rest; four-channel units send A to D; any other count throws.
            if( _channels.Length == 2 ) {
              CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetTriggerChannelDirections(
                  handle,
                  _channels[ 0 ].trigDir,
                  _channels[ 1 ].trigDir,
                  Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection.NONE, // CHANNEL_C.
                  Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection.NONE, // CHANNEL_D.
                  Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection.NONE, // EXT.
                  Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection.NONE
                )
              );
            }
            else if( _channels.Length == 4 ) {
              CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetTriggerChannelDirections(
                  handle,
                  _channels[ 0 ].trigDir,  // CHANNEL_A.
                  _channels[ 1 ].trigDir,  // CHANNEL_B.
                  _channels[ 2 ].trigDir,  // CHANNEL_C.
                  _channels[ 3 ].trigDir,  // CHANNEL_D.
                  Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection.NONE, // EXT.
                  Velbebex.Common.DalDefinitions.Definitions.ThresholdDirection.NONE
                )
              );
            }
            else {
              throw new ConverterException( String.Format( "Unknown model, channel count is {0}", _channels.Length ) );
            }
          }
        }
        catch( Exception e ) {
          HandleException( e );
        }

        if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Could not set trigger channel directions" );

        try {
          lock( DriverLock )
            driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetTriggerSource( handle, (Definitions.Channel)( (PS4000Channel)_trigger.Source ).channelIndex ) );
        }
        catch( Exception e ) {
          HandleException( e );
        }
        if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Could not set trigger source" );

        try {
          lock( DriverLock )
            driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetTriggerDelay( handle, 0 ) );
        }
        catch( Exception e ) {
          HandleException( e );
        }
        if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Could not set trigger delay" );
      }
      else {
        try {
          lock( DriverLock )
            driverStatus = CheckDriverStatus( global::Velbebex.Drivers.PS4000.SetTriggerChannelConditions(
              handle,
              null
            ) );
        }
        catch( Exception e ) {
          HandleException( e );
        }

        if( driverStatus!=StandardDriverStatusCode.VELBEBEX_OK )
          throw new ConverterException( "Could not set trigger source" );
      }
    }

    /// <summary>
    /// Called before starting or disabling channels. A closed handle sets Closed and throws a
    /// not-found exception; an invalid handle sets Disconnected and throws a disconnected
    /// exception. The closed test comes first, so a handle that is both reports Closed.
    /// </summary>
    private void CheckState()
    {
      if( handle.IsClosed ) {
        State = DeviceStates.Closed;
        throw new ConverterNotFoundException();
      }
      if( handle.IsInvalid ) {
        State = DeviceStates.Disconnected;
        throw new ConverterDisconnectedException();
      }
    }

    /// <summary>
    /// Turns three status codes into exceptions and returns every other code, so callers still
    /// compare the result with OK. Not-responding sets Disconnected; not-found closes the device
    /// before throwing; an invalid call throws with the code's name.
    /// </summary>
    private StandardDriverStatusCode CheckDriverStatus( StandardDriverStatusCode a )
    {
      switch( a ) {
        case StandardDriverStatusCode.VELBEBEX_NOT_RESPONDING:
          State = DeviceStates.Disconnected;
          throw new ConverterDisconnectedException();
        case StandardDriverStatusCode.VELBEBEX_NOT_FOUND:
          Close();
          throw new ConverterNotFoundException();
        case StandardDriverStatusCode.VELBEBEX_INVALID_CALL:
          throw new ConverterDriverErrorException( a.ToString() );
        default:
          return a;
      }
    }
    /// <summary>
    /// Turns a missing driver DLL or entry point into converter exceptions that also close the
    /// device, and rethrows anything else. It never returns normally, so code after a try/catch
    /// that calls it runs only on success.
    /// </summary>
    private void HandleException( Exception e )
    {
      if( e is DllNotFoundException )
        HandleDeviceException( new ConverterDriverNotFoundException() );
      else if( e is EntryPointNotFoundException )
        HandleDeviceException( new ConverterDriverVersionException() );
      else
        throw e;
    }
    /// <summary>
    /// Marks the device Disconnected, closes it, and throws the given exception.
    /// </summary>
    private void HandleDeviceException( Exception e )
    {
      State = DeviceStates.Disconnected;
      Close();
      throw e;
    }
    #endregion
    #region Types
    #region Structures
    /// <summary>
    /// Mutable struct holding a maximum and a minimum buffer. Fields are assigned through the array
    /// element, as in streamingDataBuffers[i].Max = ..., which writes into the array itself;
    /// copying an element to a local first would change only the copy.
    /// </summary>
    private struct BufferPair<T>
    {
      public T Max;
      public T Min;
      /// <summary>
      /// Stores one buffer as both Max and Min, so reading either gives the same object.
      /// </summary>
      public BufferPair( T buffer ):
        this( buffer, buffer )
      {
      }
      public BufferPair( T max, T min )
      {
        this.Max = max;
        this.Min = min;
      }
    }
    #endregion
    #region Inner Classes
    /// <summary>
    /// One pending open for one device. A static gate lets only one asynchronous open run at a time
    /// across all instances.
    /// </summary>
    public class AsyncOpenResult: Velbebex.Devices.AsyncOpenResult<Velbebex.Devices.PS4000>
    {
      internal AsyncOpenResult( PS4000 dev ):
        base( dev )
      {
        // Only one OpenUnitAsync may be outstanding at any time, so wait until the device is free.
        lock( synchroObject ) {
          if( open )
            Monitor.Wait( synchroObject );
          open = true;
        }
      }
      /// <summary>
      /// Only the returned status decides between Success and DriverError; the device handle
      /// arrives later through OpenUnitProgress.
      /// </summary>
      protected override OpenResult OpenUnitAsync()
      {
        short Handle; // Unused;
        StandardDriverStatusCode openHandle = Drivers.PS4000.OpenUnitAsync( out Handle );
        if( openHandle == StandardDriverStatusCode.VELBEBEX_OK )
          return OpenResult.Success;
        else
          return OpenResult.DriverError;
      }
      /// <summary>
      /// Polls the open and writes the handle into the device on each call. OK with result true
      /// gives Complete, or Failed when the handle is closed or invalid; OK with false gives
      /// Pending; any other status gives Failed. A negative progress value is only traced.
      /// </summary>
      protected override Velbebex.Devices.AsyncOpenResult<Velbebex.Devices.PS4000>.ProgressResult OpenUnitProgress( out short progress )
      {
        BOOL result;
        StandardDriverStatusCode driverStatus = Drivers.PS4000.OpenUnitProgress( out this.Device.handle, out progress, out result );
        if( progress<0 )
          Tracer.WriteLine( TraceLevel.Info, String.Format( "Error: PS4000.AsyncOpenResult.OpenUnitProgress(): Progress={0}", progress ), true );
        if( driverStatus == StandardDriverStatusCode.VELBEBEX_OK ) {
          if( (bool)result )
            if( this.Device.handle.IsClosed || this.Device.handle.IsInvalid )
              return ProgressResult.Failed;
            else
              return ProgressResult.Complete;
          else
            return ProgressResult.Pending;
        }
        else {
          Tracer.WriteLine( TraceLevel.Info, String.Format( "Warning: PS4000.AsyncOpenResult.OpenUnitProgress(): Status={0} Handle={1}", driverStatus, this.Device.handle ), true );
          return ProgressResult.Failed;
        }
      }

      /// <summary>
      /// Releases the gate and wakes one thread blocked in the constructor. EndOpen calls this,
      /// which lets the next open proceed.
      /// </summary>
      public override void Dispose()
      {
        base.Dispose();
        lock( synchroObject ) {
          open = false;
          Monitor.Pulse( synchroObject );
        }
      }
      private static Object synchroObject = new Object();
      private static Boolean open = false;
    }
    /// <summary>
    /// Read-only view over the device's channel array; adding, inserting, removing, clearing and
    /// setting throw NotSupportedException.
    /// </summary>
    public sealed class PS4000ChannelCollection: IList<IChannel>
    {
      internal PS4000 _dev;
      [DebuggerStepThrough]
      internal PS4000ChannelCollection( PS4000 container )
      {
        _dev = container;
      }

      public Int32 Count
      {
        [DebuggerStepThrough]
        get {
          return _dev._channels.Length;
        }
      }
      /// <summary>
      /// Indexes straight into the array, so an out-of-range index throws IndexOutOfRangeException.
      /// </summary>
      public IChannel this[ Int32 index ]
      {
        [DebuggerStepThrough]
        get {
          return _dev._channels[ index ];
        }
        set {
          throw new NotSupportedException();
        }
      }
      IChannel IList<IChannel>.this[ Int32 index ]
      {
        [DebuggerStepThrough]
        get {
          return this[ index ];
        }
        set {
          this[ index ] = value;
        }
      }

      Boolean ICollection<IChannel>.Contains( IChannel item )
      {
        return Contains( item );
      }
      void ICollection<IChannel>.CopyTo( IChannel[] array, int arrayIndex )
      {
        for( int i = 0 ; i < _dev._channels.Length ; ++i )
          array[ i ] = _dev._channels[ i ];
      }
      Int32 IList<IChannel>.IndexOf( IChannel item )
      {
        throw new Exception( "The method or operation is not implemented." );
      }
      IEnumerator<IChannel> IEnumerable<IChannel>.GetEnumerator()
      {
        return ( (IEnumerable<IChannel>)_dev._channels ).GetEnumerator();
      }
      void IList<IChannel>.Insert( Int32 index, IChannel item )
      {
        throw new NotSupportedException( "Collection is read only." );
      }
      void IList<IChannel>.RemoveAt( Int32 index )
      {
        throw new NotSupportedException( "Collection is read only." );
      }

      void ICollection<IChannel>.Add( IChannel item )
      {
        throw new NotSupportedException( "Collection is read only." );
      }
      void ICollection<IChannel>.Clear()
      {
        throw new NotSupportedException( "Collection is read only." );
      }
      bool ICollection<IChannel>.Remove( IChannel item )
      {
        throw new NotSupportedException( "Collection is read only." );
      }

      Boolean ICollection<IChannel>.IsReadOnly
      {
        get {
          return true;
        }
      }

      IEnumerator IEnumerable.GetEnumerator()
      {
        return _dev._channels.GetEnumerator();
      }

      public Boolean Contains( IChannel item )
      {
        throw new Exception( "The method or operation is not implemented." );
      }
    }
    /// <summary>
    /// One input channel. Setting Enabled, or a HardwareRange with a new code, sends the channel to
    /// the driver at once. Thresholds and direction are used only when SetChannels builds the
    /// trigger.
    /// </summary>
    public sealed class PS4000Channel: IChannel, Velbebex.Devices.Triggers.ITriggerSource, IProbeSource
    {
      public enum PS4000Probes
      {
        OpticalSensor = 0,
        ResistanceMeasurement = 1,
        VibrationSensor = 2
      }
      internal enum ProbeIndexes
      {
        None = 13,

        PS4000P1 = 14,
        PS4000P10 = 15,
        TA122 = 16,
        PS4000VibrationSensor = 17,
        Reserved1 = 18,
        TA108 = 19,
        TA116 = 20,
        TA118 = 21,
        TA129 = 22,
        Reserved2 = 23,
        TA132 = 24,
        TA134 = 25,
        TA167 = 26,
        TA168 = 27,
        TA169 = 28,
        TA170 = 29,
        TA228 = 30,
      };
      internal readonly PS4000 device;
      internal readonly int channelIndex;
      internal readonly String name;

      private readonly BrivaVik.Ranges.RangeD[] _voltRanges;
      internal bool _enable;
      internal IProbe _probe;
      internal bool _useDC;
      /// <summary>
      /// Holds the ChannelRange code, raised by 18 while a vibration-sensor probe is attached.
      /// </summary>
      internal ChannelRange _hardwareRange;
      internal Velbebex.Common.Dal.Settings.TriggerThresholdDirection _direction;

      /// <summary>
      /// Stays empty unless the constructor finds the built-in probe channel or a current source.
      /// </summary>
      private readonly IProbe[] builtInProbes = new IProbe[ ] { };

      private double _upperThreshold;
      private double _lowerThreshold;
      private double _hysteresis;

      public String Name { get { return name; } }
      public BrivaVik.Ranges.RangeD[] AvailableRanges { get { return _voltRanges; } }
      public Boolean Enabled
      {
        get
        {
          return _enable;
        }
        set
        {
          _enable = value;
          UpdateSettings();
        }
      }
      /// <summary>
      /// Range as seen through the probe. The getter converts the hardware range with
      /// Probe.Convert; the setter maps the requested range back to a code through InvConvert and
      /// stores it via HardwareRange.
      /// </summary>
      public BrivaVik.Ranges.RangeD Range
      {
        get
        {
          if( Probe!=null )
            return Probe.Convert( HardwareRange );
          else
            return HardwareRange;
        }
        set
        {
          HardwareRange = ChannelRangeConverter.ToRange( VelbebexChannelRange( value ) );
        }
      }

      public BrivaVik.Ranges.RangeD HardwareRange
      {
        get {
          // With a vibration-sensor probe the stored code is 18 above the table index: code 26
          // reads VoltRanges[8], ±5 V.
          if( Probe is TPS4000ChannelProbe )
            if( ( (TPS4000ChannelProbe)Probe ).Type == PS4000Probes.VibrationSensor )
              return new BrivaVik.Ranges.RangeD( VoltRanges[ (int)_hardwareRange-18 ] );
          return new BrivaVik.Ranges.RangeD( VoltRanges[ (int)_hardwareRange ] );
        }
        set
        {
          // Looks for an exact match in VoltRanges from index 2 upward and stores its index as the
          // code; an unchanged code skips the driver call. A vibration sensor adds 18, an optical
          // sensor keeps the plain code, and other built-in probe types throw.
          for( int i = 2 ; i < VoltRanges.Length ; i++ )
          {
            if( VoltRanges[ i ] == value )
            {
              if( _hardwareRange != (ChannelRange)i )
              {
                _hardwareRange = (ChannelRange)i;
                if( Probe is TPS4000ChannelProbe )
                  switch( ( (TPS4000ChannelProbe)Probe ).Type ) {
                    case PS4000Probes.OpticalSensor:
                      break;
                    case PS4000Probes.VibrationSensor:
                      _hardwareRange = (ChannelRange)( (int)_hardwareRange + 18 );
                      break;
                    default:
                      throw new NotSupportedException( "Probe not supported." );
                  }
                UpdateSettings();
              }
              return;
            }
          }
          throw new ArgumentOutOfRangeException( "value", "HardwareRange range not available" );
        }
      }
      public IProbe Probe
      {
        get {
          return _probe;
        }
        // Swapping between a vibration sensor and any other probe moves the stored code by 18 in
        // the matching direction, so the selected voltage span stays the same.
        set
        {
          IProbe oldProbe = _probe;
          if( _probe != value ) {
            _probe = value;
            bool wasSensor = oldProbe is TPS4000ChannelProbe  &&  ( (TPS4000ChannelProbe)oldProbe ).Type == PS4000Probes.VibrationSensor;
            bool isSensor = _probe is TPS4000ChannelProbe  &&  ( (TPS4000ChannelProbe)_probe ).Type == PS4000Probes.VibrationSensor;
            // When the new probe is a vibration sensor and the old probe was not, the code is
            // shifted up into the sensor band.
            if( isSensor  &&  !wasSensor ) {
              _hardwareRange = (ChannelRange)( (int)_hardwareRange + 18 );
            }
            else if( wasSensor  &&  !isSensor ) {
              _hardwareRange = (ChannelRange)( (int)_hardwareRange - 18 );
            }
          }
        }
      }

      /// <summary>
      /// Maps the channel's direction setting to the driver's value. Anything other than Rising or
      /// Falling throws when SetChannels reads it for a channel trigger.
      /// </summary>
      internal Definitions.ThresholdDirection trigDir
      {
        get
        {
          switch( _direction )
          {
            case Velbebex.Common.Dal.Settings.TriggerThresholdDirection.Rising:
              return Definitions.ThresholdDirection.RISING;
            case Velbebex.Common.Dal.Settings.TriggerThresholdDirection.Falling:
              return Definitions.ThresholdDirection.FALLING;
            default:
              throw new ConverterException( String.Format( "Unknown mode: {0} ({1})", _direction, (int)_direction ) );
          }
        }
      }

      internal short upperThreshold
      {
        get { return calculateThreshold( UpperThreshold ); }
      }
      internal short lowerThreshold
      {
        get { return calculateThreshold( LowerThreshold ); }
      }
      internal UInt16 hysteresis
      {
        get { return (UInt16)calculateThreshold( _hysteresis ); }
      }

      public double UpperThreshold
      {
        get { return _upperThreshold; }
        set
        {
          // Rejects thresholds outside the probe-converted Range. The stored volts are turned into
          // counts only when SetChannels reads upperThreshold.
          if( Range.Excludes( value ) )
            throw new ArgumentOutOfRangeException( "value" );
          if( _upperThreshold != value )
          {
            _upperThreshold = value;
          }
        }
      }

      public double LowerThreshold
      {
        get { return _lowerThreshold; }
        set
        {
          if( Range.Excludes( value ) )
            throw new ArgumentOutOfRangeException( "value" );
          if( _lowerThreshold != value )
          {
            _lowerThreshold = value;
          }
        }
      }
      /// <summary>
      /// Starts disabled at the 20 V code. The probe channel of unit 4323 offers an optical sensor.
      /// Other channels ask the driver for a current source and, if one is present, offer vibration
      /// and resistance probes. Driver errors here are traced rather than thrown, so the channel is
      /// still created.
      /// </summary>
      internal PS4000Channel( PS4000 device, int index, String name )
      {
        this.device = device;
        this.channelIndex = index;
        this.name = name;
        _voltRanges = VoltRanges;
        _hardwareRange = ChannelRange.Range_20V;

        if( device._variant == 4323 && index == intelligentProbeChannelIndex( device._subVariant ) ) {
          builtInProbes = new IProbe[] { new TPS4000ChannelProbe( PS4000Probes.OpticalSensor ) };
        } else {
          StandardDriverStatusCode driverStatus = StandardDriverStatusCode.VELBEBEX_OK;
          try {
            short channelHasCurrentSource = 0;
            // OK and NOT_USED are both accepted without a trace. Other codes are logged, but the
            // out value is still checked below.
            switch( driverStatus = HasCurrentSource( this.device.handle, (Definitions.Channel)index, out channelHasCurrentSource ) ) {
              case StandardDriverStatusCode.VELBEBEX_OK:
              case StandardDriverStatusCode.VELBEBEX_NOT_USED:
                break;
              default:
                Tracer.WriteLine( TraceLevel.Info, String.Format( "Error:new PS4000Channel(device={0},index={1}): ps4000HasCurrentSource() returned {2} ({3})", device, index, driverStatus, (Int32)driverStatus ), true );
                break;
            }
            if( channelHasCurrentSource != 0 ) {
              Tracer.WriteLine( TraceLevel.Info, String.Format( "new PS4000Channel(device={0},index={1}): Channel has current source.", device, index ), true );
              builtInProbes =
                new IProbe[ ] {
                  new TPS4000ChannelProbe( PS4000Probes.VibrationSensor ),
                  new TPS4000ChannelProbe( PS4000Probes.ResistanceMeasurement )
                };
            }
          }
          catch( Exception e ) {
            Tracer.WriteLine( TraceLevel.Info, String.Format( "Error:new PS4000Channel(device={0},index={1}): ps4000HasCurrentSource() threw {2}.", device, index, e.GetType().Name ), true );
            Tracer.WriteLine( TraceLevel.Info, String.Format( "Error:"+e.ToString() ), true );
          }
        }

        _enable = false;
      }

      public void Set( ChannelRange voltRange, ChannelCouplings dc )
      {
        throw new NotImplementedException( "Only needs to be used for intelligent probes." );
      }
      /// <summary>
      /// The range goes through HardwareRange, which sends the channel to the driver if the code
      /// changed; _useDC is assigned after that call.
      /// </summary>
      public void Set( BrivaVik.Ranges.RangeD range, ChannelCouplings coupling )
      {
        HardwareRange = ChannelRangeConverter.ToRange( VelbebexChannelRange( range ) );
        _useDC = coupling == ChannelCouplings.DC;
      }
      public void Enable()
      {
        Enabled = true;
      }
      public void Disable()
      {
        Enabled = false;
      }
      /// <summary>
      /// Matches by Name, which is the probe type's enum name, such as VibrationSensor.
      /// </summary>
      public IProbe GetBuiltInProbe( String name )
      {
        foreach( IProbe probe in builtInProbes )
          if( probe.Name==name )
            return probe;
        return null;
      }

      /// <summary>
      /// Without a probe, the range maps directly to a code. With one, it is first converted back
      /// through the probe and then mapped with FromProbeRange.
      /// </summary>
      private ChannelRange VelbebexChannelRange( BrivaVik.Ranges.RangeD range )
      {
        if( _probe == null )
          return ChannelRangeConverter.FromRange( range );
        return ChannelRangeConverter.FromProbeRange( _probe.InvConvert( range ) );
      }
      /// <summary>
      /// Scales volts to counts against the top of Range and clamps the result to ±32764. 2.5 V on
      /// a ±5 V range gives 16383.5, rounded to the even value 16384; 5 V gives 32767, clamped to
      /// 32764.
      /// </summary>
      private short calculateThreshold( Double voltage )
      {
        return (short)limitRange.Limit( (Int32)Math.Round( voltage / Range.High * 32767.0 ) );
      }

      /// <summary>
      /// Sends this channel's enable, coupling and range to the driver at once. A disabled channel
      /// is sent as off, with DC off and the 100 V range.
      /// </summary>
      private void UpdateSettings()
      {
        StandardDriverStatusCode driverStatus =
          _enable
            ? global::Velbebex.Drivers.PS4000.SetChannel( device.handle, (Definitions.Channel)channelIndex, (BOOL)true, (BOOL)_useDC, _hardwareRange )
            : global::Velbebex.Drivers.PS4000.SetChannel( device.handle, (Definitions.Channel)channelIndex, (BOOL)false, (BOOL)false, ChannelRange.Range_100V );
        device.CheckDriverStatus( driverStatus );
      }

      #region Inner Classes
      /// <summary>
      /// Built-in probe marker. Every conversion returns its input, so it changes no values; only
      /// its Type matters, to SetChannels and to the range-code logic.
      /// </summary>
      [DebuggerDisplay( "Probe: {Name}" )]
      internal class TPS4000ChannelProbe: IProbe
      {
        public readonly PS4000Probes Type;
        public String Name { get { return Type.ToString(); } }
        public TPS4000ChannelProbe( PS4000Probes type )
        {
          this.Type = type;
        }
        public BrivaVik.Signals.Signal ConvertI( BrivaVik.Signals.Signal a )
        {
          return a;
        }
        public BrivaVik.Ranges.RangeD Convert( BrivaVik.Ranges.RangeD a )
        {
          return a;
        }
        public BrivaVik.Ranges.RangeD InvConvert( BrivaVik.Ranges.RangeD a )
        {
          return a;
        }
      }
      #endregion
    }
    /// <summary>
    /// Trigger settings object. It writes direction and threshold into every channel, and
    /// SetChannels reads them back when the source is a channel.
    /// </summary>
    private sealed class PS4000Trigger: ITrigger
    {
      public static readonly Velbebex.Devices.Triggers.ITriggerSource NoTriggerSource = new NoTrigger();

      private PS4000 device;
      private Double  // in volts
        _threshold;
      private Definitions.ThresholdDirection direction = Definitions.ThresholdDirection.RISING;
      private Double
        _autoTrigger;
      private Velbebex.Devices.Triggers.ITriggerSource _source = NoTriggerSource;

      public Velbebex.Common.Dal.Settings.TriggerThresholdDirection Mode
      {
        // Maps Falling to Falling and every other mode to Rising, then copies that direction to
        // every channel, so each channel's direction ends up Rising or Falling.
        set
        {
          Definitions.ThresholdDirection d = Definitions.ThresholdDirection.RISING;

          switch( value )
          {
            case Velbebex.Common.Dal.Settings.TriggerThresholdDirection.Rising:
              d = Definitions.ThresholdDirection.RISING;
              break;
            case Velbebex.Common.Dal.Settings.TriggerThresholdDirection.Falling:
              d = Definitions.ThresholdDirection.FALLING;
              break;
          }

          if( direction != d )
            direction = d;

          for( int i = 0 ; i < device._channels.Length ; i++ )
            device._channels[ i ]._direction =
              d == Definitions.ThresholdDirection.FALLING
                ? Velbebex.Common.Dal.Settings.TriggerThresholdDirection.Falling
                : Velbebex.Common.Dal.Settings.TriggerThresholdDirection.Rising;
        }
      }
      /// <summary>
      /// Auto-trigger time that SetChannels multiplies by 1000 for the driver.
      /// </summary>
      public Double AutoTrigger
      {
        get { return _autoTrigger; }
        set { _autoTrigger = value; }
      }
      public Velbebex.Devices.Triggers.ITriggerSource Source
      {
        get {
          return _source;
          }
        set
        {
          if( _source!=value ) {
            _source = value;
          }
        }
      }
      public Double Value
      {
        // Sets both thresholds of every channel to the value clamped into that channel's Range, so
        // channels with different ranges may get different thresholds. Setting the current value
        // again does nothing.
        set
        {
          if( _threshold != value )
          {
            _threshold = value;

            for( int i = 0 ; i < device._channels.Length ; i++ )
            {
              device._channels[ i ].UpperThreshold = device._channels[ i ].Range.Limit( value );
              device._channels[ i ].LowerThreshold = device._channels[ i ].Range.Limit( value );
            }
          }
        }
      }
      public PS4000Trigger( PS4000 device )
      {
        this.device = device;
      }
    }
    /// <summary>
    /// Sampling rate, sample count and aggregation for the device. The rate is stored as a driver
    /// timebase id, and a change of rate or count sends the memory segment count to the driver
    /// again.
    /// </summary>
    public sealed class PS4000TimeBase: ITimeBase
    {
      public PS4000TimeBase( PS4000 device )
      {
        this.device = device;
      }
      internal PS4000 device;

      public BrivaVik.Ranges.RangeD RateLimits
      {
        get
        {
          // The rate limit is the block maximum divided by the enabled channel count, taken as at
          // least 1, so with no channel enabled the full rate is allowed.
          return new BrivaVik.Ranges.RangeD( 0, (Double)device.capabilities.MaxSamplingRateBlock / Math.Max( 1, device.enabledChannelCount ) );
        }
      }
      internal uint timebaseId;
      internal short oversample;
      /// <summary>
      /// Only the timebase id is stored, so reading back gives the rate of that id rather than the
      /// exact value set.
      /// </summary>
      public Double Rate
      {
        get { return GetRate( timebaseId ); }
        set
        {
          if( Double.IsNaN( value ) )
            throw new ArgumentException( "Rate must not be set to NaN", "value" );
          if( RateLimits.Excludes( value ) )
            throw new ArgumentOutOfRangeException( "value" );

          uint d = SetRate( value );
          if( timebaseId != d )
          {
            timebaseId = d;
            PS4000TimeBase_StateChanged( this, null );
          }
        }
      }

      public BrivaVik.Ranges.RangeL CountLimits
      {
        get
        {
          return new BrivaVik.Ranges.RangeL( 0, device.capabilities.MemoryLength/ Math.Max( 1, device.enabledChannelCount ) );
        }
      }
      internal uint totalSamples;
      public Int64 Count
      {
        get
        {
          return totalSamples;
        }
        set
        {
          if( CountLimits.Excludes( value ) )
            throw new ArgumentOutOfRangeException( "value" );
          // Widens the uint total before comparing with the long value; only a change triggers the
          // segment update.
          if( (long)Convert.ToUInt64( totalSamples ) != value )
          {
            totalSamples = (uint)value;
            PS4000TimeBase_StateChanged( this, null );
          }
        }
      }
      private BrivaVik.Ranges.RangeI AggregationLimits
      {
        get
        {
          // Aggregation must lie between 1 and totalSamples, so Count has to be set before a
          // larger Aggregation.
          return new BrivaVik.Ranges.RangeI( 1, (int)totalSamples );
        }
      }
      internal int aggregation = 1;
      public Int32 Aggregation {
        get {
          return aggregation;
        }
        set {
          if( AggregationLimits.Excludes( value ) )
            throw new ArgumentOutOfRangeException( "value" );
          if( aggregation != value )
            aggregation = value;
        }
      }

      internal Int32 preTriggerSamples
      {
        // Half the samples go before the trigger, rounded to even: 1001 samples give Round(500.5)
        // = 500 before the trigger and 501 after.
        get { return (Int32)Math.Round( totalSamples*.5 ); }
      }
      internal Int32 postTriggerSamples
      {
        get { return (Int32)( (long)Convert.ToUInt64( totalSamples ) - preTriggerSamples ); }
      }

      public void Set( Double rate, Int64 count )
      {
        Set( rate, count, 1 );
      }
      /// <summary>
      /// Validates and applies the rate before the count, and sends a single segment update if
      /// either one changed.
      /// </summary>
      public void Set( Double rate, Int64 count, Int32 oversample )
      {
        Boolean changed = false;

        if( RateLimits.Excludes( rate ) )
          throw new ArgumentOutOfRangeException( "rate" );
        uint id = SetRate( rate );
        if( timebaseId != id )
        {
          changed = true;
          timebaseId = id;
        }

        if( CountLimits.Excludes( count ) )
          throw new ArgumentOutOfRangeException( "count" );
        if( (long)Convert.ToUInt64( totalSamples ) != count )
        {
          changed = true;
          totalSamples = (uint)count;
        }

        if( changed )
          PS4000TimeBase_StateChanged( this, null );
      }

      /// <summary>
      /// With M the block maximum, timebase ids 0 to 2 give M, M/2 and M/3. From id 3 the rate is
      /// M/4/(id-1), so id 3 gives M/8 and id 4 gives M/12.
      /// </summary>
      private Double GetRate( UInt32 a )
      {
        if( a < 3 )
          return (Double)device.capabilities.MaxSamplingRateBlock/( a+1 );
        else
          return (Double)device.capabilities.MaxSamplingRateBlock/4/( a+1-2 );
      }
      /// <summary>
      /// Picks an id by rounding up, toward the slower rate: M/2 gives id 1; M/2.5 gives
      /// ceil(2.5)-1 = 2, which is M/3; M/8 takes the lower branch, ceil(2)-1+2 = 3.
      /// </summary>
      private uint SetRate( Double a )
      {
        if( a>=(Double)device.capabilities.MaxSamplingRateBlock/4 )
          return (uint)Math.Ceiling( device.capabilities.MaxSamplingRateBlock/a ) - 1;
        else
          return (uint)Math.Ceiling( device.capabilities.MaxSamplingRateBlock/4/a ) - 1 + 2;
      }

      /// <summary>
      /// Sends memorySegments to the driver; maxSamples and the returned status are not used.
      /// </summary>
      private void PS4000TimeBase_StateChanged( object sender, EventArgs e )
      {
        Int32 maxSamples;

        Drivers.PS4000.MemorySegments( device.handle, device.memorySegments, out maxSamples );
      }
    }
    #endregion
    #endregion
    #endregion
  }
}
