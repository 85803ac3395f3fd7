/*
 * Shared base for open-file adapters: it hands a Win32 open dialog to FileDialogAdapter and
 * applies common and default open options, which derived constructors run after and can override;
 * the members below forward to that dialog.
 */
namespace ConverterSupport
{
    internal class OpenFileDialogBase : FileDialogAdapter, NorleFen.UI.IOpenFileDialog
    {
        private readonly Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

        public OpenFileDialogBase(Velbebex.ViewModels.Dialogs.File.FileDialogViewModelBase viewModel)
            : base(viewModel)
        {
            this.Dialog = this.dialog;

            Velbebex.GarraRio.Gui.FileDialogs.SetCommonOptions(this);
            Velbebex.GarraRio.Gui.FileDialogs.SetOpenOptions(this, null);
        }

        public bool Multiselect
        {
            set { this.dialog.Multiselect = value; }
        }

        public bool ShowReadOnly
        {
            set { this.dialog.ShowReadOnly = value; }
        }

        /// <summary>
        /// Opens the selected file read-only through the wrapped dialog.
        /// </summary>
        public System.IO.Stream OpenFile()
        {
            return this.dialog.OpenFile();
        }
    }
}
