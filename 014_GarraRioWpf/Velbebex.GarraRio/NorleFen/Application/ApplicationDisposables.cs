using System;
using System.Reactive.Disposables;

namespace NorleFen.Application
{
    /// <summary>
    /// Holds what is disposed when the program shuts down.
    /// </summary>
    public sealed class ApplicationDisposables : IApplicationDisposables
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <inheritdoc />
        public void Add(IDisposable disposable) => _disposables.Add(disposable);

        /// <inheritdoc />
        public void Dispose() => _disposables.Dispose();
    }
}
