using CommunityToolkit.Mvvm.Input;
using System;
using System.IO;
using System.Windows.Input;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;

namespace Velbebex.ViewModels.Dialogs.RecentFiles
{
    /// <summary>
    /// A recent file: its name, folder and time, and the command that opens it.
    /// </summary>
    public sealed partial class RecentFileItemViewModel
    {
        internal RecentFileItemViewModel(string filePath, RecentFilesDialogViewModel owner)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            Folder = Path.GetDirectoryName(filePath);
            Exists = System.IO.File.Exists(filePath);
            LastWritten = Exists ? System.IO.File.GetLastWriteTime(filePath) : (DateTime?)null;
            OpenCommand = new RelayCommand(() => owner.Open(this), () => Exists);
        }

        public string FilePath { get; }

        public string FileName { get; }

        public string Folder { get; }

        /// <summary>
        /// Whether the file is still there; one that is not cannot be opened.
        /// </summary>
        public bool Exists { get; }

        public DateTime? LastWritten { get; }

        public ICommand OpenCommand { get; }
    }
}
