using System;
using System.IO;
using System.Reflection;

namespace Velbebex.Common.Preferences
{
    /// <summary>
    /// The folders the program reads and writes on this machine: the user's local data folder
    /// for the application, the personal (documents) folder, the program's folder and the
    /// temporary folder.
    /// </summary>
    public static class ApplicationPaths
    {
        /// <summary>
        /// The application's folder under the user's local application data, named after the
        /// "ApplicationName" resource (the entry assembly's name when there is none); created
        /// when missing.
        /// </summary>
        public static string LocalUserData
        {
            get
            {
                var name = AppResources.GetString("ApplicationName", true, false)
                    ?? (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Name;
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The user's documents folder.</summary>
        public static string PersonalFolder => Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>The folder the program was started from.</summary>
        public static string ExecutableDirectory
        {
            get
            {
                var entry = Assembly.GetEntryAssembly();
                return entry != null ? Path.GetDirectoryName(entry.Location) : AppDomain.CurrentDomain.BaseDirectory;
            }
        }

        /// <summary>The OEM's identifier from the "OemGuid" resource; null when there is none.</summary>
        public static string OemGuid => AppResources.GetString("OemGuid", true, false);

        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// True when <paramref name="path"/> names a folder that exists or could be created.
        /// </summary>
        public static bool VerifyPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                Tracer.WriteLine(System.Diagnostics.TraceLevel.Warning, "Path '" + path + "' is not usable: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Creates (or replaces) the file <paramref name="fileName"/> in <paramref name="folder"/>,
        /// or in <see cref="LocalUserData"/> when the folder is null, open for writing.
        /// </summary>
        public static FileStream CreateLocalUserFile(string fileName, string folder = null)
        {
            var directory = folder ?? LocalUserData;
            Directory.CreateDirectory(directory);
            return new FileStream(Path.Combine(directory, fileName), FileMode.Create, FileAccess.Write, FileShare.Read);
        }
    }
}
