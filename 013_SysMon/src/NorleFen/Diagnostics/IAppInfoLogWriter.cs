using System;

namespace NorleFen.Diagnostics
{
    /// <summary>
    /// This interface defines a behavior for a class that should implement
    /// a way to save log messages with a method named "SaveFile".
    /// </summary>
    public interface IAppInfoLogWriter : IDisposable
    {
        #region Methods

        /// <summary>
        /// The logger calls this once from Save; the owner disposes the writer afterwards.
        /// </summary>
        void SaveFile(IAppInfoLogger appLogger);

        #endregion
    }
}
