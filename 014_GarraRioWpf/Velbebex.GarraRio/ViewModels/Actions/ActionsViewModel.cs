using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Masks;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Actions
{
    /// <summary>
    /// The actions on events: each capture, a capture that fails a mask, a measurement that fails its limits.
    /// Running a program is refused unless the user allows external code.
    /// </summary>
    public sealed partial class ActionsViewModel : ViewModelBase
    {
        private bool _allowExternalCode;
        private string _lastError;

        public ActionsViewModel(DeviceController controller, MeasurementsViewModel measurements, MasksViewModel masks)
        {
            Controller = controller;
            AddActionCommand = new RelayCommand(() => Add());
            controller.ScopeModel.BufferAdded += buffer => AreaSynchronizer.OnMainThread(() => Raise(ActionEventType.Capture));
            if (masks != null)
                masks.MaskFailed += () => Raise(ActionEventType.MaskFail);
            if (measurements != null)
                measurements.LimitFailed += () => Raise(ActionEventType.MeasurementLimitFail);
        }

        internal DeviceController Controller { get; }

        public ObservableCollection<ActionViewModel> Actions { get; } = new ObservableCollection<ActionViewModel>();

        /// <summary>Whether actions may run programs.</summary>
        public bool AllowExternalCode
        {
            get => _allowExternalCode;
            set => SetProperty(ref _allowExternalCode, value);
        }

        /// <summary>Why the last callback that failed did (a key among the program's strings, or the failure's text).</summary>
        public string LastError
        {
            get => _lastError;
            internal set => SetProperty(ref _lastError, value);
        }

        /// <summary>
        /// The names of the serial decoders an export can write (the registrations give the serial decoding's).
        /// </summary>
        public Func<IEnumerable<string>> DecoderNames { get; set; }

        /// <summary>
        /// Writes the data of the decoders named to a file (the registrations give the serial decoding's export).
        /// Without it an export action fails with Actions_NoDecoderData.
        /// </summary>
        public Action<IReadOnlyList<string>, string> DecoderExporter { get; set; }

        public ICommand AddActionCommand { get; }

        public ActionViewModel Add()
        {
            var action = new ActionViewModel(this, "Action " + (Actions.Count + 1));
            Actions.Add(action);
            return action;
        }

        internal void Remove(ActionViewModel action)
        {
            if (Actions.Remove(action))
                action.Dispose();
        }

        /// <summary>Runs the enabled actions that follow <paramref name="type"/>.</summary>
        public void Raise(ActionEventType type)
        {
            foreach (var action in Actions.Where(action => action.Enabled && action.Event == type).ToList())
                action.Run();
        }
    }
}
