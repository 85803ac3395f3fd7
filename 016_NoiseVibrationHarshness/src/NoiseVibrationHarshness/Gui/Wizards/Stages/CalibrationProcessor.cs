/*
 * Averages a run of accelerometer readings into one calibration value for a channel. Callers Start
 * a run, feed readings through SetSignal, and Stop it. Readings are stored only while a run is on
 * and the signal is steady, and progress, movement, wrong direction and completion are reported by
 * events. Once 100 readings are stored, Completed is raised and GetCalibratedValue returns their
 * mean. When the settings carry a FeaturesLookupBehaviour, construction also reconfigures the
 * capture channel and restarts capture.
 */
namespace NoiseVibrationHarshness.Gui.Wizards.Stages
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using Velbebex;
    using Velbebex.Common;
    using Velbebex.Devices;
    using NoiseVibrationHarshness.CaptureController;
    using NoiseVibrationHarshness.VibrationSettings;
    using BrivaVik.Ranges;

    public class CalibrationProcessor
    {
        /// <summary>
        /// Number of readings per calibration; the progress values sent out run from 0 up to this
        /// count.
        /// </summary>
        private const int AvgCount = 100;

        private readonly double[] signals;

        private readonly CaptureControl captureController;

        private readonly IVibrationSettings settings;

        private int sampleCount;

        private OnOffState state;

        private double minDiff;

        /// <summary>
        /// Value from an earlier calibration passed to Start; a new reading closer to it than
        /// minDiff is rejected.
        /// </summary>
        private double previousCalValue;

        private Action<int> SetProgressEvent;

        private Action CompletedEvent;

        private Action MovementDetectedEvent;

        private Action IncorrectSensorDirectionEvent;

        public CalibrationProcessor(CaptureControl controller, IVibrationSettings settings, char channelNo)
        {
            this.signals = new double[AvgCount];
            this.sampleCount = 0;
            this.state = OnOffState.Off;
            this.captureController = controller;
            this.settings = settings;

            // Settings must not be null here; the channel is reconfigured only for this behaviour
            // type.
            if (this.settings.FeaturesLookupBehavior is FeaturesLookupBehaviour) {
                this.SetUpCalibrationState(channelNo);
            }
        }

        public event Action<int> SetProgress
        {
            add { this.SetProgressEvent = (Action<int>)Delegate.Combine(this.SetProgressEvent, value); }

            remove { this.SetProgressEvent = (Action<int>)Delegate.Remove(this.SetProgressEvent, value); }
        }

        public event Action Completed
        {
            add { this.CompletedEvent = (Action)Delegate.Combine(this.CompletedEvent, value); }

            remove { this.CompletedEvent = (Action)Delegate.Remove(this.CompletedEvent, value); }
        }

        public event Action MovementDetected
        {
            add { this.MovementDetectedEvent = (Action)Delegate.Combine(this.MovementDetectedEvent, value); }

            remove { this.MovementDetectedEvent = (Action)Delegate.Remove(this.MovementDetectedEvent, value); }
        }

        public event Action IncorrectSensorDirection
        {
            add { this.IncorrectSensorDirectionEvent = (Action)Delegate.Combine(this.IncorrectSensorDirectionEvent, value); }

            remove { this.IncorrectSensorDirectionEvent = (Action)Delegate.Remove(this.IncorrectSensorDirectionEvent, value); }
        }

        public bool HasCalibratedValue
        {
            // True only when every slot is non-zero. Start does not clear the buffer, so slots
            // from an earlier run count, and an exact 0.0 reading keeps this false.
            get { return this.signals.All(i => i != 0); }
        }

        public double GetCalibratedValue()
        {
            // Always divides by the full length of 100, including slots not written in the current
            // run.
            return this.signals.Sum() / this.signals.Length;
        }

        public void Stop()
        {
            this.state = OnOffState.Off;
            // Progress 0 is sent so the listener's bar resets.
            this.SetProgressEvent?.Invoke(0);
        }

        public void SetSignal(double averageSignal)
        {
            if (this.state == OnOffState.On) {
                // With no stored samples this is 0/0, which is NaN, but the sampleCount > 0 test
                // keeps it out of the steadiness check.
                double averageSignalSum = this.GetAverageSignal();
                // With the default minDiff of 0 this can never be true, so the direction check is
                // off unless Start gets a positive minDiff. For example, previous 1.0, minDiff 0.5
                // and reading 1.2 give 0.2 < 0.5, and the reading is rejected.
                bool isMinDiffreached = Math.Abs(averageSignal - this.previousCalValue) < this.minDiff;
                bool isLastSignalValueNaN = double.IsNaN(this.previousCalValue);
                // The non-short-circuit | evaluates all three tests. Example: a stored mean of
                // 0.500 and a reading of 0.503 differ by 0.003 > 0.002, so the run restarts; 0.501
                // would be stored.
                if ((this.sampleCount > 0 && Math.Abs(averageSignalSum - averageSignal) > 0.002) | isMinDiffreached | isLastSignalValueNaN) {
                    // movement detected. reset count and try again
                    /*
                     * isMinDiffreached
                     * User is telling the application that the last captured value
                     * should have been different to the current value.
                     * This prevents the user from just flipping the axis and recapturing the same values.
                     */

                    if (isMinDiffreached | isLastSignalValueNaN) {
                        this.IncorrectSensorDirectionEvent?.Invoke();
                    }

                    else {
                        this.MovementDetectedEvent?.Invoke();
                    }

                    // A rejected reading restarts the count and returns before the progress
                    // update, so the bar keeps its last value until the next stored reading.
                    this.sampleCount = 0;
                    return;
                }

                else {
                    // Once the buffer is full nothing more is stored. The state stays On, so
                    // Completed and the trace repeat for every further reading until Stop is
                    // called.
                    if (this.sampleCount != this.signals.Length) {
                        this.signals[this.sampleCount++] = averageSignal; // Store signal info for averaging.
                    }

                    else {
                        this.CompletedEvent?.Invoke();

                        Tracer.WriteLine(TraceLevel.Info, "Calibration Completed", true);

                        foreach (var val in this.signals) {
                            Tracer.WriteLine(TraceLevel.Info, $"{val}", true);
                        }

                        Tracer.WriteLine(TraceLevel.Info, $"Calibrated value: {this.GetCalibratedValue()}", true);
                    }
                }

                this.SetProgressEvent?.Invoke(this.sampleCount); // update progressbar
            }
        }

        public void Start(double previousCalValues = 0.000, double minDiff = 0.000)
        {
            this.previousCalValue = previousCalValues;
            this.minDiff = minDiff;

            this.state = OnOffState.On;

            // Only the count is reset; stored readings stay until they are overwritten.
            this.sampleCount = 0;
        }

        private void SetUpCalibrationState(char channelNo)
        {
            // Channel setup needs a controller with a converter; if either is missing it throws
            // before capture is touched.
            if (this.captureController == null) {
                throw new Exception("Capture controller not created. Plugin not initialized correctly");
            }

            if (this.captureController.Converter == null) {
                throw new ConverterNotFoundException();
            }

            // Capture is stopped around the change, so the channel gets a range of -2 to 2 with DC
            // coupling before capture resumes.
            this.captureController.Stop();

            int index = this.settings.ChannelConfig.GetChannelIndex(channelNo);
            this.captureController.Converter.Channel[index].Set(new RangeD(-2, 2), ChannelCouplings.DC);

            this.captureController.Start();
        }

        private double GetAverageSignal()
        {
            double averageSignalSum = 0.000;
            for (int i = 0; i < this.sampleCount; i++) {
                averageSignalSum += this.signals[i];
            }

            averageSignalSum = averageSignalSum / this.sampleCount;
            return averageSignalSum;
        }
    }
}
