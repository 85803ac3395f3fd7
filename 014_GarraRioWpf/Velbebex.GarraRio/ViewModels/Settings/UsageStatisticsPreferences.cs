using Velbebex.UsageStats;

namespace Velbebex.ViewModels.Settings
{
    /// <summary>
    /// The user's consent to usage statistics, kept in the settings. Statistics are on only once the user has
    /// chosen, and chose to allow them.
    /// </summary>
    public sealed partial class UsageStatisticsPreferences : IStatsPreferences
    {
        private const string HasAllowedStatsKey = "UsageStatistics.HasAllowedStats";
        private const string HasSetPreferenceKey = "UsageStatistics.HasSetPreference";

        private readonly SettingsStore _settings;

        public UsageStatisticsPreferences(SettingsStore settings)
        {
            _settings = settings;
        }

        public bool HasAllowedStats
        {
            get => _settings.GetValue(HasAllowedStatsKey) == bool.TrueString;
            set => _settings.SetValue(HasAllowedStatsKey, value.ToString());
        }

        public bool HasSetPreference
        {
            get => _settings.GetValue(HasSetPreferenceKey) == bool.TrueString;
            set => _settings.SetValue(HasSetPreferenceKey, value.ToString());
        }

        public bool FeatureEnabled => HasSetPreference && HasAllowedStats;

        /// <summary>
        /// Forgets the choice: statistics stay off until the user chooses again.
        /// </summary>
        public void Reset()
        {
            HasAllowedStats = false;
            HasSetPreference = false;
        }
    }
}
