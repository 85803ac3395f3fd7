using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Table;
using Velbebex.Common.Types;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.GarraRio;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.Helpers.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// The table of one decoder's packets in the newest buffer of the capture the scope shows: a row a packet
    /// that the filter lets through, in the order the table's view asks for, a cell a column of the fields list
    /// (the start time, the packet, the plug-in's table columns, the error), each shown or hidden. Values are in
    /// each column's display format (the plug-in's), or in the one <see cref="DisplayType"/> chosen, and only those
    /// that start between the time rulers while <see cref="BetweenTimeRulers"/> is on. A buffer that does not hold
    /// the decoder's channels gives one row, whose error says why. The table's backend, found by
    /// <see cref="MemberId"/>, hands the rows and columns to the view and its sort requests back.
    /// </summary>
    public sealed partial class SerialDecodingTableViewModel : ViewModelBase
    {
        /// <summary>The keys of the table's own columns; their headings are the texts under these keys.</summary>
        public const string StartTimeColumn = "SerialDecoding_Column_StartTime", PacketColumn = "SerialDecoding_Column_Packet", ErrorColumn = "SerialDecoding_Column_Error";

        private readonly ScopeModel _scope;
        private readonly ITableBackend _backend;
        private readonly Dictionary<string, SerialDisplayFormat> _formats;
        private List<DecodedPacket> _packets = new List<DecodedPacket>();
        private string _message;
        private bool _betweenTimeRulers;
        private double _rulerStart;
        private double _rulerEnd;
        private string _displayType;
        private double _rowHeightRatio;
        private string _sortColumn;
        private bool _sortDescending;

        /// <param name="tables">The tables' backends, where the view finds this table's by <see cref="MemberId"/>.</param>
        /// <param name="display">The scope display whose selected graph's time rulers bound the packets; null for none.</param>
        public SerialDecodingTableViewModel(ScopeModel scope, SerialDecoder decoder, ITableBackendStore tables, MainViewportGridViewModel display = null)
        {
            _scope = scope;
            Decoder = decoder;
            _formats = decoder.Plugin.TableColumns.ToDictionary(column => column.Key, column => column.Value.DisplayFormat);
            var columns = new[] { StartTimeColumn, PacketColumn }.Select(key => new SerialDecodingFieldItemViewModel(key, SerialDecodingLocalisations.GetString(key), true))
                .Concat(decoder.Plugin.TableColumns.Select(column => new SerialDecodingFieldItemViewModel(column.Key, column.Key, column.Value.ShowByDefault)))
                .Concat(new[] { new SerialDecodingFieldItemViewModel(ErrorColumn, SerialDecodingLocalisations.GetString(ErrorColumn), true) })
                .ToList();
            Fields = new SerialDecodingFieldsViewModel(columns);
            Filter = new SerialDecodingTableFilterViewModel(columns, UpdateRows);
            RatioChangeRequest = new RelayCommand<object>(ratio => RowHeightRatio = Convert.ToDouble(ratio, CultureInfo.InvariantCulture));
            _backend = tables.GetOrCreateTableBackend(MemberId);
            _backend.UpdateColumns(columns);
            ShouldDispose(_backend.RequestsSender.SortingChanged.Subscribe(request => Sort(request.ColumnIndex, request.Direction)));
            EventHandler captured = (sender, e) => AreaSynchronizer.OnMainThread(Refresh);
            scope.WaveformChanged += captured;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => scope.WaveformChanged -= captured));
            display?.FollowTimeRulers((start, end) =>
            {
                _rulerStart = Math.Min(start, end);
                _rulerEnd = Math.Max(start, end);
                if (BetweenTimeRulers)
                    Refresh();
            });
            Refresh();
        }

        public SerialDecoder Decoder { get; }

        /// <summary>The id of the table's backend: the decoder's.</summary>
        public Guid MemberId => Decoder.Id;

        /// <summary>The decoder's name (the plug-in's protocol).</summary>
        public string Name => Decoder.Plugin.Protocol;

        /// <summary>Whether only the packets that start between the time rulers are listed.</summary>
        public bool BetweenTimeRulers
        {
            get => _betweenTimeRulers;
            set
            {
                if (SetProperty(ref _betweenTimeRulers, value))
                    Refresh();
            }
        }

        /// <summary>The display types offered for the values of the columns that hold bits.</summary>
        public ObservableCollection<string> AvailableDisplayTypes { get; } = new ObservableCollection<string>
        {
            nameof(SerialDisplayFormat.Hex), nameof(SerialDisplayFormat.Binary), nameof(SerialDisplayFormat.Decimal), nameof(SerialDisplayFormat.ASCII)
        };

        /// <summary>The display type of every column that holds bits; null for each column's own.</summary>
        public string DisplayType
        {
            get => _displayType;
            set
            {
                if (SetProperty(ref _displayType, value))
                    UpdateRows();
            }
        }

        /// <summary>The table's columns, in order.</summary>
        public SerialDecodingFieldsViewModel Fields { get; }

        public SerialDecodingTableFilterViewModel Filter { get; }

        /// <summary>Takes the share of the table's height that a row takes, as the view measures it.</summary>
        public ICommand RatioChangeRequest { get; }

        public double RowHeightRatio
        {
            get => _rowHeightRatio;
            private set => SetProperty(ref _rowHeightRatio, value);
        }

        /// <summary>The rows the backend has: a row a packet the filter lets through, a cell a column of <see cref="Fields"/>.</summary>
        public IReadOnlyList<ITableRow> Rows { get; private set; } = new ITableRow[0];

        /// <summary>
        /// Decodes the newest buffer of the capture the scope shows; no packets without a capture, or when the buffer
        /// does not hold the decoder's channels. Runs again as each capture arrives and each file is loaded.
        /// </summary>
        private void Refresh()
        {
            var buffer = _scope.Waveform?.LatestBuffer;
            try
            {
                _packets = buffer == null ? new List<DecodedPacket>() : Decoder.Decode(buffer)
                    .Where(packet => !BetweenTimeRulers || (packet.Time >= _rulerStart && packet.Time <= _rulerEnd)).ToList();
                _message = null;
            }
            catch (InvalidOperationException e)
            {
                _packets = new List<DecodedPacket>();
                _message = e.Message;
            }

            UpdateRows();
        }

        /// <summary>
        /// Writes the table as it is shown, the headings of the columns shown and then the rows, as comma-separated
        /// values.
        /// </summary>
        internal void Export(TextWriter writer)
        {
            var shown = Enumerable.Range(0, Fields.Fields.Count).Where(column => Fields.Fields[column].IsEnabled).ToList();
            foreach (var line in new[] { Fields.Fields.Select(field => field.Name).ToArray() }.Concat(Rows.Select(row => row.Cells)))
                writer.WriteLine(string.Join(",", shown.Select(column => Quote(line[column]))));
        }

        private static string Quote(string cell) => cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? cell : "\"" + cell.Replace("\"", "\"\"") + "\"";

        private void Sort(int columnIndex, SortDirection direction)
        {
            _sortColumn = Fields.Fields[columnIndex].Key;
            _sortDescending = direction == SortDirection.Descending;
            UpdateRows();
        }

        private void UpdateRows()
        {
            var packets = _packets.Where(packet => Filter.Items.All(item => Matches(item, packet))).ToList();
            if (_sortColumn != null)
                packets.Sort((first, second) => (_sortDescending ? -1 : 1) * Compare(first, second, _sortColumn));
            Rows = packets.Select(packet => (ITableRow)new Row(Fields.Fields.Select(field => Cell(packet, field.Key)).ToArray()))
                .Concat(_message == null ? new ITableRow[0] : new[] { new Row(Fields.Fields.Select(field => field.Key == ErrorColumn ? _message : string.Empty).ToArray()) }).ToList();
            _backend.UpdateRows(Rows.ToArray(), new int[0]);
            RaisePropertyChanged(nameof(Rows));
        }

        private string Cell(DecodedPacket packet, string column)
        {
            switch (column)
            {
                case StartTimeColumn:
                    return packet.Time.ToString("0.000000000", CultureInfo.InvariantCulture);
                case PacketColumn:
                    return packet.Label ?? packet.Type;
                case ErrorColumn:
                    return packet.Error;
                default:
                    return packet.Bits.TryGetValue(column, out string bits) ? SerialDecodingEngine.Format(bits, Format(column)) : string.Empty;
            }
        }

        /// <summary>A plug-in column's format: the one display type chosen, unless the column shows its text as it is.</summary>
        private SerialDisplayFormat Format(string column)
        {
            var own = _formats[column];
            return own == SerialDisplayFormat.None || DisplayType == null ? own : (SerialDisplayFormat)Enum.Parse(typeof(SerialDisplayFormat), DisplayType);
        }

        /// <summary>The number a cell holds: the start time, or a column's bits; null for text.</summary>
        private static decimal? Value(DecodedPacket packet, string column)
        {
            return column == StartTimeColumn ? (decimal)packet.Time : packet.Bits.TryGetValue(column, out string bits) ? Number(bits) : null;
        }

        /// <summary>Two packets in a column's order: as numbers where both cells hold one, else as text, ignoring case.</summary>
        private int Compare(DecodedPacket first, DecodedPacket second, string column)
        {
            decimal? a = Value(first, column), b = Value(second, column);
            return a != null && b != null ? a.Value.CompareTo(b.Value) : string.Compare(Cell(first, column), Cell(second, column), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether a filter item lets a packet through: numbers are compared where the column holds one (the
        /// start time, bits) and the query reads as one (0x... in hex, bits in a binary column, else decimal);
        /// else the cell's text, ignoring case.
        /// </summary>
        private bool Matches(SerialDecodingTableFilterItemViewModel item, DecodedPacket packet)
        {
            if (item.Column == null || string.IsNullOrEmpty(item.Query))
                return true;
            string key = item.Column.Key;
            decimal? value = Value(packet, key);
            decimal? query = Number(item.Query.Trim(), _formats.ContainsKey(key) ? Format(key) : SerialDisplayFormat.Decimal);
            int order = value != null && query != null ? value.Value.CompareTo(query.Value) : string.Compare(Cell(packet, key), item.Query, StringComparison.OrdinalIgnoreCase);
            switch (item.Operator)
            {
                case ComparisonKind.Equal:
                    return order == 0;
                case ComparisonKind.NotEqual:
                    return order != 0;
                case ComparisonKind.LessThan:
                    return order < 0;
                case ComparisonKind.LessThanOrEqual:
                    return order <= 0;
                case ComparisonKind.GreaterThan:
                    return order > 0;
                default:
                    return order >= 0;
            }
        }

        private static decimal? Number(string bits) =>
            bits.Length > 0 && bits.Length <= 64 && bits.All(c => c == '0' || c == '1') ? Convert.ToUInt64(bits, 2) : (decimal?)null;

        private static decimal? Number(string query, SerialDisplayFormat format)
        {
            if (query.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return ulong.TryParse(query.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong hex) ? hex : (decimal?)null;
            if (format == SerialDisplayFormat.Binary)
                return Number(query);
            return decimal.TryParse(query, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal number) ? number : (decimal?)null;
        }

        /// <summary>A row of the table: the text of each cell.</summary>
        private sealed class Row : ITableRow
        {
            public Row(string[] cells) => Cells = cells;

            public string[] Cells { get; }
        }
    }
}
