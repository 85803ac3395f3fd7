using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Velbebex.Common.Types.DataPresentation;

namespace NorleFen.Table
{
    /// <summary>
    /// A row of a table: the text of each cell, in column order.
    /// </summary>
    public interface ITableRow
    {
        string[] Cells { get; }
    }

    /// <summary>
    /// Whether a column is shown, and when that changes.
    /// </summary>
    public interface IColumnEnabledDescriptor
    {
        bool IsEnabled { get; }

        /// <summary>Raised with the new state.</summary>
        event Action<bool> EnabledChanged;
    }

    /// <summary>
    /// A column of a table as its view model describes it.
    /// </summary>
    public interface ITableColumn
    {
        string DisplayName { get; }

        TextAlignment Alignment { get; }

        IColumnEnabledDescriptor EnabledDescriptor { get; }
    }

    /// <summary>
    /// A column as the view shows it: it follows its descriptor until disposed.
    /// </summary>
    public interface ITableBackendColumn : IDisposable
    {
        bool IsEnabled { get; }
    }

    /// <summary>
    /// What the user asks of a table's view, for its view model to act on.
    /// </summary>
    public interface ITableRequestsSender : IDisposable
    {
        /// <summary>The direction and column index (in the order the view shows them) the rows are to be sorted by.</summary>
        IObservable<(SortDirection Direction, int ColumnIndex)> SortingChanged { get; }

        IObservable<ITableRow> RowDoubleClicked { get; }

        void NotifySortingChanged(SortDirection direction, int columnIndex);

        void NotifyRowDoubleClicked(ITableRow row);
    }

    /// <summary>
    /// The view side of a table: the view model hands it rows and columns and hears the user's requests
    /// through <see cref="RequestsSender"/>.
    /// </summary>
    public interface ITableBackend
    {
        Guid Id { get; }

        ITableRequestsSender RequestsSender { get; }

        /// <param name="searchResults">The indexes of the rows that match the search, in order.</param>
        void UpdateRows(ITableRow[] rows, int[] searchResults);

        void UpdateColumns(IEnumerable<ITableColumn> columns);

        void SelectAndScrollToItem(ITableRow row);

        /// <summary>Selects the next (or previous) row that matches the search.</summary>
        void NavigateSearchResult(bool backwards);
    }

    /// <summary>
    /// The tables' backends, one for each table id.
    /// </summary>
    public interface ITableBackendStore
    {
        /// <summary>The backend of the table <paramref name="id"/>, made the first time it is asked for.</summary>
        ITableBackend GetOrCreateTableBackend(Guid id);
    }

    /// <inheritdoc />
    public abstract class TableBackendStore<T> : ITableBackendStore where T : ITableBackend
    {
        private readonly ConcurrentDictionary<Guid, T> _backends = new ConcurrentDictionary<Guid, T>();

        /// <inheritdoc />
        public ITableBackend GetOrCreateTableBackend(Guid id)
        {
            return _backends.GetOrAdd(id, CreateTableBackend);
        }

        /// <summary>Makes the backend of a table the store does not hold yet.</summary>
        protected abstract T CreateTableBackend(Guid id);
    }

    /// <inheritdoc />
    public sealed class TableRequestsSender : ITableRequestsSender
    {
        private readonly Subject<(SortDirection Direction, int ColumnIndex)> _sortingChanged = new Subject<(SortDirection Direction, int ColumnIndex)>();
        private readonly Subject<ITableRow> _rowDoubleClicked = new Subject<ITableRow>();

        public IObservable<(SortDirection Direction, int ColumnIndex)> SortingChanged => _sortingChanged;

        public IObservable<ITableRow> RowDoubleClicked => _rowDoubleClicked;

        public void NotifySortingChanged(SortDirection direction, int columnIndex)
        {
            _sortingChanged.OnNext((direction, columnIndex));
        }

        public void NotifyRowDoubleClicked(ITableRow row)
        {
            _rowDoubleClicked.OnNext(row);
        }

        /// <summary>Ends both streams.</summary>
        public void Dispose()
        {
            _sortingChanged.OnCompleted();
            _rowDoubleClicked.OnCompleted();
            _sortingChanged.Dispose();
            _rowDoubleClicked.Dispose();
        }
    }
}
