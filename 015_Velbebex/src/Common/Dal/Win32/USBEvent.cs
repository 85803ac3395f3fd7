using System;
using System.Management;

namespace Velbebex.Common.Dal.Win32
{
    /// <summary>
    /// Watches USB devices being plugged in or removed, through WMI's Win32_USBControllerDevice
    /// creation and deletion events. WMI exists only on Windows; elsewhere the watcher is not
    /// created and no event arrives.
    /// </summary>
    public sealed class USBEvent : IDisposable
    {
        public enum EventType
        {
            Plug,
            Unplug
        }

        private ManagementEventWatcher watcher;

        public event EventArrivedEventHandler EventArrived;

        public USBEvent(EventType type)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;

            string eventClass = type == EventType.Plug ? "__InstanceCreationEvent" : "__InstanceDeletionEvent";
            watcher = new ManagementEventWatcher(new WqlEventQuery(eventClass, TimeSpan.FromSeconds(2), "TargetInstance ISA 'Win32_USBControllerDevice'"));
            watcher.EventArrived += (sender, e) => EventArrived?.Invoke(this, e);
        }

        public void Start()
        {
            watcher?.Start();
        }

        public void Dispose()
        {
            if (watcher != null)
            {
                watcher.Stop();
                watcher.Dispose();
                watcher = null;
            }
        }
    }
}
