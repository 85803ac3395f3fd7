using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options
{
    /// <summary>
    /// An action's option that names a file: where to save or export, the program to run, the sound to play.
    /// The file is typed or chosen in the program's file dialog (<see cref="Browse"/>).
    /// </summary>
    public abstract partial class CallbackFilePathViewModelBase : ViewModelBase
    {
        private string _filePath = string.Empty;

        protected CallbackFilePathViewModelBase()
        {
            Browse = new RelayCommand(() =>
            {
                var dialog = CreateDialog(files =>
                {
                    if (files.Count > 0)
                        FilePath = files[0];
                });
                dialog.FilePath = FilePath;
                VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(dialog);
            });
        }

        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value ?? string.Empty);
        }

        /// <summary>Asks for the file in the program's file dialog, which opens at the file named.</summary>
        public ICommand Browse { get; }

        /// <summary>The file dialog that asks for the file, handing the files chosen on.</summary>
        protected abstract FileDialogViewModelBase CreateDialog(Action<IReadOnlyList<string>> chosen);
    }
}
