using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.Devices;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Lists the units found (<see cref="DeviceController.FoundDevices"/>; Refresh looks for another) and opens
    /// the one the user picks for the scope. The dialog ends when a unit is open or the user closes it.
    /// </summary>
    public sealed partial class DeviceSelectionViewModel : ViewModelBase
    {
        private readonly DeviceController _controller;
        private bool _dialogOpen;
        private bool _opening;

        public DeviceSelectionViewModel(DeviceController controller)
        {
            _controller = controller;
            RefreshCommand = new RelayCommand(() =>
            {
                _controller.FindDevices();
                Refresh();
            }, () => !Opening);
            CloseCommand = new RelayCommand(Close);
            NotifyCollectionChangedEventHandler onFound = (sender, e) => AreaSynchronizer.OnMainThread(Refresh);
            _controller.FoundDevices.CollectionChanged += onFound;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => _controller.FoundDevices.CollectionChanged -= onFound));
            Refresh();
        }

        public ObservableCollection<DeviceItemViewModel> Devices { get; } = new ObservableCollection<DeviceItemViewModel>();

        /// <summary>
        /// Whether the dialog is shown; set false when its window closes (e.g. by Escape).
        /// </summary>
        public bool DialogOpen
        {
            get => _dialogOpen;
            set => SetProperty(ref _dialogOpen, value);
        }

        /// <summary>
        /// True while a unit is being opened.
        /// </summary>
        public bool Opening
        {
            get => _opening;
            private set => SetProperty(ref _opening, value);
        }

        /// <summary>
        /// The unit opened; null until one is.
        /// </summary>
        public DeviceItemViewModel OpenedDevice { get; private set; }

        public ICommand RefreshCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// Lists the units found again, each with its state now.
        /// </summary>
        public void Refresh()
        {
            var found = _controller.FoundDevices.ToList();
            foreach (var gone in Devices.Where(item => !found.Contains(item.Device)).ToList())
            {
                Devices.Remove(gone);
                gone.Dispose();
            }

            foreach (var device in found)
            {
                var item = Devices.FirstOrDefault(existing => existing.Device == device);
                if (item == null)
                {
                    item = new DeviceItemViewModel(device, this);
                    Devices.Add(item);
                }

                item.DeviceState = StateOf(device);
            }
        }

        /// <summary>
        /// Opens <paramref name="item"/> for the scope in place of the unit it had, and ends the dialog.
        /// </summary>
        internal void Open(DeviceItemViewModel item)
        {
            if (Opening || IsDisposed || !item.Enabled)
            {
                return;
            }

            Opening = true;
            try
            {
                if (_controller.Device != null && _controller.Device != item.Device)
                {
                    _controller.Disconnect();
                }

                _controller.Connect(item.Device);
                OpenedDevice = item;
            }
            finally
            {
                Opening = false;
            }

            Refresh();
            Close();
        }

        private DeviceInstanceState StateOf(PS4000A device)
        {
            var state = device.State;
            if (state == DeviceStates.Disconnected || state == DeviceStates.Closed)
            {
                return DeviceInstanceState.Missing;
            }

            return device == _controller.Device ? DeviceInstanceState.Opened : DeviceInstanceState.Closed;
        }

        private void Close()
        {
            DialogOpen = false;
            Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            foreach (var item in Devices)
            {
                item.Dispose();
            }
        }
    }
}
