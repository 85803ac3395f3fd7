/*
 * Runs a capture device for shaft balancing and turns its vibration, optical and speed channels
 * into NewData notifications. Assigning Converter detaches the previous device, applies the
 * channel setup and creates buffers. It also attaches handlers, but only if the licence check
 * passes. In streaming mode a 500 ms timer pulls data into the rolling buffers. In other modes
 * DataReady reads each finished block and queues a restart on a pool thread. All of these paths
 * take syncRoot before they touch the converter or the buffers, so the setter, timer ticks, data
 * events and pool-thread reset or restart never interleave.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Capture;
using MelnoZa.Common.Security;
using Velbebex;
using Velbebex.Common;
using Velbebex.Devices;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using Tracer = Velbebex.Common.Tracer;
using ThreadPool = Velbebex.Common.ThreadPool;

namespace PropshaftBalancing.Device {
    public partial class BalanceDeviceController : BaseDeviceController {
        /// <summary>
        /// Shared counter across all controllers, lowered once per instance when Dispose first
        /// runs.
        /// </summary>
        private static int instances;

        /// <summary>
        /// Channel setup applied to the converter on assignment and again on every Start.
        /// </summary>
        private readonly Action<IConverter> setup;
        /// <summary>
        /// Guards converter and the three buffers; every handler and pool-thread callback locks it
        /// before reading them.
        /// </summary>
        private readonly object syncRoot = new object();
        /// <summary>
        /// Polls streamed data every 500 ms; it only runs when Start sees CaptureModes.Streaming.
        /// </summary>
        private readonly System.Windows.Forms.Timer tmrDeviceWatchDog = new System.Windows.Forms.Timer();
        /// <summary>
        /// Gate for a newly assigned converter: when it returns false, no handlers are attached and
        /// no buffers are created.
        /// </summary>
        private readonly Func<IConverter, bool> licenceCheck;
        /// <summary>
        /// Single permit, taken without waiting in WatchDogTick, so a tick that finds it taken
        /// skips its read.
        /// </summary>
        private readonly Semaphore semaphore = new Semaphore(1, 1);
        /// <summary>
        /// Rolling buffers, one per channel, sized to the converter's sample count and null while
        /// no licensed converter is attached.
        /// </summary>
        private StreamedDataBuffer<Signal1> bufferSpeed;
        private StreamedDataBuffer<Signal1> bufferVibration;
        private StreamedDataBuffer<Signal1> bufferOptical;

        private IConverter converter;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="BalanceDeviceController"/> class.
        /// </summary>
        public BalanceDeviceController(Action<IConverter> setup, Func<IConverter, bool> licenceCheck) {
            this.setup = setup;
            this.licenceCheck = licenceCheck;
            tmrDeviceWatchDog.Interval = 500;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="BalanceDeviceController"/> class.
        /// </summary>
        ~BalanceDeviceController() {
            Dispose(false);
        }

        public sealed override IConverter Converter {
            get {
                return converter;
            }
            // Teardown of the old converter comes first, so its events can no longer reach this
            // controller once the field is replaced.
            set {
                lock (syncRoot) {
                    if (converter != null) {
                        converter.Stop();
                        converter.DataReady -= OnDataReady;
                        tmrDeviceWatchDog.Tick -= WatchDogTick;
                        converter.Disconnected -= OnConverterDisconnected;
                        bufferSpeed = null;
                        bufferVibration = null;
                        bufferOptical = null;
                    }
                    converter = value;
                    // The field is set before this check, so a converter that fails it is still
                    // stored, but without event handlers or buffers.
                    if (converter != null && licenceCheck.Invoke(value)) {
                        converter.DataReady += OnDataReady;
                        tmrDeviceWatchDog.Tick += WatchDogTick;
                        converter.Disconnected += OnConverterDisconnected;
                        // The setup runs before the buffers are built, so their size reflects
                        // whatever sample count the setup has just set.
                        setup.Invoke(converter); // Set default balance channel setups

                        bufferSpeed = new StreamedDataBuffer<Signal1>((int)converter.TimeBase.Count);
                        bufferVibration = new StreamedDataBuffer<Signal1>((int)converter.TimeBase.Count);
                        bufferOptical = new StreamedDataBuffer<Signal1>((int)converter.TimeBase.Count);

                        OnConnected();
                    }
                    // Called whether or not a converter is present; Start does nothing when the
                    // field is null.
                    Start();
                }
            }
        }

        public override void Start() {
            if (converter != null) {
                try {
                    // Emptied on each start so samples from an earlier run are not mixed into the
                    // new readings.
                    if (bufferSpeed != null)
                        bufferSpeed.Reset();
                    if (bufferVibration != null)
                        bufferVibration.Reset();
                    if (bufferOptical != null)
                        bufferOptical.Reset();
                    setup.Invoke(converter);
                    converter.Start();
                    // Only streaming needs polling; other modes are driven by DataReady instead.
                    if (converter.CaptureMode == CaptureModes.Streaming) {
                        tmrDeviceWatchDog.Start();
                    }
                }
                catch (ConverterException ex) {
                    Tracer.WriteException(TraceLevel.Error, "Error:Converter Disconnected", ex);
                    ResetOnAnotherThread();
                }
            }
        }

        public override void Stop() {
            // The timer stops first so no tick polls a converter that is being stopped.
            tmrDeviceWatchDog.Stop();
            if (converter != null) {
                if (converter.State == DeviceStates.Running) {
                    converter.Stop();
                }
            }
        }

        public override void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag is set before any work, so a second call, or the finalizer after a
        /// missed Dispose, returns at once. Assigning null through the setter detaches all
        /// handlers; its Start call is then a no-op. The timer is only disposed on the explicit
        /// path, because the finalizer must not touch other managed objects.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (disposed) {
                return;
            }
            this.disposed = true;
            Stop();
            Converter = null;
            Interlocked.Decrement(ref instances);
            if (disposing) {
                tmrDeviceWatchDog.Dispose();
            }
        }
        private void OnConverterDisconnected(object sender, EventArgs e) {
            OnDisconnected();
        }

        private void WatchDogTick(object sender, EventArgs e) {
            lock (syncRoot) {
                // Skips the tick when there is no running device or when the previous tick still
                // holds the semaphore.
                if ((converter == null) || (converter.State != DeviceStates.Running) || (!semaphore.WaitOne(0)))
                    return;

                // Channel positions are looked up by letter from the balancing feature on every
                // tick, so a changed setup takes effect without reassigning the converter.
                var configuration = new ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter));
                int vibrationIndex = configuration.GetChannelIndex('V');
                int opticalIndex = configuration.GetChannelIndex('X');
                int speedIndex = configuration.GetChannelIndex('S');
                try {
                    var signals = converter.GetData();
                    // Speed and vibration are always written; optical only when its letter maps to
                    // a channel (index not negative) and that signal exists.
                    bufferSpeed.Write((Signal1)signals[speedIndex]);
                    bufferVibration.Write((Signal1)signals[vibrationIndex]);
                    if (opticalIndex >= 0 && signals[opticalIndex] != null) {
                        bufferOptical.Write((Signal1)signals[opticalIndex]);
                    }
                    // The most recent window of each buffer is reported, not just the block just
                    // read.
                    var vibration = bufferVibration.GetLatestData();
                    var optical = bufferOptical.GetLatestData();
                    var speed = bufferSpeed.GetLatestData();
                    NewData(vibration, optical, speed);
                }
                catch (ConverterDisconnectedException) {
                    // Suppress here as if we disconnected there will be an alert dialog anyway.
                    // Exception will be handled in the OnConverterDisconnected event.
                }
                finally {
                    // Runs even when GetData or a buffer write throws, so the next tick can take
                    // the permit.
                    semaphore.Release();
                }
            }
        }

        private void OnDataReady(object sender, EventArgs args) {
            lock (syncRoot) {
                try {
                    // Data is read only once the block capture has stopped; while the device is
                    // still running the event is ignored.
                    if (converter == null || converter.State == DeviceStates.Running) {
                        return;
                    }
                    Tracer.WriteLine(TraceLevel.Info, "BalanceDeviceController: Getting Data");
                    var signals = converter.GetData();

                    // The restart is queued before the signals are processed.
                    // RestartOnAnotherThread locks syncRoot, so it cannot start the next capture
                    // until this handler has released the lock.
                    RestartOnAnotherThread();

                    if (signals == null) { 
                        return;
                    }
                    var configuration = new ChannelConfiguration<ChannelConfigurationBehaviour>(new ChannelConfigurationBehaviour(FeaturesLookup.GetInstance().GetFeature("BalancingChannelSetup"), converter));
                    int vibrationIndex = configuration.GetChannelIndex('V');
                    int opticalIndex = configuration.GetChannelIndex('X');
                    int speedIndex = configuration.GetChannelIndex('S');
                    // A negative optical index means no optical channel is configured, so null is
                    // passed in its place.
                    NewData(signals[vibrationIndex], opticalIndex >= 0 ? signals[opticalIndex] : null, signals[speedIndex]);
                }
                catch (ConverterDisconnectedException) {
                    // A lost device is detached on a pool thread rather than inside this handler;
                    // any other error is logged and only stops capture.
                    ResetOnAnotherThread();
                }
                catch (Exception ex) {
                    Tracer.WriteException(TraceLevel.Info, "Error: BalanceDeviceController.NewBlockData", ex);
                    Stop();
                }
            }
        }

        private void ResetOnAnotherThread() {
            ThreadPool.StartNew(ResetOnAnotherThread, "CloseOnAnotherThread", null);
        }

        private void RestartOnAnotherThread() {
            ThreadPool.StartNew(RestartOnAnotherThread, "RestartOnAnotherThread", null);
        }

        private void NewData(Signal vibration, Signal optical, Signal speed) {
            // The vibration signal is converted once and reused, because it also drives the
            // min/max update.
            SignalF convertedVibration = SignalF.Convert(vibration);
            OnNewData(convertedVibration, SignalF.Convert(optical), SignalF.Convert(speed));
            // Need to update min and max Frequencies for display purposes
            OnNewMinMax(convertedVibration);
        }

        /// <summary>
        /// Clears the field directly and does not go through the Converter setter, so handlers are
        /// detached here and Start is not called.
        /// </summary>
        private void ResetOnAnotherThread(object state) {
            lock (syncRoot) {
                Stop();
                if (converter != null) {
                    converter.DataReady -= OnDataReady;
                    tmrDeviceWatchDog.Tick -= WatchDogTick;
                    converter.Disconnected -= OnConverterDisconnected;
                    // Handlers are removed before Close, so the closing device cannot raise events
                    // back into this controller.
                    converter.Close();
                }
                converter = null;
            }
        }

        /// <summary>
        /// Starts the next block capture once the previous one has been read; Start applies the
        /// channel setup again. Nothing is started after dispose or once the converter is gone.
        /// </summary>
        private void RestartOnAnotherThread(object state) {
            lock (syncRoot) {
                if (!disposed && converter != null) {
                    Start();
                }
            }
        }
    }
}
