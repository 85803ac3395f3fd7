using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Checks once a second that the scope's unit still answers, and shows the device-lost dialog when it
    /// stops; one dialog a loss.
    /// </summary>
    public sealed partial class DeviceConnectionMonitor : IDisposable
    {
        private readonly DeviceController _controller;
        private readonly Action<ViewModelBase> _show;
        private IDisposable _timer;

        /// <param name="show">Shows the device-lost dialog (in the main window's lightbox).</param>
        public DeviceConnectionMonitor(DeviceController controller, Action<ViewModelBase> show)
        {
            _controller = controller;
            _show = show;
        }

        /// <summary>
        /// Starts the checks on <paramref name="scheduler"/>.
        /// </summary>
        public void Start(IScheduler scheduler)
        {
            _timer = Observable.Interval(TimeSpan.FromSeconds(1), scheduler).Subscribe(tick => Check());
        }

        /// <summary>
        /// Checks the unit; when it has stopped answering, shows the device-lost dialog until the unit is back
        /// or the user gives up.
        /// </summary>
        public void Check()
        {
            if (_controller.Device == null || _controller.ScopeModel.State == DeviceInstanceState.Missing || _controller.CheckConnection())
            {
                return;
            }

            var viewModel = new DeviceLostViewModel(_controller);
            if (!viewModel.IsDisposed)
            {
                _show(viewModel);
            }
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
