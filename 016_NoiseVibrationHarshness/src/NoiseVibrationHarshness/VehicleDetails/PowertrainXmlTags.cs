/*
 * Holds the element and attribute names for the powertrain car database and for the user's
 * database selections, covering make, model, engine, transmission, pulley and tyre fields. The
 * string values are what appear in the XML, and in several places they are spelled differently
 * from the constant names, so always match on the values.
 */
namespace NoiseVibrationHarshness.VehicleDetails
{
	public static class PowertrainXmlTags
	{
		/// <summary>
		/// The leading // makes this an XPath expression that finds CarDatabase at any depth. It is
		/// not a valid element name, so XmlElementPowertrainDatabase is the form to use when
		/// writing.
		/// </summary>
		public const string XmlElementRootNode = "//CarDatabase";
		public const string XmlElementPowertrainDatabase = "CarDatabase";
		public const string XmlElementContainsDatabase = "ContainingDatabase";
		/// <summary>
		/// XmlElementContainsHash names an element, HASH, while XmlAttributeHash names an
		/// attribute, HashCode.
		/// </summary>
		public const string XmlElementContainsHash = "HASH";
		public const string XmlElementPowertrain = "Car";
		public const string XmlAttributeHash = "HashCode";
		public const string XmlElementMake = "Make";
		public const string XmlElementModel = "Model";
		public const string XmlElementModelCode = "ModelCode";
		public const string XmlElementCvt = "CVT";
		public const string XmlElementCvtLow = "CVTLow";
		public const string XmlElementCvtHigh = "CVTHigh";
		public const string XmlElementEngine = "Engine";
		public const string XmlElementEngineCode = "EngineCode";
		public const string XmlElementEngineType = "EngineType";
		public const string XmlElementEngineCylinders = "Cylinders";
		public const string XmlElementEngineConfiguration = "EngineConfiguration";
		public const string XmlElementEnginePosition = "EnginePosition";
		/// <summary>
		/// These three values spell Transmition, while the gear type tag below spells Transmission;
		/// XML matching is exact, so use each as written.
		/// </summary>
		public const string XmlElementTransmission = "Transmition";
		public const string XmlElementTransmissionCode = "TransmitionCode";
		public const string XmlElementTransmissionType = "TransmitionType";
		public const string XmlElementTransmissionGearType = "TransmissionGearType";
		public const string XmlElementTransmissionGears = "Gears";
		public const string XmlElementTransmissionGear = "Gear";
		public const string XmlElementTransmissionTransferGearing = "TransferGearing";
		public const string XmlElementTransmissionTransferGears = "TransferGears";
		public const string XmlElementDatabaseSettingsRoot = "UserDatabaseControls";
		public const string XmlElementDatabaseCarMakeSelected = "CarMake";
		public const string XmlElementDatabaseCarModelSelected = "CarModel";
		public const string XmlElementDatabaseCarCodeSelected = "CarCode";
		public const string XmlElementDatabaseCarBaseMode = "BasicModeSelected";
		public const string XmlElementDatabaseCarSelectedGear = "SelectedGear";
		/// <summary>
		/// This holds the same string as XmlElementEngineConfiguration, so both constants name the
		/// same element.
		/// </summary>
		public const string XmlEngineConfiguration = "EngineConfiguration";
		public const string XmlCylinderCount = "NoOfCylinders";
		public const string XmlRearDifferentialRatio = "RearDiffRatio";
		public const string XmlFinalDriveRatio = "FinalDriveRatio";
		public const string XmlDrivetrain = "Drivetrain";
		/// <summary>
		/// The pulley root is spelled PullyParameter, and the crankshaft and air compressor entries
		/// are stored as Crank and ACPump.
		/// </summary>
		public const string XmlElementDatabasePulleyParameterRoot = "PullyParameter";
		public const string XmlElementDatabasePulleyParameterCrankshaft = "Crank";
		public const string XmlElementDatabasePulleyParameterWaterPump = "WaterPump";
		public const string XmlElementDatabasePulleyParameterAlternator = "Alternator";
		public const string XmlElementDatabasePulleyParameterPowerSteeringPump = "PowerSteeringPump";
		public const string XmlElementDatabasePulleyParameterAirCompressor = "ACPump";
		public const string XmlElementDatabasePulleyParameterCustom = "Custom";
		/// <summary>
		/// These are attribute names; MeasurementType matches the PulleyValuesMeasurementType
		/// property on IPulleyValues.
		/// </summary>
		public const string XmlAttributeDatabasePulleyParameterCustomName = "Name";
		public const string XmlAttributeDatabasePulleyParameterCustomShortName = "ShortName";
		public const string XmlAttributeDatabasePulleyParameterMeasurementType = "MeasurementType";
		/// <summary>
		/// Tire values are stored under Tyre spellings.
		/// </summary>
		public const string XmlElementDatabaseTire = "Tyre";
		public const string XmlElementDatabaseTireWidth = "TyreWidth";
		public const string XmlElementDatabaseTireProfile = "TyreProfile";
		public const string XmlElementDatabaseTireSize = "TyreSize";
		public const string XmlElementDatabaseTireDiameter = "TyreDiameter";
	}
}
