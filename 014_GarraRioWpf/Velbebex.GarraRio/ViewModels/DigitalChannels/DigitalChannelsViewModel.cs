using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.DigitalChannels;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.OptionsPanel;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.MainWindow;
using Velbebex.ViewModels.OptionsPanel;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.DigitalChannels
{
    /// <summary>
    /// The digital channels: the two ports with their threshold, hysteresis and display size, the sixteen
    /// pins with the user's names, and the groups made of the pins in the order they were picked.
    /// </summary>
    public sealed partial class DigitalChannelsViewModel : ViewModelBase
    {
        private readonly DigitalSettings _settings;
        private readonly List<DigitalPinViewModel> _picked = new List<DigitalPinViewModel>();
        private string _newGroupName = string.Empty;

        public DigitalChannelsViewModel(DeviceController controller)
        {
            _settings = controller.ScopeModel.Digital;
            Ports = _settings.Ports.Select(port => ShouldDispose(new DigitalPortViewModel(port))).ToList().AsReadOnly();
            Pins = _settings.Pins.Select(pin => ShouldDispose(new DigitalPinViewModel(this, pin))).ToList().AsReadOnly();
            Groups = new ObservableCollection<DigitalGroupViewModel>(_settings.Groups.Select(group => new DigitalGroupViewModel(this, group)));
            CreateGroup = new RelayCommand(() => Create(), () => _picked.Count > 0);
        }

        public IReadOnlyList<DigitalPortViewModel> Ports { get; }

        public IReadOnlyList<DigitalPinViewModel> Pins { get; }

        public ObservableCollection<DigitalGroupViewModel> Groups { get; }

        /// <summary>The name the next group gets.</summary>
        public string NewGroupName
        {
            get => _newGroupName;
            set => SetProperty(ref _newGroupName, value);
        }

        /// <summary>Makes a group of the picked pins, in the order they were picked.</summary>
        public ICommand CreateGroup { get; }

        /// <summary>
        /// Makes the group; a name of no text, or one another group has, is refused.
        /// </summary>
        /// <exception cref="ArgumentException">The name, or no pins picked.</exception>
        public DigitalGroupViewModel Create()
        {
            var group = new DigitalGroupViewModel(this, _settings.CreateGroup(NewGroupName, _picked.Select(pin => pin.Pin)));
            Groups.Add(group);
            foreach (var pin in _picked.ToList())
                pin.IsPicked = false;
            NewGroupName = string.Empty;
            foreach (var port in Ports)
                port.Refresh();
            return group;
        }

        internal DigitalPinViewModel Find(DigitalPin pin) => Pins.First(p => p.Pin == pin);

        /// <summary>Shows a panel in the main window's options panel, or closes it when it is shown.</summary>
        internal static void Show(OptionsPanelViewModelBase panel) => VelbebexIoC.Default.Resolve<MainWindowViewModel>().OptionsPanel.Show(panel);

        internal void Delete(DigitalGroupViewModel group)
        {
            _settings.DeleteGroup(group.Group);
            Groups.Remove(group);
        }

        internal bool NameIsFree(string name, DigitalGroup except) => _settings.Groups.All(group => group == except || group.Name != name);

        internal void OnPicked(DigitalPinViewModel pin)
        {
            if (pin.IsPicked)
                _picked.Add(pin);
            else
                _picked.Remove(pin);
            ((IRelayCommand)CreateGroup).NotifyCanExecuteChanged();
        }
    }

    /// <summary>A digital input: its number and the user's name for it; picking it puts it in the next group.</summary>
    public sealed partial class DigitalPinViewModel : ViewModelBase
    {
        private readonly DigitalChannelsViewModel _owner;
        private bool _isPicked;

        internal DigitalPinViewModel(DigitalChannelsViewModel owner, DigitalPin pin)
        {
            _owner = owner;
            Pin = pin;
        }

        internal DigitalPin Pin { get; }

        public int Index => Pin.Index;

        /// <summary>The pin's name; an empty name gives the pin back its number's (D0 ...).</summary>
        public string Name
        {
            get => Pin.Name;
            set
            {
                var name = string.IsNullOrWhiteSpace(value) ? "D" + Pin.Index : value.Trim();
                if (name == Pin.Name)
                    return;
                Pin.Name = name;
                RaisePropertyChanged();
            }
        }

        public bool IsPicked
        {
            get => _isPicked;
            set
            {
                if (SetProperty(ref _isPicked, value))
                    _owner.OnPicked(this);
            }
        }
    }

    /// <summary>A port: eight pins that share a threshold and hysteresis.</summary>
    public sealed partial class DigitalPortViewModel : SettingsViewModelBase
    {
        internal DigitalPortViewModel(DigitalPort port)
        {
            Port = port;
            ShowPanel = new RelayCommand(() => DigitalChannelsViewModel.Show(new DigitalChannelsOptionsPanelViewModel()));
        }

        internal DigitalPort Port { get; }

        public string Name => Port.Name;

        public bool Enabled
        {
            get => Port.Enabled;
            set => SetSetting(value, v => Port.Enabled = v, Port.Enabled);
        }

        /// <summary>Volts above which a pin reads high.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Outside ±5 V.</exception>
        public double Threshold
        {
            get => Port.Threshold;
            set
            {
                if (!(Math.Abs(value) <= 5))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "A digital threshold is within ±5 V.");
                if (SetSetting(value, v => Port.Threshold = v, Port.Threshold))
                    RaisePropertyChanged(nameof(ThresholdNumber));
            }
        }

        /// <summary>The threshold as its calculator box takes it.</summary>
        public EngineeringNumber ThresholdNumber { get => new EngineeringNumber((float)Threshold, EngineeringUnit.Volts); set => Threshold = value.Value; }

        /// <summary>The thresholds the box takes: ±5 V.</summary>
        public IRange ThresholdRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(-5, EngineeringUnit.Volts), new EngineeringNumber(5, EngineeringUnit.Volts));

        /// <exception cref="ArgumentOutOfRangeException">Below 0 V.</exception>
        public double Hysteresis
        {
            get => Port.Hysteresis;
            set
            {
                if (!(value >= 0))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "Hysteresis is 0 V or more.");
                SetSetting(value, v => Port.Hysteresis = v, Port.Hysteresis);
            }
        }

        /// <summary>Rows of the graph a trace of the port takes.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Fewer than one.</exception>
        public int DisplaySize
        {
            get => Port.DisplaySize;
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "A trace takes one row or more.");
                SetSetting(value, v => Port.DisplaySize = v, Port.DisplaySize);
            }
        }

        /// <summary>Shows the digital channels' options in the main window's options panel, or closes them.</summary>
        public ICommand ShowPanel { get; }

        internal void Refresh() => RaisePropertyChanged(nameof(Enabled));

    }

    /// <summary>
    /// A digital group: its name, whether it is shown and how, and its pins in order, the first the least
    /// significant bit; a pin moves up or down the order, or out of the group.
    /// </summary>
    public sealed partial class DigitalGroupViewModel : ViewModelBase
    {
        private readonly DigitalChannelsViewModel _owner;

        internal DigitalGroupViewModel(DigitalChannelsViewModel owner, DigitalGroup group)
        {
            _owner = owner;
            Group = group;
            Pins = new ObservableCollection<DigitalPinViewModel>(group.Pins.Select(owner.Find));
            MovePinUp = new RelayCommand<object>(parameter => Move((DigitalPinViewModel)parameter, -1));
            MovePinDown = new RelayCommand<object>(parameter => Move((DigitalPinViewModel)parameter, 1));
            RemovePin = new RelayCommand<object>(parameter => Remove((DigitalPinViewModel)parameter));
            Delete = new RelayCommand(() => owner.Delete(this));
            ShowOptions = new RelayCommand(() => DigitalChannelsViewModel.Show(new DigitalGroupOptionsPanelViewModel(this)));
        }

        internal DigitalGroup Group { get; }

        /// <summary>The group's name.</summary>
        /// <exception cref="ArgumentException">No text, or the name of another group.</exception>
        public string Name
        {
            get => Group.Name;
            set
            {
                if (string.IsNullOrWhiteSpace(value) || !_owner.NameIsFree(value, Group))
                    throw new ArgumentException("Each group needs a name of its own.", nameof(value));
                if (value == Group.Name)
                    return;
                Group.Name = value;
                RaisePropertyChanged();
            }
        }

        public bool Enabled
        {
            get => Group.Enabled;
            set
            {
                if (value == Group.Enabled)
                    return;
                Group.Enabled = value;
                RaisePropertyChanged();
            }
        }

        public IReadOnlyList<DigitalGroupDrawStyle> DrawStyles { get; } = (DigitalGroupDrawStyle[])Enum.GetValues(typeof(DigitalGroupDrawStyle));

        public DigitalGroupDrawStyle DrawStyle
        {
            get => Group.DrawStyle;
            set
            {
                if (value == Group.DrawStyle)
                    return;
                Group.DrawStyle = value;
                RaisePropertyChanged();
            }
        }

        public ObservableCollection<DigitalPinViewModel> Pins { get; }

        /// <summary>Moves the pin its parameter gives one place toward the least significant bit.</summary>
        public ICommand MovePinUp { get; }

        public ICommand MovePinDown { get; }

        /// <summary>Takes the pin its parameter gives out of the group; the group's last pin stays.</summary>
        public ICommand RemovePin { get; }

        public ICommand Delete { get; }

        /// <summary>Shows the group's options in the main window's options panel, or closes them.</summary>
        public ICommand ShowOptions { get; }

        private void Move(DigitalPinViewModel pin, int by)
        {
            var from = Pins.IndexOf(pin);
            var to = from + by;
            if (from < 0 || to < 0 || to >= Pins.Count)
                return;
            Pins.Move(from, to);
            Group.Pins.Move(from, to);
        }

        private void Remove(DigitalPinViewModel pin)
        {
            if (Pins.Count <= 1)
                return;
            Group.Pins.Remove(pin.Pin);
            Pins.Remove(pin);
        }
    }
}
