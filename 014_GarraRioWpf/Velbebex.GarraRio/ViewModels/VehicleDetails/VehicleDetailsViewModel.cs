using System.Collections.Generic;
using System.Linq;
using Velbebex.Common.Types.Oem;
using Velbebex.Services.FeatureFlagging;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.VehicleDetails
{
    /// <summary>
    /// The vehicle details of the program without the VCDS feature.
    /// </summary>
    public sealed partial class VehicleDetailsViewModel : VehicleDetailsViewModelBase
    {
        public VehicleDetailsViewModel(VehicleDetailsPropertiesViewModel session, SettingsStore settings)
            : base(session, settings)
        {
        }

        /// <summary>
        /// Whether the program shows the extended (VCDS) vehicle details: a VCDS flag that is set decides,
        /// else the edition's features; both fall back to no. AppStartup.RegisterViews pairs the view of the
        /// same variant.
        /// </summary>
        public static bool IsExtendedVariant() => FeatureFlag.GetValue("VCDS") != string.Empty
            ? FeatureFlag.IsEnabled("VCDS", false)
            : AppFeatures.FeatureSupported("VCDS", false);

        /// <summary>
        /// The vehicle-details view model of the variant the program shows.
        /// </summary>
        public static VehicleDetailsViewModelBase Create(VehicleDetailsPropertiesViewModel session, SettingsStore settings)
        {
            return IsExtendedVariant()
                ? new ExtendedVehicleDetailsViewModel(session, settings)
                : (VehicleDetailsViewModelBase)new VehicleDetailsViewModel(session, settings);
        }
    }

    /// <summary>
    /// The extended (VCDS) vehicle details: the diagnostic record's fields (ECU, IUPR, MIL, calibrations, DTC),
    /// each of them required while <see cref="IsValidationRequired"/> is on.
    /// </summary>
    public sealed partial class ExtendedVehicleDetailsViewModel : VehicleDetailsViewModelBase
    {
        /// <summary>
        /// The fields of the diagnostic record, by the names the views give them.
        /// </summary>
        public static readonly IReadOnlyList<string> RecordFields = new[]
        {
            "ECU", "IUPR", "MIL", "Hardware Calibration", "Software Calibration", "DTC",
            "Calibration Verification Numbers", "Calibration Identification Numbers",
        };

        private bool _isValidationRequired = true;

        public ExtendedVehicleDetailsViewModel(VehicleDetailsPropertiesViewModel session, SettingsStore settings)
            : base(session, settings)
        {
        }

        /// <summary>
        /// Whether the record's fields must all be filled before the details are saved.
        /// </summary>
        public bool IsValidationRequired
        {
            get => _isValidationRequired;
            set => SetProperty(ref _isValidationRequired, value);
        }

        public override IReadOnlyList<string> Mistakes => base.Mistakes
            .Concat(IsValidationRequired ? RecordFields.Where(name => Properties[name].Trim().Length == 0) : Enumerable.Empty<string>())
            .ToList();
    }
}
