using System;
using System.Runtime.InteropServices;
using Velbebex.Common.DalDefinitions;

namespace Velbebex.Common.Dal.DeviceProbes
{
    /// <summary>
    /// One entry of the driver's probe interaction callback: four 32-bit values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ProbeInteraction
    {
        public int Connected;
        public int Channel;
        public int ProbeName;
        public int Powered;
        public int RequiresPower;
    }

    /// <summary>
    /// The driver calls this when probes are fitted, removed or change state; probes points at
    /// nProbes <see cref="ProbeInteraction"/> entries.
    /// </summary>
    public delegate void ProbeInteractions(short handle, StandardDriverStatusCode status, IntPtr probes, uint nProbes);

    /// <summary>
    /// The driver calls this when a probe asks the user for an action (e.g. a button on the probe).
    /// </summary>
    public delegate void ProbeUserActionCallback(short handle, StandardDriverStatusCode status, uint action);
}
