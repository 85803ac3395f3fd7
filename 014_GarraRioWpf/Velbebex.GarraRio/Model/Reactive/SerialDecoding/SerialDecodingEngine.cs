// GarraRio's decode engine, run around a decoder plug-in: threshold the channels,
// turn levels into bits, remove stuffing, find packet starts and ends, slice the fields the plug-in
// describes, and call the plug-in back for field lengths and IsValid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding.Table;

namespace Velbebex.GarraRio.Reactive.SerialDecoding
{
    /// <summary>
    /// Decodes the packets of one decoder plug-in from the samples of its channels.
    /// </summary>
    public class SerialDecodingEngine
    {
        const string PacketKey = "Packet", ErrorKey = "Error";

        // A bit as the host sees it: its character on the wire and the sample it was taken at.
        struct Bit { public char Value; public int Sample; public int Group; }

        readonly IProtocolPlugin plugin;
        readonly IDictionary<string, string> options;
        readonly bool inverted;
        readonly SerialBitOrder busOrder;
        readonly SerialBitEncoding encoding;
        readonly IProtocolBitStuffingDefinition stuffing;
        readonly Dictionary<int, IPacketCondition> bitValid, starts, ends;
        int[][] levels;
        double interval;
        List<Bit> events;      // bits of the self-clocked or clocked encodings, null for baud-rate timing
        double samplesPerBit;  // baud-rate timing

        /// <summary>
        /// Sets the plug-in up: Initialize, its additional settings, the inversion (UpdateSettings) and the bit order.
        /// </summary>
        /// <param name="plugin">The decoder plug-in.</param>
        /// <param name="options">The user's settings, by name: invert (on|off), order (msb|lsb), threshold (volts),
        /// threshold.&lt;channel number&gt; (volts, one channel's own: it wins over the plug-in's), baud (bits/s), bits (packet bits), a field's name with an advanced setting (its bits),
        /// a condition's advanced-settings tag (its edge or level, as Falling or High), and the plug-in's
        /// additional settings by id or label (the value's index or text); null for none.</param>
        public SerialDecodingEngine(IProtocolPlugin plugin, IDictionary<string, string> options)
        {
            this.plugin = plugin;
            this.options = options ?? new Dictionary<string, string>();
            plugin.Initialize();
            var settings = plugin.GetAdditionalSettings() ?? new Dictionary<string, IProtocolAdditionalSetting>();
            foreach (var setting in settings)
            {
                string value;
                if (!this.options.TryGetValue(setting.Key, out value) && !this.options.TryGetValue(setting.Value.ControlLabel, out value))
                    continue;
                int index;
                if (!int.TryParse(value, out index))
                    index = setting.Value.SettingValues.First(v => v.Value.StartsWith(value, StringComparison.OrdinalIgnoreCase)).Key;
                plugin.UpdateAdditionalSetting(setting.Key, index);
            }
            var invert = plugin.InvertPacketBits ?? new ProtocolInvertPacketSettings(false);
            // A plug-in that allows inversion without offering it as a setting decodes inverted.
            inverted = invert.Invert && (string.IsNullOrEmpty(invert.ShowInAdvancedSettings) || IsOn(Option("invert")));
            plugin.UpdateSettings(inverted);
            string order = Option("order");
            busOrder = order != null ? (order.ToUpperInvariant().StartsWith("L") ? SerialBitOrder.LSB : SerialBitOrder.MSB)
                : (plugin.BusBitOrder ?? new ProtocolBusBitOrder(SerialBitOrder.MSB, null)).BitOrder;
            encoding = plugin.BitEncoding.BitEncoding;
            stuffing = plugin.BitStuffing;
            bitValid = Chosen(plugin.BitValidConditions);
            starts = Chosen(plugin.PacketStartConditions);
            ends = Chosen(plugin.PacketEndConditions);
        }

        // A condition the plug-in shows in the advanced settings takes the edge or level chosen (the option under its tag).
        Dictionary<int, IPacketCondition> Chosen(Dictionary<int, IPacketCondition> conditions)
        {
            return conditions?.ToDictionary(c => c.Key, c =>
            {
                string tag = c.Value.ShowInAdvancedSettings, value = string.IsNullOrEmpty(tag) ? null : Option(tag);
                var level = c.Value as PacketSignalLevelCondition;
                if (value == null)
                    return c.Value;
                if (c.Value.Value is SignalEdge)
                    return new PacketSignalEdgeCondition((SignalEdge)Enum.Parse(typeof(SignalEdge), value, true), tag);
                return level == null ? c.Value : new PacketSignalLevelCondition((SignalLevel)Enum.Parse(typeof(SignalLevel), value, true), level.TimeDurationMin, level.TimeDurationMax, tag);
            });
        }

        string Option(string name) { string v; return options.TryGetValue(name, out v) ? v : null; }
        static bool IsOn(string v) { return v != null && (v == "1" || v.Equals("on", StringComparison.OrdinalIgnoreCase) || v.Equals("true", StringComparison.OrdinalIgnoreCase)); }

        // The raw (line level) character of a bit: patterns and recognisers are written in it and the
        // plug-in gets it, together with UpdateSettings(inverted). Start and end conditions are met on the
        // signal after the inversion; transition codes and pulse widths do not change with it.
        bool FlipsRaw { get { return inverted && encoding != SerialBitEncoding.NRZSpace && encoding != SerialBitEncoding.NRZMark && plugin.BitTransformations == null; } }

        /// <summary>
        /// Decodes the packets of a waveform.
        /// </summary>
        /// <param name="samples">The channels' samples in volts, one array a channel, in the order of the plug-in's channel numbers.</param>
        /// <param name="sampleInterval">The time between two samples, in seconds.</param>
        /// <returns>The packets in time order, with the values of the plug-in's table columns in their display formats.</returns>
        public List<DecodedPacket> Decode(IList<double[]> samples, double sampleInterval)
        {
            interval = sampleInterval;
            var channels = plugin.ChannelDetails.OrderBy(c => c.Key).ToList();
            levels = new int[channels.Max(c => c.Key) + 1][];
            for (int i = 0; i < channels.Count && i < samples.Count; i++)
                levels[channels[i].Key] = Threshold(samples[i], channels[i].Key, channels[i].Value);
            var reference = plugin.ReferenceChannelDefinition;
            if (plugin.BitTransformations != null)
                events = PulseWidthBits(plugin.BitTransformations);
            else if (encoding == SerialBitEncoding.RZ)
                events = ReturnToZeroBits();
            else if (reference != null && reference.IsClock)
                events = ClockedBits(reference.ReferenceChannelIndex);
            else
            {
                string baud = Option("baud");
                double speed = baud != null ? double.Parse(baud, CultureInfo.InvariantCulture) : plugin.BaudRate.Speed;
                if (!(speed > 0))
                    throw new InvalidOperationException(plugin.Protocol + " gives no baud rate: pass baud=<bits per second>.");
                samplesPerBit = 1.0 / speed / interval;
            }

            var packets = new List<DecodedPacket>();
            int from = 0;
            Cursor start;
            while ((start = FindStart(from, out from)) != null)
            {
                var types = plugin.PacketsFollowingStartCondition;
                var cursor = start;
                DecodedPacket packet = TryTypes(types != null && types.Count > 0 ? types : plugin.PacketTypes, ref cursor);
                while (packet != null)
                {
                    packets.Add(packet);
                    from = cursor.LastSample + 1;
                    var next = plugin.GetPossibleNextPacketTypes(packet.Type);
                    var chained = cursor.Clone();
                    chained.LimitFromStart();
                    if (next == null || next.Count == 0 || chained.Peek() == 'x'
                        || ConditionBetween(ends, cursor.LastSample, chained.NextSample)
                        || ConditionBetween(starts, cursor.LastSample, chained.NextSample))
                        break;
                    packet = TryTypes(next, ref chained);
                    if (packet != null)
                        cursor = chained;
                }
            }
            return packets;
        }

        int[] Threshold(double[] volts, int number, IProtocolChannelDefinition channel)
        {
            string user = Option("threshold"), own = Option("threshold." + number);
            double mid = user != null ? double.Parse(user, CultureInfo.InvariantCulture) : (volts.Min() + volts.Max()) / 2;
            double t1 = own != null ? double.Parse(own, CultureInfo.InvariantCulture) : float.IsNaN(channel.Threshold1) ? mid : channel.Threshold1;
            bool bipolar = encoding == SerialBitEncoding.RZ && !float.IsNaN(channel.Threshold2);
            var result = new int[volts.Length];
            for (int i = 0; i < volts.Length; i++)
            {
                int level = bipolar ? (volts[i] >= channel.Threshold2 ? 1 : volts[i] <= t1 ? -1 : 0) : (volts[i] >= t1 ? 1 : 0);
                result[i] = !inverted ? level : bipolar ? -level : 1 - level;
            }
            return result;
        }

        // ----- bits -----

        List<Bit> PulseWidthBits(IProtocolBitEncodingTransformation widths)
        {
            var bits = new List<Bit>();
            int[] data = levels[0];
            for (int i = 1; i < data.Length; i++)
            {
                if (!IsEdge(data, i, widths.PrimaryEdge))
                    continue;
                int j = i + 1;
                while (j < data.Length && data[j] == data[i]) j++;
                double width = (j - i) * interval;
                if (InRange(width, widths.LogicHIGHPulseWidthMin, widths.LogicHIGHPulseWidthMax))
                    bits.Add(new Bit { Value = '1', Sample = i });
                else if (InRange(width, widths.LogicLOWPulseWidthMin, widths.LogicLOWPulseWidthMax))
                    bits.Add(new Bit { Value = '0', Sample = i });
            }
            return bits;
        }

        // Bipolar return-to-zero: a pulse above the upper threshold is a 1, below the lower a 0; a bit is
        // placed where its pulse returns to the null level.
        List<Bit> ReturnToZeroBits()
        {
            var bits = new List<Bit>();
            int[] data = levels[0];
            for (int i = 1; i < data.Length; i++)
                if (data[i - 1] != 0 && data[i] != data[i - 1])
                    bits.Add(new Bit { Value = data[i - 1] > 0 ? '1' : '0', Sample = i });
            return bits;
        }

        // A bit on every valid clock edge: data as it was just before the edge. An edge where another
        // bit-valid condition fails (e.g. chip select high) ends the group of contiguous bits.
        List<Bit> ClockedBits(int clockIndex)
        {
            var bits = new List<Bit>();
            var conditions = bitValid ?? new Dictionary<int, IPacketCondition>();
            IPacketCondition clockCondition;
            SignalEdge edge = conditions.TryGetValue(clockIndex, out clockCondition) && clockCondition.Value is SignalEdge ? (SignalEdge)clockCondition.Value : SignalEdge.Rising;
            int dataIndex = plugin.ChannelDetails.Keys.Where(k => k != clockIndex).Min();
            int[] clock = levels[clockIndex], data = levels[dataIndex];
            int group = 0;
            bool gap = false;
            for (int i = 1; i < clock.Length; i++)
            {
                if (!IsEdge(clock, i, edge))
                    continue;
                if (conditions.Where(c => c.Key != clockIndex).All(c => LevelHolds(c.Key, c.Value, i)))
                {
                    if (gap) group++;
                    gap = false;
                    bits.Add(new Bit { Value = data[i - 1] > 0 ? '1' : '0', Sample = i, Group = group });
                }
                else
                    gap = true;
            }
            return bits;
        }

        char TimedBit(int start, int k, int[] data)
        {
            int s = start + (int)((k + 0.5) * samplesPerBit);
            if (s >= data.Length)
                return 'x';
            if (encoding != SerialBitEncoding.NRZSpace && encoding != SerialBitEncoding.NRZMark)
                return data[s] > 0 ? '1' : '0';
            // Transition codes: NRZ-S (USB) sends a 0 as a change, NRZ-M a 1 as a change.
            int before = k == 0 ? data[Math.Max(start - 1, 0)] : data[start + (int)((k - 0.5) * samplesPerBit)];
            bool change = before != data[s];
            return (change == (encoding == SerialBitEncoding.NRZMark)) ? '1' : '0';
        }

        // ----- conditions -----

        static bool IsEdge(int[] data, int i, SignalEdge edge)
        {
            if (data[i] == data[i - 1]) return false;
            return edge == SignalEdge.RisingOrFalling || (edge == SignalEdge.Rising) == (data[i] > data[i - 1]);
        }

        static bool InRange(double value, float min, float max)
        {
            return (float.IsNaN(min) || value >= min) && (float.IsNaN(max) || value <= max);
        }

        bool LevelHolds(int channel, IPacketCondition condition, int i)
        {
            if (!(condition.Value is SignalLevel) || channel >= levels.Length || levels[channel] == null)
                return true;   // an optional channel not given in the file
            var level = (SignalLevel)condition.Value;
            return level == SignalLevel.HighOrLow || (level == SignalLevel.High) == (levels[channel][i] > 0);
        }

        // The sample at which an edge condition, with the level conditions on the other channels, is met.
        int FindEdgeCondition(Dictionary<int, IPacketCondition> conditions, int from, int to)
        {
            var edge = conditions.FirstOrDefault(c => c.Value.Value is SignalEdge);
            if (edge.Value == null || levels[edge.Key] == null)
                return -1;
            int[] data = levels[edge.Key];
            for (int i = Math.Max(from, 1); i < Math.Min(to, data.Length); i++)
                if (IsEdge(data, i, (SignalEdge)edge.Value.Value) && conditions.Where(c => c.Key != edge.Key).All(c => LevelHolds(c.Key, c.Value, i)))
                    return i;
            return -1;
        }

        bool ConditionBetween(Dictionary<int, IPacketCondition> conditions, int after, int before)
        {
            return conditions != null && conditions.Count > 0 && FindEdgeCondition(conditions, after + 1, before) >= 0;
        }

        // A level held for a duration within the condition's bounds; the packet starts where it ends.
        int FindLevelRun(int channel, PacketSignalLevelCondition condition, int from)
        {
            int[] data = levels[channel];
            for (int i = Math.Max(from, 1); i < data.Length; i++)
            {
                if (data[i] == data[i - 1] || !LevelHolds(channel, condition, i))
                    continue;
                int j = i;
                while (j < data.Length && data[j] == data[i]) j++;
                if (j < data.Length && InRange((j - i) * interval, condition.TimeDurationMin, condition.TimeDurationMax))
                    return j;
                i = j - 1;
            }
            return -1;
        }

        Cursor FindStart(int from, out int next)
        {
            next = from;
            var conditions = starts ?? new Dictionary<int, IPacketCondition>();
            var pattern = conditions.Values.OfType<PacketSignalPatternCondition>().FirstOrDefault();
            var run = conditions.FirstOrDefault(c => c.Value is PacketSignalLevelCondition && (!float.IsNaN(((PacketSignalLevelCondition)c.Value).TimeDurationMin) || !float.IsNaN(((PacketSignalLevelCondition)c.Value).TimeDurationMax)));
            while (true)
            {
                int start;
                if (pattern != null && events == null)
                    start = FindEdgeCondition(new Dictionary<int, IPacketCondition> { { 0, new PacketSignalEdgeCondition(SignalEdge.RisingOrFalling) } }, next, int.MaxValue);
                else if (pattern != null)
                    start = next;
                else if (run.Value != null)
                    start = FindLevelRun(run.Key, (PacketSignalLevelCondition)run.Value, next);
                else if (conditions.Count > 0)
                    start = FindEdgeCondition(conditions, next, int.MaxValue);
                else
                    start = next;
                if (start < 0 || start >= levels[0].Length)
                    return null;
                next = start + 1;
                Cursor cursor = events == null ? new Cursor(this, start) : new Cursor(this, events.FindIndex(b => b.Sample >= start));
                if (cursor.Position < 0)
                    return null;
                if (pattern != null)
                {
                    string wanted = (string)pattern.Value;
                    if (events != null)
                    {
                        int found = IndexOfRaw(wanted, cursor.Position);
                        if (found < 0)
                            return null;
                        cursor = new Cursor(this, found);
                        next = events[found].Sample + 1;
                    }
                    else if (cursor.PeekRaw(wanted.Length) != wanted)
                        continue;
                    if (!pattern.IncludePatternInPacket)
                        cursor.Position += wanted.Length;
                }
                else
                    cursor.Position += plugin.NumBitsDelayAfterStart;
                cursor.LimitFromStart();
                return cursor;
            }
        }

        int IndexOfRaw(string pattern, int from)
        {
            for (int i = from; i + pattern.Length <= events.Count; i++)
            {
                int k = 0;
                while (k < pattern.Length && RawChar(events[i + k].Value) == pattern[k]) k++;
                if (k == pattern.Length)
                    return i;
            }
            return -1;
        }

        char RawChar(char bit) { return FlipsRaw ? (bit == '1' ? '0' : '1') : bit; }

        // Shown values are logical: line levels turned round when the signal is inverted.
        string Logical(string value)
        {
            return FlipsRaw && value.All(c => c == '0' || c == '1') ? new string(value.Select(RawChar).ToArray()) : value;
        }

        // ----- packets and fields -----

        DecodedPacket TryTypes(List<string> types, ref Cursor cursor)
        {
            // Types that name recognisers are tried first: they are the narrower match.
            foreach (string type in types.OrderBy(t => plugin.GetPacketFields(t).Any(f => f.PacketRecognisers != null && f.PacketRecognisers.Count > 0) ? 0 : 1))
                foreach (bool giveBack in new[] { false, true })
                {
                    var attempt = cursor.Clone();
                    var packet = TryPacket(type, attempt, giveBack);
                    if (packet != null)
                    {
                        cursor = attempt;
                        return packet;
                    }
                }
            return null;
        }

        DecodedPacket TryPacket(string type, Cursor cursor, bool giveBack)
        {
            var fields = plugin.GetPacketFields(type);
            var bytes = new Dictionary<string, IProtocolDecodedField>();
            var names = new List<string>();
            int firstSample = cursor.NextSample;
            for (int f = 0; f < fields.Count; f++)
            {
                IProtocolPacketField field = fields[f];
                int width = FixedWidth(field);
                var end = field.EndCondition;
                if (!string.IsNullOrEmpty(field.LengthDependsOnField))
                {
                    IProtocolDecodedField reference;
                    width = bytes.TryGetValue(field.LengthDependsOnField, out reference) ? plugin.GetPacketFieldLength(field.LengthDependsOnField, reference) : 0;
                }
                else if (width < 0 && end != null && end.Patterns != null && end.Patterns.Count > 0)
                {
                    width = EndPatternWidth(field, cursor, f == fields.Count - 1);
                    if (giveBack && end.IncludePatternInField == false)
                        width -= fields.Skip(f + 1).Sum(x => Math.Max(FixedWidth(x), 0));
                    if (width < 0) return null;
                }
                else if (width < 0)
                    width = cursor.Clone().CountTo(field.IsInvolvedinStuffing) - fields.Skip(f + 1).Sum(x => Math.Max(FixedWidth(x), 0));
                string raw, bits;
                if (width < 0 || !cursor.Take(width, field.IsInvolvedinStuffing, out raw, out bits))
                    return null;
                if (field.PacketRecognisers != null && field.PacketRecognisers.Count > 0 && !field.PacketRecognisers.Contains(raw))
                    return null;
                var gap = field.InterspaceDefinition;
                if (gap != null && gap.BitType >= 0 && gap.CheckEveryNumBits <= 0)
                    while (cursor.PeekRaw(1) == gap.BitType.ToString() && cursor.PeekRaw(2).Length == 2) cursor.Position++;
                string value = Shape(field, bits);
                bytes[field.FieldName] = new ProtocolDecodedField(value, value, true);
                names.Add(field.FieldName);
            }
            // A packet cut by an end condition (e.g. an I2C STOP) is not a packet.
            if (ConditionBetween(ends, firstSample, cursor.LastSample))
                return null;
            bytes[PacketKey] = new ProtocolDecodedField(type, type, true);
            bytes[ErrorKey] = new ProtocolDecodedField(string.Empty, string.Empty, true);
            var checkedBytes = plugin.IsValid(PacketKey, ErrorKey, bytes) ?? bytes;

            var packet = new DecodedPacket { Time = firstSample * interval, Type = type, Error = checkedBytes[ErrorKey].Changed };
            packet.Label = checkedBytes[PacketKey].Changed == type ? null : checkedBytes[PacketKey].Changed;
            var columns = plugin.TableColumns;
            foreach (var field in fields.Where(x => names.Contains(x.FieldName)))
            {
                if (field.ValidityDefinition != null && field.ValidityDefinition.HideField)
                    continue;
                foreach (string column in new[] { field.FieldName }.Concat(field.MappedColumns ?? new List<string>()))
                {
                    IProtocolTableColumn format;
                    if (columns.TryGetValue(column, out format) && !packet.Values.ContainsKey(column) && !string.IsNullOrEmpty(checkedBytes[field.FieldName].Changed))
                    {
                        packet.Bits[column] = Logical(checkedBytes[field.FieldName].Changed);
                        packet.Values[column] = Format(packet.Bits[column], format.DisplayFormat);
                    }
                }
            }
            return packet;
        }

        int FixedWidth(IProtocolPacketField field)
        {
            string user = !string.IsNullOrEmpty(field.ShowInAdvancedSettings) ? Option(field.FieldName) : null;
            if (user != null) return int.Parse(user);
            if (!string.IsNullOrEmpty(field.LengthDependsOnField) || (field.EndCondition != null && field.EndCondition.Patterns != null && field.EndCondition.Patterns.Count > 0))
                return -1;
            if (field.BitCount == 0 && string.IsNullOrEmpty(field.ShowInAdvancedSettings))
                return -1;
            return field.BitCount == -1 ? -1 : Math.Abs(field.BitCount);
        }

        // The field runs up to the first end pattern, looked for at the field's slot boundaries.
        int EndPatternWidth(IProtocolPacketField field, Cursor cursor, bool lastField)
        {
            var end = field.EndCondition;
            var ignore = field.ValidityDefinition as IPacketFieldIgnoreBitsDefinition;
            int step = field.InterspaceDefinition != null && field.InterspaceDefinition.CheckEveryNumBits > 0 ? field.InterspaceDefinition.CheckEveryNumBits
                : ignore != null && ignore.AfterEveryBitSet > 0 ? ignore.AfterEveryBitSet : 1;
            int longest = end.Patterns.Max(p => p.Length);
            string ahead = cursor.PeekRaw(end.MaxFixedLength > 0 ? end.MaxFixedLength + longest : 4096);
            for (int p = 0; p < ahead.Length && (end.MaxFixedLength <= 0 || p <= end.MaxFixedLength); p += step)
                foreach (string pattern in end.Patterns)
                    if (string.CompareOrdinal(ahead, p, pattern, 0, pattern.Length) == 0)
                        return end.IncludePatternInField ? p + pattern.Length : p;
            // Not found: the field's maximum length, or the rest of the bits for the packet's last field.
            return end.MaxFixedLength > 0 ? Math.Min(end.MaxFixedLength, ahead.Length) : lastField ? ahead.Length : -1;
        }

        // Ignored bits out, trimmed bits off, then the bus (or field) bit order turned into most significant first.
        string Shape(IProtocolPacketField field, string bits)
        {
            var ignore = field.ValidityDefinition as IPacketFieldIgnoreBitsDefinition;
            if (ignore != null && ignore.AfterEveryBitSet > 0 && ignore.IgnoreBits != null)
                bits = new string(bits.Where((c, i) => !ignore.IgnoreBits.Contains(i % ignore.AfterEveryBitSet)).ToArray());
            var trim = field.ValidityDefinition as IPacketFieldTrimDefinition;
            if (trim != null && trim.NumBits > 0 && trim.NumBits <= bits.Length)
                bits = trim.TrimAtStart ? bits.Substring(trim.NumBits) : bits.Substring(0, bits.Length - trim.NumBits);
            if ((field.BitOrder ?? busOrder) != SerialBitOrder.LSB)
                return bits;
            // A multi-byte field keeps its bytes in wire order, each byte turned round.
            if (field.TopPriorityField && bits.Length > 8 && bits.Length % 8 == 0)
                return string.Concat(Enumerable.Range(0, bits.Length / 8).Select(i => new string(bits.Substring(i * 8, 8).Reverse().ToArray())));
            return new string(bits.Reverse().ToArray());
        }

        public static string Format(string value, SerialDisplayFormat format)
        {
            if (string.IsNullOrEmpty(value) || value.Any(c => c != '0' && c != '1') || format == SerialDisplayFormat.Binary || format == SerialDisplayFormat.None)
                return value;
            if (format == SerialDisplayFormat.Hex)
            {
                var hex = new StringBuilder("0x");
                string padded = value.PadLeft((value.Length + 3) / 4 * 4, '0');
                for (int i = 0; i < padded.Length; i += 4)
                    hex.Append("0123456789ABCDEF"[Convert.ToInt32(padded.Substring(i, 4), 2)]);
                return hex.ToString();
            }
            if (value.Length % 8 == 0 && (format == SerialDisplayFormat.ASCII || value.Length > 8))
            {
                var parts = Enumerable.Range(0, value.Length / 8).Select(i => Convert.ToInt32(value.Substring(i * 8, 8), 2));
                return format == SerialDisplayFormat.ASCII ? new string(parts.Select(b => b >= 32 && b < 127 ? (char)b : '.').ToArray())
                    : string.Join(" ", parts);
            }
            return format == SerialDisplayFormat.Decimal && value.Length <= 64 ? Convert.ToUInt64(value, 2).ToString(CultureInfo.InvariantCulture) : value;
        }

        // ----- reading bits -----

        /// <summary>A read position in the bit stream of one packet (chain), with the bit-stuffing state.</summary>
        class Cursor
        {
            readonly SerialDecodingEngine host;
            readonly int startSample;  // baud-rate timing: bit 0 starts here
            public int Position;
            int limit = int.MaxValue, group = -1;
            char runBit; int runLength, stuffedCount;

            public Cursor(SerialDecodingEngine host, int start)
            {
                this.host = host;
                if (host.events == null) startSample = start;
                else Position = start;
            }

            public Cursor Clone() { return (Cursor)MemberwiseClone(); }

            // The end of the bits a packet may use: a break in a clocked group, the plug-in's packet
            // length, the next edge on a start-condition channel (plus the start delay), or the line going idle.
            public void LimitFromStart()
            {
                limit = int.MaxValue;
                var events = host.events;
                if (events != null)
                {
                    if (Position >= events.Count) return;
                    group = events[Position].Group;
                    var length = host.plugin.PacketLength;
                    string user = host.Option("bits");
                    int bits = user != null ? int.Parse(user) : length != null ? length.BitCount : 0;
                    if (bits > 0) limit = Position + bits;
                    foreach (var condition in host.starts.Where(c => c.Value is PacketSignalEdgeCondition && c.Key != 0))
                    {
                        int edge = host.FindEdgeCondition(new Dictionary<int, IPacketCondition> { { condition.Key, new PacketSignalEdgeCondition(SignalEdge.RisingOrFalling) } }, events[Position].Sample + 1, int.MaxValue);
                        int index = edge < 0 ? -1 : events.FindIndex(b => b.Sample >= edge);
                        if (index >= 0) limit = Math.Min(limit, index + host.plugin.NumBitsDelayAfterStart);
                    }
                }
            }

            char Raw(int k)
            {
                if (k >= limit) return 'x';
                if (host.events == null)
                {
                    char c = host.TimedBit(startSample, k, host.levels[0]);
                    return c == 'x' ? c : host.RawChar(c);
                }
                if (k < 0 || k >= host.events.Count || (group >= 0 && host.events[k].Group != group)) return 'x';
                return host.RawChar(host.events[k].Value);
            }

            public char Peek() { return Raw(Position); }

            public string PeekRaw(int count)
            {
                var sb = new StringBuilder();
                for (int k = Position; sb.Length < count && Raw(k) != 'x'; k++)
                    sb.Append(Raw(k));
                return sb.ToString();
            }

            int Sample(int k)
            {
                return host.events == null ? startSample + (int)((k + 0.5) * host.samplesPerBit) : host.events[Math.Min(k, host.events.Count - 1)].Sample;
            }

            public int LastSample { get { return Sample(Position - 1); } }
            public int NextSample { get { return Sample(Position); } }

            // Baud-rate timing: the packet ends with the first bit after which the line stays unchanged
            // for eight bit times (bit stuffing keeps runs inside a packet shorter).
            int idle = -1;
            int IdleLimit()
            {
                if (idle >= 0) return idle;
                int[] data = host.levels[0];
                for (int k = 0; ; k++)
                {
                    int s = Sample(k), e = Math.Min(data.Length, s + (int)(8 * host.samplesPerBit));
                    if (s >= data.Length) return idle = k;
                    bool quiet = true;
                    for (int i = s + 1; i < e && quiet; i++) quiet = data[i] == data[s];
                    if (quiet) return idle = k + 1;
                }
            }

            // Reads bits, dropping stuffed bits in the fields that take part in stuffing.
            public bool Take(int count, bool stuffed, out string raw, out string bits)
            {
                var r = new StringBuilder();
                var stuff = host.stuffing;
                for (int n = 0; n < count; n++)
                {
                    if (stuffed && stuff != null && stuff.AfterEveryBitCount > 0)
                    {
                        bool skip = stuff.NeedsPatternMatch ? runLength >= stuff.AfterEveryBitCount
                            : stuffedCount > 0 && stuffedCount % stuff.AfterEveryBitCount == 0 && runLength != stuffedCount;
                        if (skip)
                        {
                            for (int s = 0; s < stuff.SkipBitCount; s++)
                            {
                                if (Raw(Position) == 'x') { raw = bits = null; return false; }
                                Track(Raw(Position++));
                            }
                            if (!stuff.NeedsPatternMatch) runLength = stuffedCount;
                        }
                    }
                    char c = Raw(Position);
                    if (c == 'x') { raw = bits = null; return false; }
                    if (stuffed && stuff != null)
                    {
                        stuffedCount++;
                        if (stuff.NeedsPatternMatch) Track(c);
                    }
                    r.Append(c);
                    Position++;
                }
                raw = bits = r.ToString();
                return true;
            }

            // Run of equal bits; for transition codes (NRZ-S) the run of 1s, i.e. of bits without a change.
            void Track(char c)
            {
                if (!host.stuffing.NeedsPatternMatch) return;
                bool ones = host.encoding == SerialBitEncoding.NRZSpace || host.encoding == SerialBitEncoding.NRZMark;
                if (ones) runLength = c == '1' ? runLength + 1 : 0;
                else { runLength = c == runBit ? runLength + 1 : 1; runBit = c; }
            }

            // How many bits are left before the packet's end, after stuffing.
            public int CountTo(bool stuffed)
            {
                int n = 0;
                string raw, bits;
                int end = host.events == null ? IdleLimit() : int.MaxValue;
                while (Position < end && Take(1, stuffed, out raw, out bits)) n++;
                return n;
            }
        }
    }
}
