using System.IO;
using Velbebex.Helpers.Files;

namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    /// <summary>
    /// Opens the files the program is started with.
    /// </summary>
    public static class FileHandling
    {
        /// <summary>
        /// Opens the files named in <paramref name="args"/> (null for none) into the scope: each setup file is
        /// imported, and the first capture file is loaded with its settings, since the scope shows one capture.
        /// Arguments that name no file (options) are passed over.
        /// </summary>
        /// <param name="setupDialogs">The main window's setup dialogs; the model opens files without them.</param>
        public static void OpenFiles(string[] args, object setupDialogs, ScopeModel scopeModel)
        {
            if (args == null)
                return;

            var captureOpened = false;
            foreach (var fileName in args)
            {
                if (!File.Exists(fileName))
                    continue;

                if (ImportSetupHelper.IsImportSetupFile(fileName))
                {
                    ImportSetupHelper.ImportSetupSettings(fileName, scopeModel);
                }
                else if (!captureOpened)
                {
                    var fileType = GarraRioFileType.NoType;
                    captureOpened = scopeModel.ProgressiveScopeFileModel.LoadFilterFromLegacyOrSingleFileFormat(
                        LoadFileSettings.CreateFromProgressAndUserPaths(fileName, false, true), ref fileType, true);
                }
            }
        }
    }
}
