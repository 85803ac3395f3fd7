using CommunityToolkit.Mvvm.Input;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// A dialog the user answers Yes or Cancel: the answer ends it (its view closes as the view model is
    /// disposed) and <see cref="Confirmed"/> holds it.
    /// </summary>
    public abstract partial class QuestionViewModelBase : MessageViewModelBase
    {
        protected QuestionViewModelBase(string title, MessageType messageType)
            : base(title, messageType)
        {
            Yes = new RelayCommand(() => Answer(true));
            Cancel = new RelayCommand(() => Answer(false));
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
