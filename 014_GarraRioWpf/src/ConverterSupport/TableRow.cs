/*
 * A table row that holds a fixed index and raises PropertyChanged for RowIndex only when
 * OnPropertyChanged is called. Subscribing and unsubscribing swap the handler field atomically,
 * and raising reads that field once.
 */
using Velbebex.MVVM.Extensions;
using System;
using System.ComponentModel;
using System.Threading;

namespace ConverterSupport
{
    sealed class TableRow : INotifyPropertyChanged
    {
        public TableRow(int rowIndex)
        {
            this.rowIndex = rowIndex;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Builds the combined delegate from a snapshot and stores it only if the field
                // still holds that snapshot; if another thread changed it in the meantime,
                // CompareExchange returns the newer value and the loop retries with it, so no
                // concurrent subscription is lost.
                PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = propertyChangedEventHandler;
                    PropertyChangedEventHandler combined = (PropertyChangedEventHandler)Delegate.Combine(current, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, combined, current);
                }
                while (propertyChangedEventHandler != current);
            }
            remove
            {
                // Same retry loop as add; removing a handler that was never added leaves the list
                // unchanged, and removing the last one stores null.
                PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
                PropertyChangedEventHandler current;
                do
                {
                    current = propertyChangedEventHandler;
                    PropertyChangedEventHandler remaining = (PropertyChangedEventHandler)Delegate.Remove(current, value);
                    propertyChangedEventHandler = Interlocked.CompareExchange(ref propertyChanged, remaining, current);
                }
                while (propertyChangedEventHandler != current);
            }
        }

        public int RowIndex
        {
            get
            {
                return rowIndex;
            }
        }

        public void OnPropertyChanged()
        {
            // Working on a local copy means a handler removed on another thread after the null
            // check cannot cause a null call.
            PropertyChangedEventHandler propertyChangedEventHandler = propertyChanged;
            if (propertyChangedEventHandler != null)
            {
                propertyChangedEventHandler(this, new PropertyChangedEventArgs(RowIndexPropertyName));
            }
        }

        private readonly int rowIndex;

        private PropertyChangedEventHandler propertyChanged;

        /// <summary>
        /// Computed once, when the type is first used; it is the only name OnPropertyChanged ever
        /// reports.
        /// </summary>
        public static string RowIndexPropertyName = ExpressionExtensions.GetPropertyNameFromTypedExpression<TableRow>((TableRow row) => row.RowIndex);
    }
}
