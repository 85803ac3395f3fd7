/*
 * Supplies settings that depend on features. Each property reads the FeaturesLookup singleton
 * again on every access, and DefaultTyreCorrection reads application resources first. Variant
 * parses the OemType feature. When it is OemType.GM, AdditionalLocationsLookup and
 * CalibrationCalculation return the matching specific implementations, built new on each read.
 * AdvancedOptions.Reset checks for this type to decide whether to load through LoadXml.
 */
using System.Globalization;
using MelnoZa.Common.Aftermarket;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Security;
using NoiseVibrationHarshness.Oem;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;
using Velbebex.Common;
using Velbebex.Devices;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class FeaturesLookupBehaviour : IFeaturesLookupBehaviour
    {
        public IAdditionalLocationsLookup AdditionalLocationsLookup => Variant == OemType.GM ? (IAdditionalLocationsLookup)new GmAdditionalLocationsLookup() : new AftermarketAdditionalLocationsLookup();

        /// <summary>
        /// When the DefaultAccelerometer feature is absent, the name "TA143" is returned.
        /// </summary>
        public string DefaultAccelerometer => FeaturesLookup.GetInstance().GetFeature("DefaultAccelerometer", "TA143");

        public double DefaultTyreCorrection
        {
            get
            {
                var defaultTyreCorrectionResource = AppResources.GetString("DefaultTyreCorrection", true, false);

                // A non-blank resource wins over the feature. Parsing is invariant and allows only
                // digits and a decimal point, so "1.05" gives 1.05. "-1", "1,05" or a missing
                // value all give 1.03.
                return !double.TryParse(string.IsNullOrWhiteSpace(defaultTyreCorrectionResource) ? FeaturesLookup.GetInstance().GetFeature("DefaultTyreCorrection") : defaultTyreCorrectionResource,
                           NumberStyles.AllowDecimalPoint,
                           CultureInfo.InvariantCulture,
                           out var result)
                    ? 1.03
                    : result;
            }
        }

        public bool IsUsingBasicDatabaseUserControl => FeaturesLookup.GetInstance().GetFeatureBool("BasicDatabaseUserControl", true);

        public ICalibrationCalculation CalibrationCalculation => Variant == OemType.GM ? (ICalibrationCalculation)new GmCalibrationCalculation() : new CalibrationCalculation();

        public bool EnableNvhWizard => FeaturesLookup.GetInstance().GetFeatureBool("NVHWizard", false);

        public bool CalculateRoadSpeed => FeaturesLookup.GetInstance().GetFeatureBool("CalculateRoadSpeed", false);

        public OemType Variant
        {
            get
            {
                OemType oemType;
                // When the feature does not parse, TryParse leaves oemType at default(OemType),
                // the member whose value is 0.
                System.Enum.TryParse(FeaturesLookup.GetInstance().GetFeature("OemType"), out oemType);
                return oemType;
            }
        }
    }
}
