/*
 * Wraps a Win32 save dialog as an ISaveFileDialog for a general save view model; the filter flags
 * depend on the view model's read-only state, and the prompt flags forward to the dialog.
 */
namespace ConverterSupport
{
    internal sealed class SaveDialogAdapter : FileDialogAdapter, NorleFen.UI.ISaveFileDialog
    {
        private readonly Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

        public SaveDialogAdapter(Velbebex.ViewModels.Dialogs.File.SaveDialogViewModel viewModel)
            : base(viewModel)
        {
            this.Dialog = this.dialog;

            Velbebex.GarraRio.Gui.FileDialogs.SetCommonOptions(this);
            // A read-only view model gets AnyFilesFilter alone; otherwise the ReadOnlyCheck flag
            // is OR-ed in as well.
            var options = viewModel.IsReadOnly ? Velbebex.Common.Types.File.SaveFilters.AnyFilesFilter : Velbebex.Common.Types.File.SaveFilters.AnyFilesFilter | Velbebex.Common.Types.File.SaveFilters.ReadOnlyCheck;
            Velbebex.GarraRio.Gui.FileDialogs.SetSaveOptions(this, options, null);
        }

        public bool CreatePrompt
        {
            get { return this.dialog.CreatePrompt; }
            set { this.dialog.CreatePrompt = value; }
        }

        public bool OverwritePrompt
        {
            get { return this.dialog.OverwritePrompt; }
            set { this.dialog.OverwritePrompt = value; }
        }
    }
}
