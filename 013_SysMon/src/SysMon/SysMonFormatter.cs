/*
 * Builds the text records of the "sysmon" format: each entry becomes one semicolon-separated line
 * of format marker, timestamp, identifier, running token, action name and sanitized key/value
 * pairs. CreateUploadQuery builds the single-line request that names one log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon
{
    public static class SysMonFormatter
    {
        #region Public Constants

        // For the Log itself
        public const string LogMessageFormat = "1.2";
        public const string LogActionFormat = "2.0";
        public const string LogDateFormat = "yyyy-MM-dd HH:mm:ss.ffffff";
        /// <summary>
        /// Sanitize swaps this for ReplacementChar so values cannot add fields.
        /// </summary>
        public const string LogSeparator = ";";
        public const string ReplacementChar = "|";

        public const string LineSeparator = "\r\n";

        // For the entries
        public const string DeviceActionToken = "Activity";
        public const string DeviceVariantToken = "Device Variant";
        public const string DeviceSerialToken = "Device Serial";
        public const string AppRunningToken = "Running";
        public const string AppIdentifier = "XENTRYscopeNVH";

        #endregion

        #region Public Members

        public static string Sanitize(string entry)
        {
            // "a;b\r\nc" becomes "a|bc"; null becomes the text "null".
            return entry?.Replace(SysMonFormatter.LogSeparator, ReplacementChar)
                         .Replace("\n", string.Empty)
                         .Replace("\r", string.Empty) ?? "null";
        }

        public static string ChompFunction(string value)
        {
            return Chomp(value, 45);
        }

        public static string ChompItem(string value)
        {
            return Chomp(value, 255);
        }

        public static string SanitizeData(string function, IReadOnlyDictionary<string, string> data)
        {
            // Each pair gives "key;value", each side sanitized, then capped at 255 characters.
            var items = data.ToList()
                .Select(d => ChompItem(Sanitize(d.Key)) + LogSeparator + ChompItem(Sanitize(d.Value)));

            string parameters = string.Join(LogSeparator, items);

            // Function is capped at 45; "DeviceOpened" with Model=X gives "DeviceOpened;Model;X",
            // and empty data gives no trailing separator.
            return ChompFunction(function) + (parameters.Length > 0 ? ";" + parameters : string.Empty);
        }

        public static string FormatDate(DateTime date)
        {
            return date.ToString(SysMonFormatter.LogDateFormat);
        }

        public static string CreateMessageFromLogEntry(AppInfoLogEntry entry)
        {
            // "G" gives the enum member name as action text.
            return $"{LogMessageFormat};" +
                   $"{SysMonFormatter.FormatDate(entry.Timestamp)};" +
                   $"{AppIdentifier};" +
                   $"{AppRunningToken};" +
                   $"{SanitizeData(entry.Action.ToString("G"), entry.Items)}";
        }

        public static string CreateUploadQuery(string file)
        {
            // Backslashes are doubled, so "C:\logs\a.sysmon.txt" is sent as
            // "C:\\logs\\a.sysmon.txt", ending in CRLF.
            return $"{LogActionFormat}" +
                   $"{LogSeparator}{AppIdentifier}{LogSeparator}" +
                   $"{file.Replace("\\", "\\\\")}{LineSeparator}";
        }

        private static string Chomp(string value, int limit)
        {
            // Null gives an empty string here, unlike Sanitize.
            return value?.Substring(0, Math.Min(limit, value.Length)) ?? string.Empty;
        }

        #endregion
    }
}
