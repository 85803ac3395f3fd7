using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Subjects;
using System.Runtime.CompilerServices;
using Velbebex.MVVM.Extensions;

namespace Velbebex.MVVM.Base
{
    /// <summary>
    /// The base of every view model: change notification for the views' bindings, and the
    /// subscriptions and resources that end with the view model.
    /// </summary>
    public abstract class ViewModelBase : Disposable, INotifyPropertyChanged, INotifyDataErrorInfo
    {
        private readonly Subject<string> _whenPropertyChanged = new Subject<string>();
        private readonly Subject<string> _whenErrorsChanged = new Subject<string>();
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// True while any property holds a validation error.
        /// </summary>
        public bool HasErrors => _errors.Count > 0;

        /// <summary>
        /// The name of each property whose validation errors change.
        /// </summary>
        public IObservable<string> WhenErrorsChanged => _whenErrorsChanged;

        /// <summary>
        /// Ends the change and validation signals when the view model starts to dispose.
        /// </summary>
        protected ViewModelBase()
        {
            WhenDisposing.Subscribe(_ =>
            {
                _whenPropertyChanged.OnCompleted();
                _whenErrorsChanged.OnCompleted();
            });
        }

        /// <summary>
        /// The name of each property that changes (empty when every property may have).
        /// </summary>
        public IObservable<string> WhenPropertyChanged => _whenPropertyChanged;

        /// <summary>
        /// Tells the views that every property may have changed, so each binding reads again.
        /// </summary>
        public void Invalidate()
        {
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// The validation errors of <paramref name="propertyName"/>; null when it has none.
        /// </summary>
        public IEnumerable GetErrors(string propertyName) =>
            propertyName != null && _errors.TryGetValue(propertyName, out List<string> errors) ? errors : null;

        /// <summary>
        /// Clears the validation errors of <paramref name="propertyName"/>.
        /// </summary>
        public void ResetErrors(string propertyName) => SetErrors(propertyName, null);

        /// <summary>
        /// Sets the validation errors of <paramref name="propertyName"/> (none when
        /// <paramref name="errors"/> is null or empty) and tells the views.
        /// </summary>
        protected void SetErrors(string propertyName, IEnumerable<string> errors)
        {
            var list = errors == null ? new List<string>() : new List<string>(errors);
            if (list.Count == 0 && !_errors.Remove(propertyName))
            {
                return;
            }

            if (list.Count > 0)
            {
                _errors[propertyName] = list;
            }

            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            _whenErrorsChanged.OnNext(propertyName);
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
    }
}
