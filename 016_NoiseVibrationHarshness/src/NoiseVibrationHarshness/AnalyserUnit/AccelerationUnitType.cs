using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.Automotive.DSP;
using NoiseVibrationHarshness.DataTypes;

namespace NoiseVibrationHarshness.AnalyserUnit;

/// <summary>
/// Enumerates the accepted measurement units for
/// for acceleration.
/// </summary>
public enum AccelerationUnitType
{
    /// <summary>
    /// Names and order may be stored as the GScale setting; renaming or reordering can change how
    /// saved settings load.
    /// </summary>
    G,
    DbG,
    Ms2,
}
