using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Triggers;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.Triggers.Properties.DigitalTrigger
{
    /// <summary>
    /// The digital trigger: a condition for each digital input, typed as X (don't care), 0, 1, R (rising)
    /// or F (falling).
    /// </summary>
    public sealed partial class DigitalTriggerViewModel : ViewModelBase
    {
        internal DigitalTriggerViewModel(ScopeModel model)
        {
            Entries = model.Digital.Pins.Select(pin => ShouldDispose(new DigitalTriggerEntryItemViewModel(model.Trigger, pin.Index, pin.Name))).ToList().AsReadOnly();
            Clear = new RelayCommand(() =>
            {
                foreach (var entry in Entries)
                    entry.Condition = DigitalTriggerCondition.DontCare;
            });
        }

        public IReadOnlyList<DigitalTriggerEntryItemViewModel> Entries { get; }

        /// <summary>Sets every input to don't care.</summary>
        public ICommand Clear { get; }
    }

    /// <summary>The condition of one digital input.</summary>
    public sealed partial class DigitalTriggerEntryItemViewModel : ViewModelBase
    {
        /// <summary>The conditions' letters, in the order of <see cref="DigitalTriggerCondition"/>.</summary>
        internal const string Letters = "X01RF";
        private readonly TriggerSettings _settings;

        internal DigitalTriggerEntryItemViewModel(TriggerSettings settings, int index, string name)
        {
            _settings = settings;
            Index = index;
            Name = name;
            Toggle = new RelayCommand(() => Condition = (DigitalTriggerCondition)(((int)Condition + 1) % Letters.Length));
        }

        /// <summary>The input's number, by which the entry view passes the focus on.</summary>
        public int Index { get; }

        public string Name { get; }

        public DigitalTriggerCondition Condition
        {
            get => _settings.DigitalConditions[Index];
            set
            {
                if (_settings.DigitalConditions[Index] == value)
                    return;
                _settings.DigitalConditions[Index] = value;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(Text));
            }
        }

        /// <summary>The condition as its letter; no text (the entry box's empty point) is don't care, as X is.</summary>
        /// <exception cref="ArgumentException">Not one of X, 0, 1, R and F.</exception>
        public string Text
        {
            get => Condition == DigitalTriggerCondition.DontCare ? string.Empty : Letters[(int)Condition].ToString();
            set
            {
                var index = string.IsNullOrEmpty(value) ? 0 : value.Length != 1 ? -1 : Letters.IndexOf(char.ToUpperInvariant(value[0]));
                if (index < 0)
                    throw new ArgumentException("A digital input's condition is X, 0, 1, R or F.", nameof(value));
                Condition = (DigitalTriggerCondition)index;
            }
        }

        /// <summary>Moves to the next condition.</summary>
        public ICommand Toggle { get; }
    }
}

namespace Velbebex.ViewModels.Triggers.Properties.LogicTrigger
{
    /// <summary>
    /// The logic trigger: the sources it looks at, each with the state it must be in, combined by a gate.
    /// </summary>
    public sealed partial class LogicTriggerViewModel : ViewModelBase
    {
        private readonly TriggerSettings _settings;

        internal LogicTriggerViewModel(ScopeModel model)
        {
            _settings = model.Trigger;
            Sources = model.Channels.Select(channel => ShouldDispose(new LogicTriggerSourceItemViewModel(this, _settings, channel))).ToList().AsReadOnly();
            IncludedSources = new ObservableCollection<LogicTriggerSourceItemViewModel>(Sources.Where(source => source.IsIncluded));
        }

        /// <summary>Every source the logic trigger can look at.</summary>
        public IReadOnlyList<LogicTriggerSourceItemViewModel> Sources { get; }

        /// <summary>The sources it looks at, in the order they were added.</summary>
        public ObservableCollection<LogicTriggerSourceItemViewModel> IncludedSources { get; }

        public IReadOnlyList<LogicTriggerGate> Gates { get; } = (LogicTriggerGate[])Enum.GetValues(typeof(LogicTriggerGate));

        public LogicTriggerGate Gate
        {
            get => _settings.LogicGate;
            set
            {
                if (_settings.LogicGate == value)
                    return;
                _settings.LogicGate = value;
                RaisePropertyChanged();
            }
        }

        internal void OnIncludedChanged(LogicTriggerSourceItemViewModel source)
        {
            if (source.IsIncluded)
                IncludedSources.Add(source);
            else
                IncludedSources.Remove(source);
        }
    }

    /// <summary>
    /// A source of the logic trigger: whether it is looked at, the state it must be in (the direction the
    /// views name it by), its threshold mode, thresholds and hysteresis.
    /// </summary>
    public sealed partial class LogicTriggerSourceItemViewModel : SettingsViewModelBase
    {
        private static readonly EngineeringUnit Percent = new EngineeringUnit("%", "Percent", false);

        private readonly LogicTriggerViewModel _logic;
        private readonly TriggerSettings _settings;
        private readonly LogicTriggerSource _source;
        private readonly ChannelSettings _channel;

        internal LogicTriggerSourceItemViewModel(LogicTriggerViewModel logic, TriggerSettings settings, ChannelSettings channel)
        {
            _logic = logic;
            _settings = settings;
            _channel = channel;
            Name = channel.Name;
            _source = settings.LogicSources.TryGetValue(Name, out var source) ? source : new LogicTriggerSource();
            Include = new RelayCommand(() => IsIncluded = !IsIncluded);
        }

        public string Name { get; }

        /// <summary>True when the logic trigger looks at the source.</summary>
        public bool IsIncluded
        {
            get => _settings.LogicSources.ContainsKey(Name);
            set
            {
                if (value == IsIncluded)
                    return;
                if (value)
                    _settings.LogicSources[Name] = _source;
                else
                    _settings.LogicSources.Remove(Name);
                RaisePropertyChanged();
                _logic.OnIncludedChanged(this);
            }
        }

        /// <summary>Adds the source to the trigger, or takes it out.</summary>
        public ICommand Include { get; }

        public IReadOnlyList<string> Directions { get; } = Enum.GetNames(typeof(LogicTriggerCondition));

        /// <summary>The state the source must be in, by name ("High", "Low", "DontCare").</summary>
        public string Direction
        {
            get => _source.Condition.ToString();
            set
            {
                var condition = (LogicTriggerCondition)Enum.Parse(typeof(LogicTriggerCondition), value);
                if (_source.Condition == condition)
                    return;
                _source.Condition = condition;
                RaisePropertyChanged();
            }
        }

        public IReadOnlyList<LogicTriggerThresholdMode> ThresholdModes { get; } = (LogicTriggerThresholdMode[])Enum.GetValues(typeof(LogicTriggerThresholdMode));

        public LogicTriggerThresholdMode ThresholdMode
        {
            get => _source.ThresholdMode;
            set => SetSetting(value, v => _source.ThresholdMode = v, _source.ThresholdMode);
        }

        public double Threshold1
        {
            get => _source.Threshold1;
            set
            {
                if (SetSetting(value, v => _source.Threshold1 = v, _source.Threshold1))
                    RaisePropertyChanged(nameof(Threshold1Number));
            }
        }

        /// <summary>The threshold as its calculator box takes it.</summary>
        public EngineeringNumber Threshold1Number { get => ChannelOptionsViewModel.Number(Threshold1, _channel); set => Threshold1 = value.Value; }

        public double Threshold2
        {
            get => _source.Threshold2;
            set
            {
                if (SetSetting(value, v => _source.Threshold2 = v, _source.Threshold2))
                    RaisePropertyChanged(nameof(Threshold2Number));
            }
        }

        public EngineeringNumber Threshold2Number { get => ChannelOptionsViewModel.Number(Threshold2, _channel); set => Threshold2 = value.Value; }

        /// <summary>The thresholds the boxes take: the source's range.</summary>
        public IRange ThresholdRange => ChannelOptionsViewModel.RangeOf(_channel);

        public double Hysteresis
        {
            get => _source.Hysteresis;
            set
            {
                if (SetSetting(value, v => _source.Hysteresis = v, _source.Hysteresis))
                    RaisePropertyChanged(nameof(HysteresisNumber));
            }
        }

        /// <summary>The hysteresis as its calculator box takes it.</summary>
        public EngineeringNumber HysteresisNumber { get => new EngineeringNumber((float)Hysteresis, Percent); set => Hysteresis = value.Value; }

        /// <summary>The hysteresis the box takes: 0 to 100 percent of the source's range.</summary>
        public IRange HysteresisRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(0, Percent), new EngineeringNumber(100, Percent));

    }
}
