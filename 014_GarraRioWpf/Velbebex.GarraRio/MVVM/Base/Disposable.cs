using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// The disposing part of a view model: the subscriptions and resources that end with it, and the signal
    /// that tells its views which view model is disposing.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        private readonly Subject<IDisposable> _whenDisposing = new Subject<IDisposable>();

        /// <summary>
        /// What ends with the view model: subscriptions and resources handed to <see cref="ShouldDispose{T}"/>.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// True once the view model has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Signals once, when the view model starts to dispose, with the disposing view model.
        /// </summary>
        public IObservable<IDisposable> WhenDisposing => _whenDisposing;

        /// <summary>
        /// Disposes <paramref name="disposable"/> together with the view model (at once if it is
        /// already disposed).
        /// </summary>
        public T ShouldDispose<T>(T disposable) where T : IDisposable
        {
            Disposables.Add(disposable);
            return disposable;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _whenDisposing.OnNext(this);
            _whenDisposing.OnCompleted();
            IsDisposed = true;
            Dispose(true);
            Disposables.Dispose();
        }

        /// <summary>
        /// Releases what a derived view model holds beyond <see cref="Disposables"/>.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
