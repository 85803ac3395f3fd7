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
        [Fact]
        public void TheStoreKeepsOneBackendATableAndItsSortRequestsReachTheViewModel()
        {
            // The serial decoding tests' store: a backend that holds its requests and rows, as DataGridTableBackend does.
            ITableBackendStore store = new SerialDecoding.SerialDecodingTests.Tables();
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
