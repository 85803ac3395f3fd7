using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Lists what failed a check (one line an error) and asks whether to go on all the same. Yes or Cancel
    /// answers and ends it; <see cref="Confirmed"/> holds the answer.
    /// </summary>
    public sealed partial class ValidationConfirmationViewModel : MessageViewModelBase
    {
        public ValidationConfirmationViewModel(string title, IReadOnlyList<string> errors)
            : base(title, MessageType.Warning)
        {
            Errors = errors;
            Yes = new RelayCommand(() => Answer(true));
            Cancel = new RelayCommand(() => Answer(false));
        }

        /// <summary>
        /// What failed, one entry a line (the sub-error views).
        /// </summary>
        public IReadOnlyList<string> Errors { get; }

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
