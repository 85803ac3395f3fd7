/*
 * Holds the options of the sound callback: which sound to play, and a custom file picked through
 * an open-file dialog. The current choice lives in a BehaviorSubject that the choice items share,
 * so selecting an item and setting Preference stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using GarraRio.Core.Preferences.SystemPreferences.UserPreferences.Options.Sound;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds
{
    /// <summary>
    /// The sound an action plays: the program's beep or a file of the user's (<see cref="CustomFile"/>).
    /// </summary>
    public sealed partial class SoundCallbackSoundPreferenceViewModel : ViewModelBase
    {
        /// <summary>
        /// Starts at Beep. A BehaviorSubject always has a current value, which Preference reads
        /// back.
        /// </summary>
        private readonly BehaviorSubject<SoundPreference> _preference = new BehaviorSubject<SoundPreference>(SoundPreference.Beep);

        public SoundCallbackSoundPreferenceViewModel()
        {
            // Builds one choice item per sound, with texts under keys such as
            // "Actions_Sound_Beep". Each item gets the shared subject and a setter that goes
            // through Preference.
            Preferences = new[] { SoundPreference.Beep, SoundPreference.CustomFile }
                .Select(preference => ShouldDispose(new SynchronizedChoiceItemViewModel<SoundPreference>(Velbebex.MVVM.Resources.Localizer.Text("Actions_Sound_" + preference), preference, _preference, value => Preference = value)))
                .ToList();
        }

        /// <summary>The sounds offered, the one chosen selected.</summary>
        public IReadOnlyList<SynchronizedChoiceItemViewModel<SoundPreference>> Preferences { get; }

        public SoundPreference Preference
        {
            get => _preference.Value;
            set
            {
                // Setting the same value again does nothing. This also stops an item that writes
                // back the current value from raising a change.
                if (_preference.Value == value)
                    return;
                // Publishes first, so the choice items show the new selection before the
                // property-change notification goes out.
                _preference.OnNext(value);
                RaisePropertyChanged();
            }
        }

        public SoundCustomFilePreferenceViewModel CustomFile { get; } = new SoundCustomFilePreferenceViewModel();
    }

    /// <summary>The sound file of the user's that an action plays.</summary>
    public sealed partial class SoundCustomFilePreferenceViewModel : CallbackFilePathViewModelBase
    {
        protected override FileDialogViewModelBase CreateDialog(Action<IReadOnlyList<string>> chosen) =>
            new OpenActionDialogViewModel(FileCategory.Log, chosen);
    }
}
