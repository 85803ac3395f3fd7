using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleFen.Diagnostics.AppInfo;

namespace NorleFen.Diagnostics.AppInfo
{
    /// <summary>
    /// Represents an entry in the Log.
    /// </summary>
    /// <remarks>
    /// "Timestamp" is stored at the creation of the entry and there is no way
    /// to change that. The same goes for the "Action" property.
    /// </remarks>
    public abstract class AppInfoLogEntry
    {
        #region Constants

        // Xml Format.
        public const string XmlTimeFormat = "dd/MM/yy HH:mm:ss.fff";

        // Attributes.
        public const string XmlTimeAttr = "timestamp";

        // Dictionary Keys (predefined Item - non dependents).
        public const string DeviceModel = "Device Model Number";
        /// <summary>
        /// Several keys below are emitted as stable text, so renaming one changes the output files
        /// that other tools read.
        /// </summary>
        public const string DeviceSerial = "Device Serial Number";
        public const string DriverVersion = "Driver Version";

        public const string ExceptionType = "Exception Type";
        public const string ExceptionMessage = "Exception Message";
        /// <summary>
        /// Error entries key stack lines as this prefix plus a number, and the XML writer matches
        /// the prefix with StartsWith, so no other key may begin with "line".
        /// </summary>
        public const string Line = "line";

        public const string FileName = "File Name";

        public const string ProbeName = "Probe Name";

        public const string OemId = "Oem Id";
        public const string InstallId = "Install Id";

        public const string ApplicationVersion = "Application Version";

        #endregion

        #region Properties and Fields

        /// <summary>
        /// These return fixed labels only; they are not read from any file.
        /// </summary>
        public static string FileVersion { get => s_fileVersion; }
        public static string FileModel { get => s_fileModel; }
        public static string FileSerial { get => s_fileSerial; }

        /// <summary>
        /// Taken from DateTime.Now when the field initializer runs, before the constructor body, so
        /// it is local time and never changes afterwards.
        /// </summary>
        public DateTime Timestamp => m_timestamp;

        /// <summary>
        /// Gets the <see cref="LogEntryAction"/> of this log.
        /// </summary>
        public LogEntryAction Action { get; private set; }

        /// <summary>
        /// Gets the log items in a <see cref="IReadOnlyDictionary{TKey,TValue}"/> format.
        /// </summary>
        public IReadOnlyDictionary<string, string> Items => m_readOnlyItems;

        /// <summary>
        /// Gets the underlying dictionary of this class.
        /// </summary>
        protected Dictionary<string, string> ItemsSource => m_source;

        #endregion

        #region Fields

        private static readonly string s_fileVersion = "File Application Version";
        private static readonly string s_fileModel = "File Device Model Number";
        private static readonly string s_fileSerial = "File Device Serial Number";

        /// <summary>
        /// Tracks the exact time the log item has been created.
        /// </summary>
        private readonly DateTime m_timestamp = DateTime.Now;
        private readonly IReadOnlyDictionary<string, string> m_readOnlyItems;
        private readonly Dictionary<string, string> m_source;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AppInfoLogEntry"/> class.
        /// </summary>
        /// <param name="action">The event logged.</param>
        /// <param name="items">The dictionary with the data to use.
        /// Can be null only when the entry has no mandatory props.</param>
        protected AppInfoLogEntry(LogEntryAction action, Dictionary<string, string> items = null)
        {
            Action = action;
            // The caller's dictionary is copied, so later changes to it never reach the entry;
            // null gives an empty entry.
            m_source = (items == null) ? new Dictionary<string, string>() : new Dictionary<string, string>(items);
            // This wraps the live source rather than a snapshot, so items that subclasses add in
            // their constructors still show through Items.
            m_readOnlyItems = new ReadOnlyDictionary<string, string>(ItemsSource);
        }

        #endregion
    }
}
