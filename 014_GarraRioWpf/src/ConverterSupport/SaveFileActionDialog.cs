/*
 * Save dialog for file actions: after options from the view model's filters, it seeds the folder
 * from FilePath and keeps the name's extension only when the name contains a token taken from the
 * current Filter.
 */
using System.IO;

namespace ConverterSupport
{
    internal sealed class SaveFileActionDialog : FileDialogAdapter, NorleFen.UI.ISaveFileDialog
    {
        private readonly Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();

        public SaveFileActionDialog(Velbebex.ViewModels.Dialogs.File.SaveFileActionDialogViewModel viewModel)
            : base(viewModel)
        {
            this.Dialog = this.dialog;

            Velbebex.GarraRio.Gui.FileDialogs.SetCommonOptions(this);
            Velbebex.GarraRio.Gui.FileDialogs.SetSaveOptions(this, viewModel.Filters, null);

            string initialDirectory = Path.GetDirectoryName(viewModel.FilePath);
            this.InitialDirectory = initialDirectory == null ? this.InitialDirectory : initialDirectory;

            string file = Path.GetFileName(viewModel.FilePath);
            if (file == null)
            {
                // With no FilePath there is no name to seed, so FileName is left as it is.
                return;
            }

            // Handle situation where filter ends with the extension chosen by default
            System.Text.RegularExpressions.MatchCollection filterTokens = System.Text.RegularExpressions.Regex.Matches(this.Filter, ".*\\|.*\\|(.*)\\|");
            string[] ext = new string[filterTokens.Count];
            for (int i = 0; i < filterTokens.Count; i++)
            {
                if (filterTokens[i].Success && (filterTokens[i].Groups.Count > 1))
                {
                    ext[i] = filterTokens[i].Groups[1].Value.Trim();
                }
            }

            // Stays true only when no captured token occurs in the name; an empty token always
            // counts as found, since Contains of an empty string is true.
            bool isFound = true;
            foreach (string s in ext)
            {
                if (file.Contains(s))
                {
                    isFound = false;
                }
            }

            if (isFound)
            {
                // None of the extensions matched - remove any existing extension
                file = Path.GetFileNameWithoutExtension(viewModel.FilePath);
            }

            this.FileName = file;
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
