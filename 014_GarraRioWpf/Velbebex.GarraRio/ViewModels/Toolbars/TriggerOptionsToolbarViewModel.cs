using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The trigger toolbar: the channel that triggers (none, then the channels); up and down choose it, and
    /// a click on it opens the trigger options.
    /// </summary>
    public sealed partial class TriggerOptionsToolbarViewModel : ViewModelBase
    {
        private readonly ScopeModel _model;
        private readonly RelayCommand _up;
        private readonly RelayCommand _down;

        public TriggerOptionsToolbarViewModel(ScopeModel model, Action showPanel)
        {
            _model = model;
            Sources = new string[] { null }.Concat(model.Channels.Select(channel => channel.Name)).ToList();
            _up = new RelayCommand(() => Step(1), () => SourceIndex < Sources.Count - 1);
            _down = new RelayCommand(() => Step(-1), () => SourceIndex > 0);
            ShowPanel = new RelayCommand(showPanel);
        }

        /// <summary>The sources the toolbar offers: null for none (the capture starts at once), then the channels.</summary>
        public IReadOnlyList<string> Sources { get; }

        /// <summary>The channel that triggers; null for none.</summary>
        public string Source => _model.Trigger.Source;

        /// <summary>The trigger level in the source channel's unit.</summary>
        public double Level => _model.Trigger.Level;

        public ICommand Up => _up;

        public ICommand Down => _down;

        public ICommand ShowPanel { get; }

        private int SourceIndex => Math.Max(0, Sources.ToList().IndexOf(_model.Trigger.Source));

        private void Step(int direction)
        {
            _model.Trigger.Source = Sources[Math.Max(0, Math.Min(Sources.Count - 1, SourceIndex + direction))];
            Invalidate();
            _up.NotifyCanExecuteChanged();
            _down.NotifyCanExecuteChanged();
        }
    }
}
