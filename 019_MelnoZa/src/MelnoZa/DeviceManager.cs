/*
 * Finds and opens one attached converter of the enabled families and keeps it as the shared
 * current device. Turning ListenForNewDevices on subscribes to connection events for each family
 * allowed beforehand, then probes once at once. Each connection handler starts an asynchronous
 * open and records it in _openingDevice under _syncRoot. The matching progress handler reports
 * progress while no device is assigned, finishes the open on completion and assigns Device if it
 * opened. EnumerationComplete is raised when the pending list empties. The Device setter moves
 * event subscriptions from the old device to the new one and disposes the old one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using Velbebex.Common;
using Velbebex.Devices;

namespace MelnoZa
{
    public static class DeviceManager
    {
        #region Fields (7) 

        /// <summary>
        /// Guards _openingDevice only; _device is read and written without it.
        /// </summary>
        private static readonly object _syncRoot = new object();

        private static IConverter _device;
        /// <summary>
        /// The three family flags are read only when listening is switched on, so they must be set
        /// before ListenForNewDevices becomes true to take effect.
        /// </summary>
        private static bool _enumerate3000;
        private static bool _enumerate4000;
        private static bool _enumerate4000A;
        private static bool _listenForNewDevices;
        /// <summary>
        /// Pending asynchronous opens, shared by all families; null until the first connection
        /// handler runs, and a result leaves it once its open completes.
        /// </summary>
        private static List<IAsyncOpenResult> _openingDevice;

        #endregion Fields 

        #region Events (5) 

        /// <summary>
        /// Raised with a null sender and null args whenever Device changes to a different value,
        /// including to null.
        /// </summary>
        public static event EventHandler DeviceChanged;
        /// <summary>
        /// Raised only while no device is assigned, so progress stops being reported once a device
        /// is in use.
        /// </summary>
        public static event EventHandler ProgressChanged;
        /// <summary>
        /// Can fire more than once, each time a completion leaves the pending list empty.
        /// </summary>
        public static event EventHandler EnumerationComplete;
        public static event EventHandler StateRunning;
        /// <summary>
        /// Forwarded only when a device is assigned, reports probe statuses and is connected.
        /// </summary>
        public static event Action IntelligentProbeStateChanged;

        #endregion Events 

        #region Properties (6) 

        public static bool AllowGarraRio3000
        {
            set
            {
                _enumerate3000 = value;
            }
        }

        public static bool AllowGarraRio4000
        {
            set
            {
                _enumerate4000 = value;
            }
        }

        public static bool AllowGarraRio4000A
        {
            set
            {
                _enumerate4000A = value;
            }
        }

        public static IConverter Device
        {
            [DebuggerStepThrough]
            get
            {
                return _device;
            }
            // Handlers are detached before Dispose so the released instance no longer calls into
            // this class; a new device gets the same three handlers, keeping subscriptions
            // one-to-one with _device.
            private set
            {
                // Same device as we already have
                if (_device == value)
                {
                    return;
                }

                // Unassign an existing device, close it
                if (_device != null)
                {
                    _device.IntelligentProbeStateChanged -= device_IntelligentProbeStateChanged;
                    _device.Disconnected -= OnDeviceDisconnected;
                    _device.StateRunning -= OnStateRunning;
                    _device.Dispose();
                }

                // Assign the new device
                _device = value;
                if (_device != null)
                {
                    _device.Disconnected += OnDeviceDisconnected;
                    _device.StateRunning += OnStateRunning;
                    _device.IntelligentProbeStateChanged += device_IntelligentProbeStateChanged;
                }

                OnDeviceChanged(null, null);
            }
        }

        /// <summary>
        /// Only a change to true has an effect: setting false returns early in
        /// OnListenForNewDevicesChanged and leaves existing subscriptions in place.
        /// </summary>
        public static bool ListenForNewDevices
        {
            set
            {
                if (_listenForNewDevices == value)
                {
                    return;
                }

                _listenForNewDevices = value;
                OnListenForNewDevicesChanged(null, null);
            }
        }

        /// <summary>
        /// Average percentage of all pending opens, rounded; e.g. pending opens at 10, 20 and 40
        /// give 70 / 3 = 23.33, returned as 23.
        /// </summary>
        public static int Progress
        {
            get
            {
                int count = 0;
                int progress = 0;

                // Reads the list under _syncRoot; before any connection handler has run the list is
                // null, which counts as no pending opens.
                lock (_syncRoot)
                {
                    if (_openingDevice != null)
                    {
                        for (int i = 0; i < _openingDevice.Count; i++)
                        {
                            progress += _openingDevice[i].Progress;
                            count++;
                        }
                    }
                }

                // Nothing pending is reported as finished.
                if (count == 0)
                {
                    return 100;
                }

                return (int)Math.Round((double)progress / count);
            }
        }


        #endregion Properties 

        #region Methods (14)
        /// <summary>
        /// Clears Device, which detaches handlers, disposes the device and raises DeviceChanged,
        /// then calls Close on the previous instance; does nothing when no device is assigned.
        /// </summary>
        public static void CloseDevice()
        {
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.CloseDevice()", true);

            IConverter devicePrev = Device;
            if (devicePrev == null)
            {
                return;
            }

            // Clearing first means a Disconnected event raised during Close no longer reaches
            // OnDeviceDisconnected, so it does not re-enter this method.
            Device = null;
            devicePrev.Close();
        }

        private static void OnListenForNewDevicesChanged(object sender, EventArgs e)
        {
            if (!_listenForNewDevices)
            {
                return;
            }

            // Each direct call after subscribing makes an immediate attempt, so a device that is
            // already plugged in is opened without waiting for a connection event.
            if (_enumerate3000)
            {
                PS3000.OnConnection += PS3000_OnConnection;
                PS3000_OnConnection(null, null);
            }

            if (_enumerate4000)
            {
                PS4000.OnConnection += PS4000_OnConnection;
                PS4000_OnConnection(null, null);
            }

            if (_enumerate4000A)
            {
                PS4000A.OnConnection += PS4000A_OnConnection;
                PS4000A_OnConnection(null, null);
            }
        }

        /// <summary>
        /// Every call that gets past the connected-device check starts a new open and adds another
        /// entry, even if an earlier open is still pending.
        /// </summary>
        private static void PS3000_OnConnection(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS3000_OnConnection()", true);

            // A device that is assigned but no longer connected does not block a new open.
            if (Device != null)
            {
                if (Device.IsConnected)
                {
                    return;
                }
            }

            IAsyncOpenResult result = new PS3000().BeginOpen();
            result.ProgressChanged += new EventHandler(PS3000_OnProgressChanged);

            lock (_syncRoot)
            {
                if (_openingDevice == null)
                {
                    _openingDevice = new List<IAsyncOpenResult>();
                }

                _openingDevice.Add(result);
            }

            // The handler ignores results it cannot find, so this direct call covers any progress
            // reported before the result was added, and it also handles an open that finished at
            // once.
            PS3000_OnProgressChanged(result, null);
        }

        /// <summary>
        /// Runs for each progress report of a PS3000 open and once directly from the connection
        /// handler; the completion steps run only when the result is complete.
        /// </summary>
        private static void PS3000_OnProgressChanged(object sender, EventArgs e)
        {
            bool found = false;

            lock (_syncRoot)
            {
                found = _openingDevice.Contains((IAsyncOpenResult)sender);
            }

            // Once a completed result has been removed, later events for it stop here.
            if (!found)
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("Warning:{0}", "DeviceManager.PS3000_OnProgressChanged(): Result was not in list!"), true);
                return;
            }

            // Relies on PS3000.BeginOpen returning an AsyncOpenResult<PS3000>; any other type
            // makes this cast throw.
            AsyncOpenResult<PS3000> result = (AsyncOpenResult<PS3000>)sender;
            Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.PS3000_OnProgressChanged(): {0}% {1}", result.Progress, result.IsCompleted ? "Completed" : string.Empty), true);

            if (_device == null)
            {
                OnProgressChanged(null, null);
            }

            if (!result.IsCompleted)
            {
                return;
            }

            PS3000 device = result.Device;
            // EndOpen comes before the State check so that the state read reflects the finished
            // open.
            device.EndOpen(result);

            lock (_syncRoot)
            {
                // Removed whether or not the open succeeded, so a failed device still counts
                // toward completing the enumeration.
                _openingDevice.Remove(result);
            }

            // A successful open replaces any current device; the Device setter disposes the
            // previous one.
            if (device.State == DeviceStates.Open)
            {
                Device = device;
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS3000_OnProgressChanged(): Could not open device.", true);
            }

            // EnumerationComplete subscribers run while _syncRoot is held.
            lock (_syncRoot)
            {
                if (_openingDevice.Count == 0)
                {
                    OnEnumerationComplete(null, null);
                }
            }
        }

        /// <summary>
        /// Same flow as PS3000_OnConnection, for the PS4000 family.
        /// </summary>
        private static void PS4000_OnConnection(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000_OnConnection()", true);

            if (Device != null)
            {
                if (Device.IsConnected)
                {
                    return;
                }
            }

            IAsyncOpenResult result = new PS4000().BeginOpen();
            result.ProgressChanged += new EventHandler(PS4000_OnProgressChanged);

            lock (_syncRoot)
            {
                if (_openingDevice == null)
                {
                    _openingDevice = new List<IAsyncOpenResult>();
                }

                _openingDevice.Add(result);
            }

            PS4000_OnProgressChanged(result, null);
        }

        /// <summary>
        /// Same steps as PS3000_OnProgressChanged, with extra tracing and the device state logged
        /// when the open fails.
        /// </summary>
        private static void PS4000_OnProgressChanged(object sender, EventArgs e)
        {
            bool found = false;
            lock (_syncRoot)
            {
                found = _openingDevice.Contains((IAsyncOpenResult)sender);
            }

            if (!found)
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("Warning:{0}", "DeviceManager.PS4000_OnProgressChanged(): Result was not in list!"), true);
                return;
            }

            AsyncOpenResult<PS4000> result = (AsyncOpenResult<PS4000>)sender;
            Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.PS4000_OnProgressChanged(): {0}% {1}", result.Progress, result.IsCompleted ? "Completed" : string.Empty), true);

            if (_device == null)
            {
                OnProgressChanged(null, null);
            }

            if (!result.IsCompleted)
            {
                return;
            }

            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000_OnProgressChanged Completed", true);

            PS4000 device = result.Device;
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000_OnProgressChanged Got Device", true);

            device.EndOpen(result);
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000_OnProgressChanged device.EndOpen", true);

            lock (_syncRoot)
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000_OnProgressChanged _openingDevice.Remove(result)", true);

                _openingDevice.Remove(result);
            }

            if (device.State == DeviceStates.Open)
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000_OnProgressChanged Device set", true);

                Device = device;
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.PS4000_OnProgressChanged(): Could not open device. Error: {0}", device.State), true);
            }

            lock (_syncRoot)
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.PS4000_OnProgressChanged _openingDevice.Count = {0}", _openingDevice.Count), true);

                if (_openingDevice.Count == 0)
                {
                    OnEnumerationComplete(null, null);
                }
            }
        }

        /// <summary>
        /// Same flow as PS3000_OnConnection, for the PS4000A family.
        /// </summary>
        private static void PS4000A_OnConnection(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnConnection()", true);

            if (Device != null)
            {
                if (Device.IsConnected)
                {
                    return;
                }
            }

            IAsyncOpenResult result = new PS4000A().BeginOpen();
            result.ProgressChanged += new EventHandler(PS4000A_OnProgressChanged);

            lock (_syncRoot)
            {
                if (_openingDevice == null)
                {
                    _openingDevice = new List<IAsyncOpenResult>();
                }

                _openingDevice.Add(result);
            }

            PS4000A_OnProgressChanged(result, null);
        }

        /// <summary>
        /// Same steps as PS3000_OnProgressChanged for PS4000A results, with extra tracing of each
        /// step.
        /// </summary>
        private static void PS4000A_OnProgressChanged(object sender, EventArgs e)
        {
            bool found = false;
            lock (_syncRoot)
            {
                found = _openingDevice.Contains((IAsyncOpenResult)sender);
            }

            if (!found)
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("Warning:{0}", "DeviceManager.PS4000A_OnProgressChanged(): Result was not in list!"), true);
                return;
            }

            AsyncOpenResult<PS4000A> result = (AsyncOpenResult<PS4000A>)sender;
            Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.PS4000A_OnProgressChanged(): {0}% {1}", result.Progress, result.IsCompleted ? "Completed" : string.Empty), true);

            if (_device == null)
            {
                OnProgressChanged(null, null);
            }

            if (!result.IsCompleted)
            {
                return;
            }

            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnProgressChanged Completed", true);

            PS4000A device = result.Device;
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnProgressChanged Got Device", true);

            device.EndOpen(result);
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnProgressChanged device.EndOpen", true);

            lock (_syncRoot)
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnProgressChanged _openingDevice.Remove(result)", true);

                _openingDevice.Remove(result);
            }

            if (device.State == DeviceStates.Open)
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnProgressChanged Device set", true);

                Device = device;
            }
            else
            {
                Tracer.WriteLine(TraceLevel.Info, "DeviceManager.PS4000A_OnProgressChanged(): Could not open device.", true);
            }

            lock (_syncRoot)
            {
                Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.PS4000A_OnProgressChanged _openingDevice.Count = {0}", _openingDevice.Count), true);

                if (_openingDevice.Count == 0)
                {
                    OnEnumerationComplete(null, null);
                }
            }
        }

        /// <summary>
        /// Closing through CloseDevice also raises DeviceChanged with Device null, so listeners
        /// learn of the loss the same way as of an explicit close.
        /// </summary>
        private static void OnDeviceDisconnected(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.OnDeviceDisconnected({0})", e), true);
            CloseDevice();
        }

        private static void OnDeviceChanged(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, string.Format("DeviceManager.OnDeviceChanged({0})", _device == null ? "null" : _device.ToString()), true);

            if (DeviceChanged != null)
            {
                DeviceChanged(null, e);
            }
        }

        private static void OnProgressChanged(object sender, EventArgs e)
        {
            if (ProgressChanged != null)
            {
                ProgressChanged(null, e);
            }
        }

        private static void OnEnumerationComplete(object sender, EventArgs e)
        {
            Tracer.WriteLine(TraceLevel.Info, "DeviceManager.OnEnumerationComplete()", true);

            if (EnumerationComplete != null)
            {
                EnumerationComplete(null, e);
            }
        }

        /// <summary>
        /// Unlike the other raisers, this passes on the device's own sender and args.
        /// </summary>
        private static void OnStateRunning(object sender, EventArgs e)
        {
            if (StateRunning != null)
            {
                StateRunning(sender, e);
            }
        }

        /// <summary>
        /// The null-conditional call returns null when no device is assigned, so both "no device"
        /// and "no statuses" stop here before IsConnected is read.
        /// </summary>
        private static void device_IntelligentProbeStateChanged()
        {
            if (Device?.GetChannelProbeStatuses() == null)
            {
                return;
            }

            if (!Device.IsConnected)
            {
                return;
            }

            IntelligentProbeStateChanged?.Invoke();
        }
        #endregion Methods 
    }
}
