using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GarraRio.Core.Preferences.SystemPreferences.UserPreferences.Options.Sound;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds
{
    /// <summary>
    /// The sound an action plays: the program's beep or a file of the user's (<see cref="CustomFile"/>).
    /// </summary>
    public sealed partial class SoundCallbackSoundPreferenceViewModel : ViewModelBase
    {
        private SoundPreference _preference;

        public SoundCallbackSoundPreferenceViewModel()
        {
            Preferences = new[] { SoundPreference.Beep, SoundPreference.CustomFile }.Select(preference => new SoundPreferenceItemViewModel(this, preference)).ToList();
        }

        public IReadOnlyList<SoundPreferenceItemViewModel> Preferences { get; }

        public SoundPreference Preference
        {
            get => _preference;
            set
            {
                if (!SetProperty(ref _preference, value))
                    return;
                foreach (var item in Preferences)
                    item.Invalidate();
                RaisePropertyChanged(nameof(IsCustomFile));
            }
        }

        /// <summary>Whether the custom file's path is asked for.</summary>
        public bool IsCustomFile => Preference == SoundPreference.CustomFile;

        public SoundCustomFilePreferenceViewModel CustomFile { get; } = new SoundCustomFilePreferenceViewModel();
    }

    /// <summary>A sound among those offered.</summary>
    public sealed partial class SoundPreferenceItemViewModel : ViewModelBase
    {
        private readonly SoundCallbackSoundPreferenceViewModel _owner;

        internal SoundPreferenceItemViewModel(SoundCallbackSoundPreferenceViewModel owner, SoundPreference preference)
        {
            _owner = owner;
            Preference = preference;
            SelectCommand = new RelayCommand(() => owner.Preference = preference);
        }

        public SoundPreference Preference { get; }

        public string NameResourceId => "Actions_Sound_" + Preference;

        public bool IsSelected => _owner.Preference == Preference;

        public ICommand SelectCommand { get; }
    }

    /// <summary>The sound file of the user's that an action plays.</summary>
    public sealed partial class SoundCustomFilePreferenceViewModel : CallbackFilePathViewModelBase
    {
    }
}
