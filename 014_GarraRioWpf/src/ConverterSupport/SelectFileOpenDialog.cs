/*
 * Open dialog driven entirely by a select-file view model: filter, start folder and multi-select
 * come from it, and unlike OpenFileDialogBase no default open options are applied first; the
 * remaining members forward to the wrapped dialog.
 */
namespace ConverterSupport
{
    internal sealed class SelectFileOpenDialog : FileDialogAdapter, NorleFen.UI.IOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

        public SelectFileOpenDialog(Velbebex.ViewModels.Dialogs.File.SelectFileOpenDialogViewModel viewModel)
            : base(viewModel)
        {
            this.Dialog = this.dialog;

            Velbebex.GarraRio.Gui.FileDialogs.SetCommonOptions(this);
            Velbebex.GarraRio.Gui.FileDialogs.SetOpenOptions(this, viewModel.Filter);
            // Set unconditionally, so a null Directory is passed on as is.
            this.InitialDirectory = viewModel.Directory;
            this.Multiselect = viewModel.IsMultiSelect;
        }

        public bool Multiselect
        {
            set { this.dialog.Multiselect = value; }
        }

        public bool ShowReadOnly
        {
            set { this.dialog.ShowReadOnly = value; }
        }

        public System.IO.Stream OpenFile()
        {
            return this.dialog.OpenFile();
        }
    }
}
