using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The update dialog's view model, which its view (registered by the program) takes. The program names no
    /// place where updates are looked for, so nothing checks for one and nothing opens the dialog.
    /// </summary>
    public sealed partial class UpdateDialogViewModel : MessageViewModelBase
    {
        public UpdateDialogViewModel()
            : base(null, MessageType.Information)
        {
            CancelCommand = new RelayCommand(Dispose);
        }

        /// <summary>
        /// Declines the update; the dialog ends.
        /// </summary>
        public ICommand CancelCommand { get; }
    }
}
