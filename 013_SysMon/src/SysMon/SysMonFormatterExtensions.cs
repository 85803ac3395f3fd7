using System.IO;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon
{
    public static class SysMonFormatterExtensions
    {
        #region Public Members

        /// <summary>
        /// Format the custom log to replace the
        /// dangerous characters and shorten the items present
        /// </summary>
        /// <param name="entry">The SMon Log Entry</param>
        /// <param name="writer">The ready to use file stream</param>
        public static void WriteToSysMonStreamWriter(this AppInfoLogEntry entry, StreamWriter writer)
        {
            // Null entries or writers are skipped rather than thrown on.
            if (entry == null || writer == null) { return; }

            // Each entry becomes exactly one CRLF-terminated line.
            var sMonMsg = SysMonFormatter.CreateMessageFromLogEntry(entry) + SysMonFormatter.LineSeparator;
            writer.Write(sMonMsg);
        }
        #endregion
    }
}
