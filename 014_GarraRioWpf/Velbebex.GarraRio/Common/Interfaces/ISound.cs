using System;

namespace Velbebex.Common.Interfaces
{
    /// <summary>
    /// A sound that can be played and stopped.
    /// </summary>
    public interface ISound : IDisposable
    {
        void Play();

        void Stop();

        /// <summary>
        /// Raised when the sound has played to its end or was stopped.
        /// </summary>
        event Action PlaybackCompleted;
    }

    /// <summary>
    /// Makes sounds from files or from the program's resources.
    /// </summary>
    public interface ISoundFactory
    {
        ISound CreateFromFile(string filename);

        ISound CreateFromResource(string resourceName);
    }
}
