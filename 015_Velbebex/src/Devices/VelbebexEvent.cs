/*
 * Watches USB plug and unplug notifications and turns those for selected device series into
 * Connect and Remove events. The constructor creates and starts two USBEvent watchers. For each
 * notification, the target is resolved to a management object, its path is parsed for the device
 * instance id, and that id is matched against the VID constant and then the model constants. A
 * plug-in of a watched series raises Connect three times: at once, then after about 3 and 7
 * seconds. An unplug raises Remove once, and Dispose releases both watchers.
 */
using Velbebex.Common.Dal;
using Velbebex.Common.Dal.Win32;
using NorleFen.DalDefinitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace Velbebex.Devices
{
    public class VelbebexEvent : IDisposable
    {
        private USBEvent evtPlugIn;
        private USBEvent evtPlugOut;
        /// <summary>
        /// Series to react to. Contains is run on it for every matching notification, so an empty
        /// collection means no event is ever raised.
        /// </summary>
        private readonly IEnumerable<DeviceSeries> device;

        public VelbebexEvent(IEnumerable<DeviceSeries> device)
        {
            this.device = device;

            this.evtPlugIn = new USBEvent(USBEvent.EventType.Plug);

            // The handler is attached before Start, so a notification that arrives just after
            // starting still reaches it.
            this.evtPlugIn.EventArrived += EvtPlugIn_EventArrived;
            this.evtPlugIn.Start();

            this.evtPlugOut = new USBEvent(USBEvent.EventType.Unplug);
            this.evtPlugOut.EventArrived += EvtPlugOut_EventArrived;
            this.evtPlugOut.Start();
        }

        #region IDisposable Support
        public void Dispose()
        {
            // Each watcher is disposed and cleared, so a second Dispose call does nothing.
            if (evtPlugIn != null)
            {
                evtPlugIn.Dispose();
                evtPlugIn = null;
            }

            if (evtPlugOut != null)
            {
                evtPlugOut.Dispose();
                evtPlugOut = null;
            }
        }
        #endregion IDisposable Support

        void EvtPlugOut_EventArrived(object sender, EventArrivedEventArgs e)
        {
            // The event's TargetInstance is taken as a management object. Its Dependent property
            // gives an object path string, which is used to open the device entry whose path is
            // searched below.
            ManagementBaseObject target = (ManagementBaseObject)e.NewEvent[TargetInstanceId];
            string vidPid = target.Properties[DependentId].Value.ToString();
            using (ManagementObject disk = new ManagementObject(vidPid))
            {
                string path = disk.Path.Path;
                // The check is deviceIdIndex > 0, not >= 0, so a match at index 0 is ignored. The same
                // holds for the VID test below.
                int deviceIdIndex = path.IndexOf(DeviceId);
                if (deviceIdIndex > 0)
                {
                    // Takes the text between the first pair of double quotes after the device id.
                    // If the closing quote is missing, idEnd is -1 and Substring throws.
                    int idStart = path.IndexOf('\"', deviceIdIndex) + 1;
                    int idEnd = path.IndexOf('\"', idStart);
                    string instanceId = path.Substring(idStart, idEnd - idStart);
                    int vidIndex = instanceId.IndexOf(VID);
                    if (vidIndex > 0)
                    {
                        var dev = GetDevSeries(instanceId);
                        if (dev != DeviceSeries.NONE && this.device.Contains(dev))
                        {
                            OnRemove(new VelbebexEventData());
                        }
                    }
                }
            }
        }
        private DeviceSeries GetDevSeries(string s)
        {
            DeviceSeries cur = DeviceSeries.NONE;

            // Checks run in this order and the first hit wins. Only this first test accepts a
            // match at index 0; the others need the model text to appear after the start. For
            // example, an id containing PID_1219 and none of the earlier constants yields
            // FourThousandA, and an id with no model constant yields NONE.
            if (s.IndexOf(DeviceModel2000) > -1)
            {
                cur = DeviceSeries.TwoThousand;
            }
            else if (s.IndexOf(DeviceModel3000) > 0)
            {
                cur = DeviceSeries.ThreeThousand;
            }
            else if (s.IndexOf(DeviceModel5000) > 0)
            {
                cur = DeviceSeries.FiveThousand;
            }
            else if (s.IndexOf(DeviceModel2000MSO) > 0)
            {
                cur = DeviceSeries.TwoThousandMSO;
            }
            else if (s.IndexOf(DeviceModel4000A) > 0)
            {
                cur = DeviceSeries.FourThousandA;
            }

            return cur;
        }

        /// <summary>
        /// Returns a task that completes after ct milliseconds. The timer is created idle, Change
        /// arms it once with no period, and the callback completes the task and disposes the timer
        /// it captured.
        /// </summary>
        private static Task Delay(int ct)
        {
            var tcs = new TaskCompletionSource<Object>();
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(_ => { tcs.SetResult(null); timer.Dispose(); });
            timer.Change(ct, -1);
            return tcs.Task;
        }

        void EvtPlugIn_EventArrived(object sender, EventArrivedEventArgs e)
        {
            ManagementBaseObject target = (ManagementBaseObject)e.NewEvent[TargetInstanceId];
            string vidPid = target.Properties[DependentId].Value.ToString();
            using (ManagementObject disk = new ManagementObject(vidPid))
            {
                string path = disk.Path.Path;
                int deviceIdIndex = path.IndexOf(DeviceId);
                if (deviceIdIndex > 0)
                {
                    int idStart = path.IndexOf('\"', deviceIdIndex) + 1;
                    int idEnd = path.IndexOf('\"', idStart);
                    string instanceId = path.Substring(idStart, idEnd - idStart);
                    int vidIndex = instanceId.IndexOf(VID);
                    if (vidIndex > 0)
                    {
                        var dev = GetDevSeries(instanceId);
                        if (dev != DeviceSeries.NONE && this.device.Contains(dev))
                        {
                            // Subscribers therefore see Connect three times for one plug-in and
                            // must tolerate repeats. The two delayed calls come from task
                            // continuations, not from this handler.
                            Delay(3000).ContinueWith(OnConnectAfterThreeSeconds);
                            Delay(7000).ContinueWith(OnConnectAfterSevenSeconds);
                            // Notify
                            OnConnect(null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handlers always receive null event data, never a VelbebexEventData instance.
        /// </summary>
        private void OnConnect(object a)
        {
            if (Connect != null)
            {
                Connect(this, null);
            }
        }

        private void OnRemove(object a)
        {
            if (Remove != null)
            {
                Remove(this, null);
            }
        }

        #region Events
        /// <summary>
        /// Both events are raised with this VelbebexEvent instance as sender.
        /// </summary>
        public event EventHandler<VelbebexEventData> Connect;
        public event EventHandler<VelbebexEventData> Remove;
        #endregion Events

        private void OnConnectAfterThreeSeconds(Task obj)
        {
            OnConnect(null);
        }
        private void OnConnectAfterSevenSeconds(Task obj)
        {
            OnConnect(null);
        }
        #region Constants
        /// <summary>
        /// Property and key names looked up in the notification and in the device object path.
        /// </summary>
        private const string TargetInstanceId = "TargetInstance";
        private const string DependentId = "Dependent";
        private const string DeviceId = "DeviceID";
        private const string VID = "VID_0CE9";
        private const string DeviceModel2000 = "PID_1007";
        private const string DeviceModel3000 = "PID_1001";
        private const string DeviceModel5000 = "PID_1009";
        private const string DeviceModel2000MSO = "PID_1212";
        private const string DeviceModel4000A = "PID_1219";
        #endregion Constants
    }

    public class VelbebexEventData : EventArgs
    {
    }
}
