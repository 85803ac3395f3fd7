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
        /// Shows the message under <paramref name="messageResourceId"/> with <paramref name="title"/>;
        /// <paramref name="onClosed"/> gets whether the user agreed (for <see cref="MessageType.YesNo"/>).
        /// <paramref name="offerDoNotShowAgain"/> offers not to show it again.
        /// </summary>
        void ShowMessage(MessageType type, string title, string messageResourceId, bool offerDoNotShowAgain, Action<bool> onClosed);

        /// <summary>
        /// Asks the user to confirm; <paramref name="onConfirmed"/> runs when they do.
        /// </summary>
        void ShowConfirmation(string title, string message, DoNotDisplayAgainOption option, Action onConfirmed);
    }
}
