/*
 * Keeps one process-wide AppInfoLogger that exists only after CreateAppLogs finds the
 * "WriteAndUploadAppInfoLog" resource parsing as true; until then Log drops entries and
 * SaveAppLogs does nothing. SaveAppLogs reads the LogsFormat setting, builds a timestamped file
 * name, opens a stream in the configured folder or a local user file, then passes a matching
 * writer to the logger's Save. Calls must go CreateAppLogs, then any number of Log calls, then
 * SaveAppLogs.
 */
using Velbebex.Common.Preferences;
using NorleFen.Diagnostics;
using NorleFen.Diagnostics.AppInfo;
using System;
using System.Configuration;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace SysMon
{
    public static class CustomLogger
    {
        #region Constants

        /// <summary>
        /// Only "sysmon" picks the text format; any other LogsFormat value takes the XML name and
        /// writer, since both helpers test only for SysMonLogger.
        /// </summary>
        public const string XmlLogger = "xml";
        public const string XmlExt = ".xml";

        public const string SysMonLogger = "sysmon";
        public const string SysMonExt = ".sysmon.txt";

        #endregion

        #region Vars

        /// <summary>
        /// TryParse writes false here whenever parsing fails.
        /// </summary>
        private static bool _createLogs;
        private static AppInfoLogger _appLogger;

        #endregion

        #region Local Helper Properties

        /// <summary>
        /// Read anew on each access, so a name is unique only to the millisecond.
        /// </summary>
        private static string LogFileName => $"appLog_{DateTime.Now:dd-MM-yy_HHmmss-fff}{XmlExt}";

        private static string SysMonFileName => $"appLog_{DateTime.Now:dd-MM-yy_HHmmss-fff}{SysMonExt}";

        #endregion

        #region Methods

        public static void CreateAppLogs()
        {
            // A missing resource makes ToString yield null, TryParse fail and no logger be
            // created; a later successful call replaces the logger and its entries.
            if (bool.TryParse(OemInfoExtractor.GetInfo("WriteAndUploadAppInfoLog")?.ToString(), out _createLogs) && _createLogs == true)
            {
                _appLogger = new AppInfoLogger(ApplicationPaths.OemGuid, ApplicationPaths.OemGuid);
            }
        }

        public static void Log(AppInfoLogEntry appInfoLogEntry)
        {
            // Silently ignored before CreateAppLogs or when logging is disabled.
            _appLogger?.Log.Add(appInfoLogEntry);
        }

        public static void SaveAppLogs()
        {
            if (_appLogger == null)
            {
                return;
            }

            // A missing setting falls back to XML.
            string logger = ConfigurationManager.AppSettings["LogsFormat"] ?? XmlLogger;

            string logFileName = GetLogFileNameLogger(logger);

            FileStream stream = GetLogFileStreamLogger(logFileName);

            // Disposing the writer runs after Save; for SysMonTextWriter that disposal triggers
            // the upload of the folder's log files.
            using (var xmlWriter = GetLogFileWriterLogger(logger, stream))
            {
                // Save appends an ApplicationClosed entry on every call.
                _appLogger.Save(xmlWriter);
            }
        }

        private static string GetLogFileNameLogger(string logger)
        {
            return logger == SysMonLogger ? SysMonFileName : LogFileName;
        }

        private static FileStream GetLogFileStreamLogger(string logFileName)
        {
            var path = ConfigurationManager.AppSettings["LogsFolderLocation"];

            if(path != null)
            {
                // Accepts "D:\logs" or "//host/logs" as rooted; "logs\app" fails and is combined
                // with the executable directory.
                Regex remoteRootedRgx = new Regex(@"^(([a-zA-Z]:\\)|(//)).*");

                var rootedPath = remoteRootedRgx.Match(path) != Match.Empty
                               ? path
                               : Path.Combine(ApplicationPaths.ExecutableDirectory, path);

                // An unverified folder, like an access denial below, ends in the local user file.
                if (ApplicationPaths.VerifyPath(rootedPath))
                {
                    var realPath = Path.Combine(rootedPath, logFileName);

                    try
                    {
                        // Create truncates an existing file; FileShare.Read lets other readers
                        // open it while writing.
                        return new FileStream(realPath, FileMode.Create, FileAccess.Write, FileShare.Read);
                    }
                    catch (UnauthorizedAccessException) { /* Do nothing here, use fallback */ }
                }
                    
            }

            return ApplicationPaths.CreateLocalUserFile(logFileName, null);
        }

        private static IAppInfoLogWriter GetLogFileWriterLogger(string logger, FileStream stream)
        {
            // The cast gives both branches of the conditional one type.
            return logger == SysMonLogger
                ? new SysMonTextWriter(stream)
                : (IAppInfoLogWriter)new ReactiveXmlTextWriter(stream, Encoding.UTF8);
        }

        #endregion
    }
}
