namespace Velbebex.Automotive
{
    /// <summary>
    /// Constants common to at least one of the sub-projects provided by <i>Automotive</i>.
    /// </summary>
	public static class AutomotiveConstants
    {
        /// <summary>
        /// The RP1210A/B conversion factor to use to convert from kph to mph.
        /// </summary>
        /// <remarks>
        /// This can be converted at runtime with kph multipled by KphToMphMultiplier.</remarks>
        public const double KphToMphMultiplier = 0.62137119223733d;

        /// <summary>
        /// The conversion factor to use to convert from mph to kph.
        /// </summary>
        /// <remarks>
        /// This can be converted at runtime with mph multipled by MphToKphMultiplier.</remarks>
        public const double MphToKphMultiplier = 1.6093440000000103d;

        /// <summary>
        /// The UDS DID to send for the purposes of VIN retrieval.
        /// </summary>
        public const int UdsVinDid = 0xF190;

        /// <summary>
        /// The UDS DID to send for the purposes of PIN retrieval.
        /// </summary>
        public const int UdsPinDid = 0xFF02;

        /// <summary>
        /// The WWH-OBD DID to send for the purposes of VIN retrieval.
        /// </summary>
        public const int WwhOdbVinDid = 0xF802;

        /// <summary>
        ///  The KWP 2000 CID to send for the purposes of PIN retrieval.
        /// </summary>
        public const int Kwp2000PinCid = 0xFF02;

        /// <summary>
        /// Gets the ISO standard VIN size.
        /// </summary>
        /// <remarks>Based on ISO 3779.</remarks>
        public const int StandardVinSizeInBytes = 17;

    }
}
