using NorleFen.Diagnostics.AppInfo;

namespace SysMon.AppInfo
{
    /// <summary>
    /// Represents a <see cref="LogEntryAction.ApplicationClosed"/> Log Entry.
    /// </summary>
    public class ApplicationClosedLogEntry : AppInfoLogEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationClosedLogEntry"/> class.
        /// </summary>
        public ApplicationClosedLogEntry()
            : base(LogEntryAction.ApplicationClosed)
        {
        }

        #endregion

    }
}
