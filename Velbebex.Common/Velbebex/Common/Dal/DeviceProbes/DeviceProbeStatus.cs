/*
 * Holds one channel's probe report as an immutable value: the constructor sets every property
 * once, and equality compares all five values, so two reports of the same state match even when
 * they are built separately.
 */
using NorleFen.DalDefinitions;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// The probe status of one channel as the driver's probe interaction callback reported it.
    /// Two statuses are equal when all their values are.
    /// </summary>
    public sealed class DeviceProbeStatus : IDeviceProbeStatus
    {
        /// <summary>
        /// requiresPower defaults to false, so a status built without it compares unequal to one
        /// built with true.
        /// </summary>
        public DeviceProbeStatus(int channel, VelbebexConnectProbe? probeName, bool isConnected, bool isPowered, bool requiresPower = false)
        {
            RequiresPower = requiresPower;
            Channel = channel;
            ProbeName = probeName;
            IsConnected = isConnected;
            IsPowered = isPowered;
        }

        public int Channel { get; }

        public VelbebexConnectProbe? ProbeName { get; }

        public bool IsConnected { get; }

        public bool IsPowered { get; }

        public bool RequiresPower { get; }

        public override bool Equals(object obj)
        {
            // Any IDeviceProbeStatus implementation can match, not only this class; null fails the
            // type pattern and gives false.
            return obj is IDeviceProbeStatus other
                && other.Channel == Channel
                && other.ProbeName == ProbeName
                && other.IsConnected == IsConnected
                && other.IsPowered == IsPowered
                && other.RequiresPower == RequiresPower;
        }

        public override int GetHashCode()
        {
            // RequiresPower is left out of the hash, and equal statuses still hash alike. Example:
            // channel 2, no probe name, connected and unpowered gives 794 ^ -1 ^ 2 ^ 0 = -793.
            return (Channel * 397) ^ (ProbeName?.GetHashCode() ?? -1) ^ (IsConnected ? 2 : 0) ^ (IsPowered ? 4 : 0);
        }

        public override string ToString()
        {
            return $"Channel {Channel}: {ProbeName?.ToString() ?? "unknown"}, connected {IsConnected}, powered {IsPowered}";
        }
    }
}
