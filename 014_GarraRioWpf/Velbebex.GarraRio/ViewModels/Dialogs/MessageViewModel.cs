using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A message with an OK button. Without <see cref="Arg1"/> the text is shown as it is; with it, the text is
    /// the key of a localised format and <see cref="Arg1"/> fills its placeholder.
    /// </summary>
    public sealed partial class MessageViewModel : MessageViewModelBase
    {
        private bool _messageDismissed;

        public MessageViewModel(MessageType messageType, string messageText, string arg1 = null, string title = null)
            : base(title, messageType)
        {
            MessageText = messageText;
            Arg1 = arg1;
        }

        public string MessageText { get; }

        public string Arg1 { get; }

        /// <summary>
        /// Set when the user dismisses the message; the message has then finished.
        /// </summary>
        public bool MessageDismissed
        {
            get => _messageDismissed;
            set
            {
                if (SetProperty(ref _messageDismissed, value) && value)
                {
                    HasFinished = true;
                }
            }
        }
    }
}
