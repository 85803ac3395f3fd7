using System;
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.GarraRio.Tests.Dialogs
{
    /// <summary>
    /// Stands in for GarraRio's dialog service: keeps each view model shown, and answers a modal one as the
    /// user would, through <see cref="User"/>.
    /// </summary>
    internal sealed class DialogServiceStandIn : IDialogService
    {
        public List<ViewModelBase> Shown { get; } = new List<ViewModelBase>();

        public Action<ViewModelBase> User { get; set; } = viewModel => { };

        /// <summary>Answers a file dialog as the user who picks <paramref name="path"/> in it.</summary>
        public static Action<ViewModelBase> Picks(string path) => viewModel =>
        {
            var dialog = (FileDialogViewModelBase)viewModel;
            dialog.FilePath = path;
            dialog.Execute.Execute(null);
        };

        public Result ShowModal(ViewModelBase viewModel)
        {
            Shown.Add(viewModel);
            User(viewModel);
            return Result.Done;
        }

        public void Show(ViewModelBase viewModel)
        {
            Shown.Add(viewModel);
        }
    }
}
