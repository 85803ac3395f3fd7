namespace Velbebex.Services
{
    /// <summary>
    /// The names under which the event publishers of the services' channels are resolved.
    /// </summary>
    public static class ConstantsChannels
    {
        /// <summary>
        /// The channel of the dialog service.
        /// </summary>
        public const string DialogsService = "DialogsService";
    }
}
