using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using NorleFen.Triggers;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The trigger toolbar: the trigger's mode, type, source, direction and level; up and down step the mode
    /// (none, auto, repeat, single), which reaches the device's trigger as the trigger options do, and a click on
    /// it opens the trigger options.
    /// </summary>
    public sealed partial class TriggerOptionsToolbarViewModel : ViewModelBase
    {
        private static readonly IReadOnlyList<TriggerMode> Modes = (TriggerMode[])Enum.GetValues(typeof(TriggerMode));

        private readonly ScopeModel _model;
        private readonly RelayCommand _up;
        private readonly RelayCommand _down;

        public TriggerOptionsToolbarViewModel(ScopeModel model, Action showPanel)
        {
            _model = model;
            _up = new RelayCommand(() => Step(1), () => ModeIndex < Modes.Count - 1);
            _down = new RelayCommand(() => Step(-1), () => ModeIndex > 0);
            ShowPanel = new RelayCommand(showPanel);
        }

        public TriggerMode Mode => _model.Trigger.Mode;

        public TriggerType Type => _model.Trigger.Type;

        /// <summary>The channel chosen to trigger on.</summary>
        public string Source => _model.Trigger.TriggerSource;

        public ReactiveTriggerThresholdDirection Direction => _model.Trigger.ThresholdDirection;

        /// <summary>The trigger level in the source channel's unit.</summary>
        public double Level => _model.Trigger.Level;

        public ICommand Up => _up;

        public ICommand Down => _down;

        public ICommand ShowPanel { get; }

        private int ModeIndex => Modes.ToList().IndexOf(_model.Trigger.Mode);

        private void Step(int direction)
        {
            _model.Trigger.Mode = Modes[Math.Max(0, Math.Min(Modes.Count - 1, ModeIndex + direction))];
            _model.Trigger.Apply();
            Invalidate();
            _up.NotifyCanExecuteChanged();
            _down.NotifyCanExecuteChanged();
        }
    }
}
