using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using BrivaVik.Ranges;
using NorleFen.Triggers;
using Velbebex.Common;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.Helpers.Triggers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Triggers.Properties.DigitalTrigger;
using Velbebex.ViewModels.Triggers.Properties.LogicTrigger;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// The trigger: its mode and type (the toolbar's simple edge, the advanced types, digital and logic), the
    /// source channel, direction, level and pre-trigger part, the advanced types' second threshold, hysteresis
    /// and times, and the digital and logic triggers' conditions. Each setting goes to the scope model's
    /// <see cref="TriggerSettings"/>, which gives the device its trigger.
    /// </summary>
    public sealed partial class TriggerOptionsViewModel : SettingsViewModelBase
    {
        private static readonly Dictionary<TriggerType, ReactiveTriggerThresholdDirection[]> DirectionsOfType = new Dictionary<TriggerType, ReactiveTriggerThresholdDirection[]>
        {
            [TriggerType.SimpleEdge] = new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling, ReactiveTriggerThresholdDirection.RisingOrFalling },
            [TriggerType.AdvancedEdge] = new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling, ReactiveTriggerThresholdDirection.RisingOrFalling },
            [TriggerType.Window] = new[] { ReactiveTriggerThresholdDirection.Enter, ReactiveTriggerThresholdDirection.Exit, ReactiveTriggerThresholdDirection.EnterOrExit },
            [TriggerType.PulseWidth] = new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling },
            [TriggerType.WindowPulseWidth] = new[] { ReactiveTriggerThresholdDirection.Inside, ReactiveTriggerThresholdDirection.Outside },
            [TriggerType.Interval] = new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling },
            [TriggerType.LevelDropout] = new[] { ReactiveTriggerThresholdDirection.Rising, ReactiveTriggerThresholdDirection.Falling, ReactiveTriggerThresholdDirection.RisingOrFalling },
            [TriggerType.WindowDropout] = new[] { ReactiveTriggerThresholdDirection.Inside, ReactiveTriggerThresholdDirection.Outside },
            [TriggerType.Runt] = new[] { ReactiveTriggerThresholdDirection.PositiveRunt, ReactiveTriggerThresholdDirection.NegativeRunt },
        };

        private readonly ScopeModel _model;

        public TriggerOptionsViewModel(DeviceController controller)
        {
            _model = controller.ScopeModel;
            if (Settings.TriggerSource == null)
                Settings.TriggerSource = Settings.Source ?? _model.Channels[0].Name;
            Digital = ShouldDispose(new DigitalTriggerViewModel(_model));
            Logic = ShouldDispose(new LogicTriggerViewModel(_model));
            SelectType = new RelayCommand<object>(type => Type = (TriggerType)type);
            Settings.Apply();
        }

        internal TriggerSettings Settings => _model.Trigger;

        public IReadOnlyList<TriggerMode> Modes { get; } = (TriggerMode[])Enum.GetValues(typeof(TriggerMode));

        public TriggerMode Mode
        {
            get => Settings.Mode;
            set => SetSetting(value, v => Settings.Mode = v, Settings.Mode);
        }

        /// <summary>The types the trigger can be.</summary>
        public IReadOnlyList<TriggerType> Types { get; } = ((TriggerType[])Enum.GetValues(typeof(TriggerType))).Where(type => type != TriggerType.NoTriggerType).ToList();

        /// <summary>The trigger's type; a direction the type does not have becomes its first.</summary>
        public TriggerType Type
        {
            get => Settings.Type;
            set
            {
                if (!SetSetting(value, v => Settings.Type = v, Settings.Type))
                    return;
                if (Directions.Count > 0 && !Directions.Contains(Settings.ThresholdDirection))
                    Settings.ThresholdDirection = Directions[0];
                Settings.Apply();
                RaisePropertyChanged(nameof(Directions));
                RaisePropertyChanged(nameof(Direction));
                RaisePropertyChanged(nameof(HasSecondThreshold));
                RaisePropertyChanged(nameof(HasTime));
            }
        }

        /// <summary>Sets the type its parameter gives: the trigger-type list's choice.</summary>
        public ICommand SelectType { get; }

        /// <summary>The channels the trigger can look at.</summary>
        public IReadOnlyList<string> Sources => _model.Channels.Select(channel => channel.Name).ToList();

        /// <summary>The source channel; a level outside its range is brought to the range's nearest end.</summary>
        public string Source
        {
            get => Settings.TriggerSource;
            set
            {
                var channel = Channel(value) ?? throw new ArgumentException("The trigger's source is one of the channels.", nameof(value));
                if (!SetSetting(value, v => Settings.TriggerSource = v, Settings.TriggerSource))
                    return;
                var range = new RangeD(-channel.Range, channel.Range);
                Settings.Level = range.Limit(Settings.Level);
                Settings.Level2 = range.Limit(Settings.Level2);
                RaisePropertyChanged(nameof(Level));
                RaisePropertyChanged(nameof(Level2));
                RaisePropertyChanged(nameof(LevelNumber));
                RaisePropertyChanged(nameof(Level2Number));
                RaisePropertyChanged(nameof(LevelRange));
            }
        }

        /// <summary>The directions of the trigger's type; none for the digital and logic triggers.</summary>
        public IReadOnlyList<ReactiveTriggerThresholdDirection> Directions =>
            DirectionsOfType.TryGetValue(Type, out var directions) ? directions : Array.Empty<ReactiveTriggerThresholdDirection>();

        /// <exception cref="ArgumentException">A direction the type does not have.</exception>
        public ReactiveTriggerThresholdDirection Direction
        {
            get => Settings.ThresholdDirection;
            set
            {
                if (!Directions.Contains(value))
                    throw new ArgumentException("The trigger's type has no such direction.", nameof(value));
                SetSetting(value, v => Settings.ThresholdDirection = v, Settings.ThresholdDirection);
            }
        }

        /// <summary>The level in the source's unit.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Outside the source channel's range, as the device's channel refuses it.</exception>
        public double Level
        {
            get => Settings.Level;
            set
            {
                if (SetSetting(value, v => Settings.SetLevel(v, Channel(Source)), Settings.Level))
                    RaisePropertyChanged(nameof(LevelNumber));
            }
        }

        /// <summary>The level as its calculator box takes it; a value the box's float puts past the range's end is brought back within it.</summary>
        public EngineeringNumber LevelNumber { get => ChannelOptionsViewModel.Number(Level, Channel(Source)); set => Level = Levels.Limit(value.Value); }

        /// <summary>The window's lower edge, for the types with a window.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Outside the source channel's range.</exception>
        public double Level2
        {
            get => Settings.Level2;
            set
            {
                var channel = Channel(Source);
                if (new RangeD(-channel.Range, channel.Range).Excludes(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The level is outside the range of channel " + channel.Name + ".");
                if (SetSetting(value, v => Settings.Level2 = v, Settings.Level2))
                    RaisePropertyChanged(nameof(Level2Number));
            }
        }

        public EngineeringNumber Level2Number { get => ChannelOptionsViewModel.Number(Level2, Channel(Source)); set => Level2 = Levels.Limit(value.Value); }

        /// <summary>The levels the boxes take: the source channel's range.</summary>
        public IRange LevelRange => ChannelOptionsViewModel.RangeOf(Channel(Source));

        public bool HasSecondThreshold => TriggerLocalisations.HasWindow(Type);

        /// <summary>True for the types that have a pulse width, interval or dropout time.</summary>
        public bool HasTime => Type == TriggerType.PulseWidth || Type == TriggerType.WindowPulseWidth || Type == TriggerType.Interval
                               || Type == TriggerType.LevelDropout || Type == TriggerType.WindowDropout;

        /// <summary>Percent of a buffer before the trigger.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Outside 0 to 100.</exception>
        public double PreTrigger
        {
            get => Settings.PreTrigger;
            set => SetSetting(Percent(value), v => Settings.PreTrigger = v, Settings.PreTrigger);
        }

        /// <summary>Hysteresis in percent of the source's range.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Outside 0 to 100.</exception>
        public double Hysteresis
        {
            get => Settings.Hysteresis;
            set => SetSetting(Percent(value), v => Settings.Hysteresis = v, Settings.Hysteresis);
        }

        /// <summary>Seconds from the trigger to the capture's time zero.</summary>
        public double Delay
        {
            get => Settings.Delay;
            set
            {
                if (SetSetting(value, v => Settings.Delay = v, Settings.Delay))
                    RaisePropertyChanged(nameof(DelayNumber));
            }
        }

        /// <summary>The delay as its calculator box takes it.</summary>
        public EngineeringNumber DelayNumber { get => new EngineeringNumber((float)Delay, EngineeringUnit.Seconds); set => Delay = value.Value; }

        /// <summary>The delays the box takes: up to the longest capture, in steps of the shortest division.</summary>
        public IRange DelayRange { get; } = new Velbebex.Common.Types.Ranges.Range<EngineeringNumber>(new EngineeringNumber(0, EngineeringUnit.Seconds),
            new EngineeringNumber((float)(TimebaseSettings.TimePerDivisionChoices.Last() * TimebaseSettings.Divisions), EngineeringUnit.Seconds),
            new EngineeringNumber((float)TimebaseSettings.TimePerDivisionChoices[0], EngineeringUnit.Seconds));

        /// <summary>The pulse width, interval or dropout time, in seconds.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Not above 0.</exception>
        public double Time1
        {
            get => Settings.Time1;
            set => SetSetting(Time(value), v => Settings.Time1 = v, Settings.Time1);
        }

        /// <summary>The upper time of a range of times.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Not above 0.</exception>
        public double Time2
        {
            get => Settings.Time2;
            set => SetSetting(Time(value), v => Settings.Time2 = v, Settings.Time2);
        }

        public DigitalTriggerViewModel Digital { get; }

        public LogicTriggerViewModel Logic { get; }

        /// <inheritdoc />
        protected override void OnSettingChanged() => Settings.Apply();

        private ChannelSettings Channel(string name) => _model.Channels.FirstOrDefault(channel => channel.Name == name);

        private RangeD Levels => new RangeD(-Channel(Source).Range, Channel(Source).Range);

        private static double Percent(double value)
        {
            if (!(value >= 0 && value <= 100))
                throw new ArgumentOutOfRangeException(nameof(value), value, "A share is 0 to 100 percent.");
            return value;
        }

        private static double Time(double value)
        {
            if (!(value > 0) || double.IsInfinity(value))
                throw new ArgumentOutOfRangeException(nameof(value), value, "A time is above 0 s.");
            return value;
        }

    }
}
