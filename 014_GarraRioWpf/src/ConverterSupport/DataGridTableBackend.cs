/*
 * Feeds table data from non-UI callers into a WPF DataGrid, running each change on the main thread
 * through a shared synchronizer, or caching it while no grid is attached. Rows shown in the grid
 * are placeholder TableRow objects that carry only an index. A multi-binding converter, given the
 * latest row array and the column index, supplies the cell contents. Each generated column's
 * visibility is bound to a per-column notifier, and the grid's column-collection events dispose
 * those notifiers. Search results are row indices that navigation cycles through, selecting and
 * scrolling to each one; Attach wires a grid and Dispose releases the sender, option and binder.
 */
#region namespaces

using NorleFen.Reactive.Options;
using NorleFen.Table;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.Generic;
using Velbebex.Helpers.Reactive.Options;
using System.Linq;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using System.Collections.Specialized;
using Velbebex.Common.Types.Collections;
using Velbebex.Helpers.Extensions.Enumerable;
using Velbebex.Services.Extensions;
using Velbebex.Common.Types.DataPresentation;
using System.Linq.Expressions;
using Velbebex.MVVM.Extensions;
using GarraRio.Wpf.Controls.Table;
using TextAlignment = Velbebex.Common.Types.DataPresentation.TextAlignment;
using Expression = System.Linq.Expressions.Expression;

#endregion

namespace ConverterSupport
{
    internal sealed class DataGridTableBackend : ITableBackend, IDisposable
    {
        // Fields

        #region static

        private static readonly ISynchronizer s_synchronizer = 
            VelbebexIoC.Default.Resolve<ISynchronizer>(typeof(DataGridTableBackend).FullName);

        #endregion
        #region private

        #region fields

        private Binding _visibilityBinding;
        private ILookupConverter _converter;
        private Action<TextAlignment[]> _alignmentAction;
        private DataGridColumnBinder _columnBinder;
        private DataGrid _dataGrid;
        /// <summary>
        /// Guards column rebuilding against Dispose clearing the binding and converter mid-rebuild.
        /// </summary>
        private readonly object @lock = new object();
        /// <summary>
        /// Used as the grid's ItemsSource and resized in place rather than replaced, so the grid
        /// keeps the same source across updates.
        /// </summary>
        private readonly EventSourceCollection<TableRow> _rows = new EventSourceCollection<TableRow>();
        /// <summary>
        /// Maps each generated column to its enabled notifier so the notifier can be disposed when
        /// the column leaves the grid.
        /// </summary>
        private readonly Dictionary<DataGridColumn, ITableBackendColumn> _columns = new Dictionary<DataGridColumn, ITableBackendColumn>();
        /// <summary>
        /// Last columns and rows received; replayed by Attach, and _actualRows maps a TableRow
        /// index back to its row object.
        /// </summary>
        private ITableColumn[] _actualColumns = new ITableColumn[0];
        private ITableRow[] _actualRows = new ITableRow[0];
        /// <summary>
        /// Grid row indices of search matches; _searchResultIndex is the position within it, with
        /// null meaning no match has been visited since the results arrived.
        /// </summary>
        private int[] _searchResults = new int[0];
        private int? _searchResultIndex;
        private static readonly BooleanToVisibilityConverter s_visibilityConverter =
            new BooleanToVisibilityConverter();
        private readonly IValueOption<bool> _canNavigateSearchResults = new ValueOption<bool>(false, true);

        #endregion
        #region constructor

        public DataGridTableBackend(Guid id)
        {
            Id = id;
        }

        #endregion
        #region methods

        /// <summary>
        /// Old grid handlers are removed before switching, so a replaced grid stops calling back.
        /// Cached data is replayed only into a grid without columns.
        /// </summary>
        public void Attach(DataGridColumnBinder binder)
        {
            DetachView();
            _visibilityBinding = binder.ColumnBinding;
            _converter = binder.LookupConverter;
            _alignmentAction = binder.TextAlignmentCallback;
            _columnBinder = binder;
            _dataGrid = binder.TargetDataGrid;
            if (_dataGrid != null)
            {
                AttachView();
                _dataGrid.ItemsSource = _rows;
                if (_dataGrid.Columns.Count == 0)
                {
                    UpdateColumnsInternal(_actualColumns);
                    UpdateRowsInternal(_actualRows);
                }
            }
        }

        public void ApplySort(SortDirection sortDirection, int columnIndex) =>
            RequestsSender.NotifySortingChanged(sortDirection, columnIndex);

        /// <summary>
        /// Does nothing until a grid is attached.
        /// </summary>
        public void NavigateSearchResult(bool backwards)
        {
            if (_dataGrid == null)
                return;

            s_synchronizer.ExecuteOnMainThreadBlocking(() => NavigateSearchResultsInternal(backwards));
        }

        /// <summary>
        /// Example: results [2,5,9], index 0, user has manually selected row 6. Going forward, the
        /// selection differs from row 2, so the nearest match at or after 6 is 9 and the index
        /// becomes 2. The selection is not on 9, so no step is taken, and row 9 is selected. Going
        /// forward again, the selection equals 9, so the index steps to 3 and wraps to 0, selecting
        /// row 2.
        /// </summary>
        private void NavigateSearchResultsInternal(bool backwards = false)
        {
            if (_searchResults.Length == 0)
                return;

            // The first navigation after new results goes straight to the first match without
            // looking at the selection.
            if (_searchResultIndex == null)
                _searchResultIndex = 0;
            else
            {
                // Realigns only when the selection has moved away from the current match.
                if (_searchResultIndex.Value >= 0 && _searchResultIndex.Value < _searchResults.Length &&
                    _dataGrid.SelectedIndex != _searchResults[_searchResultIndex.Value])
                {
                    var nearest = backwards
                        ? _searchResults.LastOrDefault(findTrySelectbackCmp)
                        : _searchResults.FirstOrDefault(findTrySelectNextCmp);
                    _searchResultIndex = ArrayExtensions.IndexOf(_searchResults, nearest);
                }

                // When the selection sits on the current match, step to its neighbour in the
                // chosen direction.
                if (_searchResultIndex.Value >= 0 && _searchResultIndex.Value < _searchResults.Length &&
                    _dataGrid.SelectedIndex == _searchResults[_searchResultIndex.Value])
                    _searchResultIndex = backwards ? _searchResultIndex.Value - 1 :
                        _searchResultIndex.Value + 1;

                // Wraps past either end, so navigation cycles.
                if (_searchResults.Length <= _searchResultIndex.Value)
                {
                    _searchResultIndex = 0;
                }
                else if (_searchResultIndex.Value < 0)
                {
                    _searchResultIndex = _searchResults.Length - 1;
                }
            }

            var index = _searchResults[_searchResultIndex.Value];
            SelectRow(index);
        }

        /// <summary>
        /// Both comparisons are inclusive, so a match on the selected row is found and then stepped
        /// past by the next check.
        /// </summary>
        private bool findTrySelectbackCmp(int index) => index <= _dataGrid.SelectedIndex;
        private bool findTrySelectNextCmp(int index) => index >= _dataGrid.SelectedIndex;

        public IValueOption<bool> CanNavigateSearchResults { get => _canNavigateSearchResults; }

        public Guid Id { get; }
        public ITableRequestsSender RequestsSender { get; } = new TableRequestsSender();

        public void SelectAndScrollToItem(ITableRow row) 
        {
            void scrollToItem()
            {
                // Matches by reference in the last received array; rows not in it are ignored.
                int index = Array.IndexOf(_actualRows, row);
                if (index >= 0)
                {
                    SelectRow(index);
                }
            }

            if (_dataGrid == null)
                return;

            s_synchronizer.ExecuteOnMainThreadBlocking(() => scrollToItem());
        }

        /// <summary>
        /// Relies on grid item i being TableRow i, which UpdateRowsInternal keeps by appending and
        /// trimming only at the end.
        /// </summary>
        private void SelectRow(int index)
        {
            var item = _dataGrid.Items[index];

            _dataGrid.ScrollIntoView(item);
            _dataGrid.SelectedItem = item;
        }

        /// <summary>
        /// Null arrays become empty. Without a grid, both arrays are only stored; stored search
        /// results are not navigated until the next update.
        /// </summary>
        public void UpdateRows(ITableRow[] rows, int[] searchResults)
        {
            void updateRows()
            {
                UpdateRowsInternal(rows ?? new ITableRow[0]);
                UpdateSearchResults(searchResults ?? new int[0]);
            }

            if (_dataGrid == null)
            {
                _actualRows = rows ?? new ITableRow[0];
                _searchResults = searchResults ?? new int[0];
                return;
            }

            s_synchronizer.ExecuteOnMainThreadBlocking(() => updateRows());
        }

        /// <summary>
        /// Resizes the placeholder list to the new count: surplus rows are cut from the end, and
        /// missing ones are appended with indices that continue on. For example, going from 3 to 5
        /// adds TableRow(3) and TableRow(4). The converter receives the new array first, so the
        /// change notifications below re-evaluate every cell against it.
        /// </summary>
        private void UpdateRowsInternal(ITableRow[] row)
        {
            var currentCount = _rows.Current.Count;
            var newCount = row.Length;
            if (_converter != null)
                _converter.SetSourceArray(row);
            if (currentCount > newCount)
            {
                if (newCount == 0)
                    _rows.Clear();
                else
                    _rows.RemoveRange(newCount, currentCount - newCount);
            }
            else if (newCount > currentCount)
            {
                var length = newCount - currentCount;
                var range = Enumerable.Range(currentCount, length);
                var rows = range.Select(i => new TableRow(i)).ToArray();
               
                  _rows.AddRange(rows);
            }
            foreach (var source in _rows)
                source.OnPropertyChanged();
            _actualRows = row;
        }

        private void UpdateSearchResults(int[] searchResults)
        {
            // Only more than one match makes navigation useful; the single-match case is handled
            // on selection change.
            CanNavigateSearchResults.CurrentValue = searchResults.Length > 1;
            _searchResults = searchResults;
            // Resetting to null makes the navigation call below select the first match.
            _searchResultIndex = null;
            if (searchResults.Length != 0)
                NavigateSearchResultsInternal(false);
        }

        public void UpdateColumns(IEnumerable<ITableColumn> cols)
        {
            void updateColumns() =>
                UpdateColumnsInternal(cols);

            // With no grid, the columns are cached as an array for Attach to replay.
            if (_dataGrid == null)
            {
                _actualColumns = cols?.ToArray() ?? new ITableColumn[0];
                return;
            }

            s_synchronizer.ExecuteOnMainThreadBlocking(() => updateColumns());
        }

        private void UpdateColumnsInternal(IEnumerable<ITableColumn> cols)
        {
            lock (@lock)
            {
                // Materialised once so the comparison and the loop see the same sequence.
                var columns = cols.ToArray();
                // Without a binding, converter or grid nothing is built, and _actualColumns stays
                // unchanged.
                if (_visibilityBinding == null)
                    return;
                if (_converter == null)
                    return;
                if (_dataGrid == null)
                    return;
                // Skips the rebuild when the grid already has columns and HasChangedFrom reports
                // no difference.
                if (_dataGrid.Columns.Count > 0 && !_actualColumns.HasChangedFrom(columns)) return;
                foreach (var col in _dataGrid.Columns)
                    BindingOperations.ClearAllBindings(col);;
                // Clearing raises Reset on the column collection, which disposes all notifiers and
                // empties _columns, so the Add calls below do not collide with old keys.
                _dataGrid.Columns.Clear();
                for (var i = 0; i < columns.Length; i++)
                {
                    var column = columns[i];
                    // Each cell binds the row's index plus the binder's shared binding; the
                    // converter receives the column position i as its parameter to pick the value.
                    var multi = new MultiBinding();
                    multi.Bindings.Add(new Binding(TableRow.RowIndexPropertyName));
                    var header = new TableColumnHeader { HeaderText = column.DisplayName };
                    multi.Bindings.Add(_visibilityBinding);
                    multi.Converter = _converter;
                    multi.ConverterParameter = i;

                    var enabledNotifier = new ColumnEnabledNotifier(column.EnabledDescriptor);

                    // Builds tbc => (object)tbc.IsEnabled only to derive the IsEnabled property
                    // name for the binding path.
                    var tbc = Expression.Parameter(typeof(ITableBackendColumn), "tbc");
                    var prop = Expression.Property(tbc, typeof(ITableBackendColumn).GetProperty(nameof(ITableBackendColumn.IsEnabled)));
                    var convertToObj = Expression.Convert(prop, typeof(Object));
                    var lambda = Expression.Lambda<Func<ITableBackendColumn, Object>>(convertToObj, tbc);
                    var propertyName = lambda.GetPropertyNameFromTypedExpression();

                    // Visibility follows the notifier's IsEnabled: true gives Visible, false gives
                    // Collapsed.
                    var visBinding = new Binding(propertyName)
                    {
                        Source = enabledNotifier,
                        Converter = s_visibilityConverter
                    };

                    var dataColumn = new DataGridTextColumn { Header = header, Binding = multi };
                    BindingOperations.SetBinding(dataColumn, DataGridColumn.VisibilityProperty, visBinding);
                    _dataGrid.Columns.Add(dataColumn);
                    _columns.Add(dataColumn, enabledNotifier);
                }


                _actualColumns = columns;
                // Alignments are passed in column order, one per column.
                var alignment = _actualColumns?.Select(c => c.Alignment).ToArray();
                _alignmentAction?.Invoke(alignment);
            }

            
        }
        
        /// <summary>
        /// Only Remove and Reset are handled; notifiers are registered when columns are built, not
        /// on Add.
        /// </summary>
        private void _backend_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Remove:
                    // Detach all available columns from updates to make sure we don't leak
                    foreach (var dataGridColumn in e.OldItems.OfType<DataGridColumn>())
                    {
                        var enabledNotifier = _columns[dataGridColumn];
                        _columns.Remove(dataGridColumn);
                        enabledNotifier.Dispose();
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // Detach all available columns from updates to make sure we don't leak
                    foreach (var enabledNotifier in _columns.Values)
                        enabledNotifier.Dispose();
                    _columns.Clear();
                    break;
            }
        }

        private void _dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // With exactly one match, navigation is offered only while that row is not selected.
            if (_searchResults.Length == 1)
                CanNavigateSearchResults.CurrentValue = _dataGrid.SelectedIndex != _searchResults[0];
        }

        private void AttachView()
        {
            if (_dataGrid == null)
                return;
            _dataGrid.Unloaded += _dataGrid_Unloaded;
            _dataGrid.Columns.CollectionChanged += _backend_CollectionChanged;
            _dataGrid.SelectionChanged += _dataGrid_SelectionChanged;
            _dataGrid.PreviewMouseDoubleClick += _dataGrid_PreviewMouseDoubleClick;
        }

        private void _dataGrid_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its DataGridRow; clicks outside rows, or on
            // indices outside the last row array, are ignored.
            var clickedRow = VisualTreeSearch.FindAncestor<DataGridRow>(e.OriginalSource as DependencyObject)?.DataContext as TableRow;
            if (clickedRow == null)
            {
                return;
            }

            if (clickedRow.RowIndex < 0)
                return;
            if (clickedRow.RowIndex >= _actualRows.Length)
                return;
            RequestsSender.NotifyRowDoubleClicked(_actualRows[clickedRow.RowIndex]);
        }

        private void DetachView()
        {
            if (_dataGrid == null)
                return;
            // Mirrors AttachView; the grid reference itself is kept.
            _dataGrid.Unloaded -= _dataGrid_Unloaded;
            _dataGrid.Columns.CollectionChanged -= _backend_CollectionChanged;
            _dataGrid.SelectionChanged -= _dataGrid_SelectionChanged;
            _dataGrid.PreviewMouseDoubleClick -= _dataGrid_PreviewMouseDoubleClick;
        }

        private void _dataGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            // Columns are cleared before DetachView so the Reset handler is still subscribed and
            // disposes every notifier.
            foreach (var col in _dataGrid.Columns)
                BindingOperations.ClearAllBindings(col);
            _dataGrid.Columns.Clear();
            DetachView();
        }

        public void Dispose()
        {
            // Held so no column rebuild runs concurrently; with the binding and converter cleared,
            // later rebuilds return early.
            lock (@lock)
            {
                RequestsSender?.Dispose();
                CanNavigateSearchResults.Dispose();
                _columnBinder?.Dispose();
                _visibilityBinding = null;
                _converter = null;
                _alignmentAction = null;
            }
        }

        #endregion
        #endregion
    }
}
