using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// The base of every view model: change notification for the views' bindings, and the
    /// subscriptions and resources that end with the view model.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private readonly Subject<Unit> _whenDisposing = new Subject<Unit>();
        private readonly Subject<string> _whenPropertyChanged = new Subject<string>();

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// What ends with the view model: subscriptions and resources handed to <see cref="ShouldDispose{T}"/>.
        /// </summary>
        protected CompositeDisposable Disposables { get; } = new CompositeDisposable();

        /// <summary>
        /// True once the view model has been disposed.
        /// </summary>
        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Signals once, when the view model starts to dispose.
        /// </summary>
        public IObservable<Unit> WhenDisposing => _whenDisposing;

        /// <summary>
        /// The name of each property that changes (empty when every property may have).
        /// </summary>
        public IObservable<string> WhenPropertyChanged => _whenPropertyChanged;

        /// <summary>
        /// Disposes <paramref name="disposable"/> together with the view model (at once if it is
        /// already disposed).
        /// </summary>
        public T ShouldDispose<T>(T disposable) where T : IDisposable
        {
            Disposables.Add(disposable);
            return disposable;
        }

        /// <summary>
        /// Tells the views that every property may have changed, so each binding reads again.
        /// </summary>
        public void Invalidate()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for <paramref name="propertyName"/>.
        /// </summary>
        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            _whenPropertyChanged.OnNext(propertyName ?? string.Empty);
        }

        /// <summary>
        /// Raises <see cref="PropertyChanged"/> for the property that <paramref name="property"/> names.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(ExpressionExtensions.GetPropertyNameFromExpression(property));
        }

        /// <summary>
        /// Sets <paramref name="field"/> and raises <see cref="PropertyChanged"/> when the value changes.
        /// </summary>
        /// <returns>True when the value changed.</returns>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return false;
            }

            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }

            _whenDisposing.OnNext(Unit.Default);
            _whenDisposing.OnCompleted();
            _whenPropertyChanged.OnCompleted();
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
