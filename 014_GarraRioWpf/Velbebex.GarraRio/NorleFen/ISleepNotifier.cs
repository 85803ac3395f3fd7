using System;

namespace NorleFen
{
    /// <summary>
    /// Tells when the computer wakes from sleep.
    /// </summary>
    public interface ISleepNotifier
    {
        /// <summary>
        /// Raised (with true) when the computer resumes.
        /// </summary>
        event Action<bool> Wake;
    }
}
