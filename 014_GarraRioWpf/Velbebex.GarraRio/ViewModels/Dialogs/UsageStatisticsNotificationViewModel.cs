using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.UsageStats;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Asks the user, once, whether the program may keep anonymous usage statistics. The answer is kept for
    /// later starts; until the user answers, none are kept. The statistics client sends nothing in any case.
    /// </summary>
    public sealed partial class UsageStatisticsNotificationViewModel : ViewModelBase
    {
        private readonly IStatsPreferences _preferences;
        private bool _dialogOpen;

        public UsageStatisticsNotificationViewModel(IStatsPreferences preferences)
        {
            _preferences = preferences;
            AllowCommand = new RelayCommand(() => Answer(true));
            DenyCommand = new RelayCommand(() => Answer(false));
        }

        /// <summary>
        /// Whether the user still has to be asked.
        /// </summary>
        public static bool IsNeeded(IStatsPreferences preferences) => !preferences.HasSetPreference;

        /// <summary>
        /// Set when the notification is shown.
        /// </summary>
        public bool DialogOpen
        {
            get => _dialogOpen;
            set => SetProperty(ref _dialogOpen, value);
        }

        public ICommand AllowCommand { get; }

        public ICommand DenyCommand { get; }

        private void Answer(bool allow)
        {
            _preferences.HasAllowedStats = allow;
            _preferences.HasSetPreference = true;
            DialogOpen = false;
            Dispose();
        }
    }
}
