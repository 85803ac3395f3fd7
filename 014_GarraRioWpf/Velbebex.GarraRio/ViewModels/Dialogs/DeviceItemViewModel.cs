using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using Velbebex.Devices;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A unit the device selection offers: its variant, model, serial and state, and the command that opens it
    /// for the scope.
    /// </summary>
    public sealed partial class DeviceItemViewModel : ViewModelBase
    {
        private DeviceInstanceState _deviceState;

        internal DeviceItemViewModel(PS4000A device, DeviceSelectionViewModel owner)
        {
            Device = device;
            var information = device.Information;
            Variant = information.ProductType;
            Model = information.ProductFamily;
            SerialNumber = information.Batch + "/" + information.Serial;
            OpenDevice = new RelayCommand(() => owner.Open(this), () => Enabled);
        }

        internal PS4000A Device { get; }

        public string Variant { get; }

        public string Model { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// The unit's state as the selection shows it: Opened when the scope uses it, Closed when it is free,
        /// Missing when it no longer answers.
        /// </summary>
        public DeviceInstanceState DeviceState
        {
            get => _deviceState;
            internal set
            {
                if (SetProperty(ref _deviceState, value))
                {
                    RaisePropertyChanged(nameof(Enabled));
                }
            }
        }

        /// <summary>
        /// Whether the unit can be opened: it answers.
        /// </summary>
        public bool Enabled => DeviceState != DeviceInstanceState.Missing;

        /// <summary>
        /// The demonstration device, which needs no unit; the units here are all real.
        /// </summary>
        public bool IsDemo => false;

        public ICommand OpenDevice { get; }
    }
}
