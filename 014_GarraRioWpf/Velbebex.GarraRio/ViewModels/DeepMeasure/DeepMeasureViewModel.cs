using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Velbebex.GarraRio;
using Velbebex.GarraRio.DeepMeasure;
using Velbebex.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.DeepMeasure
{
    /// <summary>
    /// Deep measure: while enabled, a table of every cycle of the cycle decoder's input channel in the capture's
    /// latest buffer (or only those between the time rulers of the scope display's selected graph), made again on
    /// each capture, file loaded and change of its options or of those rulers.
    /// </summary>
    public sealed partial class DeepMeasureViewModel : ViewModelBase
    {
        private readonly ScopeModel _scope;
        private bool _enabled;
        private string _channel = "A";
        private double _hysteresis = MeasurementCalculator.DefaultHysteresis;
        private bool _betweenTimeRulers;
        private double _rulerStart;
        private double _rulerEnd;
        private IReadOnlyList<DeepMeasureCycle> _cycles = new DeepMeasureCycle[0];

        /// <param name="display">The scope display whose selected graph's time rulers give <see cref="RulerStart"/> and <see cref="RulerEnd"/>.</param>
        public DeepMeasureViewModel(DeviceController controller, MainViewportGridViewModel display)
        {
            _scope = controller.ScopeModel;
            controller.ScopeModel.BufferAdded += buffer => AreaSynchronizer.OnMainThread(Refresh);
            controller.Reactive.Loader.AmResumeRequested += waveforms => AreaSynchronizer.OnMainThread(Refresh);
            display.FollowTimeRulers((start, end) =>
            {
                RulerStart = start;
                RulerEnd = end;
            });
        }

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value);
        }

        /// <summary>The channels the cycles can be found on.</summary>
        public IReadOnlyList<string> Channels => _scope.Channels.Select(settings => settings.Name).ToList();

        /// <summary>The cycle decoder's input: the channel whose cycles the table lists.</summary>
        public string Channel
        {
            get => _channel;
            set => Set(ref _channel, value);
        }

        /// <summary>The band around the middle level an edge crosses, in percent of the span.</summary>
        public double Hysteresis
        {
            get => _hysteresis;
            set => Set(ref _hysteresis, value);
        }

        /// <summary>Whether only the cycles between the time rulers are listed.</summary>
        public bool BetweenTimeRulers
        {
            get => _betweenTimeRulers;
            set => Set(ref _betweenTimeRulers, value);
        }

        /// <summary>The first time ruler's time from the trigger, in seconds, as the rulers set it.</summary>
        public double RulerStart
        {
            get => _rulerStart;
            set => Set(ref _rulerStart, value);
        }

        public double RulerEnd
        {
            get => _rulerEnd;
            set => Set(ref _rulerEnd, value);
        }

        /// <summary>The table's rows; empty while deep measure is off or finds no whole cycle.</summary>
        public IReadOnlyList<DeepMeasureCycle> Cycles
        {
            get => _cycles;
            private set => SetProperty(ref _cycles, value);
        }

        public void Refresh()
        {
            var buffer = _scope.Waveform?.LatestBuffer;
            if (!Enabled || buffer == null || buffer.Channels.All(c => c.Name != Channel))
            {
                Cycles = new DeepMeasureCycle[0];
                return;
            }

            Cycles = BetweenTimeRulers
                ? DeepMeasureCycle.Find(buffer, Channel, Hysteresis, Math.Min(RulerStart, RulerEnd), Math.Max(RulerStart, RulerEnd))
                : DeepMeasureCycle.Find(buffer, Channel, Hysteresis);
        }

        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (SetProperty(ref field, value, propertyName))
                Refresh();
        }
    }

    /// <summary>
    /// Deep measure's entry in the properties sheet while it is enabled: pressing it shows deep measure's panel.
    /// </summary>
    public sealed partial class DeepMeasureGroupViewModel : PanelGroupViewModelBase
    {
        internal DeepMeasureGroupViewModel(ICommand showPanel)
            : base(showPanel)
        {
        }

        public override string TitleResourceId => "DeepMeasure_Title";
    }
}
