using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Probes;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// The custom-probe editor: the probe's name and unit (details tab), its scaling by equation or table
    /// (scaling tab) and its ranges (ranges tab). Saving checks each tab, keeps the probe in the library and
    /// puts it on the channel.
    /// </summary>
    public sealed partial class ManageProbesViewModel : ViewModelBase
    {
        private readonly ChannelProbeOptionViewModel _list;
        private readonly ProbeLibrary _library;
        private string _name = string.Empty;
        private string _unit = "V";
        private bool _useTable;
        private bool _autoRanges = true;
        private bool _isOpen;
        private string _error;
        private ProbeDefinition _editing;

        internal ManageProbesViewModel(ChannelProbeOptionViewModel list, ProbeLibrary library)
        {
            _list = list;
            _library = library;
            Save = new RelayCommand(() => SaveProbe());
            Delete = new RelayCommand(() => DeleteProbe(), () => _editing != null);
            Close = new RelayCommand(() => IsOpen = false);
            AddRange = new RelayCommand<object>(parameter =>
            {
                if (ProbesScalingTableViewModel.TryParse(Convert.ToString(parameter, CultureInfo.CurrentCulture), out double range))
                    Ranges.Add(range);
            });
            RemoveRange = new RelayCommand<object>(parameter => Ranges.Remove(Convert.ToDouble(parameter, CultureInfo.InvariantCulture)));
        }

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string Unit
        {
            get => _unit;
            set => SetProperty(ref _unit, value);
        }

        /// <summary>True when the table scales, false when the equation does.</summary>
        public bool UseTable
        {
            get => _useTable;
            set => SetProperty(ref _useTable, value);
        }

        public ProbesScalingEquationViewModel Equation { get; } = new ProbesScalingEquationViewModel();

        public ProbesScalingTableViewModel Table { get; } = new ProbesScalingTableViewModel();

        /// <summary>True when the ranges are the 1-2-5 series the scope's input ranges give through the probe.</summary>
        public bool AutoRanges
        {
            get => _autoRanges;
            set => SetProperty(ref _autoRanges, value);
        }

        /// <summary>The probe's own ranges, in its unit, when they are not automatic.</summary>
        public ObservableCollection<double> Ranges { get; } = new ObservableCollection<double>();

        /// <summary>Why the probe could not be saved; null when it was.</summary>
        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public ICommand Save { get; }

        public ICommand Delete { get; }

        public ICommand Close { get; }

        /// <summary>Adds the range its parameter gives (a number, or the text of one); other text adds none.</summary>
        public ICommand AddRange { get; }

        public ICommand RemoveRange { get; }

        /// <summary>Opens the editor on a custom probe, or on a new one (null).</summary>
        public void Open(ProbeDefinition probe)
        {
            _editing = probe;
            Name = probe?.Name ?? string.Empty;
            Unit = probe?.Unit ?? "V";
            UseTable = probe?.Table != null;
            Equation.Gradient = probe == null || probe.Table != null ? 1 : probe.Gradient;
            Equation.Offset = probe == null || probe.Table != null ? 0 : probe.Offset;
            Table.Load(probe?.Table);
            Ranges.Clear();
            AutoRanges = true;
            Error = null;
            ((IRelayCommand)Delete).NotifyCanExecuteChanged();
            IsOpen = true;
        }

        /// <summary>
        /// Makes the probe of the tabs, saves it in the library and puts it on the channel; sets
        /// <see cref="Error"/> and saves nothing when a tab is not valid.
        /// </summary>
        /// <returns>The probe saved, or null.</returns>
        public ProbeDefinition SaveProbe()
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Unit))
                    throw new ArgumentException("A probe needs a name and a unit.");
                var table = UseTable ? Table.GetPoints() : null;
                var probe = new ProbeDefinition(Name.Trim(), Unit.Trim(), ProbeGroup.Custom, Equation.Gradient, Equation.Offset, table,
                    AutoRanges ? null : Ranges.Where(range => range > 0).Distinct().OrderBy(range => range).ToList());
                if (probe.Ranges.Count == 0)
                    throw new ArgumentException("The probe has no range.");
                if (_editing != null && _editing.Name != probe.Name)
                    _library.DeleteCustom(_editing);
                _library.SaveCustom(probe);
                _list.Probe = probe;
                _editing = probe;
                Error = null;
                IsOpen = false;
                return probe;
            }
            catch (ArgumentException exception)
            {
                Error = exception.Message;
                return null;
            }
        }

        private void DeleteProbe()
        {
            if (_list.Probe == _editing)
                _list.Probe = _library.X1;
            _library.DeleteCustom(_editing);
            _editing = null;
            IsOpen = false;
        }
    }

    /// <summary>The scaling tab's equation: reading = gradient × volts + offset.</summary>
    public sealed partial class ProbesScalingEquationViewModel : ViewModelBase
    {
        private double _gradient = 1;
        private double _offset;

        /// <summary>Probe units a volt.</summary>
        public double Gradient
        {
            get => _gradient;
            set => SetProperty(ref _gradient, value);
        }

        /// <summary>The reading at 0 V.</summary>
        public double Offset
        {
            get => _offset;
            set => SetProperty(ref _offset, value);
        }
    }
}
