using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using Velbebex.Common.Types;
using Velbebex.GarraRio;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;
using Velbebex.Helpers.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;

namespace Velbebex.ViewModels.SerialDecoding.Table
{
    /// <summary>
    /// The table of one decoder's packets in the newest buffer of the capture the scope shows: a row a packet
    /// that the filter lets through, a column a field the fields list shows (the start time, the packet, the
    /// plug-in's table columns, the error). Values are in each column's display format (the plug-in's), or in
    /// the one <see cref="DisplayType"/> chosen. <see cref="MemberId"/> names the table's backend, which the view
    /// attaches to.
    /// </summary>
    public sealed partial class SerialDecodingTableViewModel : ViewModelBase
    {
        /// <summary>The keys of the table's own columns; their headings are the texts under these keys.</summary>
        public const string StartTimeColumn = "SerialDecoding_Column_StartTime", PacketColumn = "SerialDecoding_Column_Packet", ErrorColumn = "SerialDecoding_Column_Error";

        private readonly ScopeModel _scope;
        private readonly Dictionary<string, SerialDisplayFormat> _formats;
        private List<DecodedPacket> _packets = new List<DecodedPacket>();
        private string _displayType;
        private double _rowHeightRatio;

        public SerialDecodingTableViewModel(ScopeModel scope, SerialDecoder decoder)
        {
            _scope = scope;
            Decoder = decoder;
            _formats = decoder.Plugin.TableColumns.ToDictionary(column => column.Key, column => column.Value.DisplayFormat);
            var columns = new[] { StartTimeColumn, PacketColumn }.Select(key => Column(key, SerialDecodingLocalisations.GetString(key), true))
                .Concat(decoder.Plugin.TableColumns.Select(column => Column(column.Key, column.Key, column.Value.ShowByDefault)))
                .Concat(new[] { Column(ErrorColumn, SerialDecodingLocalisations.GetString(ErrorColumn), true) })
                .ToList();
            Fields = new SerialDecodingFieldsViewModel(columns);
            Filter = new SerialDecodingTableFilterViewModel(columns, UpdateRows);
            RatioChangeRequest = new SerialDecodingCommand(ratio => RowHeightRatio = Convert.ToDouble(ratio, CultureInfo.InvariantCulture));
            Refresh();
        }

        public SerialDecoder Decoder { get; }

        /// <summary>The id of the table's backend: the decoder's.</summary>
        public Guid MemberId => Decoder.Id;

        /// <summary>The decoder's name (the plug-in's protocol).</summary>
        public string Name => Decoder.Plugin.Protocol;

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

        public SerialDecodingFieldsViewModel Fields { get; }

        public SerialDecodingTableFilterViewModel Filter { get; }

        /// <summary>Takes the share of the table's height that a row takes, as the view measures it.</summary>
        public ICommand RatioChangeRequest { get; }

        public double RowHeightRatio
        {
            get => _rowHeightRatio;
            private set => SetProperty(ref _rowHeightRatio, value);
        }

        /// <summary>The headings of the columns shown.</summary>
        public IReadOnlyList<string> Headings { get; private set; } = new string[0];

        /// <summary>The rows shown: a row a packet that the filter lets through, a cell a column shown.</summary>
        public IReadOnlyList<string[]> Rows { get; private set; } = new string[0][];

        /// <summary>
        /// Decodes the newest buffer of the capture the scope shows; no packets without a capture.
        /// </summary>
        public void Refresh()
        {
            var waveform = _scope.Waveform;
            _packets = waveform == null || waveform.Buffers.Count == 0 ? new List<DecodedPacket>() : Decoder.Decode(waveform.Buffers[waveform.Buffers.Count - 1]);
            UpdateRows();
        }

        /// <summary>
        /// Writes the table as it is shown, its headings and then its rows, as comma-separated values.
        /// </summary>
        public void Export(string path)
        {
            using (var writer = new StreamWriter(path, false, Encoding.UTF8))
            {
                foreach (var line in new[] { Headings.ToArray() }.Concat(Rows))
                    writer.WriteLine(string.Join(",", line.Select(Quote)));
            }
        }

        private SerialDecodingFieldItemViewModel Column(string key, string name, bool isEnabled) => new SerialDecodingFieldItemViewModel(key, name, isEnabled, UpdateRows);

        private static string Quote(string cell) => cell.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? cell : "\"" + cell.Replace("\"", "\"\"") + "\"";

        private void UpdateRows()
        {
            // Called while the constructor makes the filter and the fields: nothing to show yet.
            if (Fields == null || Filter == null)
                return;
            var shown = Fields.Fields.Where(field => field.IsEnabled).ToList();
            Headings = shown.Select(field => field.Name).ToList();
            Rows = _packets.Where(packet => Filter.Items.All(item => Matches(item, packet)))
                .Select(packet => shown.Select(field => Cell(packet, field.Key)).ToArray())
                .ToList();
            RaisePropertyChanged(nameof(Headings));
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
            decimal? value = key == StartTimeColumn ? (decimal)packet.Time : packet.Bits.TryGetValue(key, out string bits) ? Number(bits) : null;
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
    }
}
