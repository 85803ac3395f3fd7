using System.Collections.Generic;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
	public class WwhObdIso15765AdvancedConfiguration : Iso15765ConfigurationBase
	{

		/// <summary>
		/// Starts empty because the loader loops over this list without checking for null.
		/// </summary>
		public List<FlowControlFilterRange> EcuDetectionRanges { get; set; } = new List<FlowControlFilterRange>();

        /// <summary>
        /// Gets or sets the WWH-OBD data identifiers to send to ECUs.
        /// </summary>
        public List<WwhObdDataIdentifier> DataIdentifiers { get; set; } = new List<WwhObdDataIdentifier>();
    }
}
