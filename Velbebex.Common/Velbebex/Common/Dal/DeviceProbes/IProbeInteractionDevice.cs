/*
 * Lets a caller register callbacks for probe events and user actions, then ask per channel whether
 * a probe needs calibration and run it; each call returns a driver status code.
 */
using System;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// A scope that reports and calibrates intelligent probes.
    /// </summary>
    public interface IProbeInteractionDevice
    {
        StandardDriverStatusCode SetProbeInteractionCallback(ProbeInteractions callback);

        StandardDriverStatusCode SetProbeUserActionCallback(ProbeUserActionCallback callback);

        Tuple<StandardDriverStatusCode, bool> ProbeRequiresCalibration(Definitions.Channel channel);

        StandardDriverStatusCode CalibrateProbe(Definitions.Channel channel);
    }
}
