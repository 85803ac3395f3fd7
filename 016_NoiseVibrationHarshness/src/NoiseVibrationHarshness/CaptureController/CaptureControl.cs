namespace NoiseVibrationHarshness.CaptureController
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using NoiseVibrationHarshness.Gui.Wizards;
    using Velbebex;
    using Velbebex.Common;
    using Velbebex.Devices;
    using BrivaVik.Signals;

    /// <summary>
    /// Owns a background thread that applies requested start and stop transitions and forwards data
    /// from the converter. Callers of SetMode block until the thread has handled the request.
    /// </summary>
    public class CaptureControl : IDisposable
    {
        /// <summary>
        /// The delegate to report a completed data section.
        /// </summary>
        /// <param name="signals">The captured signals, or <c>null</c> when no data is available.</param>
        public delegate void DataSectionComplete(Signal[] signals);

        /// <summary>
        /// The polling period (ms). (i.e period between test for captured data completed)
        /// </summary>
        private const int PollingPeriod = 50;

        /// <summary>
        /// Used to synchronise access to the data object used in the processing thread
        /// </summary>
        private readonly object lockData = new ();

        /// <summary>
        /// The event starts signalled, so a wait before any mode change returns at once.
        /// </summary>
        private readonly ManualResetEvent modeChangedEvent = new (true);
        private readonly Thread oscillographicThread;

        /// <summary>
        /// The delegate to invoke every section complete
        /// </summary>
        private readonly DataSectionComplete newDataReady;
        private readonly List<int> deviceChannelIndexes = new ();
        private readonly List<IConverterListener> converterListeners;

        /// <summary>
        /// captureMode is written under lockData by the capture thread, or by the Converter setter when
        /// a running device is replaced; requestedMode is set under lockData by callers. Both are
        /// volatile so reads outside the lock see current values.
        /// </summary>
        private volatile CaptureMode captureMode = CaptureMode.Stopped;

        private volatile CaptureMode requestedMode = CaptureMode.Stopped;
        private IConverter converter;
        private bool disposed;
        private bool keepProcessing = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="CaptureControl"/> class.
        /// </summary>
        /// <param name="newDataReady">The new data ready.</param>
        public CaptureControl(DataSectionComplete newDataReady)
        {
            converterListeners = new List<IConverterListener>();

            this.newDataReady = newDataReady;
            this.oscillographicThread = new (this.Process)
            {
                Name = "Capture Control Thread",
                IsBackground = true
            };

            this.oscillographicThread.Start();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="CaptureControl"/> class.
        /// </summary>
        ~CaptureControl()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Gets or sets the converter.
        /// </summary>
        public IConverter Converter
        {
            get
            {
                return this.converter;
            }

            set
            {
                lock (this.lockData)
                {
                    if (this.captureMode == CaptureMode.Running && this.converter != null && this.converter != value)
                    {
                        try
                        {
                            this.converter.Stop();
                        }
                        catch (ConverterException)
                        {
                            Tracer.WriteLine(TraceLevel.Info, "CaptureControl::Converter stop of previous device failed");
                        }

                        this.captureMode = CaptureMode.Stopped;
                    }

                    this.converter = value;
                }

                if (this.converter != null)
                {
                    // Listeners are notified on the thread that sets the converter, including the
                    // setup path after a disconnect.
                    converterListeners.ForEach(a => a.DeviceConnected());
                }
                else
                {
                    converterListeners.ForEach(a => a.DeviceDisconnected());
                }
            }
        }

        /// <summary>
        /// Choose vibration channels that will be used during the device run.
        /// </summary>
        /// <param name="channelIndex">The vibration channel indexes. e.g. for channel A, B, C: {0, 2} chooses A and C.</param>
        public void UpdateVibrationChannels(IEnumerable<int> channelIndex)
        {
            // Stopping first keeps the capture thread from checking the channel list while it is
            // being replaced.
            Stop();

            this.deviceChannelIndexes.Clear();
            this.deviceChannelIndexes.AddRange(channelIndex);
        }

        /// <summary>
        /// Stop the device..
        /// </summary>
        public void Stop()
        {
            Tracer.WriteLine(TraceLevel.Info, "CaptureControl::Stop");
            this.SetMode(CaptureMode.Stopped);
        }

        /// <summary>
        /// Sets the device capture mode to be started.
        /// </summary>
        public void Start()
        {
            Tracer.WriteLine(TraceLevel.Info, "CaptureControl::Start");
            this.SetMode(CaptureMode.Running);
        }

        /// <summary>
        /// Disposes the current instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // take this object off the finalization queue and prevent finalization
            // of this instance multiple times. The finalize method will therefore
            // not be called by the runtime.
            GC.SuppressFinalize(this);
        }

        public void AddConnectedListener(IConverterListener converterListener)
        {
            converterListeners.Add(converterListener);
        }

        public void RemoveConnectedListener(IConverterListener converterListener)
        {
            converterListeners.Remove(converterListener);
        }

        private void SetMode(CaptureMode mode)
        {
            Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::Start SetMode: {mode}");

            lock (lockData)
            {
                Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::Start (requestedMode == _captureMode) == {mode == this.captureMode}");
                // Asking for the current mode returns straight away without waiting for the
                // capture thread.
                if (mode == this.captureMode)
                {
                    return;
                }

                Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::_modeChangedEvent.Reset()");
                this.modeChangedEvent.Reset();
                this.requestedMode = mode;
            }

            Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::Finished SetMode: {mode}");
            // This blocks until the capture thread has run its next iteration.
            this.modeChangedEvent.WaitOne();

            Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::_modeChangedEvent.WaitOne()");
        }

        /// <summary>
        /// Processes the data from the device into a single SignalCollection.
        /// </summary>
        private void Process()
        {
            Tracer.WriteLine(TraceLevel.Info, "Begin CaptureControl::Process()");

            lock (this.lockData)
            {
                while (this.keepProcessing)
                {
                    // Monitor.Wait releases lockData for up to 50 ms, which is the only window in
                    // which SetMode can take the lock.
                    Monitor.Wait(this.lockData, CaptureControl.PollingPeriod);

                    if (this.converter == null)
                    {
                        // With no converter, a null frame is sent every 50 ms so that the analysis
                        // can show that no data is available. A requested change cannot be applied,
                        // so it is dropped and a caller waiting in SetMode is released.
                        this.newDataReady?.Invoke(null);
                        this.requestedMode = this.captureMode;
                        this.modeChangedEvent.Set();
                    }
                    else
                    {
                        try
                        {
                            if ((this.requestedMode == CaptureMode.Stopped) && (this.captureMode == CaptureMode.Running))
                            {
                                this.converter.Stop();
                                this.captureMode = CaptureMode.Stopped;

                                Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::_modeChangedEvent.Set() CaptureMode: {this.captureMode}");
                            }
                            else if ((this.requestedMode == CaptureMode.Running) && (this.captureMode == CaptureMode.Stopped))
                            {
                                this.converter.Start();
                                this.captureMode = CaptureMode.Running;

                                Tracer.WriteLine(TraceLevel.Info, $"CaptureControl::_modeChangedEvent.Set() CaptureMode: {this.captureMode}");
                            }
                            else if (this.captureMode == CaptureMode.Running)
                            {
                                // A running capture with no pending change only forwards data; the
                                // event is still set in finally on every pass.
                                this.ProcessAvailableData();
                            }
                            else
                            {
                                this.newDataReady?.Invoke(null);
                                this.converter?.Ping();
                            }
                        }
                        catch (ConverterException)
                        {
                            Tracer.WriteLine(TraceLevel.Info, "Begin ConverterException");

                            // A converter error always ends in the stopped state, so a caller
                            // waiting in SetMode is released and does not retry.
                            if (this.converter != null)
                            {
                                try
                                {
                                    this.converter.Stop();
                                }
                                catch (ConverterException)
                                {
                                    Tracer.WriteLine(TraceLevel.Info, "CaptureControl::Converter stop failed");
                                }

                                this.captureMode = CaptureMode.Stopped;
                            }

                            // The lock is re-entrant because this thread already holds lockData.
                            lock (this.lockData)
                            {
                                // Stop force conversion when there is an error
                                this.requestedMode = this.captureMode = CaptureMode.Stopped;
                            }

                            Tracer.WriteLine(TraceLevel.Info, "End ConverterException");
                        }
                        finally
                        {
                            this.modeChangedEvent.Set();
                        }
                    }
                }

                // This runs after Dispose has cleared keepProcessing, so the device is stopped
                // before the thread ends.
                this.converter?.Stop();
            }

            Tracer.WriteLine(TraceLevel.Info, "Finished CaptureControl::Process()");
        }

        private void ProcessAvailableData()
        {
            Signal[] replicatedDeviceData = this.converter.GetData();
            SignalS[] deviceChannels =
                       new SignalS[replicatedDeviceData.Length];

            for (int channelCounter = 0; channelCounter < replicatedDeviceData.Length; channelCounter++)
            {
                deviceChannels[channelCounter] =
                         (replicatedDeviceData[channelCounter] != null)
                            ? (SignalS)replicatedDeviceData[channelCounter] : new SignalS();
            }

            foreach (int vibChannelIndex in this.deviceChannelIndexes)
            {
                // If any chosen vibration channel is still empty, the whole frame is dropped and
                // sent on a later poll. A channel index beyond the data length counts as empty.
                if (vibChannelIndex >= deviceChannels.Length || deviceChannels[vibChannelIndex].Length <= 0)
                {
                    return;
                }
            }

            this.newDataReady?.Invoke(deviceChannels);
        }

        /// <summary>Dispose(bool disposing) executes according to disposing.</summary>
        /// <param name="disposing">if true disposes resources held by the current instance.</param>
        private void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            // The loop notices the cleared flag after at most one 50 ms wait, and Join blocks
            // until the thread has stopped the converter.
            this.keepProcessing = false;
            this.oscillographicThread.Join();
        }

        /// <summary>
        /// Describes the capture state device control thread should enter.
        /// </summary>
        private enum CaptureMode
        {
            /// <summary>
            /// Capture control device is running.
            /// </summary>
            Running,

            /// <summary>
            /// Capture control device is stopped.
            /// </summary>
            Stopped
        }
    }
}
