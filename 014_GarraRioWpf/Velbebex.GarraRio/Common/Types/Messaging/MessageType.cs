namespace Velbebex.Common.Types.Messaging
{
    /// <summary>
    /// The kind of a message shown to the user.
    /// </summary>
    public enum MessageType
    {
        Information,
        Warning,
        Error,
        YesNo,
    }
}
