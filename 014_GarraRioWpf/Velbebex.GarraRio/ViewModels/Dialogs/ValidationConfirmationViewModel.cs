using System.Collections.Generic;
using Velbebex.Common.Types.Messaging;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Lists what failed a check (one line an error) and asks whether to go on all the same.
    /// </summary>
    public sealed partial class ValidationConfirmationViewModel : QuestionViewModelBase
    {
        public ValidationConfirmationViewModel(string title, IReadOnlyList<string> errors)
            : base(title, MessageType.Warning)
        {
            Errors = errors;
        }

        /// <summary>
        /// What failed, one entry a line (the sub-error views).
        /// </summary>
        public IReadOnlyList<string> Errors { get; }
    }
}
