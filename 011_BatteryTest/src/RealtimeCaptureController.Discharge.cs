using System;
using MelnoZa.Common;
using Velbebex;
using Velbebex.Devices;

/// <summary>
/// Starting a discharge capture (the other half of this partial class was missing): streams the
/// channels StartCapture set up and lets OnTimerTick walk the phases from Idle.
/// </summary>
internal partial class RealtimeCaptureController
{
    /// <summary>
    /// Samples per second per channel while streaming.
    /// </summary>
    private const Double DischargeSampleRate = CaptureTimeDischargeTestFirst;

    /// <summary>
    /// Live samples per second after aggregation; the phase checks average over 0.1 of these.
    /// </summary>
    private const Int32 LiveSamplesPerSecond = 1000;

    private void StartCaptureDischarge()
    {
        if (_Converter == null)
            return;

        try
        {
            _Converter.Stop();

            // Fresh buffers: OnTimerTick sizes them from the time base on the first block.
            _VoltageSignal = null;
            _CurrentSignal = null;
            _StartOfDischargeTime = 0;
            _StartOfDischargeCurrent = 0;
            _EndOfCaptureTime = 0;
            _CaptureOffset = 0;

            // The buffer holds EndStateCleanTime of history, enough for the wait before the crank,
            // the window after it and the tail once charging has settled.
            _Converter.CaptureMode = CaptureModes.Streaming;
            _Converter.TimeBase.Set(DischargeSampleRate, (Int64)(DischargeSampleRate * EndStateCleanTime));
            _Converter.TimeBase.Aggregation = (Int32)(DischargeSampleRate / LiveSamplesPerSecond);
            _Converter.Start();

            _DischargeState = Phase.Idle;
            IsRunning = true;

            _IndicatorForm = new IndicatorForm();
            _IndicatorForm.Cancel += (sender, e) => ResetCapture();
            _IndicatorForm.Message = BatteryTest.Properties.Resources.StartTestStartTheEngine;

            _Timer.Interval = 100;
            _Timer.Enabled = true;

            _IndicatorForm.Show(_Ui);
        }
        catch (ConverterDisconnectedException)
        {
            IsRunning = false;
            _Timer.Enabled = false;
            _Converter.Close();
            _Ui.OnMessage(this, new MessageEventArgs(BatteryTest.Properties.Resources.MessageConverterDisconnected));
        }

        _Ui.RunningChanged(IsRunning, IsDeviceActive);
    }
}
