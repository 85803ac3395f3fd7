using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Actions.ActionCallbacks;
using Velbebex.ViewModels.Base;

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
        private readonly BehaviorSubject<ActionEventType> _event = new BehaviorSubject<ActionEventType>(ActionEventType.Capture);

        internal ActionViewModel(ActionsViewModel actions, string name)
        {
            _actions = actions;
            _name = name;
            Events = ((ActionEventType[])Enum.GetValues(typeof(ActionEventType)))
                .Select(type => ShouldDispose(new SynchronizedChoiceItemViewModel<ActionEventType>(Velbebex.MVVM.Resources.Localizer.Text("Actions_Event_" + type), type, _event, value => Event = value)))
                .ToList();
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
            get => _event.Value;
            set
            {
                if (_event.Value == value)
                    return;
                _event.OnNext(value);
                RaisePropertyChanged();
            }
        }

        /// <summary>The entries of the event selection's popup, the event followed selected.</summary>
        public IReadOnlyList<SynchronizedChoiceItemViewModel<ActionEventType>> Events { get; }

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
}
