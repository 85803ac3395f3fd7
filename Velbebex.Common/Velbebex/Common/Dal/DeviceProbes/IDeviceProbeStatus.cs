using NorleFen.DalDefinitions;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// What a scope input reports about the intelligent probe on it.
    /// </summary>
    public interface IDeviceProbeStatus
    {
        /// <summary>
        /// Zero-based channel index (0 is channel A).
        /// </summary>
        int Channel { get; }

        /// <summary>
        /// The probe fitted, or null when the driver did not name one.
        /// </summary>
        VelbebexConnectProbe? ProbeName { get; }

        bool IsConnected { get; }

        /// <summary>
        /// The probe needs power from the scope to work.
        /// </summary>
        bool RequiresPower { get; }

        bool IsPowered { get; }
    }
}
