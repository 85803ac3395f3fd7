/*
 * Runs a realtime battery discharge capture on a measuring device. StartCapture configures channel
 * A for voltage, channel B for a current clamp and, on suitable four-channel devices, channels C
 * and D for extra voltages. Each timer tick pulls a new block of data, appends it to the voltage
 * and current signals, shows live readings and moves a phase machine from Idle through Start,
 * Cranking, Settle and Measure to Complete. StopCapture stops the device, fetches the full record,
 * trims it around the detected discharge and hands the signals to the view.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Dal.DeviceProbes;
using Velbebex.Common.DalDefinitions;
using Velbebex.Devices;
using NorleFen.DalDefinitions;
using BrivaVik.Measurements;
using BrivaVik.Signals;
using BrivaVik.Units;
using BrivaVik.Ranges;

internal partial class RealtimeCaptureController
{
    /// <summary>
    /// Margin in seconds: StopCapture keeps this much signal before the discharge start and after
    /// the point where the Measure phase began.
    /// </summary>
    private const Double CaptureTimeComplete = 2;            //2
    private const Double CaptureTimeDischargeTestFirst = 50000;  //50000
    private const Double CaptureTimeDischargeTestSecond = 5;    //5
    private const Double CaptureTimeEnd = 2;                 //2

    private const Double EndStateCleanTime = 40;             //40 tail time one end

    /// <summary>
    /// Range applied to channel B when the high-resolution clamp is detected; any other probe gets
    /// a ±2000 range.
    /// </summary>
    private const ChannelRange HighResolutionClampRange = (ChannelRange)4010;

    private readonly IConverter _Converter;
    private readonly IAnalyserView _Ui;

    private readonly Timer _Timer;
    private IndicatorForm _IndicatorForm;

    /// <summary>
    /// Holds the signed voltage averaged over the last 0.1 s once Idle saw more than 4 in
    /// magnitude; its sign decides which direction Start looks for the drop.
    /// </summary>
    private Double _StartOfDischargeCurrent;
    private Double _StartOfDischargeTime;
    /// <summary>
    /// In Settle this holds the previous tick's absolute voltage average, so a falling reading can
    /// be spotted from one tick to the next.
    /// </summary>
    private Double _EndOfCaptureTime;
    private Phase _DischargeState;
    /// <summary>
    /// Signal end time at which Settle moved to Measure; used for the Measure exit test and for the
    /// end of the trimmed record.
    /// </summary>
    private Double _CaptureOffset;
    /// <summary>
    /// Lower bound the settle voltage must stay above to move to Measure; set through
    /// SetMinimumLevel.
    /// </summary>
    private Double _ThresholdCurrent;
    private Boolean _Capturing;
    private Signal1 _VoltageSignal;
    private Signal1 _CurrentSignal;
    private Signal1[] _ExtraSignals;
    private Double _WindowLength;


    public RealtimeCaptureController(IAnalyserView containerFormTag, IConverter converter)
    {
        // Default window of 5 s; StopCapture keeps at least 10 s of data regardless.
        WindowLength = 5;
        // Two slots for channels C and D; they stay null unless the device returns four signals.
        ExtraSignals = new Signal1[2];
        _Ui = containerFormTag;
        _Converter = converter;

        _Timer = new Timer();
        _Timer.Tick += OnTimerTick;
    }

    public Boolean IsRunning
    {
        get
        {
            return _Capturing;
        }
        private set
        {
            _Capturing = value;
        }
    }

    public Signal1 VoltageSignal
    {
        get
        {
            return _VoltageSignal;
        }
        private set
        {
            _VoltageSignal = value;
        }
    }

    public Signal1 CurrentSignal
    {
        get
        {
            return _CurrentSignal;
        }
        private set
        {
            _CurrentSignal = value;
        }
    }

    public Signal1[] ExtraSignals
    {
        get
        {
            return _ExtraSignals;
        }
        private set
        {
            _ExtraSignals = value;
        }
    }

    public Boolean IsDeviceActive
    {
        get
        {
            return _Converter != null && (_Converter.State == DeviceStates.Opened || _Converter.State == DeviceStates.Running);
        }
    }

    public Double WindowLength
    {
        get { return _WindowLength; }
        set { _WindowLength = value; }
    }

    /// <summary>
    /// Stores the threshold and starts the discharge capture only when none is running; while a
    /// capture runs, only the threshold changes.
    /// </summary>
    public void SetMinimumLevel(Double currentEnd)
    {
        _ThresholdCurrent = currentEnd;
        if (!IsRunning)
        {
            StartCaptureDischarge();
        }
    }

    public void StopIfRunning()
    {
        if (IsRunning)
            StopCapture();
    }

    public void ResetCapture()
    {
        // StopCapture returns early when nothing runs, so the result is cleared and the
        // interruption reported either way.
        StopCapture();
        _Ui.ClearResult();
        _Ui.OnMessage(this, new MessageEventArgs(BatteryTest.Properties.Resources.MessageInterruptedByUser));
    }

    /// <summary>
    /// Configures the device channels and reports the current running state to the view; without a
    /// converter it returns at once.
    /// </summary>
    public void StartCapture()
    {
        if (_Converter == null)
            return;

        _Converter.DisableAllChannels();
        // NoTrigger, so acquisition does not wait for a trigger event.
        _Converter.Trigger.Source = new NoTrigger();

        // A: Voltage 
        _Converter.Channel[0].Set(new RangeD(-50, 50), ChannelCouplings.DC);
        _Converter.Channel[0].Enable();

        //B: Discharge Current
        IDeviceProbeStatus[] probeStatuses = _Converter.GetChannelProbeStatuses();
        // The clamp path is taken only when channel B reports the CL006 probe and that probe is
        // both connected and powered; otherwise channel B gets the 2000 A clamp settings.
        Boolean isHighResolutionClamp = probeStatuses != null && probeStatuses[1]?.ProbeName == VelbebexConnectProbe.CL006 &&
            _Converter.GetChannelProbeStatuses()[1].IsConnected && _Converter.GetChannelProbeStatuses()[1].IsPowered;

        if (isHighResolutionClamp)
        {
            if (_Converter.Channel[1] is IProbeSource probeSource)
            {
                probeSource.Probe = Probes.PibowCurrentClamp;
            }

            _Converter.Channel[1].Set(HighResolutionClampRange, ChannelCouplings.DC);
        }
        else
        {
            if (_Converter.Channel[1] is IProbeSource probeSource)
            {
                probeSource.Probe = Probes.CurrentClamp2000A;
            }

            _Converter.Channel[1].Set(new RangeD(-2000, 2000), ChannelCouplings.DC);
        }

        _Converter.Channel[1].Enable();

        // Channels C and D are set only on four-channel devices whose product type is not "4323".
        if (_Converter.Channel.Count == 4 && _Converter.Information.ProductType != "4323")
        {
            // C: differential voltage 
            _Converter.Channel[2].Set(new RangeD(-50, 50), ChannelCouplings.DC);
            _Converter.Channel[2].Enable();

            // D: differential voltage 
            _Converter.Channel[3].Set(new RangeD(-50, 50), ChannelCouplings.DC);
            _Converter.Channel[3].Enable();
        }

        _Ui.RunningChanged(IsRunning, IsDeviceActive);
    }

    private void StopCapture()
    {
        // Returning here makes repeated calls harmless.
        if (!IsRunning)
            return;

        // Disabling the timer first keeps a pending tick from reading data while the device is
        // being stopped.
        _Timer.Enabled = false;
        IsRunning = false;
        if (_Converter != null)
        {
            if (_Converter.State != DeviceStates.Opened)
                _Converter.Stop();
            try
            {
                _Converter.TimeBase.Aggregation = 1;

                Signal[] dataSignals = _Converter.GetData();
                // The realtime voltage signal's X offset is copied onto every fetched signal, so
                // the final record shares its time axis; without a realtime signal the offset is
                // 0.
                Double captureOffset = 0;
                if (_VoltageSignal != null)
                    captureOffset = _VoltageSignal.OffsetX;

                if (dataSignals[0] != null)
                    dataSignals[0].OffsetX = captureOffset;

                // Example: discharge start 1.5 s, WindowLength 5, Measure offset 12 s gives
                // dataStart = max(0, -0.5) = 0 and dataEnd = max(0 + 10, 12 + 2) = 14.
                Double dataStart = Math.Max(0, _StartOfDischargeTime - CaptureTimeComplete);
                Double dataEnd = Math.Max(dataStart + Math.Max(10, WindowLength), _CaptureOffset + CaptureTimeComplete);

                _VoltageSignal = (Signal1)dataSignals[0];
                _VoltageSignal.Truncate(dataStart, dataEnd);

                if (dataSignals[1] != null)
                    dataSignals[1].OffsetX = captureOffset;

                _CurrentSignal = (Signal1)dataSignals[1];
                _CurrentSignal.Truncate(dataStart, dataEnd);

                // Channels C and D are passed on untrimmed, and only when the device returned four
                // signals.
                if ((dataSignals.Length == 4) && (ExtraSignals.Length != 0))
                {
                    if (dataSignals[2] != null)
                        dataSignals[2].OffsetX = captureOffset;

                    ExtraSignals[0] = (Signal1)dataSignals[2];

                    if (dataSignals[3] != null)
                        dataSignals[3].OffsetX = captureOffset;

                    ExtraSignals[1] = (Signal1)dataSignals[3];
                }

                _Ui.UpdateSignalView(_VoltageSignal, _CurrentSignal, ExtraSignals);
            }
            catch (ConverterDisconnectedException)
            {
                // A disconnected device is closed; the signals keep whatever they held before.
                _Converter.Close();
            }
            catch (ConverterHasNoDataException)
            {
                // With no data, every signal reference is cleared so the view and later readers
                // see no stale capture.
                _VoltageSignal = null;
                _CurrentSignal = null;
                if (ExtraSignals.Length != 0)
                {
                    ExtraSignals[0] = null;
                    ExtraSignals[1] = null;
                }

                _Ui.ClearSignalView();
            }
            catch (Exception exception)
            {
                Tracer.WriteException(TraceLevel.Warning, "Error Stop Realtime", exception, true);
            }

            // Runs after any outcome of the fetch, so the live readouts never show values from a
            // stopped capture.
            _Ui.SetRealtimeValues(BatteryTest.Properties.Resources.CaptionChannelANotApplicable, BatteryTest.Properties.Resources.CaptionChannelBNotApplicable);
        }

        if (_IndicatorForm.Visible)
            _IndicatorForm.Close();

        _Ui.RunningChanged(IsRunning, IsDeviceActive);
    }

    private void OnTimerTick(Object sender, EventArgs e)
    {
        // The timer is off while a tick runs and turned back on in finally, so a slow tick cannot
        // overlap the next; after a stop, later ticks return at the IsRunning check.
        _Timer.Enabled = false;

        try
        {
            if ((_Converter == null) || !IsRunning)
                return;

            // A device back in the Opened state has stopped acquiring, so the capture is
            // finalised.
            if (_Converter.State == DeviceStates.Opened)
            {
                StopCapture();
                return;
            }

            if (!_Converter.IsDataAvailable)
                return;

            Signal[] signals = _Converter.GetData();
            if (signals[1] == null || signals[0] == null)
                return;

            if (_CurrentSignal == null)
            {
                // Created once, sized for TimeBase.Count / Aggregation samples and emptied; every
                // later block is fed in through WriteC.
                _CurrentSignal = (Signal1)signals[1].CloneEmpty((Int32)(_Converter.TimeBase.Count / _Converter.TimeBase.Aggregation));
                _CurrentSignal.Length = 0;
            }

            _CurrentSignal.WriteC(signals[1].Data);
            _CurrentSignal.UnwrapC();

            if (_CurrentSignal.Length > 0)
            {
                // Live channel B reading: the current value at the end of the signal, rounded to a
                // whole number.
                _Ui.SetRealtimeValues(
                    null,
                    String.Format(
                        BatteryTest.Properties.Resources.StartTestChannelB,
                        StaticUnits.Current.ToString(
                            Math.Round(_CurrentSignal.GetValue(_CurrentSignal.RangeX.High)),
                            SIPrefix.NoPrefix)));
            }

            if (_VoltageSignal == null)
            {
                _VoltageSignal = (Signal1)signals[0].CloneEmpty((Int32)(_Converter.TimeBase.Count / _Converter.TimeBase.Aggregation));
                _VoltageSignal.Length = 0;
            }

            _Ui.UpdateSignalView(_VoltageSignal, _CurrentSignal, null);

            _VoltageSignal.WriteC(signals[0].Data);
            _VoltageSignal.UnwrapC();

            if (_VoltageSignal.Length <= 0)
                return;

            // Live channel A reading: the voltage at the end of the signal, rounded to one
            // decimal.
            _Ui.SetRealtimeValues(
                String.Format(
                    BatteryTest.Properties.Resources.StartTestChannelA,
                    StaticUnits.Voltage.ToString(
                        Math.Round(_VoltageSignal.GetValue(_VoltageSignal.RangeX.High), 1),
                        SIPrefix.NoPrefix)), null);

            switch (_DischargeState)
            {
                case Phase.Idle:
                    // Needs more than 0.1 s of signal so the average covers a full 0.1 s window; a
                    // reading of 12.6 or -12.6 moves to Start, while 3.9 stays Idle.
                    if (_VoltageSignal.RangeX.Length > 0.1)
                    {
                        double measuredInitialVoltage = _VoltageSignal.Average(new RangeD(_VoltageSignal.RangeX.High - 0.1, _VoltageSignal.RangeX.High));
                        double testInitialVoltage = Math.Abs(measuredInitialVoltage);
                        if (testInitialVoltage > 4)
                        {
                            _StartOfDischargeCurrent = measuredInitialVoltage;
                            _DischargeState = Phase.Start;
                        }
                    }

                    break;

                case Phase.Start:
                    // For a positive start such as 12.6 the search finds stretches below 11.6; for
                    // -12.6 it finds stretches above -11.6.
                    RangeD[] rangesFirstLong = _StartOfDischargeCurrent > 0
                                                   ? RangeFinder.InRange(_VoltageSignal, new RangeD(Double.NegativeInfinity, _StartOfDischargeCurrent - 1))
                                                   : RangeFinder.InRange(_VoltageSignal, new RangeD(_StartOfDischargeCurrent + 1, Double.PositiveInfinity));
                    RangeD firstLong = null;
                    for (Int32 index = 0; index < rangesFirstLong.Length; index++)
                    {
                        Double extremity = _StartOfDischargeCurrent > 0
                                               ? TurningPoints.FindMinimum((SignalRS)_VoltageSignal, rangesFirstLong[index]).Y
                                               : TurningPoints.FindMaximum((SignalRS)_VoltageSignal, rangesFirstLong[index]).Y;
                        // A stretch counts only if its extreme goes 2 beyond the start (below 10.6
                        // for 12.6) and it lasts more than 0.3 s; a later qualifying stretch
                        // overwrites an earlier one.
                        Boolean isHighEnough = _StartOfDischargeCurrent > 0 ? extremity < _StartOfDischargeCurrent - 2 : extremity > _StartOfDischargeCurrent + 2;

                        if ((rangesFirstLong[index].Length > 0.3) & isHighEnough)
                            firstLong = rangesFirstLong[index];
                    }

                    if (firstLong != null)
                    {
                        // The discharge start time is the low end of that stretch.
                        _StartOfDischargeTime = firstLong.Low;
                        _DischargeState = Phase.Cranking;
                    }

                    break;
                case Phase.Cranking:
                    _IndicatorForm.Message = BatteryTest.Properties.Resources.CaptionCapturing;
                    // With WindowLength 5 and a start at 1.5, Settle begins once the signal spans
                    // at least 5.5 s.
                    if (_VoltageSignal.RangeX.Length - _StartOfDischargeTime >= WindowLength - 1)
                    {
                        _DischargeState = Phase.Settle;
                    }

                    break;
                case Phase.Settle:
                    _IndicatorForm.Message = BatteryTest.Properties.Resources.CaptionWaitingForCharging;
                    Double measuredAverageVoltage = Math.Abs(_VoltageSignal.Average(new RangeD(_VoltageSignal.RangeX.High - 0.1, _VoltageSignal.RangeX.High)));

                    // Needs the reading to fall against the previous tick while staying above the
                    // threshold; on the first Settle tick the previous value is 0, so this cannot
                    // pass before a second tick.
                    if (measuredAverageVoltage < _EndOfCaptureTime
                        && measuredAverageVoltage > _ThresholdCurrent)
                    {
                        _DischargeState = Phase.Measure;
                        _CaptureOffset = _VoltageSignal.RangeX.High;
                    }

                    _EndOfCaptureTime = measuredAverageVoltage;
                    // A full signal buffer ends the capture even if the voltage never settled;
                    // this check runs after the Measure test and overrides it.
                    if (_VoltageSignal.Length >= _VoltageSignal.Data.Length)
                    {
                        _DischargeState = Phase.Complete;
                    }

                    break;

                case Phase.Measure:
                    _IndicatorForm.Message = BatteryTest.Properties.Resources.CaptionFinishing;
                    // Completes only once the window has passed since the discharge start and more
                    // than 4 s have passed since Settle ended.
                    if ((_VoltageSignal.RangeX.High - _StartOfDischargeTime > WindowLength) &&
                        (_VoltageSignal.RangeX.High > _StartOfDischargeTime + WindowLength) &&
                        (_VoltageSignal.RangeX.High > _CaptureOffset + 4))
                    {
                        _DischargeState = Phase.Complete;
                    }

                    break;
                case Phase.Complete:
                    // StopCapture trims and publishes the signals before the view is told the
                    // capture is complete.
                    StopCapture();

                    _IndicatorForm?.Close();
                    _Ui.CaptureComplete();
                    break;
            }
        }
        catch (ConverterDisconnectedException converterDisconnectedException)
        {
            // On disconnect the user is told, the capture is stopped and the device closed before
            // the message reaches the view.
            Tracer.WriteLine(TraceLevel.Info, "Error:" + BatteryTest.Properties.Resources.MessageConverterDisconnected + " - " + converterDisconnectedException, true);
            MessageBox.Show((IWin32Window)_Ui, BatteryTest.Properties.Resources.MessageConverterDisconnected);
            StopCapture();
            _Converter?.Close();
            _Ui.OnMessage(this, new MessageEventArgs(BatteryTest.Properties.Resources.MessageConverterDisconnected));

        }
        finally
        {
            _Timer.Enabled = true;
        }
    }
}
