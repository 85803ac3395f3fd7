using System.Collections.Generic;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon.AppInfo
{
    /// <summary>
    /// Represents a <see cref="LogEntryAction.DeviceOpened"/> Log Entry.
    /// </summary>
    public class DeviceOpenedLogEntry : AppInfoLogEntry
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceOpenedLogEntry"/> class.
        /// </summary>
        /// <param name="model">The model number of the device.</param>
        /// <param name="serial">The serial number of the device.</param>
        /// <param name="version">The driver's version.</param>
        public DeviceOpenedLogEntry(string model, string serial, string version)
            : base(LogEntryAction.DeviceOpened,
                 new Dictionary<string, string>
                 {
                     { DeviceModel, model},
                     { DeviceSerial, serial},
                     { DriverVersion, version},
                 })
        {
        
        }

        #endregion
    }
}
