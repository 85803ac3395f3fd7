/*
 * Wraps a Win32 save dialog as an ISaveFileDialog for a measurements-logging view model: it hands
 * the dialog to the base adapter, applies shared and save options, then seeds folder and name from
 * FilePath; the prompt flags pass straight to the dialog.
 */
using System.IO;

namespace ConverterSupport
{
    internal sealed class MeasurementsLoggingSaveDialog : FileDialogAdapter, NorleFen.UI.ISaveFileDialog
    {
        private readonly Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

        public MeasurementsLoggingSaveDialog(Velbebex.ViewModels.Dialogs.File.MeasurementsLoggingFilePathDialogViewModel viewModel)
            : base(viewModel)
        {
            this.Dialog = this.dialog;

            Velbebex.GarraRio.Gui.FileDialogs.SetCommonOptions(this);
            Velbebex.GarraRio.Gui.FileDialogs.SetSaveOptions(this, (Velbebex.Common.Types.File.SaveFilters)7, null);
            // For C:\logs\run.csv this gives C:\logs and run.csv; a null FilePath makes both calls
            // return null, so the earlier values stay.
            string initialDirectory = Path.GetDirectoryName(viewModel.FilePath);
            this.InitialDirectory = initialDirectory == null ? this.InitialDirectory : initialDirectory;
            var fileName = Path.GetFileName(viewModel.FilePath);
            this.FileName = fileName == null ? this.FileName : fileName;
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
