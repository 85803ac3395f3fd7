using Microsoft.Win32;
using NorleFen.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

// ReSharper disable PossibleNullReferenceException

namespace ConverterSupport
{
    /// <summary>Export file dialog.</summary>
    sealed class ExportFileSaveDialog : FileDialogAdapter, ISaveFileDialog
    {
        /// <summary>Initialises a new instance of the <see cref="ExportFileSaveDialog"/> class.</summary>
        public ExportFileSaveDialog(ExportFileDialogViewModel exportFileDialogViewModel)
            : base(exportFileDialogViewModel)
        {
            Dialog = new SaveFileDialog();

            // InitialDirectory is assigned again straight after the save options have been
            // applied, so the view model's value is the one that ends up on the dialog.
            FileDialogs.SetSaveOptions(this, exportFileDialogViewModel.Filter, exportFileDialogViewModel.InitialDirectory);
            Dialog.InitialDirectory = exportFileDialogViewModel.InitialDirectory;
        }

        /// <summary>Gets or sets a value which determines whether the user is asked before a file that does not exist is created.</summary>
        public bool CreatePrompt { get; set; }

        /// <summary>Gets or sets a value which determines whether the user is asked before an existing file is overwritten.</summary>
        public bool OverwritePrompt { get; set; }
    }
}
