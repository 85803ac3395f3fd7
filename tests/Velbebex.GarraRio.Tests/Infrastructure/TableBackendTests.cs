using System;
using System.Collections.Generic;
using NorleFen.Table;
using Velbebex.Common.Types.DataPresentation;
using Xunit;

namespace Velbebex.GarraRio.Tests.Infrastructure
{
    /// <summary>
    /// The table backends' WPF-free part: the store that the table views and their view models share, and the
    /// requests (sort, double-click) the grid sends back to the view model.
    /// </summary>
    public class TableBackendTests
    {
        /// <summary>A backend that holds only its requests, as DataGridTableBackend does without a grid.</summary>
        private sealed class Backend : ITableBackend
        {
            public Backend(Guid id) => Id = id;

            public Guid Id { get; }

            public ITableRequestsSender RequestsSender { get; } = new TableRequestsSender();

            public void UpdateRows(ITableRow[] rows, int[] searchResults)
            {
            }

            public void UpdateColumns(IEnumerable<ITableColumn> columns)
            {
            }

            public void SelectAndScrollToItem(ITableRow row)
            {
            }

            public void NavigateSearchResult(bool backwards)
            {
            }
        }

        private sealed class Store : TableBackendStore<Backend>
        {
            protected override Backend CreateTableBackend(Guid id) => new Backend(id);
        }

        [Fact]
        public void TheStoreKeepsOneBackendATableAndItsSortRequestsReachTheViewModel()
        {
            ITableBackendStore store = new Store();
            var table = Guid.NewGuid();
            var backend = store.GetOrCreateTableBackend(table);
            Assert.Same(backend, store.GetOrCreateTableBackend(table));
            Assert.NotSame(backend, store.GetOrCreateTableBackend(Guid.NewGuid()));

            var sorts = new List<(SortDirection, int)>();
            using (backend.RequestsSender.SortingChanged.Subscribe(sorts.Add))
            {
                // What DataGridTableBackend.ApplySort sends when a column header is clicked.
                backend.RequestsSender.NotifySortingChanged(SortDirection.Descending, 2);
            }

            Assert.Equal(new[] { (SortDirection.Descending, 2) }, sorts);
        }
    }
}
