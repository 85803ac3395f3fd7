using System.Collections.Generic;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{
    using System.Collections.Generic;

    /// <summary>
    /// File twin of the runtime base. The ID size is held as a text label, and the broadcast
    /// address may be null.
    /// </summary>
    public class Iso15765ConfigurationBase
    {
        /// <summary>
        /// Gets or sets whether the configuration is enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the name of the configuration.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the baud rates used for the configuration.
        /// </summary>
        public List<uint> BaudRates { get; set; } = new List<uint>();

        /// <summary>
        /// Gets or sets the CAN ID size.
        /// </summary>
        public string CanIdSizeForConnection { get; set; } = CanIdSizeExtensions.ElevenBitLabel;

        /// <summary>
        /// Gets or sets whether the configuration is to be used for internal combustion engines.
        /// </summary>
        public bool UseForInternalCombustionEngines { get; set; }

        /// <summary>
        /// Gets or sets whether the configuration is to be used for electric vehicles.
        /// </summary>
        public bool UseForElectricVehicles { get; set; }

        /// <summary>
        /// Gets or sets the default broadcast address.
        /// </summary>
        public CanAddress DefaultBroadcastAddress { get; set; }

        /// <summary>
        /// Gets or sets the maximum ECU detection count.
        /// </summary>
        public int MaximumEcuDetectionCount { get; set; }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        public string Comments { get; set; }
    }
}
