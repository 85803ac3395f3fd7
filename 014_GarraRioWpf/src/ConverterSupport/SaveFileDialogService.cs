/*
 * Shows a native save dialog pre-filled with the given name and folder, builds its filter list
 * from the given file types with the requested type preselected, and on confirmation stores the
 * chosen path and the type matching the selected filter.
 */
namespace ConverterSupport
{
    using System.Collections.Generic;

    using Microsoft.Win32;

    using Velbebex.Helpers.Files;
    using Velbebex.Resources;
    using Velbebex.Services.Dialogs;

    /// <summary>
    /// A service that can be used to show a native Windows Save File Dialog.
    /// </summary>
    internal sealed class SaveFileDialogService : NativeFileDialogServiceBase
    {
        /// <inheritdoc />
        protected override Result PlatformSpecificShowNativeSaveDialog(string filename, string initialDirectory, GarraRioFileType[] typesCollection, GarraRioFileType fileType)
        {
            var dialog = new SaveFileDialog
                             {
                                 FileName = filename,
                                 InitialDirectory = initialDirectory,
                                 OverwritePrompt = true
                             };

            this.AddFilters(dialog, typesCollection, fileType);

            var showDialog = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both null and false fall through to Cancel.
            if (showDialog == true)
            {
                this.Filename = dialog.FileName;
                // FilterIndex is 1-based and filters follow typesCollection order, so picking the
                // second filter maps to typesCollection[1].
                this.FileType = typesCollection[dialog.FilterIndex - 1];
                return Result.Done;
            }

            return Result.Cancel;
        }

        private void AddFilters(FileDialog dialog, IEnumerable<GarraRioFileType> typesCollection, GarraRioFileType fileType)
        {
            List<string> typeList = new List<string>();

            foreach (var type in typesCollection)
            {
                typeList.Add(CreateFilterString(type, Files.All_files___File));

                if (type != fileType)
                {
                    continue;
                }

                // After the add, the count equals this filter's 1-based position. If fileType
                // appears twice, the last match wins.
                dialog.FilterIndex = typeList.Count;
            }
            dialog.Filter = string.Join("|", typeList);
        }
    }
}
