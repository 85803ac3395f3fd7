using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using Velbebex.MVVM.Resources;

namespace ConverterSupport
{
    #region class enclosure

    /// <summary>
    /// Implements a service for displaying a folder browser dialog to the user.
    /// </summary>
    internal sealed class FolderDialogAdapter : NorleFen.UI.IFolderDialog
    {
        #region private members
        private readonly Microsoft.Win32.SaveFileDialog dialog;
        private readonly Velbebex.ViewModels.Dialogs.File.FolderBrowserDialogViewModel viewModel;
        private readonly Velbebex.MVVM.Resources.Localizer localizer;
        private string folderName;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="FolderDialogAdapter"/> class.
        /// </summary>
        /// <param name="viewModel">The ViewModel to associate with this dialog.</param>
        public FolderDialogAdapter(Velbebex.ViewModels.Dialogs.File.FolderBrowserDialogViewModel viewModel)
        {
            this.localizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Resources.Localizer>("Dialogs");
            this.viewModel = viewModel;
            // A save dialog stands in for a folder picker, so the user may name a file that
            // already exists without being asked to overwrite it; only its directory and base name
            // are kept.
            this.dialog = new Microsoft.Win32.SaveFileDialog() { OverwritePrompt = false };
        }

        /// <summary>
        /// Gets or sets the folder name the user selected.
        /// </summary>
        public string FolderName
        {
            get { return this.folderName; }
            set { this.folderName = value; }
        }

        #region Methods
        /// <summary>
        /// Shows a file browser dialog to the user.
        /// </summary>
        /// <returns>The users response to the question displayed in the dialog.</returns>
        public NorleFen.UI.DialogResults ShowDialog()
        {
            // Without an owner window there is nothing to parent the dialog to, so this overload
            // is always refused.
            return NorleFen.UI.DialogResults.NotSuitable;
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="invoker">The object that invoked the dialog.</param>
        /// <returns>DialogResults.</returns>
        public NorleFen.UI.DialogResults ShowDialog(object invoker)
        {
            bool isOk = false;
            int filterIdx;

            this.dialog.Title = this.localizer.GetString("SelectFolderDir");

            // A missing, empty or null folder falls back to the desktop.
            if (System.IO.Directory.Exists(this.viewModel.FolderName))
            {
                // We have a proper directory we use it as default.
                this.dialog.InitialDirectory = this.viewModel.FolderName;
            }
            else
            {
                // We don't have a proper directory: We use the current Window Desktop as default.
                this.dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.DesktopDirectory);
            }
            this.dialog.FileName = this.viewModel.Filename;

            string filter = string.Join("|", this.viewModel.TypeFilters.Select(this.GetFilterDescription));
            this.dialog.Filter = filter;
            // FirstOrDefault yields a default tuple with index 0 when SelectedType is not in
            // TypeFilters, so the first filter is preselected. FilterIndex is one-based, hence the
            // added 1.
            this.dialog.FilterIndex = this.viewModel.TypeFilters.Select((type, index) => (type, index)).FirstOrDefault(t => t.type == this.viewModel.SelectedType).index + 1;

            // Getting the HwndSource via the PresentationSource from the
            // window allows the native window stack to correctly unparent
            // any native child window hosted in controls on this window.
            if (invoker is Window window && PresentationSource.FromVisual(window) is HwndSource hwndSource)
            {
                string title = this.localizer.GetString("OpenFolderDialogTitle");
                using (FileDialogHooks.AttachButtonHook(this.dialog, hwndSource, "Dialogs.FileDialog.Box", title))
                {
                    if (this.dialog.ShowDialog(window) == true)
                    {
                        // The chosen path is split: its directory becomes the folder, and its name
                        // without extension becomes Filename.
                        this.FolderName = System.IO.Path.GetDirectoryName(this.dialog.FileName);
                        this.viewModel.FolderName = this.FolderName;

                        this.viewModel.Filename = System.IO.Path.GetFileNameWithoutExtension(this.dialog.FileName);
                        filterIdx = this.dialog.FilterIndex - 1;
                        // A filter index past the end of TypeFilters maps to NoType instead of
                        // throwing.
                        this.viewModel.SelectedType = filterIdx < this.viewModel.TypeFilters.Count() ? this.viewModel.TypeFilters.ElementAt(filterIdx) : Velbebex.Helpers.Files.GarraRioFileType.NoType;
                        isOk = true;
                    }
                }
            }
            else
            {
                // Incorrectly called? - not using a window
                return NorleFen.UI.DialogResults.NotSuitable;
            }

            // The confirm command runs whether the user accepted or cancelled, so the view model
            // always gets to finish.
            var confirmFinish = new System.Threading.Tasks.TaskCompletionSource<bool>();
            // Queue a confirm command
            this.viewModel.Execute.Execute(confirmFinish);
            // Wait for it to get executed
            confirmFinish.Task.Wait(TimeSpan.FromSeconds(4));
            // The wait gives up after 4 seconds; the result is then set to false so a late handler
            // finds the task already completed.
            if (!confirmFinish.Task.IsCompleted)
            {
                confirmFinish.TrySetResult(false);
            }

            // If you want to return the correct result for DialogResult
            if (isOk)
            {
                return NorleFen.UI.DialogResults.OK;
            }

            return NorleFen.UI.DialogResults.Cancel;
        }

        /// <summary>
        /// Gets the filter description (localized), for the <see cref="Velbebex.Helpers.Files.GarraRioFileType"/>.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>System.String.</returns>
        private string GetFilterDescription(Velbebex.Helpers.Files.GarraRioFileType type)
        {
            string name = this.localizer.GetString(string.Format("GarraRioFileType.{0}", type));
            string filter = string.Concat("*", Velbebex.Helpers.Files.CSV.FileExtensions.GetFileExtension(type));
            // Each entry is "Name (*.ext)|*.ext", two fields of the pipe-separated filter string,
            // so filter index n matches TypeFilters element n-1.
            return string.Concat(name, " (", filter, ")|", filter);
        }
        #endregion
    }
    #endregion
}
