using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Actions.ActionCallbacks;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>The events an action can follow.</summary>
    public enum ActionEventType
    {
        /// <summary>Each capture.</summary>
        Capture,

        /// <summary>A capture that fails a mask.</summary>
        MaskFail,

        /// <summary>A capture whose measurement fails its limits.</summary>
        MeasurementLimitFail
    }

    /// <summary>
    /// An action: when its event happens (and it is enabled), its callbacks run in order.
    /// </summary>
    public sealed partial class ActionViewModel : ViewModelBase
    {
        private readonly ActionsViewModel _actions;
        private string _name;
        private bool _enabled = true;
        private ActionEventType _event;

        internal ActionViewModel(ActionsViewModel actions, string name)
        {
            _actions = actions;
            _name = name;
            Events = ((ActionEventType[])Enum.GetValues(typeof(ActionEventType))).Select(type => new ActionEventSelectionItemViewModel(this, type)).ToList();
            Callbacks = new ActionCallbacksViewModel(actions);
            RemoveCommand = new RelayCommand(() => actions.Remove(this));
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool Enabled
        {
            get => _enabled;
            set => SetProperty(ref _enabled, value);
        }

        public ActionEventType Event
        {
            get => _event;
            set
            {
                if (!SetProperty(ref _event, value))
                    return;
                foreach (var item in Events)
                    item.Invalidate();
            }
        }

        /// <summary>The entries of the event selection's popup.</summary>
        public IReadOnlyList<ActionEventSelectionItemViewModel> Events { get; }

        public ActionCallbacksViewModel Callbacks { get; }

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// Runs every callback; one that fails is traced and reported (<see cref="ActionsViewModel.LastError"/>),
        /// and the others still run.
        /// </summary>
        internal void Run()
        {
            foreach (var callback in Callbacks.Items.ToList())
            {
                try
                {
                    callback.Execute();
                }
                catch (Exception exception)
                {
                    Tracer.WriteException(TraceLevel.Warning, "GarraRio: the action " + Name + " could not " + callback.Type + ".", exception);
                    _actions.LastError = exception.Message;
                }
            }
        }
    }

    /// <summary>An entry of the event selection: picks the event the action follows.</summary>
    public sealed partial class ActionEventSelectionItemViewModel : ViewModelBase
    {
        private readonly ActionViewModel _action;

        internal ActionEventSelectionItemViewModel(ActionViewModel action, ActionEventType type)
        {
            _action = action;
            Type = type;
            SelectCommand = new RelayCommand(() => action.Event = type);
        }

        public ActionEventType Type { get; }

        public string NameResourceId => "Actions_Event_" + Type;

        public bool IsSelected => _action.Event == Type;

        public ICommand SelectCommand { get; }
    }
}
