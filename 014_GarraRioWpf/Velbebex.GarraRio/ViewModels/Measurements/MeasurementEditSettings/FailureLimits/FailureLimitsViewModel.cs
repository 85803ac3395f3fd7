using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings.FailureLimits
{
    /// <summary>
    /// A measurement's failure limits: its value fails when it lies above the upper limit or below the lower one
    /// (each only while it is enabled).
    /// </summary>
    public sealed partial class FailureLimitsViewModel : ViewModelBase
    {
        public UpperLimitsViewModel Upper { get; } = new UpperLimitsViewModel();

        public LowerLimitsViewModel Lower { get; } = new LowerLimitsViewModel();
    }

    /// <summary>
    /// One failure limit of a measurement (the upper and lower limits share the view FailureLimitsViewBase).
    /// </summary>
    public abstract partial class FailureLimitViewModelBase : ViewModelBase
    {
        private bool _enabled;
        private double _limit;

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        /// <summary>The limit in the measurement's unit.</summary>
        public double Limit
        {
            get => _limit;
            set => SetProperty(ref _limit, value);
        }

        /// <summary>The key of the limit's title among the program's strings.</summary>
        public abstract string TitleResourceId { get; }

        /// <summary>The limit's title, as its view shows it.</summary>
        public string Title => Velbebex.MVVM.Resources.Localizer.Text(TitleResourceId);

        /// <summary>Whether <paramref name="value"/> lies beyond the limit while it is enabled.</summary>
        public abstract bool Fails(double value);
    }

    /// <summary>The limit a measurement may not exceed.</summary>
    public sealed partial class UpperLimitsViewModel : FailureLimitViewModelBase
    {
        public override string TitleResourceId => "Measurements_UpperLimit";

        public override bool Fails(double value) => Enabled && value > Limit;
    }

    /// <summary>The limit a measurement may not fall below.</summary>
    public sealed partial class LowerLimitsViewModel : FailureLimitViewModelBase
    {
        public override string TitleResourceId => "Measurements_LowerLimit";

        public override bool Fails(double value) => Enabled && value < Limit;
    }
}
