using System;

namespace NorleFen.Application
{
    /// <summary>
    /// What lives as long as the program and is disposed when it shuts down.
    /// </summary>
    public interface IApplicationDisposables : IDisposable
    {
        /// <summary>
        /// Disposes <paramref name="disposable"/> when the program shuts down.
        /// </summary>
        void Add(IDisposable disposable);
    }
}
