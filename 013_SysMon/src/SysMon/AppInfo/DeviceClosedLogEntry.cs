using NorleFen.Diagnostics.AppInfo;

namespace SysMon.AppInfo
{
    /// <summary>
    /// Represents a <see cref="LogEntryAction.DeviceClosed"/> Log Entry.
    /// </summary>
    public class DeviceClosedLogEntry : AppInfoLogEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceClosedLogEntry"/> class.
        /// </summary>
        public DeviceClosedLogEntry() 
            : base(LogEntryAction.DeviceClosed)
        {
        }

        #endregion
    }
}
