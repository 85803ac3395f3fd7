namespace Velbebex.Common.Dal.Adc.Handles
{
    /// <summary>
    /// Names the driver (user-mode library and kernel driver) a device talks through.
    /// </summary>
    public abstract class DeviceHandle
    {
        public abstract string DriverName { get; }

        public abstract string KernelDriverName { get; }

        public override string ToString()
        {
            return DriverName;
        }
    }
}
