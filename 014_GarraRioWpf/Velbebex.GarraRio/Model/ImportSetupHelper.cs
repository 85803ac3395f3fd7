using System;
using System.Diagnostics;
using System.IO;
using Velbebex.Common;
using Velbebex.GarraRio.FileHandling;
using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// Setup files (.pssettings): a .pssx header with no buffers, whose settings are imported into the scope
    /// rather than opened as a capture.
    /// </summary>
    public static class ImportSetupHelper
    {
        public static bool IsImportSetupFile(string fileName)
        {
            return FileExtensions.GetFileType(Path.GetExtension(fileName)) == GarraRioFileType.Pssettings;
        }

        /// <summary>
        /// Imports the setup into the scope model the program started (<see cref="Bootstrap.Result"/>).
        /// </summary>
        public static void OpenAndImportSetupSettings(string fileName)
        {
            ImportSetupSettings(fileName, Bootstrap.Result.DeviceController.ScopeModel);
        }

        /// <summary>
        /// Takes the file's settings into the model; a file that cannot be read leaves the model as it was.
        /// </summary>
        internal static bool ImportSetupSettings(string fileName, ScopeModel model)
        {
            var header = new FileHeaderReader();
            try
            {
                using (var stream = File.OpenRead(fileName))
                    header.Read(stream);
            }
            catch (Exception error)
            {
                Tracer.WriteException(TraceLevel.Error, "GarraRio: the setup " + fileName + " cannot be read.", error);
                return false;
            }

            model.ApplySettings(header.Settings);
            return true;
        }
    }
}
