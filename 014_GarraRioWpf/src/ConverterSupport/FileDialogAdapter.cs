/*
 * Wraps a Win32 file dialog that a derived class assigns to the protected Dialog field, forwarding
 * option setters and read/write properties to it. When the user confirms, the chosen path and
 * names are copied into the view model and its Execute command is run with a completion source.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Win32;
using NorleFen.UI;
using Velbebex.ViewModels.Dialogs.File;

namespace ConverterSupport
{
    internal class FileDialogAdapter : IFileDialog, IShowFileDialog, IDisposable
    {
        /// <summary>
        /// Null until a derived constructor assigns it; every accessor and ShowDialog dereference
        /// it.
        /// </summary>
        protected Microsoft.Win32.FileDialog Dialog;

        readonly FileDialogViewModelBase fileDialogViewModel;

        protected FileDialogAdapter(FileDialogViewModelBase fileDialogViewModel)
        {
            this.fileDialogViewModel = fileDialogViewModel;
        }

        public bool AddExtension
        {
            set => Dialog.AddExtension = value;
        }

        public bool CheckFileExists
        {
            set => Dialog.CheckFileExists = value;
        }

        public bool CheckPathExists
        {
            set => Dialog.CheckPathExists = value;
        }

        public string DefaultExt
        {
            set => Dialog.DefaultExt = value;
        }

        public bool DereferenceLinks
        {
            set => Dialog.DereferenceLinks = value;
        }

        public bool RestoreDirectory
        {
            set => Dialog.RestoreDirectory = value;
        }

        public string Title
        {
            set => Dialog.Title = value;
        }

        public bool ValidateNames
        {
            set => Dialog.ValidateNames = value;
        }

        public string FileName
        {
            get => Dialog.FileName;
            set => Dialog.FileName = value;
        }

        public string Filter
        {
            get => Dialog.Filter;
            set => Dialog.Filter = value;
        }

        public int FilterIndex
        {
            get => Dialog.FilterIndex;
            set => Dialog.FilterIndex = value;
        }

        public string InitialDirectory
        {
            get => Dialog.InitialDirectory;
            set => Dialog.InitialDirectory = value;
        }

        DialogResults IShowFileDialog.ShowDialog()
        {
            // This overload shows nothing and reports None; only the owner overload opens the
            // dialog.
            return DialogResults.None;
        }

        DialogResults IShowFileDialog.ShowDialog(object owner)
        {
            // An owner that is not a WPF Window is turned into null by the cast.
            bool? result = Dialog.ShowDialog(owner as System.Windows.Window);
            // A null result is treated like false, so closing or cancelling both return Cancel.
            if (!(result ?? false))
                return DialogResults.Cancel;
            // The paths are set before Execute runs so the command can read them.
            fileDialogViewModel.FilePath = Dialog.FileName;
            fileDialogViewModel.FileNames = Dialog.FileNames;

            var taskCompletionSource = new TaskCompletionSource<bool>();
            fileDialogViewModel.Execute.Execute(taskCompletionSource);
            // This blocks the calling thread for at most one second while the command completes
            // the source.
            taskCompletionSource.Task.Wait(TimeSpan.FromSeconds(1));

            if (!taskCompletionSource.Task.IsCompleted)
                taskCompletionSource.TrySetResult(false);

            return DialogResults.OK;
        }

        /// <summary>
        /// Nothing is released here, including the wrapped dialog.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
