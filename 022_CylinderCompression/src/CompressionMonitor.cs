/*
 * Builds up two-channel signal chunks passed to Load and steps a five-stage state machine over
 * them. It waits for enough data and sorts the average voltage of channel 0 into one of three
 * bands. It may then wait through a priming or rise period, watch for a chunk dipping more than
 * 2.0 below the running average, and finally capture for the configured number of seconds. Callers
 * feed chunks repeatedly and poll Name for a status message, Duration for percentage progress and
 * IsReady for completion. Signals returns the same array Load fills, so callers see the live
 * buffers.
 */
using System;

using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Units;

using Velbebex.Common;

internal class CompressionMonitor : ISignalGroup
{
    #region Constants

    /// <summary>
    /// Divided by 10 this gives the 0.1 s span Capture needs before judging voltage. Hold adds it
    /// to the timeout, matching the 1.0 s it subtracts when reporting elapsed capture time.
    /// </summary>
    const double _minimumTriggerLevel = 1.0;

    #endregion

    #region Readonly Members

    /// <summary>
    /// Capture length in seconds for the Hold stage, which reports progress against it and sets
    /// IsReady once the buffer exceeds it plus _minimumTriggerLevel.
    /// </summary>
    readonly double _secondsTimeout;

    #endregion

    #region Local Types

    private enum CompressionStage { Capture, Prime, Rise, Compress, Hold }

    #endregion

    #region Members

    /// <summary>
    /// Set once a Prime pass has finished. After that, a low voltage in Capture is reported as an
    /// error instead of starting another Prime pass.
    /// </summary>
    private bool _primed;
    /// <summary>
    /// Starts at Capture, the enum default. Load moves it forward, and Prime sends it back to
    /// Capture.
    /// </summary>
    private CompressionStage _state;
    private bool _beepEnabled;
    readonly Voltage _m = new Voltage();
    /// <summary>
    /// Buffers for the two channels. Both stay null until the first Load call, which adopts the
    /// caller's signals as the starting data.
    /// </summary>
    readonly Signal[] _channelSignals = new Signal[2];
    private bool _stopped;
    private string _status = string.Empty;
    private double _percentComplete;

    #endregion

    #region Constructor

    public CompressionMonitor(double secondsTimeout)
    {
        _secondsTimeout = secondsTimeout;
    }

    #endregion

    #region Properties

    public bool BeepEnabled
    {
        set
        {
            _beepEnabled = value;
        }
    }

    public Signal[] Signals
    {
        get
        {
            return _channelSignals;
        }
    }

    /// <summary>
    /// Only the Hold stage writes this. It becomes true once Hold has gathered more than the
    /// timeout plus the 1.0 s lead-in.
    /// </summary>
    public bool IsReady
    {
        get
        {
            return _stopped;
        }

        private set
        {
            _stopped = value;
        }
    }

    /// <summary>
    /// Holds the current status or error text, which Load overwrites at most stages.
    /// </summary>
    public string Name
    {
        get
        {
            return _status;
        }

        private set
        {
            _status = value;
        }
    }

    /// <summary>
    /// Holds a percentage from 0 to 100 of Hold progress rather than a time span.
    /// </summary>
    public double Duration
    {
        get
        {
            return _percentComplete;
        }
        private set
        {
            _percentComplete = value;
        }
    }

    #endregion

    #region Public Methods

    public void Load(Signal[] signals)
    {
        // The first call only seeds the buffers. No stage logic runs until the second call.
        if (Signals[0] == null)
        {
            Signals[0] = signals[0];
            Signals[1] = signals[1];
            Name = CylinderCompression.Properties.Resources.MessageWaitingForConverter;
        }
        else
        {
            switch (_state)
            {
                default: return;
                case CompressionStage.Capture:
                    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("CompressionTest: Signal[0]={0}", signals[0]), true);
                    Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("CompressionTest: Signal[1]={0}", signals[1]), true);

                    Signals[0].Concatenate(signals[0]);
                    Signals[1].Concatenate(signals[1]);

                    if (Signals[0].Length > 0)
                    {
                        try
                        {
                            // Averages everything gathered so far, not just this chunk. If this
                            // throws, Name shows the error and the state stays at Capture.
                            _m.Value = Signal.Average(Signals[0]);

                            Tracer.WriteLine(System.Diagnostics.TraceLevel.Info, string.Format("CompressionTest: Voltage={0}", _m), true);
                        }
                        catch (Exception ex)
                        {
                            Tracer.WriteException(System.Diagnostics.TraceLevel.Error, CylinderCompression.Properties.Resources.MessageCouldNotCalculateAverageVoltage, ex, true);
                          
                            Name = CylinderCompression.Properties.Resources.MessageCouldNotCalculateAverageVoltage;
                            break;
                        }

                        Name = CylinderCompression.Properties.Resources.MessageCheckingVoltage + _m;

                        // Voltage is judged only after more than 0.1 s (1.0 / 10) has gathered.
                        // Until then the method stays in Capture and keeps appending.
                        if (Signals[0].RangeX.Length > _minimumTriggerLevel / 10.0) // Signal length > 0,1s
                        {
                            // Example: an average of 7.5 goes to Prime, or to the error below if
                            // already primed. An average of 9.6 goes to Rise, and 12.4 goes
                            // straight to Compress.
                            if (Math.Abs(_m.Value) < 8.0) // Low battery voltage
                            {
                                if (_primed)
                                {
                                    Name = CylinderCompression.Properties.Resources.MessagePartVoltageTooLow + ": " + _m.ToString("0.0", SIPrefix.NoPrefix) + ",\n" + CylinderCompression.Properties.Resources.MessagePartCheckConnections;
                                    // TruncateLeft is given all but 0.1 s of the span, so later
                                    // averages in Capture rest mostly on new chunks.
                                    Signals[0].TruncateLeft(Signals[0].RangeX.Length - 0.1);
                                    if (Signals[1] != null)
                                    {
                                        Signals[1].TruncateLeft(Signals[1].RangeX.Length - 0.1);
                                    }
                                    return;
                                }

                                _state = CompressionStage.Prime;
                                return;
                            }
                            else if (Math.Abs(_m.Value) < 11.0) // Medium battery voltage
                            {
                                _state = CompressionStage.Rise;
                                return;
                            }
                            else
                            {
                                _state = CompressionStage.Compress;
                                // The beep only marks a direct jump to Compress; Rise reaches
                                // Compress without one.
                                if (_beepEnabled)
                                {
                                    System.Media.SystemSounds.Beep.Play();
                                    return;
                                }
                            }
                        }
                    }
                    break;

                case CompressionStage.Prime:
                    Signals[0].Concatenate(signals[0]);
                    Signals[1].Concatenate(signals[1]);
                    Name = CylinderCompression.Properties.Resources.MessageWaitingForConverter;

                    // Priming gathers more than 2.0 s, drops 2 s from the start and re-enters
                    // Capture with _primed set, so the voltage is judged again.
                    if (Signals[0].RangeX.Length > 2.0)
                    {
                        Signals[0].TruncateLeft(2);
                        Signals[1].TruncateLeft(2);
                        _primed = true;
                        _state = CompressionStage.Capture;
                        return;
                    }
                    break;

                case CompressionStage.Rise:
                    Name = CylinderCompression.Properties.Resources.MessageWaitingForConverter;
                    Signals[0].Concatenate(signals[0]);
                    Signals[1].Concatenate(signals[1]);

                    // Rise waits until more than 1.0 s has gathered before moving on to look for
                    // the dip.
                    if (Signals[0].RangeX.Length > 1.0)
                    {
                        _state = CompressionStage.Compress;
                        return;
                    }
                    break;

                case CompressionStage.Compress:
                    // An empty chunk has no minimum to compare, so it is skipped without touching
                    // the buffers.
                    if (signals[0].Data.Length == 0)
                    {
                        // There was no data in this one, next signal will be more useful!
                        return;
                    }

                    // The average is taken before appending, so this chunk is compared against the
                    // earlier data. The minimum comes from this chunk alone.
                    double average = Math.Abs(Signal.Average(Signals[0]));
                    double minimum = signals[0].RangeY.Low;

                    Signals[0].Concatenate(signals[0]);
                    Signals[1].Concatenate(signals[1]);
                    _m.Value = Signal.Average(Signals[0]);

                    // Example: an average of 12.4 and a chunk minimum of 10.1 differ by 2.3, so
                    // Hold starts. A minimum of 10.6 (difference 1.8) keeps waiting and prompts
                    // cranking.
                    if (minimum < average && average - minimum > 2.0)
                    {
                        _state = CompressionStage.Hold;

                        // Cutting back by Length - 1.0 keeps a lead-in before the trigger, which
                        // Hold's Length - 1.0 arithmetic then leaves out of the elapsed time.
                        if (Signals[0].RangeX.Length > 1.0)
                        {
                            Signals[0].TruncateLeft(Signals[0].RangeX.Length - 1.0);
                            Signals[1].TruncateLeft(Signals[1].RangeX.Length - 1.0);
                            return;
                        }
                    }
                    else
                    {
                        Name = CylinderCompression.Properties.Resources.MessageCrankEngine;
                        return;
                    }
                    break;

                case CompressionStage.Hold:
                    Signals[0].Concatenate(signals[0]);
                    Signals[1].Concatenate(signals[1]);

                    Name = CylinderCompression.Properties.Resources.MessagePartCapturingDataFor + " " + _secondsTimeout.ToString("0.0") + "s: " + (Signals[0].RangeX.Length - 1.0).ToString("0.0") + "s";
                    // Example: a timeout of 5.0 and a 3.5 s buffer give 100 * 2.5 / 5.0 = 50. A
                    // 0.8 s buffer gives a negative value, clamped to 0, and anything past 6.0 s
                    // is clamped to 100.
                    Duration = Math.Max(Math.Min(100.0 * (Signals[0].RangeX.Length - 1.0) / _secondsTimeout, 100.0), 0.0);

                    // Recomputed on every Hold call. With a timeout of 5.0 it turns true once the
                    // buffer passes 6.0 s.
                    IsReady = Signals[0].RangeX.Length > _secondsTimeout + _minimumTriggerLevel;

                    break;
            }
        }
    }          

    #endregion
}
