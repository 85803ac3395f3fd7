using CommunityToolkit.Mvvm.Input;
using System.Diagnostics;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;
using Velbebex.Common.Types.Tracer;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// What the update check found.
    /// </summary>
    public enum UpdateCheckState
    {
        Checking,

        /// <summary>No update server answers.</summary>
        NoServerReachable,
    }

    /// <summary>
    /// Checks for a later version of the program. The update service is not part of this source and the program
    /// names no server of its own, so no server is reachable, and the dialog says so.
    /// </summary>
    public sealed partial class UpdateDialogViewModel : MessageViewModelBase
    {
        private UpdateCheckState _state;

        public UpdateDialogViewModel()
            : base(null, MessageType.Information)
        {
            CancelCommand = new RelayCommand(Dispose);
        }

        public UpdateCheckState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// Declines the update; the dialog ends.
        /// </summary>
        public ICommand CancelCommand { get; }

        /// <summary>
        /// Looks for the update service; <see cref="State"/> holds what it found.
        /// </summary>
        public void Check()
        {
            State = UpdateCheckState.Checking;
            ReactiveTracer.WriteLine(TraceLevel.Info, "Update check: no update server is reachable.", "Update");
            State = UpdateCheckState.NoServerReachable;
        }
    }
}
