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

namespace Velbebex.Helpers.Messaging
{
    using Velbebex.Common.Types.Messaging;

    /// <summary>
    /// The images of the message kinds in the message views.
    /// </summary>
    public static class ModalMessageLocalisations
    {
        /// <summary>
        /// The image resource of a message of kind <paramref name="messageType"/> (named after the kind, e.g. "Warning").
        /// </summary>
        public static string ToImageResourceString(MessageType messageType) => messageType.ToString();
    }
}
