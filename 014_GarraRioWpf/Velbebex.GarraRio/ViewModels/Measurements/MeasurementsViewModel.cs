using System;
using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio;
using Velbebex.Measurements;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The measurements on the scope's channels: the groups the user adds them from, their lozenges (measured
    /// again on each capture and each file loaded), and measurement logging.
    /// </summary>
    public sealed partial class MeasurementsViewModel : ViewModelBase
    {
        private static readonly MeasurementType[] Basic =
        {
            MeasurementType.Frequency, MeasurementType.CycleTime, MeasurementType.Maximum, MeasurementType.Minimum,
            MeasurementType.PeakToPeak, MeasurementType.DcAverage
        };

        private readonly DeviceController _controller;
        private string _selectedChannel = "A";

        public MeasurementsViewModel(DeviceController controller)
        {
            _controller = controller;
            MainGrid = new MeasurementMainGridViewModel(ResetStatistics);
            Groups = new[]
            {
                Group("Measurements_Group_Time", MeasurementType.Frequency, MeasurementType.CycleTime, MeasurementType.DutyCycle,
                    MeasurementType.HighPulseWidth, MeasurementType.LowPulseWidth, MeasurementType.RiseTime, MeasurementType.FallTime),
                Group("Measurements_Group_Amplitude", MeasurementType.Maximum, MeasurementType.Minimum, MeasurementType.PeakToPeak,
                    MeasurementType.DcAverage, MeasurementType.AcRms, MeasurementType.TrueRms)
            };
            controller.ScopeModel.BufferAdded += buffer => AreaSynchronizer.OnMainThread(OnCaptured);
            controller.Reactive.Loader.AmResumeRequested += waveforms => AreaSynchronizer.OnMainThread(Refresh);
        }

        /// <summary>
        /// Raised after a capture whose latest value of a measurement fails its limits.
        /// </summary>
        public event Action LimitFailed;

        /// <summary>The channels a measurement can be made on.</summary>
        public IReadOnlyList<string> Channels => _controller.ScopeModel.Channels.Select(settings => settings.Name).ToList();

        /// <summary>The channel a measurement added from <see cref="Groups"/> is made on.</summary>
        public string SelectedChannel
        {
            get => _selectedChannel;
            set => SetProperty(ref _selectedChannel, value);
        }

        public IReadOnlyList<MeasurementGroupViewModel> Groups { get; }

        public MeasurementMainGridViewModel MainGrid { get; }

        public MeasurementLoggingViewModel Logging { get; } = new MeasurementLoggingViewModel();

        /// <summary>
        /// Adds a measurement on <see cref="SelectedChannel"/>, measured at once; its lozenge opens its settings
        /// when it is shown.
        /// </summary>
        public MeasurementLozengeViewModel Add(MeasurementType type)
        {
            var lozenge = new MeasurementLozengeViewModel(this, type, SelectedChannel) { ShouldAutoPop = true };
            lozenge.Update(_controller.ScopeModel.Waveform);
            MainGrid.AllLozenges.Add(lozenge);
            return lozenge;
        }

        public void Remove(MeasurementLozengeViewModel lozenge)
        {
            if (MainGrid.AllLozenges.Remove(lozenge))
                lozenge.Dispose();
        }

        /// <summary>Measures the capture the scope shows again.</summary>
        public void Refresh()
        {
            foreach (var lozenge in MainGrid.AllLozenges)
                lozenge.Update(_controller.ScopeModel.Waveform);
        }

        /// <summary>Starts every measurement's statistics again from the latest buffer of the capture shown.</summary>
        private void ResetStatistics()
        {
            foreach (var lozenge in MainGrid.AllLozenges)
                lozenge.ResetStatistics(_controller.ScopeModel.Waveform);
        }

        private void OnCaptured()
        {
            Refresh();
            var lozenges = MainGrid.AllLozenges.ToList();
            Logging.Log(lozenges);
            if (lozenges.Any(lozenge => lozenge.IsFailed))
                LimitFailed?.Invoke();
        }

        private MeasurementGroupViewModel Group(string nameResourceId, params MeasurementType[] types)
        {
            return new MeasurementGroupViewModel(nameResourceId, types.Select(type => new MeasurementAddViewModel(this, type, Basic.Contains(type))));
        }
    }
}
