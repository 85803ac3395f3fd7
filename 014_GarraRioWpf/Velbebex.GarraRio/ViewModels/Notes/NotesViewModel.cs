using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Notes
{
    /// <summary>
    /// The notes on the capture the scope shows: the capture keeps them and its .pssx file holds them, so a new
    /// capture starts without notes and a file loaded shows its own. The view asks here for the height its
    /// text needs.
    /// </summary>
    public sealed partial class NotesViewModel : ViewModelBase
    {
        private readonly ScopeModel _scope;
        private double _sizeRatio = 1;

        public NotesViewModel(DeviceController controller)
        {
            _scope = controller.ScopeModel;
            RatioChangeRequest = new RelayCommand<object>(ratio => SizeRatio = (double)ratio, ratio => ratio is double);
            controller.ScopeModel.WaveformChanged += (sender, e) => AreaSynchronizer.OnMainThread(() => RaisePropertyChanged(nameof(Text)));
        }

        /// <summary>The notes; empty, and kept nowhere, while the scope shows no capture.</summary>
        public string Text
        {
            get => _scope.Waveform?.Notes ?? string.Empty;
            set
            {
                if (_scope.Waveform == null || _scope.Waveform.Notes == value)
                    return;
                _scope.Waveform.Notes = value ?? string.Empty;
                RaisePropertyChanged();
            }
        }

        /// <summary>The height the notes asked for last, as a share of their viewport's height now.</summary>
        public double SizeRatio
        {
            get => _sizeRatio;
            private set => SetProperty(ref _sizeRatio, value);
        }

        /// <summary>Asks for a height: the parameter is the ratio of the height needed to the height now.</summary>
        public ICommand RatioChangeRequest { get; }
    }
}
