using Velbebex.Common.Types.Messaging;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The base of the dialogs that tell the user something and end: messages, confirmations, progress. The
    /// dialog service shows none that has already finished.
    /// </summary>
    public abstract partial class MessageViewModelBase : ViewModelBase
    {
        private bool _hasFinished;

        protected MessageViewModelBase(string title, MessageType messageType)
        {
            Title = title;
            MessageType = messageType;
        }

        public string Title { get; }

        public MessageType MessageType { get; }

        /// <summary>
        /// True once the dialog has done its work or the user has answered it; its view then closes.
        /// </summary>
        public bool HasFinished
        {
            get => _hasFinished;
            protected set => SetProperty(ref _hasFinished, value);
        }
    }
}
