using System;

namespace NorleFen.Diagnostics
{
    /// <summary>
    /// The crash handler: deals with an exception that reached the top of the program.
    /// </summary>
    public interface ISynchronizedExceptionHandler
    {
        /// <summary>
        /// Handles <paramref name="exception"/>; false when it has to be thrown on.
        /// </summary>
        bool Handle(Exception exception);
    }
}
