using System.IO;
using Microsoft.Win32;
using Velbebex.Common.Types.File;
using NorleFen.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

// ReSharper disable PossibleNullReferenceException

namespace ConverterSupport
{
    /// <summary>Export file dialog.</summary>
    sealed class ExportDecoderActionSaveDialog : FileDialogAdapter, ISaveFileDialog
    {
        readonly SaveFileDialog saveFileDialog = new SaveFileDialog();

        /// <summary>Initialises a new instance of the <see cref="ExportDecoderActionSaveDialog"/> class.</summary>
        public ExportDecoderActionSaveDialog(ExportDecoderActionDialogViewModel fileDialogViewModel)
            : base(fileDialogViewModel)
        {
            Dialog = saveFileDialog;
            // Common options go first and save options after, so the save settings win where both
            // touch the same property.
            FileDialogs.SetCommonOptions(this, null);
            // A blank path yields a null directory, which the check below then skips.
            string directoryName = string.IsNullOrWhiteSpace(fileDialogViewModel.FilePath) ? null : Path.GetDirectoryName(fileDialogViewModel.FilePath);
            string fileName = Path.GetFileName(fileDialogViewModel.FilePath);
            FileDialogs.SetSaveOptions(this, SaveFilters.DecoderData, null);
            // The initial directory is taken only when it exists on disk, so a stale remembered
            // path leaves the dialog's default in place.
            if (directoryName != null && Directory.Exists(directoryName))
                InitialDirectory = directoryName;
            // For a null path GetFileName returns null, and that case leaves FileName untouched.
            if (fileName != null)
                FileName = fileName;
        }

        /// <summary>Gets or sets a value which determines whether the user is asked before a file that does not exist is created.</summary>
        public bool CreatePrompt
        {
            // These forward to the wrapped dialog, unlike the plain auto-properties on the
            // measurement export dialog.
            get => saveFileDialog.CreatePrompt;
            set => saveFileDialog.CreatePrompt = value;
        }

        /// <summary>Gets or sets a value which determines whether the user is asked before an existing file is overwritten.</summary>
        public bool OverwritePrompt
        {
            get => saveFileDialog.OverwritePrompt;
            set => saveFileDialog.OverwritePrompt = value;
        }
    }
}
