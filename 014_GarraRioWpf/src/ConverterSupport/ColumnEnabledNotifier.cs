/*
 * Wraps an IColumnEnabledDescriptor as a table column that reports the descriptor's enabled state
 * and notifies listeners when it changes. The constructor subscribes to the descriptor's
 * EnabledChanged event. Each firing raises PropertyChanged for IsEnabled, and listeners then read
 * the current value straight from the descriptor. Dispose removes the subscription; until it is
 * called, the descriptor keeps a reference to this object and notifications continue.
 */
#region

using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using NorleFen.Table;
using Velbebex.MVVM.Extensions;

#endregion

namespace ConverterSupport
{
    /// <summary>
    /// Table column which forwards the enabled state of a descriptor and raises
    /// PropertyChanged whenever that state changes.
    /// </summary>
    internal sealed class ColumnEnabledNotifier : ITableBackendColumn, IDisposable, INotifyPropertyChanged
    {
        #region Private Data

        /// <summary>
        /// Name of the IsEnabled property
        /// </summary>
        private static readonly string s_isEnabledPropertyName =
            ExpressionExtensions.GetPropertyNameFromTypedExpression<ITableBackendColumn>(column => column.IsEnabled);

        /// <summary>
        /// The descriptor providing the enabled state
        /// </summary>
        private readonly IColumnEnabledDescriptor _descriptor;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        public ColumnEnabledNotifier(IColumnEnabledDescriptor descriptor)
        {
            _descriptor = descriptor;
            // A null descriptor throws here, so an instance always starts with a live
            // subscription.
            _descriptor.EnabledChanged += OnEnabledChanged;
        }

        #endregion

        #region Public Properties

        public bool IsEnabled
        {
            // Not cached: each read returns the descriptor's current state.
            get { return _descriptor.IsEnabled; }
        }

        #endregion

        #region Public Methods

        public void OnEnabledChanged(bool isEnabled)
        {
            // The passed value is ignored; the event only signals that listeners should re-read
            // IsEnabled.
            OnPropertyChanged(s_isEnabledPropertyName);
        }

        public void Dispose()
        {
            if (_descriptor != null)
            {
                _descriptor.EnabledChanged -= OnEnabledChanged;
            }
        }

        #endregion

        #region Private Methods

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying to a local prevents a null invocation if the last handler is removed on
            // another thread between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }

            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
