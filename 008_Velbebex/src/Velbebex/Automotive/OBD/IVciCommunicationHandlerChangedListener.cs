namespace Velbebex.Automotive.OBD
{
    /// <summary>
    /// Receives the new handler instance whenever the active VciCommunicationHandler is replaced.
    /// </summary>
    public interface IVciCommunicationHandlerChangedListener
    {
        /// <summary>
        ///  Called when the <see cref="VciCommunicationHandler"/> is changed.
        /// </summary>
        /// <param name="vciCommunicationHandler">The new <see cref="VciCommunicationHandler"/>.</param>
        void OnVciCommunicationHandlerChanged(VciCommunicationHandler vciCommunicationHandler);
    }
}
