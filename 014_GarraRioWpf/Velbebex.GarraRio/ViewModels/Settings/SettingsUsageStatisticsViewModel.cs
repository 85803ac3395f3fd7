using Velbebex.MVVM.Base;
using Velbebex.UsageStats;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The usage-statistics consent in the settings, where the user may change it at any time.
    /// </summary>
    public sealed partial class SettingsUsageStatisticsViewModel : ViewModelBase
    {
        private readonly IStatsPreferences _preferences;

        public SettingsUsageStatisticsViewModel(IStatsPreferences preferences)
        {
            _preferences = preferences;
        }

        public bool AllowStatistics
        {
            get => _preferences.FeatureEnabled;
            set
            {
                _preferences.HasAllowedStats = value;
                _preferences.HasSetPreference = true;
                RaisePropertyChanged();
            }
        }
    }
}
