using System;
using System.IO;
using System.Linq;
using NorleFen.Diagnostics;
using NorleFen.Diagnostics.AppInfo;

namespace SysMon
{
    /// <summary>
    /// This class writes the log as a simple text sharing format.
    /// </summary>
    public sealed class SysMonTextWriter : IAppInfoLogWriter
    {
        #region Vars

        private readonly FileStream _fileStream;
        private readonly string _folderPath;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates the new <see cref="SysMonTextWriter"/> instance from a given file stream.
        /// </summary>
        /// <param name="stream">The fresh file stream.</param>
        /// <exception cref="ArgumentNullException">The file is null.</exception>
        public SysMonTextWriter(FileStream stream)
        {
            // A null stream is rejected here, so later code can read its Name freely.
            _fileStream = stream ?? throw new ArgumentNullException(nameof(stream));
            _folderPath = Path.GetDirectoryName(_fileStream.Name);
        }

        #endregion

        #region Public Members

        public void SaveFile(IAppInfoLogger appLogger)
        {
            // Disposing the StreamWriter also closes the file stream, so the file is complete
            // before Dispose sends it.
            using (var stream = new StreamWriter(_fileStream))
            {
                foreach (AppInfoLogEntry log in appLogger.Log)
                {
                    log.WriteToSysMonStreamWriter(stream);
                }

                stream.Flush();
            }
        }

        public void Dispose()
        {
            // Sending happens on Dispose, after SaveFile has closed the file, and covers every
            // sysmon file in that folder.
            if (_folderPath != null)
                SysMonSender.TriggerLogSend(_folderPath);
        }

        #endregion
    }

}
