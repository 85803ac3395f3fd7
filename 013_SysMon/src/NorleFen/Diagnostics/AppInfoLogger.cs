using System;
using System.Collections.Generic;
using NorleFen.Diagnostics;
using NorleFen.Diagnostics.AppInfo;
using SysMon.AppInfo;

namespace NorleFen.Diagnostics
{
    /// <summary>
    /// Defines a logger holding application log entries.
    /// </summary>
    public interface IAppInfoLogger
    {
        /// <summary>
        /// Gets a list containing the log entries.
        /// </summary>
        List<AppInfoLogEntry> Log { get; }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <param name="xmlWriter">The writer.</param>
        void Save(IAppInfoLogWriter xmlWriter);
    }
}

namespace SysMon
{
    /// <summary>
    /// Represents the default implementation of the <see cref="IAppInfoLogger"/> interface.
    /// </summary>
    public sealed class AppInfoLogger : IAppInfoLogger
    {
        #region Vars

        private readonly List<AppInfoLogEntry> _log;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AppInfoLogger"/> class.
        /// </summary>
        public AppInfoLogger(string oemId, string installId)
        {
            // Initialize the list of log entries, and write
            // the first entry here, with the application's version.
            _log = new List<AppInfoLogEntry>();
            // The started entry is always the first in the log, before anything CustomLogger.Log
            // can add.
            RetrieveObserverInformation(oemId, installId);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets a list containing the log entries.
        /// </summary>
        public List<AppInfoLogEntry> Log => _log;

        #endregion

        #region Methods

        #region IAppInfoLog Methods

        /// <summary>
        /// Add a closing entry and saves the XML File.
        /// </summary>
        public void Save(IAppInfoLogWriter xmlWriter)
        {
            // Signal the application closure.
            _log.Add(new ApplicationClosedLogEntry());

            // Save.
            xmlWriter.SaveFile(this);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// This method is called when the XML Log is created, meaning
        /// the 'ApplicationStarted' entry is the first thing filed. The version is the program's
        /// (the entry assembly's); 0.0.0.0 when there is no entry assembly.
        /// </summary>
        private void RetrieveObserverInformation(string oemId, string installId)
        {
            System.Version appVersion = System.Reflection.Assembly.GetEntryAssembly()?.GetName().Version
                                        ?? new Version(0, 0, 0, 0);
            _log.Add(new ApplicationStartedLogEntry(appVersion.ToString(), oemId, installId));
        }

        #endregion

        #endregion
    }
}
