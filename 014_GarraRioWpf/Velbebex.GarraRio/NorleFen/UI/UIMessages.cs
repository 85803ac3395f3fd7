using System;
using Velbebex.Common.Types.Messaging;

namespace NorleFen.UI.UIMessages
{
    /// <summary>
    /// Whether a confirmation offers "do not show this again".
    /// </summary>
    public enum DoNotDisplayAgainOption
    {
        Allow,
        Disallow,
    }

    /// <summary>
    /// Shows messages and confirmations to the user.
    /// </summary>
    public interface IMessageService
    {
        void ShowMessage(MessageType type, string message);

        /// <summary>
        /// Asks the question under <paramref name="messageResourceId"/>; <paramref name="onAnswered"/> gets the
        /// answer (true for yes). <paramref name="displayAgain"/> is whether the user still sees the question.
        /// </summary>
        void ShowMessage(MessageType type, string title, string messageResourceId, bool displayAgain, Action<bool> onAnswered);

        /// <summary>
        /// Asks the user to confirm; <paramref name="onConfirmed"/> runs when they do.
        /// </summary>
        void ShowConfirmation(string title, string message, DoNotDisplayAgainOption option, Action onConfirmed);
    }
}
