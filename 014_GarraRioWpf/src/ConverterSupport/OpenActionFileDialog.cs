/*
 * Builds an open-file dialog for action files whose filter is picked from the view model's
 * category; after the base setup it reapplies the open options with that filter key and seeds
 * folder and name from FilePath.
 */
using System.IO;

namespace ConverterSupport
{
    internal sealed class OpenActionFileDialog : OpenFileDialogBase
    {
        /// <summary>
        /// Maps only Report and Log to filter keys; any other category makes the constructor's
        /// lookup throw KeyNotFoundException.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<Velbebex.ViewModels.Dialogs.File.FileCategory, string> filterCategories = new System.Collections.Generic.Dictionary<Velbebex.ViewModels.Dialogs.File.FileCategory, string>
        {
            { Velbebex.ViewModels.Dialogs.File.FileCategory.Report, "action_scripts_filter" },
            { Velbebex.ViewModels.Dialogs.File.FileCategory.Log, "any_file_filter" },
        };

        public OpenActionFileDialog(Velbebex.ViewModels.Dialogs.File.OpenActionDialogViewModel viewModel) : base(viewModel)
        {
            Velbebex.GarraRio.Gui.FileDialogs.SetOpenOptions(this, filterCategories[viewModel.Category]);

            string initialDirectory = Path.GetDirectoryName(viewModel.FilePath);
            this.InitialDirectory = initialDirectory == null ? this.InitialDirectory : initialDirectory;

            var fileName = Path.GetFileName(viewModel.FilePath);
            this.FileName = fileName == null ? this.FileName : fileName;
        }
    }
}
