using CommunityToolkit.Mvvm.Input;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.Devices;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Shown while the scope's unit does not answer: it waits for the same unit (batch and serial) to be found
    /// again and opens it, or the user gives up (or dismisses it) and the scope goes on without a unit. Either way
    /// it ends.
    /// </summary>
    public sealed partial class DeviceLostViewModel : ViewModelBase
    {
        private readonly DeviceController _controller;
        private DeviceRecoveryStage _stage;

        public DeviceLostViewModel(DeviceController controller)
        {
            _controller = controller;
            var information = controller.Device?.Information ?? default(VelbebexDeviceInformation);
            Variant = information.ProductType;
            SerialNumber = information.Batch + "/" + information.Serial;
            CancelCommand = new RelayCommand(GiveUp, () => Stage == DeviceRecoveryStage.Searching);

            NotifyCollectionChangedEventHandler onFound = (sender, e) => AreaSynchronizer.OnMainThread(LookForTheUnit);
            controller.FoundDevices.CollectionChanged += onFound;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => controller.FoundDevices.CollectionChanged -= onFound));
            // Dismissed (a click beside the lightbox, Escape), it answers as giving up.
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(GiveUp));
            Stage = DeviceRecoveryStage.Searching;
            LookForTheUnit();
        }

        public string Variant { get; }

        public string SerialNumber { get; }

        public DeviceRecoveryStage Stage
        {
            get => _stage;
            private set => SetProperty(ref _stage, value);
        }

        /// <summary>
        /// Stops waiting; the scope goes on without a unit.
        /// </summary>
        public ICommand CancelCommand { get; }

        private void LookForTheUnit()
        {
            if (Stage != DeviceRecoveryStage.Searching)
            {
                return;
            }

            var unit = _controller.FoundDevices.FirstOrDefault(device => device != _controller.Device
                && device.State == DeviceStates.Open
                && device.Information.Batch + "/" + device.Information.Serial == SerialNumber);
            if (unit == null)
            {
                return;
            }

            _controller.Connect(unit);
            Stage = DeviceRecoveryStage.Reconnected;
            Dispose();
        }

        private void GiveUp()
        {
            if (Stage != DeviceRecoveryStage.Searching)
            {
                return;
            }

            _controller.Disconnect();
            Stage = DeviceRecoveryStage.Abandoned;
            Dispose();
        }
    }
}
