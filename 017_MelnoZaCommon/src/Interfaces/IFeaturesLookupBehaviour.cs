/*
 * Feature switches and defaults for a variant: the default accelerometer and tyre correction, the
 * calibration and location lookups, and flags for the NVH wizard, road speed and the basic
 * database control.
 */
using MelnoZa.Common.Loading;
using Velbebex.Devices;

namespace MelnoZa.Common.Interfaces
{
    public interface IFeaturesLookupBehaviour
    {
        IAdditionalLocationsLookup AdditionalLocationsLookup { get; }
        string DefaultAccelerometer { get;  }
        double DefaultTyreCorrection { get; }
        bool IsUsingBasicDatabaseUserControl { get; }
        ICalibrationCalculation CalibrationCalculation { get; }
        bool EnableNvhWizard { get; }
        bool CalculateRoadSpeed { get; }
        OemType Variant { get; }
    }
}
