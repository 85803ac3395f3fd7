namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
    using System.Collections.Generic;

    /// <summary>
    /// Common settings for one ISO 15765 configuration. Protocol-specific subclasses add their own
    /// data and report a protocol name.
    /// </summary>
    public abstract class Iso15765ConfigurationBase
    {
        private CanAddress defaultBroadcastAddress;

        private bool enabled;

        private string name;

        private CanIdSize canIdSizeForConnection;

        private bool useForInternalCombustionEngines;

        private bool useForElectricVehicles;

        private int maximumEcuDetectionCount;

        private string comments;

        /// <summary>
        /// Gets or sets whether the configuration is enabled.
        /// </summary>
        public bool Enabled
        {
            get => this.enabled;
            set => this.enabled = value;
        }

        /// <summary>
        /// Gets or sets the name of the configuration.
        /// </summary>
        public string Name
        {
            get => this.name;
            set => this.name = value;
        }

        private List<uint> baudRates = new List<uint>();

        /// <summary>
        /// Gets or sets the baud rates used for the configuration.
        /// </summary>
        public List<uint> BaudRates
        {
            get => this.baudRates;
            set => this.baudRates = value;
        }

        /// <summary>
        /// Gets or sets the CAN ID size.
        /// </summary>
        public CanIdSize CanIdSizeForConnection
        {
            get => this.canIdSizeForConnection;
            set => this.canIdSizeForConnection = value;
        }

        /// <summary>
        /// Gets or sets whether the configuration is to be used for internal combustion engines.
        /// </summary>
        public bool UseForInternalCombustionEngines
        {
            get => this.useForInternalCombustionEngines;
            set => this.useForInternalCombustionEngines = value;
        }

        /// <summary>
        /// Gets or sets whether the configuration is to be used for electric vehicles.
        /// </summary>
        public bool UseForElectricVehicles
        {
            get => this.useForElectricVehicles;
            set => this.useForElectricVehicles = value;
        }

        /// <summary>
        /// Gets or sets the default broadcast address.
        /// </summary>
        public CanAddress DefaultBroadcastAddress
        {
            get
            {
                // Null is not an option here so we return something otherwise
                if (this.defaultBroadcastAddress is null)
                {
                    // When no address is set, a substitute is built on each read from the ID size.
                    // Any size other than 11-bit gets the 29-bit functional address 0x18DB33F1;
                    // 11-bit gets 0x7DF. Each read returns a new object, so changes to it are not
                    // kept.
                    return this.CanIdSizeForConnection != CanIdSize.ElevenBit
                        ? new CanAddress(CanIdSize.TwentyNineBit, 0x18DB33F1)
                        : new CanAddress(CanIdSize.ElevenBit, 0x7DF);
                }

                // Once an address has been set, it is returned whatever the current ID size is,
                // even if the two no longer match.
                return this.defaultBroadcastAddress;
            }

            // Setting null brings back the substitute address on the next read.
            set => this.defaultBroadcastAddress = value;
        }

        /// <summary>
        /// Gets or sets the maximum ECU detection count.
        /// </summary>
        public int MaximumEcuDetectionCount
        {
            get => this.maximumEcuDetectionCount;
            set => this.maximumEcuDetectionCount = value;
        }

        /// <summary>
        /// Gets or sets the comments.
        /// </summary>
        public string Comments
        {
            get => this.comments;
            set => this.comments = value;
        }

        /// <summary>
        /// Gets the name of the protocol used by the configuration.
        /// </summary>
        internal abstract string ProtocolName { get; }

        /// <summary>
        /// Gets whether the configuration is suitable for internal combustion engines, electric vehicles or both.
        /// </summary>
        public bool IsSuitableForVehicleType(bool vehicleTypeIsElectricVehicle)
        {
            // The two flags are checked independently. If both are false, no vehicle type matches;
            // if both are true, every vehicle type matches.
            var isSuitable = false;

            bool isNotElectricVehicle = !vehicleTypeIsElectricVehicle;

            if (this.UseForElectricVehicles && vehicleTypeIsElectricVehicle)
            {
                isSuitable = true;
            }

            if (this.UseForInternalCombustionEngines && isNotElectricVehicle)
            {
                isSuitable = true;
            }

            return isSuitable;
        }
    }
}
