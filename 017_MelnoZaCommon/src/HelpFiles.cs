/*
 * Finds a compiled help file next to the entry assembly by trying candidate names from most to
 * least specific, returning the first that exists or an empty string if none does. The
 * two-argument overload fills a format mask with the full UI culture name, then the two-letter
 * language code, then tries a given default name. The parameterless overload runs that with a
 * fixed mask and adds one more fixed name as a last fallback.
 */
using System.Globalization;
using System.IO;
using System.Threading;
using Velbebex.Common;
using System.Reflection;

namespace MelnoZa.Common
{
    public static class HelpFiles
    {
        public static string GetHelpFilePath()
        {
            DirectoryInfo deviceDir = new FileInfo(Assembly.GetEntryAssembly().Location).Directory;
            string hlpPath = GetHelpFilePath("pd.{0}.chm", "pd.en.chm");
            if (!File.Exists(hlpPath))
            {
                hlpPath = Path.Combine(deviceDir.FullName, "PD044.chm");
            }

            if (!File.Exists(hlpPath))
            {
                hlpPath = string.Empty;
            }
            return hlpPath;
        }

        public static string GetHelpFilePath(string pathMask, string defaultPath)
        {
            DirectoryInfo deviceDir = new FileInfo(Assembly.GetEntryAssembly().Location).Directory;
            string hlpPath = Path.Combine(deviceDir.FullName,
                                          string.Format(pathMask, GetCultureName(Thread.CurrentThread.CurrentUICulture)));
            if (!File.Exists(hlpPath))
            {
                hlpPath = Path.Combine(deviceDir.FullName, string.Format(pathMask, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName));
            }

            if (!File.Exists(hlpPath))
            {
                hlpPath = Path.Combine(deviceDir.FullName, defaultPath);
            }

            if (!File.Exists(hlpPath))
            {
                hlpPath = string.Empty;
            }
            return hlpPath;
        }

        private static string GetCultureName(CultureInfo lCi)
        {
            // "zh-CHS" is mapped to "zhs", so mask "pd.{0}.chm" yields "pd.zhs.chm"; any other
            // name passes through, e.g. "de-DE" gives "pd.de-DE.chm".
            return lCi.Name == "zh-CHS" ? "zhs" : lCi.Name;
        }
    }
}
