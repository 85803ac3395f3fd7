using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Rulers.Phase.RulersOptions;

namespace Velbebex.ViewModels.Rulers
{
    /// <summary>What a pair of rulers marks.</summary>
    public enum RulerKind
    {
        /// <summary>Two times (vertical lines).</summary>
        Time,

        /// <summary>Two levels of one channel (horizontal lines).</summary>
        Signal,

        /// <summary>The start and end of one cycle (vertical lines): the time rulers read as phase in it.</summary>
        Phase,
    }

    /// <summary>One ruler line on a graph: a time, or a level of a channel in the channel's unit.</summary>
    public sealed class RulerHandle
    {
        internal RulerHandle(RulerKind kind, string channel, int index, double position)
        {
            Kind = kind;
            Channel = channel;
            Index = index;
            Position = position;
        }

        public RulerKind Kind { get; }

        /// <summary>The channel of a signal ruler; null for the others.</summary>
        public string Channel { get; }

        /// <summary>0 for the first ruler of the pair, 1 for the second.</summary>
        public int Index { get; }

        /// <summary>Seconds from the trigger, or the level in the channel's unit.</summary>
        public double Position { get; internal set; }

        /// <summary>True for a time or phase ruler, a vertical line.</summary>
        public bool IsVertical => Kind != RulerKind.Signal;
    }

    /// <summary>
    /// The rulers of a graph: two time rulers, two phase rulers, and two signal rulers a channel. Each pair
    /// has a row in <see cref="Measurements"/> with the two positions and the difference (for the time rulers
    /// the frequency and revolutions a minute of that difference, and their phase in the cycle the phase
    /// rulers mark); the time rulers add a row a channel shown with its values at the two times.
    /// </summary>
    public sealed partial class RulersViewModel : ViewModelBase
    {
        /// <summary>Pixels from a ruler within which a press picks it up.</summary>
        private const int HitDistance = 4;

        private readonly GraphViewModel _graph;
        private readonly List<RulerHandle> _handles = new List<RulerHandle>();
        private double _phaseCycle = 360;

        internal RulersViewModel(GraphViewModel graph)
        {
            _graph = graph;
            AddTimeRulers = new RelayCommand(() => AddPair(RulerKind.Time, null));
            AddPhaseRulers = new RelayCommand(() => AddPair(RulerKind.Phase, null));
            AddSignalRulers = new RelayCommand<string>(channel => AddPair(RulerKind.Signal, channel));
            ClearRulers = new RelayCommand(() => Remove(handle => true));
            PhaseOptions = new PhaseRulersUpperOptionViewModel(this);
        }

        /// <summary>The graph the rulers are on: its channels shown each offer signal rulers.</summary>
        public GraphViewModel Graph => _graph;

        /// <summary>Raised when a ruler is added, moved or removed.</summary>
        public event EventHandler Changed;

        /// <summary>The rows of readings, as the graph's rulers box lists them.</summary>
        public ObservableCollection<SingleRulerMeasurementViewModel> Measurements { get; } = new ObservableCollection<SingleRulerMeasurementViewModel>();

        /// <summary>True while the graph has no rulers: the rulers box is closed.</summary>
        public bool IsEmpty => Measurements.Count == 0;

        /// <summary>The rulers drawn: every time and phase ruler, and the signal rulers of the channels shown.</summary>
        public IReadOnlyList<RulerHandle> Handles =>
            _handles.Where(handle => handle.Kind != RulerKind.Signal || _graph.IsChannelShown(handle.Channel)).ToList();

        /// <summary>Adds the time rulers at a third and two thirds of the time shown.</summary>
        public ICommand AddTimeRulers { get; }

        /// <summary>Adds the phase rulers at a third and two thirds of the time shown.</summary>
        public ICommand AddPhaseRulers { get; }

        /// <summary>Adds the signal rulers of the channel given, at a third and two thirds of its values shown.</summary>
        public ICommand AddSignalRulers { get; }

        public ICommand ClearRulers { get; }

        /// <summary>The phase rulers' option: the degrees of their cycle.</summary>
        public PhaseRulersUpperOptionViewModel PhaseOptions { get; }

        /// <summary>Degrees in the cycle between the phase rulers (360 unless the user sets another).</summary>
        public double PhaseCycle
        {
            get => _phaseCycle;
            set
            {
                if (!(value > 0) || !SetProperty(ref _phaseCycle, value))
                    return;
                Update();
            }
        }

        /// <summary>The position of a ruler (0 or 1) of a pair; null while the pair is not on the graph.</summary>
        public double? Get(RulerKind kind, string channel, int index) => Find(kind, channel, index)?.Position;

        /// <summary>Puts a pair of rulers at the positions given (adding it if it is not on the graph).</summary>
        public void Set(RulerKind kind, string channel, double first, double second)
        {
            SetOne(kind, channel, 0, first);
            SetOne(kind, channel, 1, second);
        }

        /// <summary>Moves one ruler of a pair that is on the graph, within the buffer's times or the channel's range.</summary>
        public void SetOne(RulerKind kind, string channel, int index, double position)
        {
            var handle = Find(kind, channel, index);
            if (handle == null)
            {
                handle = new RulerHandle(kind, channel, index, position);
                _handles.Add(handle);
            }

            handle.Position = Limit(handle, position);
            OnChanged();
        }

        /// <summary>Takes a pair of rulers off the graph.</summary>
        public void RemovePair(RulerKind kind, string channel) =>
            Remove(handle => handle.Kind == kind && handle.Channel == channel);

        /// <summary>
        /// The phase of a time in the cycle the phase rulers mark: 0 at the first, <see cref="PhaseCycle"/> at the
        /// second; null without both phase rulers.
        /// </summary>
        public double? PhaseAt(double time)
        {
            var start = Get(RulerKind.Phase, null, 0);
            var end = Get(RulerKind.Phase, null, 1);
            if (start == null || end == null || end == start)
                return null;
            return (time - start.Value) / (end.Value - start.Value) * PhaseCycle;
        }

        /// <summary>The ruler drawn nearest a point, within a few pixels; null when none is.</summary>
        public RulerHandle HitTest(Point point)
        {
            return Handles
                .Select(handle => (handle, distance: Math.Abs((handle.IsVertical ? point.X : point.Y) - PixelOf(handle))))
                .Where(hit => hit.distance <= HitDistance)
                .OrderBy(hit => hit.distance)
                .Select(hit => hit.handle)
                .FirstOrDefault();
        }

        /// <summary>Moves a ruler to a point of the graph (a time ruler across, a signal ruler up and down).</summary>
        public void Move(RulerHandle handle, Point point)
        {
            if (handle == null)
                return;
            SetOne(handle.Kind, handle.Channel, handle.Index,
                handle.IsVertical ? _graph.PixelToTime(point.X) : _graph.PixelToValue(point.Y, _graph.RangeOf(handle.Channel)));
        }

        /// <summary>Where a ruler is drawn: its pixel column, or for a signal ruler its row.</summary>
        public double PixelOf(RulerHandle handle) =>
            handle.IsVertical ? _graph.TimeToPixel(handle.Position) : _graph.ValueToPixel(handle.Position, _graph.RangeOf(handle.Channel));

        /// <summary>
        /// A channel's value at a time, between the two samples about it; null outside the buffer or for a
        /// channel it does not hold.
        /// </summary>
        internal static double? ValueAt(WaveformBuffer buffer, string channel, double time)
        {
            var samples = buffer?.Channels.FirstOrDefault(c => c.Name == channel)?.Samples;
            if (samples == null || samples.Length == 0)
                return null;
            var position = time / buffer.SampleInterval + buffer.TriggerIndex;
            if (!(position >= 0 && position <= samples.Length - 1))
                return null;
            var before = (int)Math.Floor(position);
            var after = Math.Min(samples.Length - 1, before + 1);
            return samples[before] + (samples[after] - samples[before]) * (position - before);
        }

        /// <summary>Brings the rows of readings up to date with the rulers, the buffer and the channels shown.</summary>
        internal void Update()
        {
            var wanted = new List<(RulerKind Kind, string Channel, bool IsReading)>();
            foreach (var kind in new[] { RulerKind.Time, RulerKind.Phase })
                if (Find(kind, null, 0) != null)
                    wanted.Add((kind, null, false));
            foreach (var channel in _handles.Where(h => h.Kind == RulerKind.Signal && _graph.IsChannelShown(h.Channel)).Select(h => h.Channel).Distinct())
                wanted.Add((RulerKind.Signal, channel, false));
            if (Find(RulerKind.Time, null, 0) != null)
                foreach (var channel in _graph.ShownChannels)
                    wanted.Add((RulerKind.Time, channel.Name, true));

            foreach (var row in Measurements.Where(row => !wanted.Contains((row.Kind, row.Channel, row.IsReading))).ToList())
            {
                Measurements.Remove(row);
                row.Dispose();
            }

            for (var i = 0; i < wanted.Count; i++)
            {
                var row = Measurements.FirstOrDefault(r => (r.Kind, r.Channel, r.IsReading) == wanted[i]);
                if (row == null)
                    Measurements.Insert(i, row = new SingleRulerMeasurementViewModel(this, wanted[i].Kind, wanted[i].Channel, wanted[i].IsReading));
                else if (Measurements.IndexOf(row) != i)
                    Measurements.Move(Measurements.IndexOf(row), i);
                Refresh(row);
            }

            RaisePropertyChanged(nameof(IsEmpty));
        }

        private void Refresh(SingleRulerMeasurementViewModel row)
        {
            var buffer = _graph.Buffer;
            var (start, end) = _graph.TimeSpan;
            double? first = Get(row.IsReading ? RulerKind.Time : row.Kind, row.IsReading ? null : row.Channel, 0);
            double? second = Get(row.IsReading ? RulerKind.Time : row.Kind, row.IsReading ? null : row.Channel, 1);
            if (row.IsReading)
            {
                var unit = buffer?.Channels.FirstOrDefault(c => c.Name == row.Channel)?.Unit ?? "V";
                var range = _graph.RangeOf(row.Channel);
                row.Update(ValueAt(buffer, row.Channel, first ?? double.NaN), ValueAt(buffer, row.Channel, second ?? double.NaN), unit, -range, range);
            }
            else if (row.Kind == RulerKind.Signal)
            {
                var range = _graph.RangeOf(row.Channel);
                var unit = buffer?.Channels.FirstOrDefault(c => c.Name == row.Channel)?.Unit
                    ?? _graph.Model.Channels.FirstOrDefault(c => c.Name == row.Channel)?.ProbeUnit ?? "V";
                row.Update(first, second, unit, -range, range);
            }
            else
            {
                row.Update(first, second, "s", start, end);
                if (row.Kind == RulerKind.Time)
                    row.UpdatePhase(first == null ? null : PhaseAt(first.Value), second == null ? null : PhaseAt(second.Value));
            }
        }

        private void AddPair(RulerKind kind, string channel)
        {
            if (kind == RulerKind.Signal)
            {
                if (string.IsNullOrEmpty(channel))
                    return;
                var range = _graph.RangeOf(channel);
                Set(kind, channel, (((_graph.OffsetY + 1 / (3 * _graph.ZoomY)) * 2) - 1) * range, (((_graph.OffsetY + 2 / (3 * _graph.ZoomY)) * 2) - 1) * range);
            }
            else
            {
                Set(kind, null, _graph.FractionToTime(_graph.OffsetX + 1 / (3 * _graph.ZoomX)), _graph.FractionToTime(_graph.OffsetX + 2 / (3 * _graph.ZoomX)));
            }
        }

        private void Remove(Func<RulerHandle, bool> which)
        {
            if (_handles.RemoveAll(handle => which(handle)) > 0)
                OnChanged();
        }

        private RulerHandle Find(RulerKind kind, string channel, int index) =>
            _handles.FirstOrDefault(handle => handle.Kind == kind && handle.Channel == channel && handle.Index == index);

        private double Limit(RulerHandle handle, double position)
        {
            if (handle.IsVertical)
            {
                var (start, end) = _graph.TimeSpan;
                return Math.Max(start, Math.Min(end, position));
            }

            var range = _graph.RangeOf(handle.Channel);
            return Math.Max(-range, Math.Min(range, position));
        }

        private void OnChanged()
        {
            Update();
            Changed?.Invoke(this, EventArgs.Empty);
            _graph.Redraw();
        }
    }
}
