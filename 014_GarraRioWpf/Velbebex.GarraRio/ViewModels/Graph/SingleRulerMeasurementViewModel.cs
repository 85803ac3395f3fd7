using System;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Rulers;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// A row of the rulers box: the two positions of a pair of rulers and the difference between them. The
    /// positions can be typed in (they move the rulers), except on a row that reads a channel's values at the
    /// time rulers.
    /// </summary>
    public sealed partial class SingleRulerMeasurementViewModel : ViewModelBase
    {
        private static readonly EngineeringUnit Degrees = new EngineeringUnit("\u00B0", "Degrees", false);

        private readonly RulersViewModel _rulers;
        private EngineeringUnit _unit = EngineeringUnit.Seconds;
        private EngineeringNumber _first;
        private EngineeringNumber _second;
        private EngineeringNumber _diff;
        private EngineeringNumber _frequency;
        private EngineeringNumber _firstPhase;
        private EngineeringNumber _secondPhase;
        private IRange _range;
        private float _rpm;

        internal SingleRulerMeasurementViewModel(RulersViewModel rulers, RulerKind kind, string channel, bool isReading)
        {
            _rulers = rulers;
            Kind = kind;
            Channel = channel;
            IsReading = isReading;
            Remove = new RelayCommand(() => rulers.RemovePair(kind, channel), () => !isReading);
        }

        public RulerKind Kind { get; }

        /// <summary>The channel of a signal row or of a reading; null for the time and phase rows.</summary>
        public string Channel { get; }

        /// <summary>True for a row that reads a channel's values at the time rulers.</summary>
        public bool IsReading { get; }

        /// <summary>The row's title: the channel, or the kind of ruler.</summary>
        public string Name => Channel ?? Kind.ToString();

        /// <summary>The first ruler's position (or the channel's value there); setting it moves the ruler.</summary>
        public EngineeringNumber First
        {
            get => _first;
            set => Move(0, value);
        }

        /// <summary>The second ruler's position (or the channel's value there); setting it moves the ruler.</summary>
        public EngineeringNumber Second
        {
            get => _second;
            set => Move(1, value);
        }

        /// <summary>Second less first.</summary>
        public EngineeringNumber Diff
        {
            get => _diff;
            private set => SetProperty(ref _diff, value);
        }

        /// <summary>The values the positions may take: the buffer's times, or the channel's range.</summary>
        public IRange Range
        {
            get => _range;
            private set => SetProperty(ref _range, value);
        }

        /// <summary>For the time rulers: the frequency whose period is the difference; null for no difference.</summary>
        public EngineeringNumber Frequency
        {
            get => _frequency;
            private set => SetProperty(ref _frequency, value);
        }

        /// <summary>For the time rulers: revolutions a minute of one turn in the difference.</summary>
        public float Rpm
        {
            get => _rpm;
            private set => SetProperty(ref _rpm, value);
        }

        /// <summary>For the time rulers: the first one's phase in the phase rulers' cycle; null without them.</summary>
        public EngineeringNumber FirstPhase
        {
            get => _firstPhase;
            private set => SetProperty(ref _firstPhase, value);
        }

        public EngineeringNumber SecondPhase
        {
            get => _secondPhase;
            private set => SetProperty(ref _secondPhase, value);
        }

        /// <summary>Takes the pair of rulers off the graph.</summary>
        public ICommand Remove { get; }

        internal void Update(double? first, double? second, string unit, double min, double max)
        {
            if (_unit.Symbol != unit)
                _unit = new EngineeringUnit(unit, unit, true);
            SetProperty(ref _first, Number(first), nameof(First));
            SetProperty(ref _second, Number(second), nameof(Second));
            Diff = first.HasValue && second.HasValue ? Number(second - first) : null;
            Range = new Range<EngineeringNumber>(Number(min), Number(max));
            if (Kind != RulerKind.Time || IsReading)
                return;
            var period = Math.Abs((second - first) ?? 0);
            Frequency = period > 0 ? new EngineeringNumber((float)(1 / period), EngineeringUnit.Hertz) : null;
            Rpm = period > 0 ? (float)(60 / period) : 0;
        }

        internal void UpdatePhase(double? first, double? second)
        {
            FirstPhase = first.HasValue ? new EngineeringNumber((float)first.Value, Degrees) : null;
            SecondPhase = second.HasValue ? new EngineeringNumber((float)second.Value, Degrees) : null;
        }

        private EngineeringNumber Number(double? value) => value.HasValue ? new EngineeringNumber((float)value.Value, _unit) : null;

        private void Move(int index, EngineeringNumber value)
        {
            if (IsReading || value == null)
                return;
            _rulers.SetOne(Kind, Channel, index, value.Value);
        }
    }
}
