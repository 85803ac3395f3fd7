using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velbebex.Helpers.Files;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// Picks a folder and a file name (without extension) for files of one of <c>TypeFilters</c>. The adapter
    /// runs <c>Execute</c> when the dialog closes, chosen or not; the owner's continuation gets the folder,
    /// name and type only when the folder exists.
    /// </summary>
    public partial class FolderBrowserDialogViewModel : ViewModelBase
    {
        public FolderBrowserDialogViewModel(string folderName, string filename, IEnumerable<GarraRioFileType> typeFilters, Action<FolderBrowserDialogViewModel> chosen)
        {
            FolderName = folderName;
            Filename = filename;
            TypeFilters = typeFilters.ToList();
            SelectedType = TypeFilters.FirstOrDefault();
            Execute = new RelayCommand<object>(parameter =>
            {
                if (!string.IsNullOrEmpty(FolderName) && System.IO.Directory.Exists(FolderName))
                {
                    chosen?.Invoke(this);
                }

                (parameter as TaskCompletionSource<bool>)?.TrySetResult(true);
            });
        }
    }
}
