using System;
using System.IO;
using System.Linq;
using System.Threading;

using MelnoZa.Common.Audio;

using NAudio.Wave;

using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;

using Velbebex.Automotive;

using TorleLia.BrivaVik.Core.Units;
using WaveProvider32 = MelnoZa.Common.Audio.WaveProvider32;

namespace NoiseVibrationHarshness.Gui.FunctionGenerator
{
    /// <summary>
    /// Generates a sine/square wave and outputs it to the default sound card, based on the 
    /// <see cref="Vibration"/> property.
    /// </summary>
    public class FunctionGenerator : WaveProvider32, IDisposable, ITachControllerListener
    {
        private bool disposed;

        private readonly ITachController tachController;

        private const double TWO_PI = 2 * Math.PI;
        private bool mute = true;
        private double time;
        private Waveform waveform;
        private float vibrationCorrectionFactor = 1;
        private WaveOut waveOut;
        private bool mutedState;
        private int totalSweepSampleCount;
        private int currentSweepSampleCount;
        private float initialSweepFrequency;
        private float finalSweepFrequency;
        private double rpm;
        private int gear;
        private WaveFileWriter waveFileWriter;
        private readonly object waveFileLock = new object();
        private EventHandler sweepComplete;
        private EventHandler<FrequencyChangeEventArgs> frequencyReadyForUiUpdate;
        private EventHandler mutedStateChanged;
        private EventHandler activeStateChanged;
        private float frequencyInHz;
        private float amplitude;
        private Vibration vibration;
        private double roadSpeed;
        private readonly float maxSupportedFrequencyInHz;
        private float maxAllowedFrequencyInHz;
        private float minAllowedFrequencyInHz;
        private Waveform additionalSignalType;
        private bool currentlyPerformingSweep;

        /// <summary>
        /// Instantiates a new instance of a <see cref="FunctionGenerator"/>.
        /// </summary>
        public FunctionGenerator(ITachController tachController)
        {
            this.tachController = tachController;

            // The highest producible frequency is the Nyquist limit of the base provider's sample
            // rate. For example, at 44100 Hz this is 22050 Hz.
            maxSupportedFrequencyInHz = WaveFormat.SampleRate / 2f;
            MaxAllowedFrequencyInHz = MaxSupportedFrequencyInHz;
            MinAllowedFrequencyInHz = 0;
            FrequencyInHz = 1000;
            Amplitude = 1.0f;

            // The generator starts muted, so activating it gives silence until Muted is cleared.
            // Read's mute flag also starts true.
            Muted = true;

            // Registering lets the tach controller push RPM, speed and gear updates. Dispose
            // removes it again.
            tachController?.AddEventListener(this);
        }

        /// <summary>
        /// Event raised when a frequency sweep completes.
        /// </summary>
        public event EventHandler SweepComplete
        {
            add
            {
                EventHandler handler;
                EventHandler assumed;

                // This is a lock-free compare-and-swap loop. It retries when another thread
                // changed the delegate between the read and the swap, so no concurrent
                // subscription is lost.
                do
                {
                    assumed = sweepComplete;
                    handler = (EventHandler)Delegate.Combine(assumed, value);
                }
                while (Interlocked.CompareExchange(ref sweepComplete, handler, assumed)
                       != assumed);
            }

            remove
            {
                EventHandler handler;
                EventHandler assumed;

                do
                {
                    assumed = sweepComplete;
                    handler = (EventHandler)Delegate.Remove(assumed, value);
                }
                while (Interlocked.CompareExchange(ref sweepComplete, handler, assumed)
                       != assumed);
            }
        }

        /// <summary>
        /// Event raised once per buffer of generated samples with the current frequency, ready 
        /// for the GUI to be updated, if necessary.
        /// </summary>
        public event EventHandler<FrequencyChangeEventArgs> FrequencyReadyForUiUpdate
        {
            add
            {
                EventHandler<FrequencyChangeEventArgs> handler;
                EventHandler<FrequencyChangeEventArgs> assumed;

                do
                {
                    assumed = frequencyReadyForUiUpdate;
                    handler = (EventHandler<FrequencyChangeEventArgs>)Delegate.Combine(
                        assumed,
                        value);
                }
                while (Interlocked.CompareExchange(
                           ref frequencyReadyForUiUpdate,
                           handler,
                           assumed) != assumed);
            }

            remove
            {
                EventHandler<FrequencyChangeEventArgs> handler;
                EventHandler<FrequencyChangeEventArgs> assumed;

                do
                {
                    assumed = frequencyReadyForUiUpdate;
                    handler = (EventHandler<FrequencyChangeEventArgs>)Delegate.Remove(
                        assumed,
                        value);
                }
                while (Interlocked.CompareExchange(ref frequencyReadyForUiUpdate, handler, assumed)
                       != assumed);
            }
        }

        /// <summary>
        /// Event raised when <see cref="Muted"/> changes.
        /// </summary>
        public event EventHandler MutedStateChanged
        {
            add
            {
                EventHandler handler;
                EventHandler assumed;

                do
                {
                    assumed = mutedStateChanged;
                    handler = (EventHandler)Delegate.Combine(assumed, value);
                }
                while (Interlocked.CompareExchange(ref mutedStateChanged, handler, assumed)
                       != assumed);
            }

            remove
            {
                EventHandler handler;
                EventHandler assumed;

                do
                {
                    assumed = mutedStateChanged;
                    handler = (EventHandler)Delegate.Remove(assumed, value);
                }
                while (Interlocked.CompareExchange(ref mutedStateChanged, handler, assumed)
                       != assumed);
            }
        }

        /// <summary>
        /// Event raised when <see cref="Active"/> changes.
        /// </summary>
        public event EventHandler ActiveChanged
        {
            add
            {
                EventHandler handler;
                EventHandler assumed;

                do
                {
                    assumed = activeStateChanged;
                    handler = (EventHandler)Delegate.Combine(assumed, value);
                }
                while (Interlocked.CompareExchange(ref activeStateChanged, handler, assumed)
                       != assumed);
            }

            remove
            {
                EventHandler handler;
                EventHandler assumed;

                do
                {
                    assumed = activeStateChanged;
                    handler = (EventHandler)Delegate.Remove(assumed, value);
                }
                while (Interlocked.CompareExchange(ref activeStateChanged, handler, assumed)
                       != assumed);
            }
        }

        /// <summary>
        /// Gets the minimum functional frequency that can be produced by this 
        /// <see cref="FunctionGenerator"/>.
        /// </summary>
        public static float MinSupportedFrequencyInHz => 0;

        /// <summary>
        /// Gets or sets the frequency that the function generator is outputting at the current 
        /// point in time.
        /// </summary>
        public float FrequencyInHz
        {
            get => frequencyInHz;
            set => frequencyInHz = value;
        }

        /// <summary>
        /// Gets or sets the amplitude (affects the loudness) of the current output.
        /// </summary>
        public float Amplitude
        {
            get => amplitude;
            set => amplitude = value;
        }

        /// <summary>
        /// Gets or sets the vibration to use to evaluate the frequency of the generated 
        /// waveform based on RPM and road speed.
        /// </summary>
        public Vibration Vibration
        {
            get => vibration;
            set => vibration = value;
        }

        /// <summary>
        /// Gets or sets the vibration correction factor.
        /// </summary>
        public float VibrationCorrectionFactor
        {
            get => vibrationCorrectionFactor;
            set => vibrationCorrectionFactor = value;
        }

        /// <summary>
        /// Gets or sets whether the function generator is muted.  When set to true, the output 
        /// falls silent at the end of the current waveform cycle.
        /// </summary>
        public bool Muted
        {
            get => mutedState;
            set
            {
                // The event fires only on a real change. Setting Muted to its current value raises
                // nothing.
                if (mutedState == value)
                {
                    return;
                }

                mutedState = value;

                OnMutedStateChanged();
            }
        }

        /// <summary>
        /// Gets the maximum frequency in Hz that can be output by this <see cref="FunctionGenerator"/>.  
        /// This is always WaveFormat.SampleRate / 2.
        /// </summary>
        public float MaxSupportedFrequencyInHz => maxSupportedFrequencyInHz;

        /// <summary>
        /// Gets or sets the maximum allowed frequency in Hz that can be output by this 
        /// <see cref="FunctionGenerator"/>.  This is used by higher-level logic to set a limit on 
        /// the frequency that can be output.
        /// </summary>
        public float MaxAllowedFrequencyInHz
        {
            get => maxAllowedFrequencyInHz;
            set => maxAllowedFrequencyInHz = value;
        }

        /// <summary>
        /// Gets or sets the minimum allowed frequency in Hz that can be used.
        /// </summary>
        public float MinAllowedFrequencyInHz
        {
            get => minAllowedFrequencyInHz;
            set => minAllowedFrequencyInHz = value;
        }

        /// <summary>
        /// Gets or sets the waveform to produce.
        /// </summary>
        public Waveform Waveform
        {
            get => additionalSignalType;
            set => additionalSignalType = value;
        }

        /// <summary>
        /// Gets whether the <see cref="FunctionGenerator"/> is currently performing a frequency 
        /// sweep.
        /// </summary>
        public bool PerformingSweep
        {
            get => currentlyPerformingSweep;
            private set => currentlyPerformingSweep = value;
        }

        /// <summary>
        /// Gets whether the <see cref="FunctionGenerator"/> is currently capturing the output to 
        /// a wave file.
        /// </summary>
        public bool WaveFileCaptureActive => waveFileWriter != null;

        /// <summary>
        /// Gets or sets whether the <see cref="FunctionGenerator"/> is "on".  An inactive 
        /// function generator effectively outputs no sound at all.
        /// </summary>
        public bool Active
        {
            // Active is derived from whether an output device is open. There is no separate flag
            // to keep in sync.
            get => waveOut != null;
            set
            {
                // Setting Active to its current value does nothing and raises no event, which
                // avoids opening a second device.
                if (Active == value)
                {
                    return;
                }

                if (value)
                {
                    StartPlayback();
                }
                else
                {
                    StopPlayback();
                }

                OnActiveStateChanged();
            }
        }

        /// <summary>
        /// Gets whether the current frequency is considered to be out of range of the 
        /// <see cref="FunctionGenerator"/>.  When out of range, no sound is produced.
        /// </summary>
        public bool FrequencyIsOutOfRange => GetFrequencyIsOutOfRange(FrequencyInHz);

        /// <summary>
        /// Starts the function generator.  If the <see cref="Vibration"/> property is not null, 
        /// then the frequency will be calculated based on it.  Otherwise, the waveform simply plays 
        /// at the current frequency in Hz.
        /// </summary>
        public void Start()
        {
            Active = true;
        }

        /// <summary>
        /// Stops the function generator.
        /// </summary>
        public void Stop()
        {
            Active = false;
        }

        /// <summary>
        /// Stops the current frequency sweep, if there is one.
        /// </summary>
        public void StopSweep()
        {
            PerformingSweep = false;
        }

        /// <summary>
        /// Starts a frequency sweep from the current frequency to the specified destination 
        /// frequency in Hz.
        /// </summary>
        /// <param name="destinationFrequency">The destination frequency in Hz.</param>
        /// <param name="sweepTime">The time span that the sweep should take.</param>
        public void StartSweepFromCurrentFrequency(float destinationFrequency, TimeSpan sweepTime)
        {
            // Stopping the sweep first means Read never sees the counters half reset while a sweep
            // is still flagged active.
            StopSweep();
            currentSweepSampleCount = 0;

            // The sweep length is counted in samples at the output rate and rounded up. For
            // example, 2.5 s at 44100 Hz gives 110250 samples. A zero TimeSpan gives 0, and the
            // first update then jumps straight to the final frequency.
            totalSweepSampleCount = (int)Math.Ceiling(WaveFormat.SampleRate * sweepTime.TotalSeconds);
            initialSweepFrequency = FrequencyInHz;

            finalSweepFrequency = destinationFrequency;

            PerformingSweep = true;
        }

        /// <summary>
        /// Updates the <see cref="FrequencyInHz"/> property so that it lies further on the 
        /// line between the initial and target sweep frequencies.
        /// </summary>
        public void UpdateFrequencyForSweep()
        {
            // This is linear interpolation from the initial to the final frequency. For example,
            // going from 100 to 300 Hz over 200 samples, sample 50 gives 100 + 200*50/200 = 150
            // Hz.
            var totalChange = finalSweepFrequency - initialSweepFrequency;
            var newFrequency = totalSweepSampleCount > 0
                ? initialSweepFrequency
                  + totalChange * currentSweepSampleCount / totalSweepSampleCount
                : finalSweepFrequency;

            FrequencyInHz = newFrequency;

            currentSweepSampleCount++;

            // The check is > rather than >=, so the final frequency itself is emitted once (count
            // == total) before the sweep ends. The event is raised on the audio thread.
            if (currentSweepSampleCount > totalSweepSampleCount)
            {
                PerformingSweep = false;

                OnSweepComplete();
            }
        }

        /// <summary>
        /// Disposes of the <see cref="FunctionGenerator"></see> instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets whether the specified frequency is out of range for this 
        /// <see cref="FunctionGenerator"/>.
        /// </summary>
        /// <param name="frequencyInHz">The frequency in Hz.</param>
        /// <returns>
        /// True if out of range.
        /// </returns>
        public bool GetFrequencyIsOutOfRange(float frequencyInHz)
        {
            // A frequency is out of range if it breaks either the hard limits (0 to MaxSupported)
            // or the caller-set window. A window where min > max makes every frequency out of
            // range.
            return frequencyInHz < 0
                   || frequencyInHz > MaxSupportedFrequencyInHz
                   || frequencyInHz < MinAllowedFrequencyInHz
                   || frequencyInHz > MaxAllowedFrequencyInHz;
        }

        /// <summary>
        /// Updates the current RPM so it can be used for vibration analysis.
        /// </summary>
        /// <param name="rpm">The current RPM.</param>
        public void UpdateRpm(double rpm) => this.rpm = rpm;

        /// <summary>
        /// Updates the current road speed so it can be used for vibration analysis.
        /// </summary>
        /// <param name="roadSpeed">The current road speed.</param>
        public void UpdateRoadSpeed(VehicleSpeed roadSpeed)
        {
            // Speeds are held in mph. An unrecognised unit is stored as -1, which
            // Vibration.Calculate receives unchanged.
            if (roadSpeed.Units == RoadSpeedUnits.Mph)
            {
                this.roadSpeed = roadSpeed.Value;
            }
            else if (roadSpeed.Units == RoadSpeedUnits.Kph)
            {
                this.roadSpeed = roadSpeed.Value.ConvertKphToMph();
            }
            else
            {
                this.roadSpeed = -1;
            }
        }

        /// <summary>
        /// Updates the current gear so it can be used for vibration analysis.
        /// </summary>
        /// <param name="gear">The current gear.</param>
        public void UpdateGear(int gear) => this.gear = gear;

        /// <summary>
        /// Begins capturing wave file output of the <see cref="FunctionGenerator"/> into 
        /// the specified stream.
        /// </summary>
        /// <param name="destinationStream">
        /// The destination stream for the wave file.</param>
        /// <returns>
        /// True if successful (a wave file capture was not already in progress).
        /// </returns>
        public bool BeginWaveFileCapture(Stream destinationStream)
        {
            if (WaveFileCaptureActive)
            {
                return false;
            }

            // The capture writes 16-bit PCM mono at the generator's rate, not the 32-bit float
            // stream played.
            var bitsPerSample = 16;
            var format = new WaveFormat(WaveFormat.SampleRate, bitsPerSample, 1);

            waveFileWriter = new WaveFileWriter(destinationStream, format);

            return true;
        }

        /// <summary>
        /// Begins capturing wave file output of the <see cref="FunctionGenerator"/> to 
        /// the specified filename
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <returns>
        /// True if successful (a wave file capture was not already in progress).
        /// </returns>
        public bool BeginWaveFileCapture(string filename)
        {
            if (WaveFileCaptureActive)
            {
                return false;
            }

            // The stream created here is handed to the WaveFileWriter, and StopWaveFileCapturing
            // disposes it through that writer.
            var fileStream = new FileStream(filename, FileMode.Create, FileAccess.Write);

            return BeginWaveFileCapture(fileStream);
        }

        /// <summary>
        /// Stops wave file output capturing.
        /// </summary>
        public void StopWaveFileCapturing()
        {
            lock (waveFileLock)
            {
                if (WaveFileCaptureActive)
                {
                    // The field is cleared before disposal, under the same lock that Read holds
                    // while writing, so the audio thread never writes to a disposed writer.
                    var currContext = waveFileWriter;

                    waveFileWriter = null;

                    currContext.Dispose();
                }
            }
        }

        /// <summary>
        /// Raises the <see cref="SweepComplete"/> event.
        /// </summary>
        protected void OnSweepComplete() => sweepComplete?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raises the <see cref="FrequencyReadyForUiUpdate"/> event.
        /// </summary>
        protected void OnFrequencyReadyForUiUpdate(float newFrequency, bool frequencyIsOutOfRange)
        {
            frequencyReadyForUiUpdate?.Invoke(
                this,
                new FrequencyChangeEventArgs(
                    newFrequency,
                    frequencyIsOutOfRange
                ));
        }

        /// <summary>
        /// Raises the <see cref="MutedStateChanged"/> event.
        /// </summary>
        protected void OnMutedStateChanged() => mutedStateChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raises the <see cref="ActiveChanged"/> event.
        /// </summary>
        protected void OnActiveStateChanged() => activeStateChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Dispose method.
        /// </summary>
        /// <param name="disposing">Whether Dispose is being called explicitly.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing. Without a finalizer, disposing is false only if a
            // subclass calls it so.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Can't change the event subscription at the time that the 
                // waveform is playing, so close it first.
                Active = false;

                StopWaveFileCapturing();

                tachController?.RemoveEventListener(this);
            }

            disposed = true;
        }

        /// <summary>
        /// Reads the sample data for this <see cref="FunctionGenerator"/>.
        /// </summary>
        /// <param name="buffer">The buffer to read sample data into.</param>
        /// <param name="offset">The offset of buffer to start reading sample data into.</param>
        /// <param name="sampleCount">
        /// The count of samples to read from the <see cref="FunctionGenerator"/>.
        /// </param>
        /// <returns>The count of samples read into the buffer.</returns>
        protected override int Read(float[] buffer, int offset, int sampleCount)
        {
            // Two flags keep muting click-free: Muted is the requested state, set from any thread,
            // while mute is what Read actually uses. Unmuting takes effect at the start of the
            // next buffer and restarts the phase at zero. Muting only takes effect when the phase
            // wraps, so a cycle is never cut off midway.
            if (mute && !Muted)
            {
                // Restart the waveform creation stuff.
                time = 0.0;
                mute = false;

                waveform = Waveform;
            }

            // During a sweep the frequency comes from the sweep line, not from RPM. Without this
            // check the tach-derived value would overwrite the sweep step on every buffer.
            if (Vibration != null && !PerformingSweep)
            {
                UpdateFrequencyFromRpm();
            }

            // This is computed once per buffer and is reused for every sample unless a sweep
            // changes the frequency per sample. An RPM change therefore only shows at buffer
            // boundaries.
            var radsPerSample = CalculateAngularFrequency();

            for (var i = 0; i < sampleCount; i++)
            {
                if (PerformingSweep)
                {
                    UpdateFrequencyForSweep();

                    // The step must be recomputed after each sweep update, or the whole buffer
                    // would play at the frequency from the start of the buffer.
                    radsPerSample = CalculateAngularFrequency();
                }

                // Only the first sample of each buffer reports its frequency, which limits UI
                // traffic to one event per buffer. Send blocks the audio thread until the handlers
                // return, so slow handlers delay audio generation. When the thread has no context,
                // a plain SynchronizationContext runs the delegate inline on this thread.
                if (i == 0)
                {
                    // Need to show the current frequency in a textbox or similar.
                    var newFrequency = FrequencyInHz;
                    (SynchronizationContext.Current ?? new SynchronizationContext()).Send(
                        delegate
                        {
                            OnFrequencyReadyForUiUpdate(
                                newFrequency,
                                GetFrequencyIsOutOfRange(newFrequency));
                        },
                        null);
                }

                // A muted sample stays at 0. While muted, time does not advance, so unmuting
                // always starts at phase zero.
                var sample = 0f;

                if (!mute)
                {
                    // Generate primary signal.
                    switch (waveform)
                    {
                        case Waveform.Sine:

                            sample = (float)Math.Sin(time) * Amplitude;

                            break;

                        case Waveform.Square:

                            sample = SquareWave(time, FrequencyInHz) * Amplitude;

                            break;
                    }

                    // The phase is kept in [0, 2π) to limit floating-point drift over long
                    // playback. For example, at 1000 Hz and 44100 Hz it advances about 0.1425 rad
                    // per sample and wraps roughly every 44 samples.
                    time += radsPerSample;
                    if (time >= TWO_PI)
                    {
                        time -= TWO_PI;

                        // The phase has just wrapped, so the output sits at the start of a cycle
                        // (sin = 0). This makes it the point where muting and waveform changes can
                        // happen without a jump.
                        if (Muted)
                        {
                            mute = true;
                        }

                        // The additional signal can be changed once per cycle (so there aren't nasty 
                        // clicking noises.
                        waveform = Waveform;
                    }
                }

                // The buffer is written with the offset applied. The WAV capture below writes the
                // same region.
                buffer[i + offset] = sample;
            }

            // Samples are recorded after generation, so the file gets exactly what was sent to the
            // card, including silence while muted. The capture writer is 16-bit mono, so
            // WriteSamples converts from float.
            lock (waveFileLock)
            {
                waveFileWriter?.WriteSamples(buffer, offset, sampleCount);
            }

            // This always returns the full count, so playback never sees an end of stream.
            return sampleCount;
        }

        /// <summary>
        /// Starts generating sound from the output buffer feed provided by the 
        /// <see cref="Read"/> method.
        /// </summary>
        private void StartPlayback()
        {
            // waveOut is assigned before Init, so Active reads true during Init and StopPlayback
            // can clean up if Init or Play fails. The exception is rethrown, so Active's setter
            // skips the ActiveChanged event.
            waveOut = new WaveOut();

            try
            {
                waveOut.Init(this);
                waveOut.Play();
            }
            catch (Exception)
            {
                StopPlayback();
                throw;
            }
        }

        /// <summary>
        /// Updates the generator's frequency based on the specified <see cref="Vibration"/> and 
        /// current values for RPM and road speed.
        /// </summary>
        private void UpdateFrequencyFromRpm()
        {
            // Road speed here is in mph, or -1 when the units are not recognised. See
            // UpdateRoadSpeed.
            var vibration = Vibration.Calculate(rpm, roadSpeed, gear);

            // If RPM drops below a certain point, the calculated orders frequency may become 
            // negative, which would make no sense and would cause issues, so we'll disallow it.
            if (vibration < 0)
            {
                FrequencyInHz = 0;
                return;
            }

            // Vibration.Calculate is treated as returning cycles per minute. It is scaled by the
            // correction factor and divided by 60 to get Hz. For example, 3000 with factor 1 gives
            // 50 Hz.
            FrequencyInHz = VibrationCorrectionFactor * (float)vibration / 60;
        }

        /// <summary>
        /// Gets the change in angle, in radians, per sample of the output frequency curve based 
        /// on the output <see cref="FrequencyInHz"/>.
        /// </summary>
        /// <returns>The angular change in radians per sample.</returns>
        private double CalculateAngularFrequency()
        {
            // An out-of-range frequency gives a zero phase step. The phase then freezes, so a sine
            // holds a constant value instead of sounding, rather than producing an aliased tone.
            if (FrequencyIsOutOfRange)
            {
                return 0;
            }

            // This is radians per sample. For example, 2π * 1000 / 44100 ≈ 0.1425.
            return TWO_PI * FrequencyInHz / WaveFormat.SampleRate;
        }

        /// <summary>
        /// Produces a square wave approximation based on the current angle by evaluating the equation
        /// <code>
        ///    inf
        /// Σ    sin(αt)/α
        /// n=1
        /// </code>
        /// where α is 1, 3, 5, ... up to the highest harmonic that can be produced by the function 
        /// generator and degrading gracefully.  The result of this expression is then multiplied by 
        /// <see cref="Amplitude"/> to generate the final output value.
        /// </summary>
        /// <param name="angle">The angle to evaluate the curve at.</param>
        /// <param name="frequencyInHz">The frequency of the square wave.</param>
        /// <returns>The value according to the equation.</returns>
        private float SquareWave(double angle, float frequencyInHz)
        {
            var value = 0.0;

            // Zero or negative frequencies produce no harmonics, so the output is 0.
            if (frequencyInHz > 0)
            {
                var maxIterations = 20; // Odd harmonics up to 39 times the fundamental frequency.
                var iteration = 0;
                // Only odd harmonics that stay at or below the highest producible frequency (half
                // the sample rate) are summed, which avoids aliasing. At most 20 terms are used,
                // so the highest is the 39th. A frequency above that limit adds no terms and gives
                // silence.
                for (double i = 1; frequencyInHz * i <= MaxSupportedFrequencyInHz; i += 2)
                {
                    value += Math.Sin(angle * i) / i;

                    iteration++;
                    if (iteration >= maxIterations)
                    {
                        break;
                    }
                }
            }

            // This is the raw sum. It peaks near π/4 rather than 1, so a square wave is quieter
            // than a sine at the same Amplitude.
            return (float)value;
        }

        private void StopPlayback()
        {
            if (waveOut != null)
            {
                try
                {
                    // A failure to stop is ignored so the device is still released and waveOut
                    // still cleared.
                    waveOut.Stop();
                }
                catch (Exception)
                {
                    // ignored
                }

                // The field is cleared before disposal so Active becomes false even if Dispose
                // throws.
                var currContext = waveOut;

                waveOut = null;

                currContext.Dispose();
            }
        }
    }
}
