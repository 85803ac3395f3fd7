/*
 * Runs a timed two-channel capture from a converter and keeps one short window that starts just
 * before a detected voltage rise. Record sets up the converter to stream, shows an indicator
 * window and starts a WinForms timer. Each TimerTick adds the newly streamed data to VoltageSignal
 * and CurrentSignal and moves _state through the CapturePhase steps. When the phases reach
 * Completed, StopCapture reads the data again, trims both signals to CaptureWindow, and the
 * CaptureCompleted event is raised with SignalF copies. IsCapturing decides whether Start begins
 * or ends a capture, and StopCapture does its work only once per capture.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex;
using Velbebex.Common;
using Velbebex.Devices;
using Velbebex.Devices.Triggers;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;
using Timer = System.Windows.Forms.Timer;

/// <summary>
/// Steps that TimerTick moves through in order. Idle waits for a quiet signal and Arming looks for
/// the voltage rise. Capturing and Finishing wait for enough data after the rise, and Completed
/// ends the capture and reports it.
/// </summary>
internal enum CapturePhase
{
    Idle,
    Arming,
    Capturing,
    Ready,
    Finishing,
    Completed
}

internal class CaptureController
{
    /// <summary>
    /// Record passes this to TimeBase.Set with 500000 samples, which at this rate is 10 seconds of
    /// data.
    /// </summary>
    private const double SampleRate = 50000.0;

    /// <summary>
    /// Default for CaptureWindow, the length in seconds of the piece that StopCapture keeps after
    /// trimming.
    /// </summary>
    private const double CaptureLengthSeconds = 0.1;

    private const double RecordAfterRangeEndSeconds = 0.01;

    private const double AProbeMax = 10;

    /// <summary>
    /// TimerTick turns this timer off while it works and back on in its finally block, so one
    /// tick's work is done before the next interval starts.
    /// </summary>
    private readonly Timer _recoveryDisplayTimer;

    /// <summary>
    /// A new window is made for each capture. Its Cancel event ends the capture, and StopCapture
    /// unhooks and closes it.
    /// </summary>
    private IndicatorForm? _recordingWindow;

    private IConverter _converter;

    private CapturePhase _state;

    /// <summary>
    /// Start of the first 6 to 15 V range found by Arming, in seconds on the voltage signal's X
    /// axis. It is NaN until then, and StopCapture's trimmed window begins 0.01 s before it.
    /// </summary>
    private double _stopTime;

    /// <summary>
    /// The indicator window is centred on this form, and the disconnect message box in TimerTick is
    /// owned by it. Start takes the form passed to it only when this is null.
    /// </summary>
    private Form _recoveryCaptureDialog;

    private Action<SignalF, SignalF> _onSignal;

    private bool _isRecording;

    /// <summary>
    /// Holds the streamed voltage while the capture runs. After StopCapture it holds the trimmed
    /// copy read back from the device.
    /// </summary>
    private Signal1? _voltageSignal;

    private Signal1? _currentSignal;

    private double _captureLength;

    /// <summary>
    /// A new Timer starts disabled. Record sets its interval to 100 ms before enabling it, so the
    /// 200 here only applies until then.
    /// </summary>
    public CaptureController(Form recoveryCaptureDialog)
    {
        _captureLength = CaptureLengthSeconds;
        _recoveryCaptureDialog = recoveryCaptureDialog;
        _recoveryDisplayTimer = new Timer { Interval = 200 };
        _recoveryDisplayTimer.Tick += TimerTick;
    }

    public event Action<SignalF, SignalF> CaptureCompleted
    {
        add => _onSignal += value;
        remove => _onSignal -= value;
    }

    public bool IsCapturing
    {
        get => _isRecording;
        private set => _isRecording = value;
    }

    public Signal1? VoltageSignal
    {
        get => _voltageSignal;
        private set => _voltageSignal = value;
    }

    public Signal1? CurrentSignal
    {
        get => _currentSignal;
        private set => _currentSignal = value;
    }

    /// <summary>
    /// False when no converter has been set.
    /// </summary>
    public bool IsConverterActive => _converter is { State: DeviceStates.WaitingForTrigger or DeviceStates.Capturing };

    public double CaptureWindow
    {
        get => _captureLength;
        set => _captureLength = value;
    }

    /// <summary>
    /// Record only starts the device and shows the indicator when this has been set.
    /// </summary>
    public IConverter Converter
    {
        set => _converter = value;
    }

    /// <summary>
    /// Starts a capture when none is running, and otherwise ends the running one early with the
    /// data streamed so far. stopTime is only used by Record for the channel 1 probe; the stop
    /// point used for trimming comes from TimerTick.
    /// </summary>
    public void Start(double stopTime, Form? theForm = null)
    {
        if (_recoveryCaptureDialog == null && theForm != null)
        {
            _recoveryCaptureDialog = theForm;
        }

        if (!IsCapturing)
        {
            Record(stopTime);
        }
        else
        {
            StopCapture();
        }
    }

    /// <summary>
    /// Unlike Start, this never begins a capture.
    /// </summary>
    public void Abort()
    {
        if (IsCapturing)
        {
            StopCapture();
        }
    }

    protected virtual void OnCaptureCompleted(SignalF voltage, SignalF current)
    {
        _onSignal?.Invoke(voltage, current);
    }

    /// <summary>
    /// Clears the previous result, then sets up the converter from scratch and starts streaming. A
    /// disconnect during setup closes the converter, shows a message and leaves IsCapturing false.
    /// </summary>
    private void Record(double stopTime)
    {
        // Set State
        _state = CapturePhase.Idle;
        VoltageSignal = null;
        CurrentSignal = null;
        _stopTime = double.NaN;

        // The dialog must be set by now, from the constructor or from Start. Example of the
        // centring: with a 600-wide dialog at Left 100 and a 200-wide window, Left = 100 + (600 -
        // 200) / 2 = 300.
        _recordingWindow = new IndicatorForm();
        _recordingWindow.Cancel += Cancel;
        _recordingWindow.Left = _recoveryCaptureDialog.Left
                                + (_recoveryCaptureDialog.Width - _recordingWindow.Width) / 2;
        _recordingWindow.Top = _recoveryCaptureDialog.Top
                               + (_recoveryCaptureDialog.Height - _recordingWindow.Height) / 2;
        _recordingWindow.ProgressStyle = ProgressBarStyle.Marquee;
        _recordingWindow.Message = "Attempt to start engine...";

        //Start Oscilloscope recording
        if (_converter != null)
        {
            try
            {
                _converter.Stop();
                _converter.DisableAllChannels();
                // With no trigger source the capture runs freely. If TimerTick finds the device in
                // WaitingForTrigger, it stops the capture.
                _converter.Trigger.Source = new NoTrigger();

                // Channel 0 gives the voltage signal and uses a ±20 V DC range.
                _converter.Channel[0].Set(new RangeD(-20, 20), ChannelCouplings.DcVolts);
                _converter.Channel[0].Enable();

                // For Velbebex devices, it's nice to set the device ranges appropriately to the actual probe itself.
                if (_converter.Channel[1] is IProbeSource probeSource)
                {
                    probeSource.Probe = new Probe("Current Clamp", new Current(stopTime));
                }

                // Channel 1 gives the current signal, with a range of ±AProbeMax * 10 = ±100.
                _converter.Channel[1].Set(new RangeD(-AProbeMax * 10.0, AProbeMax * 10.0), ChannelCouplings.DcVolts);
                _converter.Channel[1].Enable();

                _converter.CaptureMode = CaptureModes.StreamingFiniteSamples;

                int samples = 500000;

                // The aggregation is 500000 / 1000 = 500 while streaming. StopCapture sets it back
                // to 1 before it reads the data.
                _converter.TimeBase.Set(SampleRate, samples);

                // Take one sample for every 1,000 (real-time capture)
                _converter.TimeBase.Aggregation = samples / 1000;

                // Begin recording... which we will stop when the conditions are right.
                _converter.Start();

                // This is set only after the device has started, so a disconnect during setup
                // leaves the controller idle.
                IsCapturing = true;

                _recoveryDisplayTimer.Interval = 100;
                _recoveryDisplayTimer.Enabled = true;

                if (_recordingWindow != null)
                {
                    _recordingWindow?.Show();
                }
            }
            catch (ConverterDisconnectedException)
            {
                _converter.Close();
                MessageBox.Show(AppResources.GetString("Message_ConverterDisconnected", true));
                return;
            }
        }
    }

    /// <summary>
    /// The indicator's cancel ends the capture early, and CaptureCompleted is not raised.
    /// </summary>
    private void Cancel(object sender, EventArgs e)
    {
        StopCapture();
    }

    /// <summary>
    /// Ends a capture and replaces the streamed signals with the device's data read at aggregation
    /// 1, cut down to CaptureWindow seconds. A second call does nothing, because the first one
    /// clears IsCapturing.
    /// </summary>
    private void StopCapture()
    {
        if (!IsCapturing)
        {
            return;
        }

        _recoveryDisplayTimer.Enabled = false;
        IsCapturing = false;

        if (_recordingWindow != null)
        {
            _recordingWindow.Cancel -= Cancel;
            _recordingWindow.Close();
            _recordingWindow = null;
        }

        if (_converter != null)
        {
            // A device that is waiting for a trigger has its data read without being stopped
            // first.
            if (_converter.State != DeviceStates.WaitingForTrigger)
            {
                _converter.Stop();
            }

            try
            {
                // Aggregation is reset before GetData, so the data read here is not the aggregated
                // stream that TimerTick used.
                _converter.TimeBase.Aggregation = 1;
                Signal[] signals = _converter.GetData();

                double intialSampleOffset = 0;

                // Retain the Offset value
                if (VoltageSignal != null)
                {
                    // The new signals take the X offset of the streamed voltage, so _stopTime
                    // still lines up with their time axis.
                    intialSampleOffset = VoltageSignal.OffsetX;
                }

                if (signals[0] != null)
                {
                    signals[0].OffsetX = intialSampleOffset;
                }

                // Example: with _stopTime 2.30 s and CaptureWindow 0.1 s, both signals are cut to
                // 2.29 to 2.39 s. Math.Max keeps the start at 0 or later.
                double subRecordStart = Math.Max(0, _stopTime - 0.01);
                double subRecordEnd = subRecordStart + CaptureWindow;

                VoltageSignal = (Signal1)signals[0];
                VoltageSignal.Truncate(subRecordStart, subRecordEnd);

                if (signals[1] != null)
                {
                    signals[1].OffsetX = intialSampleOffset;
                }

                CurrentSignal = (Signal1)signals[1];
                CurrentSignal.Truncate(subRecordStart, subRecordEnd);
            }
            catch (ConverterDisconnectedException)
            {
                _converter.Close();
            }
            catch (ConverterHasNoDataException)
            {
                VoltageSignal = null;
                CurrentSignal = null;
            }
        }
    }

    /// <summary>
    /// Runs on each timer interval during a capture. It adds any new streamed data to both signals
    /// and then advances _state by at most one step. It returns early when there is no converter,
    /// no running capture or no new data.
    /// </summary>
    private void TimerTick(object sender, EventArgs e)
    {
        _recoveryDisplayTimer.Enabled = false;

        try
        {
            if (_converter == null || !IsCapturing)
            {
                return;
            }

            // A device found waiting for a trigger ends the capture without raising
            // CaptureCompleted.
            if (_converter.State == DeviceStates.WaitingForTrigger)
            {
                StopCapture();
                return;
            }

            if (!_converter.IsDataAvailable)
            {
                return;
            }

            Signal[] signals = _converter.GetData();

            if (signals[1] != null && signals[0] != null)
            {
                // The first data sizes each signal's buffer to TimeBase.Count / Aggregation, which
                // is 500000 / 500 = 1000 samples here. Its length is set to 0 before the first
                // write.
                if (CurrentSignal == null)
                {
                    CurrentSignal = (Signal1)signals[1]
                        .CloneEmpty((int)(_converter.TimeBase.Count / _converter.TimeBase.Aggregation));
                    CurrentSignal.Length = 0;
                }

                CurrentSignal.WriteC(signals[1].Data);
                CurrentSignal.UnwrapC();

                if (VoltageSignal == null)
                {
                    VoltageSignal = (Signal1)signals[0]
                        .CloneEmpty((int)(_converter.TimeBase.Count / _converter.TimeBase.Aggregation));
                    VoltageSignal.Length = 0;
                }

                VoltageSignal.WriteC(signals[0].Data);
                VoltageSignal.UnwrapC();

                if (VoltageSignal.Length > 0)
                {
                    switch (_state)
                    {
                        case CapturePhase.Idle:
                            // Wait for 100ms of ~0V
                            if (VoltageSignal.RangeX.Length > 0.1)
                            {
                                // The averages only run once more than 0.1 s of data exists, so
                                // the last 0.1 s is fully covered.
                                double voltage = VoltageSignal.Average(new RangeD(VoltageSignal.RangeX.High - 0.1, VoltageSignal.RangeX.High));
                                double amperage = CurrentSignal.Average(new RangeD(CurrentSignal.RangeX.High - 0.1, CurrentSignal.RangeX.High));

                                // Reached this point is a low enough voltage and amperage for engine not running
                                if (voltage < 1.0 && amperage < 1.0)
                                {
                                    _state = CapturePhase.Arming;
                                }
                            }

                            break;
                        case CapturePhase.Arming:
                            // Only a range that begins after the first second counts, so a level
                            // already in that range during the first second is skipped.
                            RangeD[] rangeBetween6And15Volts = RangeFinder.InRange(VoltageSignal, new RangeD(6, 15));

                            RangeD? firstRangeBetween6And15Volts = null;
                            for (int i = 0; i < rangeBetween6And15Volts.Length; i++)
                            {
                                if (rangeBetween6And15Volts[i].Low > 1)
                                {
                                    firstRangeBetween6And15Volts = rangeBetween6And15Volts[i];
                                    break;
                                }
                            }

                            if (firstRangeBetween6And15Volts != null)
                            {
                                // The start of that range becomes the reference time for the rest
                                // of the phases and for trimming.
                                _stopTime = firstRangeBetween6And15Volts.Low;
                                _state = CapturePhase.Capturing;
                            }

                            break;
                        case CapturePhase.Capturing:
                            if (_recordingWindow != null)
                            {
                                _recordingWindow.Message = "Capturing...";
                            }

                            // If we have recorded 1.0s beyond the capture window after the stop point then, begin
                            // to stop the capture.
                            if (VoltageSignal.RangeX.High - _stopTime >= CaptureWindow + 1.0)
                            {
                                // Example: with _stopTime 2.3 s and CaptureWindow 0.1 s, this step
                                // is reached once the data extends to 2.3 + 0.1 + 1.0 = 3.4 s.
                                _state = CapturePhase.Finishing;
                            }

                            break;
                        case CapturePhase.Finishing:
                            if (_recordingWindow != null)
                            {
                                _recordingWindow.Message = "Finishing Capture...";
                            }

                            // If we have recorded more than the capture window after the stop point then,
                            // we complete the capture.
                            if (VoltageSignal.RangeX.High - _stopTime > CaptureWindow && VoltageSignal.RangeX.High > _stopTime + CaptureWindow)
                            {
                                // Both conditions reduce to High - _stopTime > CaptureWindow, and
                                // Capturing's test has already gone past that by 1 s.
                                _state = CapturePhase.Completed;
                            }

                            break;
                        case CapturePhase.Completed:
                            // StopCapture trims the signals first, so listeners get only the
                            // CaptureWindow-long pieces.
                            StopCapture();
                            _recordingWindow?.Close();

                            OnCaptureCompleted(SignalF.Convert(VoltageSignal), SignalF.Convert(CurrentSignal));
                            break;
                    }
                }
            }
        }
        catch (ConverterDisconnectedException)
        {
            // A disconnect shows a message over the dialog, ends the capture and closes the
            // converter, and CaptureCompleted is not raised.
            MessageBox.Show(_recoveryCaptureDialog, AppResources.GetString("Message_ConverterDisconnected", true));
            StopCapture();
            _converter?.Close();
            return;
        }
        finally
        {
            // This runs on every path, including after StopCapture, so the timer keeps ticking and
            // later ticks return at the IsCapturing check.
            _recoveryDisplayTimer.Enabled = true;
        }
    }
}
