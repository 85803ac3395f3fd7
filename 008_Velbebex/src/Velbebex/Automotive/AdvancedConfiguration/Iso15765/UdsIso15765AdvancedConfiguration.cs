using Velbebex.Automotive.VehicleTypeDefinitions.PassThru;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
	/// <summary>
	/// Represents ISO 15765 advanced configuration information that is specific to UDS.
	/// </summary>
	public class UdsIso15765AdvancedConfiguration : Iso15765ConfigurationBase
	{
        /// <summary>
        /// Both references are handed in by the caller and shared by every clone.
        /// </summary>
        private readonly PassThruConnection passThruConnection;

		private readonly UdsProtocol udsProtocol;

		/// <summary>
		/// Creates an instance of <see cref="UdsIso15765AdvancedConfiguration"/>.
		/// </summary>
		/// <param name="passThruConnection">The pass-thru connection used by the ISO 15765 advanced configuration.</param>
		/// <param name="udsProtocol">The UDS protocol used by the ISO 15765 advanced configuration.</param>
		public UdsIso15765AdvancedConfiguration(PassThruConnection passThruConnection, UdsProtocol udsProtocol)
		{
			this.passThruConnection = passThruConnection;
			this.udsProtocol = udsProtocol;
		}

		/// <summary>
		/// Gets the pass-thru connection used by the ISO 15765 advanced configuration.
		/// </summary>
		public PassThruConnection PassThruConnection => this.passThruConnection;

        /// <summary>
        /// Gets the UDS protocol used by the ISO 15765 advanced configuration.
        /// </summary>
		public UdsProtocol UdsProtocol => this.udsProtocol;

        /// <summary>
        /// Name used to identify this protocol.
        /// </summary>
        internal override string ProtocolName => "UDS";

        /// <summary>
        /// Returns the current <see cref="UdsIso15765AdvancedConfiguration"/> instance, as it holds no instance-specific data that needs cloning.
        /// </summary>
        /// <returns>The current <see cref="UdsIso15765AdvancedConfiguration"/> instance.</returns>
        public UdsIso15765AdvancedConfiguration DeepClone()
        {
            // No new object is made, so the caller gets the same instance back. Changes made
            // through the "clone" also change the original.
            return (this);
        }
	}
}
