using System;
using System.Collections.Generic;
using Velbebex.Common.Types.File;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save
{
    /// <summary>How a save action names its files.</summary>
    public enum SaveCallbackPreference
    {
        /// <summary>A new file each time: the name followed by _1, _2 ...</summary>
        NewFileEachTime,

        /// <summary>The same file each time.</summary>
        Overwrite
    }

    /// <summary>
    /// Where a save action saves the capture: the file (its extension gives the type, .pssx or .csv).
    /// </summary>
    public sealed partial class SaveCallbackLocationViewModel : CallbackFilePathViewModelBase
    {
        protected override FileDialogViewModelBase CreateDialog(Action<IReadOnlyList<string>> chosen) =>
            new SaveFileActionDialogViewModel(SaveFilters.DecoderData, chosen);
    }

    /// <summary>
    /// Whether a save action makes a new file each time or overwrites one.
    /// </summary>
    public sealed partial class SaveCallbackSavePreferenceViewModel : ViewModelBase
    {
        private SaveCallbackPreference _preference;

        public IReadOnlyList<SaveCallbackPreference> Preferences { get; } = new[] { SaveCallbackPreference.NewFileEachTime, SaveCallbackPreference.Overwrite };

        public SaveCallbackPreference Preference
        {
            get => _preference;
            set => SetProperty(ref _preference, value);
        }
    }
}
