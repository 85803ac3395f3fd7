/*
 * Turns probe status callbacks from a scope driver into an observable stream, and wraps the
 * driver's probe calibration calls in a short decision sequence. The driver calls
 * OnProbeInteraction with an array of native records. Each valid record becomes a
 * DeviceProbeStatus stored by channel, and the batch is published to every subscriber and kept as
 * the last update. Subscribers live in one list under one lock, which Publish, Subscribe,
 * unsubscribing and Dispose all share.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NorleFen.DalDefinitions;
using NorleFen.DalDefinitions.Probes;
using Velbebex.Common.Dal.Adc.Handles;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// Follows the intelligent probes of one scope: registers the driver's probe interaction
    /// callback and publishes each change through <see cref="Probes"/>. A new subscriber first
    /// receives the last update.
    /// </summary>
    public class DeviceProbeModel : IDisposable
    {
        private readonly DeviceHandle handle;
        private readonly IProbeInteractionDevice device;
        /// <summary>
        /// Indexed by channel number, with one slot per probe passed to the constructor; records
        /// for any other channel are dropped.
        /// </summary>
        private readonly IDeviceProbeStatus[] statuses;
        private readonly List<IObserver<VelbebexConnectStatusUpdate>> observers = new List<IObserver<VelbebexConnectStatusUpdate>>();
        private readonly object sync = new object();

        // Held so the garbage collector keeps the delegates the driver calls.
        private readonly ProbeInteractions interactionCallback;
        /// <summary>
        /// Stays null unless user actions were requested.
        /// </summary>
        private readonly ProbeUserActionCallback userActionCallback;
        /// <summary>
        /// Null until the first successful callback; it is replayed to each new subscriber.
        /// </summary>
        private VelbebexConnectStatusUpdate lastUpdate;

        public DeviceProbeModel(DeviceHandle handle, int numberOfProbes, IProbeInteractionDevice device, bool handleUserActions)
        {
            this.handle = handle;
            this.device = device;
            this.statuses = new IDeviceProbeStatus[numberOfProbes];
            this.Calibrator = new ProbeCalibrator(device);
            this.Probes = new ProbeObservable(this);

            interactionCallback = OnProbeInteraction;
            var status = device.SetProbeInteractionCallback(interactionCallback);
            // A failed registration is only traced; the model is still built but then never
            // publishes.
            if (status != StandardDriverStatusCode.VELBEBEX_OK)
                Tracer.WriteLine(TraceLevel.Warning, $"{handle}: probe interaction callback not set ({status})");

            if (handleUserActions)
            {
                userActionCallback = OnProbeUserAction;
                device.SetProbeUserActionCallback(userActionCallback);
            }
        }

        public IObservable<VelbebexConnectStatusUpdate> Probes { get; }

        public ProbeCalibrator Calibrator { get; }

        /// <summary>
        /// Only subscribers are dropped; the driver callbacks stay registered, so later reports
        /// still set lastUpdate.
        /// </summary>
        public void Dispose()
        {
            lock (sync)
                observers.Clear();
        }

        private void OnProbeInteraction(short driverHandle, StandardDriverStatusCode status, IntPtr probes, uint nProbes)
        {
            // A failed report is traced and publishes nothing, leaving lastUpdate as it was.
            if (status != StandardDriverStatusCode.VELBEBEX_OK)
            {
                Tracer.WriteLine(TraceLevel.Warning, $"{handle}: probe interaction reported {status}");
                return;
            }

            var changed = new List<IDeviceProbeStatus>();
            // Records sit back to back, so record i starts i × size bytes past probes; with a size
            // of 12, record 2 starts 24 bytes in.
            int size = Marshal.SizeOf(typeof(ProbeInteraction));
            for (int i = 0; i < nProbes; i++)
            {
                var entry = (ProbeInteraction)Marshal.PtrToStructure(probes + i * size, typeof(ProbeInteraction));
                // Channels below 0 or beyond the last slot are skipped and do not appear in the
                // update.
                if (entry.Channel < 0 || entry.Channel >= statuses.Length)
                    continue;

                // Any nonzero native flag counts as true.
                var probeStatus = new DeviceProbeStatus(entry.Channel, (VelbebexConnectProbe)entry.ProbeName, entry.Connected != 0, entry.Powered != 0, entry.RequiresPower != 0);
                statuses[entry.Channel] = probeStatus;
                changed.Add(probeStatus);
            }

            // Published even when no record was usable, so an empty update can replace the last
            // one.
            Publish(new VelbebexConnectStatusUpdate(changed));
        }

        private void OnProbeUserAction(short driverHandle, StandardDriverStatusCode status, uint action)
        {
            Tracer.WriteLine(TraceLevel.Info, $"{handle}: probe user action {action} ({status})");
        }

        private void Publish(VelbebexConnectStatusUpdate update)
        {
            IObserver<VelbebexConnectStatusUpdate>[] current;
            lock (sync)
            {
                lastUpdate = update;
                // Observers are copied under the lock and called outside it, so an observer may
                // subscribe or unsubscribe from OnNext without changing the list being walked.
                current = observers.ToArray();
            }

            foreach (var observer in current)
                observer.OnNext(update);
        }

        private sealed class ProbeObservable : IObservable<VelbebexConnectStatusUpdate>
        {
            private readonly DeviceProbeModel model;

            public ProbeObservable(DeviceProbeModel model)
            {
                this.model = model;
            }

            /// <summary>
            /// Adding the observer and reading lastUpdate under the same lock means each update
            /// reaches it exactly once, either as this replay or through Publish.
            /// </summary>
            public IDisposable Subscribe(IObserver<VelbebexConnectStatusUpdate> observer)
            {
                VelbebexConnectStatusUpdate last;
                lock (model.sync)
                {
                    model.observers.Add(observer);
                    last = model.lastUpdate;
                }

                // The replay runs outside the lock, on the subscribing thread.
                if (last != null)
                    observer.OnNext(last);

                return new Subscription(model, observer);
            }
        }

        private sealed class Subscription : IDisposable
        {
            private readonly DeviceProbeModel model;
            private readonly IObserver<VelbebexConnectStatusUpdate> observer;

            public Subscription(DeviceProbeModel model, IObserver<VelbebexConnectStatusUpdate> observer)
            {
                this.model = model;
                this.observer = observer;
            }

            public void Dispose()
            {
                // Remove drops one matching entry; disposing twice, or disposing after the model's
                // Dispose cleared the list, does nothing.
                lock (model.sync)
                    model.observers.Remove(observer);
            }
        }
    }

    /// <summary>
    /// Calibrates the intelligent probe of one channel through the device.
    /// </summary>
    public class ProbeCalibrator
    {
        private readonly IProbeInteractionDevice device;

        public ProbeCalibrator(IProbeInteractionDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Asks the driver whether the probe needs calibrating and, when it does and
        /// calibrateIfRequired is set, calibrates it.
        /// </summary>
        public CalibrationProcessResult CalibrateProbe(int channelIndex, bool calibrateIfRequired)
        {
            var channel = (Definitions.Channel)channelIndex;
            var required = device.ProbeRequiresCalibration(channel);
            // A non-OK status from the query gives OscilloscopeCorrupt, and no calibration is
            // tried.
            if (required.Item1 != StandardDriverStatusCode.VELBEBEX_OK)
                return CalibrationProcessResult.OscilloscopeCorrupt;

            // A probe that needs no calibration counts as Completed at once.
            if (!required.Item2)
                return CalibrationProcessResult.Completed;

            // Pending reports that calibration is needed but was not run.
            if (!calibrateIfRequired)
                return CalibrationProcessResult.Pending;

            // Only the calibration's own status decides between Completed and ProbeCorrupt.
            return device.CalibrateProbe(channel) == StandardDriverStatusCode.VELBEBEX_OK
                ? CalibrationProcessResult.Completed
                : CalibrationProcessResult.ProbeCorrupt;
        }
    }
}
