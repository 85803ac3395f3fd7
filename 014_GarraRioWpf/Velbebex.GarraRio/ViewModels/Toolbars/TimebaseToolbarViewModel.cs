using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive;
using Velbebex.MVVM.Base;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The timebase toolbar: the time a division of the display spans; up and down step it through the
    /// timebase's 1-2-5 choices, which set the capture's samples as the timebase options do, and a click on it
    /// opens the timebase options.
    /// </summary>
    public sealed partial class TimebaseToolbarViewModel : ViewModelBase
    {
        private static readonly EngineeringUnit SecondsPerDivision = new EngineeringUnit("s/div", "Seconds per division", true);

        /// <summary>The times a division can span: the timebase options' choices.</summary>
        private static readonly IReadOnlyList<double> Steps = TimebaseSettings.TimePerDivisionChoices;

        private readonly DeviceController _controller;
        private readonly RelayCommand _up;
        private readonly RelayCommand _down;

        public TimebaseToolbarViewModel(DeviceController controller, Action showPanel)
        {
            _controller = controller;
            _up = new RelayCommand(() => Step(1), () => StepIndex(1) != null);
            _down = new RelayCommand(() => Step(-1), () => StepIndex(-1) != null);
            ShowPanel = new RelayCommand(showPanel);
        }

        /// <summary>Seconds a division spans.</summary>
        public double TimePerDivision => Timebase.TimePerDivision;

        /// <summary>E.g. "100 µs/div".</summary>
        public string TimebaseText => new EngineeringNumber((float)TimePerDivision, SecondsPerDivision).ToString(3, true, false);

        /// <summary>A longer time a division.</summary>
        public ICommand Up => _up;

        /// <summary>A shorter time a division.</summary>
        public ICommand Down => _down;

        public ICommand ShowPanel { get; }

        private TimebaseSettings Timebase => _controller.ScopeModel.Timebase;

        private void Step(int direction)
        {
            var index = StepIndex(direction);
            if (index == null)
                return;
            Timebase.TimePerDivision = Steps[index.Value];
            // The samples within the device's limits, as the timebase options set them.
            _controller.UpdateTimebase();
            Invalidate();
            _up.NotifyCanExecuteChanged();
            _down.NotifyCanExecuteChanged();
        }

        /// <summary>The choice after (or before) the time a division now, which need not be a choice itself.</summary>
        private int? StepIndex(int direction)
        {
            var now = TimePerDivision;
            var index = direction > 0
                ? Steps.ToList().FindIndex(step => step > now * (1 + 1e-6))
                : Steps.ToList().FindLastIndex(step => step < now * (1 - 1e-6));
            return index < 0 ? (int?)null : index;
        }
    }
}
