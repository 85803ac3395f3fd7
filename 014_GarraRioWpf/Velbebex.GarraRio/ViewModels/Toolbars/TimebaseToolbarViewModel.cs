using System;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The timebase toolbar: the time a division of the display spans; up and down step it through 1, 2, 5
    /// in each decade by setting the scope's sample rate, and a click on it opens the timebase options.
    /// </summary>
    public sealed partial class TimebaseToolbarViewModel : ViewModelBase
    {
        /// <summary>The divisions across the display.</summary>
        public const int Divisions = 10;

        private static readonly EngineeringUnit SecondsPerDivision = new EngineeringUnit("s/div", "Seconds per division", true);

        /// <summary>The times a division can span, from 1 ns to 5000 s.</summary>
        private static readonly double[] Steps = Enumerable.Range(-9, 13)
            .SelectMany(exponent => new[] { 1, 2, 5 }.Select(mantissa => mantissa * Math.Pow(10, exponent)))
            .ToArray();

        private readonly ScopeModel _model;
        private readonly RelayCommand _up;
        private readonly RelayCommand _down;

        public TimebaseToolbarViewModel(ScopeModel model, Action showPanel)
        {
            _model = model;
            _up = new RelayCommand(() => Step(1), () => StepIndex(1) != null);
            _down = new RelayCommand(() => Step(-1), () => StepIndex(-1) != null);
            ShowPanel = new RelayCommand(showPanel);
        }

        /// <summary>Seconds a division spans: the samples of a buffer at the sample rate, over the divisions.</summary>
        public double TimePerDivision => _model.Timebase.SampleCount / _model.Timebase.SampleRate / Divisions;

        /// <summary>E.g. "100 µs/div".</summary>
        public string TimebaseText => new EngineeringNumber((float)TimePerDivision, SecondsPerDivision).ToString(3, true, false);

        /// <summary>A longer time a division.</summary>
        public ICommand Up => _up;

        /// <summary>A shorter time a division.</summary>
        public ICommand Down => _down;

        public ICommand ShowPanel { get; }

        private void Step(int direction)
        {
            var index = StepIndex(direction);
            if (index == null)
                return;
            _model.Timebase.SampleRate = _model.Timebase.SampleCount / (Steps[index.Value] * Divisions);
            Invalidate();
            _up.NotifyCanExecuteChanged();
            _down.NotifyCanExecuteChanged();
        }

        /// <summary>The step after (or before) the time a division now, which need not be a step itself.</summary>
        private int? StepIndex(int direction)
        {
            var now = TimePerDivision;
            var index = direction > 0
                ? Array.FindIndex(Steps, step => step > now * (1 + 1e-9))
                : Array.FindLastIndex(Steps, step => step < now * (1 - 1e-9));
            return index < 0 ? (int?)null : index;
        }
    }
}
