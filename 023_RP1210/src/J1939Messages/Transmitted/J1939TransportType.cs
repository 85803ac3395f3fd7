namespace RP1210.J1939Messages.Transmitted
{
    /// <summary>
    /// Type of transport that will be used when sending the message over the SAE J1939 Logical Protocol.
    /// </summary>
    public enum J1939TransportType
    {
        /// <summary>
        /// Uses J1939's BAM Tp.Cm(BroadcastAnnouncementMessage) for transmitting
        /// </summary>
        BroadcastAnnouncementMessage,

        /// <summary>
        /// Uses J1939's Tp.Cm(connection management) for transmitting
        /// </summary>
        ConnectionManagement    
    }
}
