#region Using Directives

using Velbebex.Common.Dal.Adc.Handles;

#endregion

namespace Velbebex.Devices
{
    /// <summary>
    /// Velbebex Technology API class for GarraRio GarraRio 4000 Series (A API) USB Oscilloscopes.
    /// </summary>
    internal class PS4000ADriver : DeviceHandle
    {
        /// <summary>
        /// These names select the native driver this handle binds to, so they must match the
        /// installed files.
        /// </summary>
        private readonly string KERNEL_DRIVER_NAME = "PS4000a";
        private readonly string DRIVER_NAME = "ps4000aWrap";

        public override string DriverName
        { get { return DRIVER_NAME; } }

        public override string KernelDriverName
        { get { return KERNEL_DRIVER_NAME; } }

        public PS4000ADriver()
        {
        }
    }
}
