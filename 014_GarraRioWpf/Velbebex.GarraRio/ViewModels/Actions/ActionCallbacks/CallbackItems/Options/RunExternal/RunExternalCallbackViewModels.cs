/*
 * Holds the two options of the run-external callback: the program's path, which is picked through
 * an open-file dialog, and the arguments passed on its command line.
 */
using System;
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal
{
    /// <summary>
    /// The program an action runs.
    /// </summary>
    public sealed partial class RunExternalCallbackLocationViewModel : CallbackFilePathViewModelBase
    {
        protected override FileDialogViewModelBase CreateDialog(Action<IReadOnlyList<string>> chosen) =>
            new OpenActionDialogViewModel(FileCategory.Report, chosen);
    }

    /// <summary>
    /// The command-line arguments the program is run with.
    /// </summary>
    public sealed partial class RunExternalCallbackArgumentsViewModel : ViewModelBase
    {
        private string _arguments = string.Empty;

        public string Arguments
        {
            get => _arguments;
            // Null is stored as an empty string, so the arguments are never null when the program
            // starts.
            set => SetProperty(ref _arguments, value ?? string.Empty);
        }
    }
}
