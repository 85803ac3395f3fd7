using System.Collections.Generic;
using System.Linq;
using JsonWwhObdAdvancedConfiguration = Velbebex.Automotive.AdvancedConfiguration.Iso15765.JsonSerializable.WwhObdIso15765AdvancedConfiguration;

namespace Velbebex.Automotive.AdvancedConfiguration.Iso15765
{
	/// <summary>
	/// Represents ISO 15765 advanced configuration information that is specific to WWH OBD.
	/// </summary>
	public class WwhObdIso15765AdvancedConfiguration : Iso15765ConfigurationBase
	{

		/// <summary>
		/// Read as a list of ranges by GetEcuRangeFiltersEnumerator.
		/// </summary>
		private List<FlowControlFilterRange> ecuDetectionRanges = new List<FlowControlFilterRange>();

		/// <summary>
		/// Gets or sets the ECU detection ranges.
		/// </summary>
		public List<FlowControlFilterRange> EcuDetectionRanges
		{
			get => this.ecuDetectionRanges;
			set => this.ecuDetectionRanges = value;
		}

		private List<WwhObdDataIdentifier> dataIdentifiers = new List<WwhObdDataIdentifier>();

        /// <summary>
        /// Gets or sets the WWH-OBD data identifiers configured for the current <see cref="WwhObdIso15765AdvancedConfiguration"/> instance.
        /// </summary>
        public List<WwhObdDataIdentifier> DataIdentifiers
        {
            get => this.dataIdentifiers;
            set => this.dataIdentifiers = value;
        }

        internal override string ProtocolName => "WWH-OBD";

        public static void SetPropertiesFromSerializableObject(JsonWwhObdAdvancedConfiguration source, WwhObdIso15765AdvancedConfiguration destination)
        {
            destination.Enabled = source.Enabled;
            destination.Name = source.Name;
            // The ID size label is parsed from text, and ToDisplayString turns it back into text
            // on save.
            destination.CanIdSizeForConnection = ConfigurationValueConversion.ParseCanIdSize(source.CanIdSizeForConnection);

            // It is expected that the destination CAN address object has been initialised.
            destination.DefaultBroadcastAddress = new CanAddress();
            CanAddress.SetPropertiesFromSerializableObject(source.DefaultBroadcastAddress, destination.DefaultBroadcastAddress);

            destination.UseForInternalCombustionEngines = source.UseForInternalCombustionEngines;
            destination.UseForElectricVehicles = source.UseForElectricVehicles;
            destination.MaximumEcuDetectionCount = source.MaximumEcuDetectionCount;
            destination.Comments = source.Comments;

            // Missing baud rates load as an empty list. Otherwise a copy is taken, so the file
            // object and the runtime object do not share one list.
            destination.BaudRates = source.BaudRates == null
            ? new List<uint>()
            : source.BaudRates.ToList();

            // Populate interal collection representation
            destination.EcuDetectionRanges = new List<FlowControlFilterRange>();
            // A null EcuDetectionRanges or DataIdentifiers in the file throws here. A null entry
            // inside DataIdentifiers throws when it is parsed.
            foreach (var ecuRangeFilter in source.EcuDetectionRanges)
            {
                var ecuRangeFilterClone = new FlowControlFilterRange(ecuRangeFilter);
                destination.EcuDetectionRanges.Add(ecuRangeFilterClone);
            }

            // Population WWH-OBD data identifiers
            destination.DataIdentifiers = new List<WwhObdDataIdentifier>();
            foreach (JsonSerializable.WwhObdDataIdentifier serializableDataIdentifier in source.DataIdentifiers)
            {
                var dataIdentifier = new WwhObdDataIdentifier();
                WwhObdDataIdentifier.SetPropertiesFromSerializableObject(serializableDataIdentifier, dataIdentifier);
                destination.DataIdentifiers.Add(dataIdentifier);
            }
        }

        public FlowControlFilterEnumerator GetEcuRangeFiltersEnumerator()
        {
            return (new FlowControlFilterEnumerator(this.EcuDetectionRanges));
        }

        /// <summary>
        /// Deep clones a <see cref="WwhObdIso15765AdvancedConfiguration"/> object.
        /// </summary>
        /// <returns>A deep clone of <see cref="WwhObdIso15765AdvancedConfiguration"/> object.</returns>
        public WwhObdIso15765AdvancedConfiguration DeepClone()
        {
            return (new WwhObdIso15765AdvancedConfiguration
            {
                Enabled = this.Enabled,
                Name = this.Name,
                CanIdSizeForConnection = this.CanIdSizeForConnection,
                UseForInternalCombustionEngines = this.UseForInternalCombustionEngines,
                UseForElectricVehicles = this.UseForElectricVehicles,
                DefaultBroadcastAddress = this.DefaultBroadcastAddress?.DeepClone(),
                Comments = this.Comments,
                BaudRates = this.BaudRates == null
                    ? new List<uint>()
                    : this.BaudRates.ToList(),

                EcuDetectionRanges = new List<FlowControlFilterRange>(this.EcuDetectionRanges),
                MaximumEcuDetectionCount = this.MaximumEcuDetectionCount,
                DataIdentifiers = this.DataIdentifiers.Select(dataIdentifier => dataIdentifier.DeepClone()).ToList()
            });
        }

        /// <summary>
        /// Assigns the property values from this <see cref="WwhObdIso15765AdvancedConfiguration"/> object instance
        /// to properties of the destination serializable <see cref="WwhObdIso15765AdvancedConfiguration"/> object instance provided.
        /// </summary>
        /// <param name="destination">The destination serializable object instance which provides the properties.</param>
        /// <remarks>
        /// This method is for use in serializable objects that reference <see cref="WwhObdIso15765AdvancedConfiguration"/> objects.<br/>
        /// All properties in the serializable object instance are initialised.<br/>
        /// It is expected that the destination serializable <see cref="WwhObdIso15765AdvancedConfiguration"/> object instance has been initialised first.
        /// </remarks>
        public void CopyPropertyValuesTo(JsonWwhObdAdvancedConfiguration destination)
        {
            destination.Enabled = this.Enabled;
            destination.Name = this.Name;
            destination.CanIdSizeForConnection = CanIdSizeExtensions.ToDisplayString(this.CanIdSizeForConnection);
            destination.DefaultBroadcastAddress = new JsonSerializable.CanAddress();
            // When no address has been set, this saves the substitute address, so the file gets a
            // fixed address.
            this.DefaultBroadcastAddress.CopyPropertyValuesTo(destination.DefaultBroadcastAddress);
            destination.UseForInternalCombustionEngines = this.UseForInternalCombustionEngines;
            destination.UseForElectricVehicles = this.UseForElectricVehicles;
            destination.MaximumEcuDetectionCount = this.MaximumEcuDetectionCount;
            destination.Comments = this.Comments;

            destination.BaudRates = this.BaudRates == null
                ? new List<uint>()
                : this.BaudRates.ToList();

            // Populate interal collection representation
            destination.EcuDetectionRanges = new List<JsonSerializable.FlowControlFilterRange>();
            foreach (var ecuRangeFilter in this.EcuDetectionRanges)
			{
                var serializableEcuRange = new JsonSerializable.FlowControlFilterRange();
                ecuRangeFilter.CopyPropertyValuesTo(serializableEcuRange);
                destination.EcuDetectionRanges.Add(serializableEcuRange);
            }

            // Populate WWH-OBD data identifiers
            destination.DataIdentifiers = new List<JsonSerializable.WwhObdDataIdentifier>();
            foreach (var dataIdentifier in this.DataIdentifiers)
            {
                var serializableDataIdentifier = new JsonSerializable.WwhObdDataIdentifier();
                dataIdentifier.CopyPropertyValuesTo(serializableDataIdentifier);
                destination.DataIdentifiers.Add(serializableDataIdentifier);
            }
        }
	}
}
