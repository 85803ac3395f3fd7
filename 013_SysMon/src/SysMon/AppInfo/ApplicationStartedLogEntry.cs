using System;
using System.Collections.Generic;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon.AppInfo
{
    /// <summary>
    /// Represents an <see cref="LogEntryAction.ApplicationStarted"/> Log Entry.
    /// </summary>
    public class ApplicationStartedLogEntry : AppInfoLogEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationStartedLogEntry"/> class.
        /// </summary>
        public ApplicationStartedLogEntry(string version, string oemId, string installId)
            : base(LogEntryAction.ApplicationStarted,
            new Dictionary<string, string>
            {
                { "Application Version", version },
                { "Oem Id", oemId },
                { "Install Id", installId }
            })
        {

        }

        #endregion

    }
}
