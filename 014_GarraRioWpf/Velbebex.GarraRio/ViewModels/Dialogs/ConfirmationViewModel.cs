using System.Windows.Input;
using NorleFen.UI.UIMessages;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Asks the user to confirm. Yes or Cancel answers and ends it (the view closes as the view model is
    /// disposed); <see cref="Confirmed"/> holds the answer.
    /// </summary>
    public sealed partial class ConfirmationViewModel : MessageViewModelBase
    {
        private bool _doNotDisplayAgain;

        public ConfirmationViewModel(string title, string message, DoNotDisplayAgainOption option = DoNotDisplayAgainOption.Deny)
            : base(title, MessageType.YesNo)
        {
            Message = message;
            CanDisplayDoNotDisplayAgain = option == DoNotDisplayAgainOption.Allow;
            Yes = new RelayCommand(() => Answer(true));
            Cancel = new RelayCommand(() => Answer(false));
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

        /// <summary>
        /// True when the user answered Yes.
        /// </summary>
        public bool Confirmed { get; private set; }

        public ICommand Yes { get; }

        public ICommand Cancel { get; }

        private void Answer(bool confirmed)
        {
            if (HasFinished)
            {
                return;
            }

            Confirmed = confirmed;
            HasFinished = true;
            Dispose();
        }
    }
}
