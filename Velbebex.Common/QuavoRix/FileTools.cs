using System.Diagnostics;
using System.IO;

namespace QuavoRix
{
    public static class FileTools
    {
        /// <summary>
        /// The file version from the file's version resource, or defaultValue when the file is
        /// missing or has none.
        /// </summary>
        public static string GetFileVersionOrDefault(string path, string defaultValue = null)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                    return defaultValue;
                return FileVersionInfo.GetVersionInfo(path).FileVersion ?? defaultValue;
            }
            catch (IOException)
            {
                return defaultValue;
            }
        }
    }
}
