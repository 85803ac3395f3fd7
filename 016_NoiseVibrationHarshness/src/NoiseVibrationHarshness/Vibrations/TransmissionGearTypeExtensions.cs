/*
 * Extension method that maps each TransmissionGearType to its localized display string.
 */
using System;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Vibrations
{
    public static class TransmissionGearTypeExtensions
    {
        public static string GetLocalizedString(this TransmissionGearType gearType)
        {
            switch (gearType)
            {
                case TransmissionGearType.Manual:
                    return Resources.GearTypeManual;
                case TransmissionGearType.Automatic:
                    return Resources.GearTypeAutomatic;
                case TransmissionGearType.Hybrid:
                    return Resources.GearTypeHybrid;
                case TransmissionGearType.CVT:
                    return Resources.GearTypeCvt;
                default:
                    // Unlike the drive type names, an unlisted gear type throws an
                    // ArgumentException that names gearType.
                    throw new ArgumentException("Unknown gear type.", "gearType");
            }
        }
    }
}
