using System;
using JsonWwhObdDataIdentifier = Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable.WwhObdDataIdentifier;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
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

        /// <summary>
        /// A new identifier goes only to the first ECU in each range that supports the DID. Sending
        /// to all supporting ECUs is off by default.
        /// </summary>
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
            set => this.sendToAllDidSupportingEcus= value;
        }

        /// <summary>
        /// A new identifier is Custom by default, while a parsed one starts as Unknown.
        /// </summary>
        private WwhObdDidType didType = WwhObdDidType.Custom;

        /// <summary>
        /// Gets or sets the type that is applicable for the DID.
        /// </summary>
        public WwhObdDidType Type
        {
            get => this.didType;
            set => this.didType = value;
        }

        /// <summary>
        /// Sets the properties of the destination <see cref="WwhObdDataIdentifier"/> instance object given a source serializable <see cref="WwhObdDataIdentifier"/> object instance.
        /// </summary>
        /// <param name="source">The source serializable <see cref="WwhObdDataIdentifier"/> object instance.</param>
        /// <param name="destination">The destination <see cref="WwhObdDataIdentifier"/> instance object with intialised properties.</param>
        /// <remarks>
        /// It is expected that the destination <see cref="WwhObdDataIdentifier"/> instance has been intialised before this call is made.
        /// </remarks>
        public static void SetPropertiesFromSerializableObject(JsonWwhObdDataIdentifier source, WwhObdDataIdentifier destination)
        {
            destination.DataIdentifier = source.DataIdentifier;
            destination.SendToAllDidSupportingEcus = source.SendToAllDidSupportingEcus;
            destination.SendToFirstDidSupportingEcu = source.SendToFirstDidSupportingEcu;
            // Starts as Unknown so that any text not matched below, including an empty string,
            // stays Unknown.
            destination.Type = WwhObdDidType.Unknown;
            // A null Type in the file would throw here. The file class defaults it to an empty
            // string.
            string typeName = source.Type.Trim();

            // Matching ignores case and the surrounding spaces. These labels must stay in step
            // with the strings written in CopyPropertyValuesTo.
            if (string.Compare(typeName, "Custom", StringComparison.OrdinalIgnoreCase) == 0)
            {
                destination.Type = WwhObdDidType.Custom;
            }

            if (string.Compare(typeName, "VIN", StringComparison.OrdinalIgnoreCase) == 0)
            {
                destination.Type = WwhObdDidType.Vin;
            }

            if (string.Compare(typeName, "Road speed", StringComparison.OrdinalIgnoreCase) == 0)
            {
                destination.Type = WwhObdDidType.RoadSpeed;
            }

            if (string.Compare(typeName, "Engine speed", StringComparison.OrdinalIgnoreCase) == 0)
            {
                destination.Type = WwhObdDidType.EngineSpeed;
            }
        }

        /// <summary>
        /// Deep clones a <see cref="WwhObdDataIdentifier"/> object.
        /// </summary>
        /// <returns>A deep clone of <see cref="WwhObdDataIdentifier"/> object.</returns>
        public WwhObdDataIdentifier DeepClone()
        {
            return (new WwhObdDataIdentifier
            {
                DataIdentifier = this.DataIdentifier,
                SendToFirstDidSupportingEcu = this.SendToFirstDidSupportingEcu,
                SendToAllDidSupportingEcus = this.SendToAllDidSupportingEcus,
                Type = this.Type,
            });
        }

        /// <summary>
        /// Assigns the property values from this <see cref="WwhObdDataIdentifier"/> object instance
        /// to properties of the destination serializable <see cref="WwhObdDataIdentifier"/> object instance provided.
        /// </summary>
		/// <param name="destination">The destination serializable object instance which provides the properties.</param>
		/// <remarks>
		/// This method is for use in serializable objects that reference <see cref="WwhObdDataIdentifier"/> objects.<br/>
		/// All properties in the serializable object instance are initialised.<br/>
		/// It is expected that the destination serializable <see cref="WwhObdDataIdentifier"/> object instance has been initialised first.
		/// </remarks>
		public void CopyPropertyValuesTo(JsonWwhObdDataIdentifier destination)
        {
            destination.DataIdentifier = this.DataIdentifier;
            destination.SendToAllDidSupportingEcus = this.SendToAllDidSupportingEcus;
            destination.SendToFirstDidSupportingEcu = this.SendToFirstDidSupportingEcu;

            // These are the labels the parse step reads. "Unknown" is written on save but is not
            // matched on load, where it falls back to Unknown anyway.
            switch (this.Type)
            {
                case WwhObdDidType.Unknown:
                    destination.Type = "Unknown";
                    break;

                case WwhObdDidType.Custom:

                    destination.Type = "Custom";
                    break;

                case WwhObdDidType.Vin:
                    destination.Type = "VIN";
                    break;

                case WwhObdDidType.RoadSpeed:
                    destination.Type = "Road speed";
                    break;

                case WwhObdDidType.EngineSpeed:
                    destination.Type = "Engine speed";
                    break;

                default:
                    // A new enum member must get a case here, or saving throws.
                    throw (new QuavoRix.InternalImplementationError("Incomplete implementation for type WwhObdDidType."));
            }
        }
	}
}
