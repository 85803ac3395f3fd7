using System;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable
{

    /// <summary>
    /// Represents the configuration of a single data identifier to be sent to an ECU for the purposes of retrieving signal values.
    /// </summary>
    public class WwhObdDataIdentifier
    {

        private int dataIdentifier;

        /// <summary>
        /// Gets or sets the data identifier to be sent to the ECU for the purpose of retrieving signal values.
        /// </summary>
        public int DataIdentifier
        {
            get => this.dataIdentifier;
            set => this.dataIdentifier = value;
        }

        private bool sendToFirstDidSupportingEcu = true;

        /// <summary>
        /// Gets or sets a value that indicates whether to only send the request to the first DID supporting ECU of each ECU address range.
        /// </summary>
        public bool SendToFirstDidSupportingEcu
        {
            get => this.sendToFirstDidSupportingEcu;
            set => this.sendToFirstDidSupportingEcu = value;
        }

        private bool sendToAllDidSupportingEcus = false;

        /// <summary>
        /// Gets or sets a value that indicatesf whether to send the request to all DID supporting ECUs.
        /// </summary>
        public bool SendToAllDidSupportingEcus
        {
            get => this.sendToAllDidSupportingEcus;
            set => this.sendToAllDidSupportingEcus = value;
        }

        /// <summary>
        /// Holds one of the labels "Custom", "VIN", "Road speed" or "Engine speed". Other text
        /// loads as Unknown. It starts empty, not null, because the loader trims it.
        /// </summary>
        private string didType = string.Empty;

        /// <summary>
        /// Gets or sets the type that is applicable for the DID.
        /// </summary>
        public string Type
        {
            get => this.didType;
            set => this.didType = value;
        }
    }
}
