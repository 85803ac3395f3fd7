using Velbebex.Common.Types.Messaging;

namespace Velbebex.Helpers.Messaging
{
    /// <summary>
    /// The keys of the titles of the message kinds.
    /// </summary>
    public static class MessageTypeExtensions
    {
        /// <summary>
        /// The key of the title of a message of kind <paramref name="messageType"/> (e.g. "PS_ERROR").
        /// </summary>
        public static string ToResourceString(this MessageType messageType) => "PS_" + messageType.ToString().ToUpperInvariant();
    }
}
