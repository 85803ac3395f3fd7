using NorleFen.UI.UIMessages;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Asks the user to confirm, with "do not show this again" where the caller offers it.
    /// </summary>
    public sealed partial class ConfirmationViewModel : QuestionViewModelBase
    {
        private bool _doNotDisplayAgain;

        public ConfirmationViewModel(string title, string message, DoNotDisplayAgainOption option = DoNotDisplayAgainOption.Disallow)
            : base(title, MessageType.YesNo)
        {
            Message = message;
            CanDisplayDoNotDisplayAgain = option == DoNotDisplayAgainOption.Allow;
        }

        public string Message { get; }

        /// <summary>
        /// Whether the dialog offers "do not show this again".
        /// </summary>
        public bool CanDisplayDoNotDisplayAgain { get; }

        /// <summary>
        /// The user's "do not show this again"; only kept where the dialog offers it.
        /// </summary>
        public bool DoNotDisplayAgain
        {
            get => _doNotDisplayAgain;
            set => SetProperty(ref _doNotDisplayAgain, value && CanDisplayDoNotDisplayAgain);
        }
    }
}
