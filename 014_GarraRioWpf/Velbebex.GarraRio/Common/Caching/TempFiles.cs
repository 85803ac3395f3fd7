using System;
using System.Diagnostics;
using System.IO;

namespace Velbebex.Common.Caching
{
    /// <summary>
    /// Temporary files of this process, in a folder of its own under the system's temporary folder; the folder
    /// is removed when the process ends.
    /// </summary>
    public static class TempFiles
    {
        private static readonly string Folder =
            Path.Combine(Path.GetTempPath(), "GarraRio", Process.GetCurrentProcess().Id.ToString());

        static TempFiles()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                try
                {
                    Directory.Delete(Folder, true);
                }
                catch (Exception error) when (error is IOException || error is UnauthorizedAccessException)
                {
                    // A file still open elsewhere keeps the folder; the system's cleaning removes it later.
                }
            };
        }

        /// <summary>
        /// Makes a new empty file and gives its full path.
        /// </summary>
        public static string GetTempFileName()
        {
            Directory.CreateDirectory(Folder);
            var path = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".tmp");
            File.Create(path).Dispose();
            return path;
        }
    }
}
