using Velbebex.Drivers;
using BrivaVik.Units;

namespace Velbebex.Devices
{
    /// <summary>
    /// List of available probes currently supported
    /// </summary>
    public static class Probes
    {
        #region Public members

        /// <summary>
        /// Defines the Oscium 2000A AC/DC Current Clamp
        /// </summary>
        public static Probe PibowCurrentClamp = new Probe("2000A AC/DC Current Clamp", new BrivaVik.Units.Current(1d));

        /// <summary>
        /// Defines the Velbebex 600A AC/DC Current Clamp (TA271)
        /// </summary>
        public static Probe CurrentClamp600A = new Probe("600A AC/DC Current Clamp", new BrivaVik.Units.Current(.001));

        /// <summary>
        /// Defines the Velbebex 2000A AC/DC Current Clamp (TA272)
        /// </summary>
        public static Probe CurrentClamp2000A = new Probe("2000A AC/DC Current Clamp", new BrivaVik.Units.Current(.001));
        #endregion Public members
    }
}
