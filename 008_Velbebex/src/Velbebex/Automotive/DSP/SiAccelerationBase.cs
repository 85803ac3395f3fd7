using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
    /// <summary>
    /// The unit object base for SI accleeration
    /// </summary>
    [Serializable]
    public class SiAccelerationBase : SIDerivedUnitBase
    {
        /// <returns> A SiAccelerationBase instance with value
        /// 1.0.</returns>
        /// <remarks>Saved as 'ᅅ': 'ᅃ' is Decibel (C)'s id, and a saved id loads back as the
        /// first unit made with it.</remarks>
        private SiAccelerationBase()
            : base('ᅅ', "Acceleration (m/s²)", "m/s²", "m/s²")
        {
        }

        /// <summary>
        /// Returns a new acceleration unit object </summary>
        public override Unit Create()
        {
            // The acceleration base creates GForce objects, and the SI unit goes with the value.
            return new GForce(this);
        }

        /// <summary>
        /// Returns a new acceleration unit object </summary>
        public override Unit Create(double value)
        {
            return new GForce(this, value);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static SiAccelerationBase Instance { get; } = new SiAccelerationBase();
    }
}
