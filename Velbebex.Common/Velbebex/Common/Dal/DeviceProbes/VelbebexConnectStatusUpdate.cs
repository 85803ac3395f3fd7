using System.Collections.Generic;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// The probe statuses one driver callback changed.
    /// </summary>
    public class VelbebexConnectStatusUpdate
    {
        public VelbebexConnectStatusUpdate(IList<IDeviceProbeStatus> deviceProbes)
        {
            DeviceProbes = deviceProbes;
        }

        public IList<IDeviceProbeStatus> DeviceProbes { get; }
    }
}
