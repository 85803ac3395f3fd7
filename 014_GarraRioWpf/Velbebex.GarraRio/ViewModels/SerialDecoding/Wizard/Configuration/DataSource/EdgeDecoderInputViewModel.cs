using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio.Reactive.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// One input of a decoder (one of the plug-in's channels): the scope channel it reads and the threshold
    /// between its low and high levels.
    /// </summary>
    public sealed partial class EdgeDecoderInputViewModel : ViewModelBase
    {
        private readonly IProtocolChannelDefinition _channel;
        private readonly SerialDecoderSettings _settings;

        public EdgeDecoderInputViewModel(int number, IProtocolChannelDefinition channel, IEnumerable<string> dataSources, SerialDecoderSettings settings)
        {
            Number = number;
            _channel = channel;
            _settings = settings;
            DataSources = dataSources.Select(name => new SerialDecodingDataSourceItemViewModel(this, name)).ToList();
        }

        /// <summary>The plug-in's channel number.</summary>
        public int Number { get; }

        /// <summary>The plug-in's name for the input (as "Data", "Clock").</summary>
        public string Label => _channel.DisplayName;

        /// <summary>An optional input may read no channel.</summary>
        public bool IsOptional => _channel.IsOptional;

        /// <summary>The scope channels the input can read.</summary>
        public IReadOnlyList<SerialDecodingDataSourceItemViewModel> DataSources { get; }

        /// <summary>The name of the channel the input reads; null for none.</summary>
        public string Source
        {
            get => _settings.Sources.TryGetValue(Number, out string source) ? source : null;
            set
            {
                if (value == null)
                    _settings.Sources.Remove(Number);
                else
                    _settings.Sources[Number] = value;
                RaisePropertyChanged();
                foreach (var item in DataSources)
                    item.Invalidate();
            }
        }

        /// <summary>
        /// The threshold in volts: the one set here, else the plug-in's own; null while neither is, when the
        /// engine takes the middle of the signal's range.
        /// </summary>
        public double? Threshold
        {
            get
            {
                if (_settings.Options.TryGetValue(ThresholdKey, out string own))
                    return double.Parse(own, CultureInfo.InvariantCulture);
                return float.IsNaN(_channel.Threshold1) ? (double?)null : _channel.Threshold1;
            }
            set
            {
                if (value == null)
                    _settings.Options.Remove(ThresholdKey);
                else
                    _settings.Options[ThresholdKey] = value.Value.ToString("R", CultureInfo.InvariantCulture);
                RaisePropertyChanged();
            }
        }

        private string ThresholdKey => "threshold." + Number.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A scope channel in an input's list of data sources; choosing it makes the input read it.
    /// </summary>
    public sealed partial class SerialDecodingDataSourceItemViewModel : ViewModelBase
    {
        private readonly EdgeDecoderInputViewModel _input;

        public SerialDecodingDataSourceItemViewModel(EdgeDecoderInputViewModel input, string name)
        {
            _input = input;
            Name = name;
            Choose = new RelayCommand(() => _input.Source = Name);
        }

        public string Name { get; }

        public bool IsSelected => _input.Source == Name;

        public ICommand Choose { get; }
    }
}
