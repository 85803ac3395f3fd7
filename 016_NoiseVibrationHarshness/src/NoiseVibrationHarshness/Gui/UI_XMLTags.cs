/*
 * Holds the XML element names for channel options, sensor and NVH box setup, and advanced analysis
 * options as string constants. Wherever a constant is used as an element name, its string value,
 * not the constant name, is what appears in the XML. XML names are case-sensitive, so a value must
 * match exactly, and editing one changes the name at every place the constant is used.
 */
namespace NoiseVibrationHarshness.Gui
{
	public static class UI_XMLTags
	{
		/// <summary>
		/// ChannelOptions and AdvancedOptions are the two root names, and the constants after each
		/// one carry the matching group prefix in their names.
		/// </summary>
		public const string XmlElementChannelOptionsRoot = "ChannelOptions";
		public const string XmlElementChannelOptionsPrimaryVoltageRange = "PrimaryVoltageRange";
		/// <summary>
		/// The stored name speaks of a signal index while the constant speaks of a trigger type;
		/// search by the value when tracing a saved file.
		/// </summary>
		public const string XmlElementChannelOptionsTriggerType = "TriggerSignalIndex";
		public const string XmlElementChannelOptionsPpm = "PPM";
		public const string XmlElementChannelOptionsStaticRpm = "StaticRpm";
		/// <summary>
		/// The sensor mode is stored as SensorSetup, the same word used by AvailableSensorSetups
		/// and SensorSetupItem in IVibrationSettings.
		/// </summary>
		public const string XmlElementSensorMode = "SensorSetup";
		public const string XmlElementNumberOfBoxes = "SensorNoOfBoxes";
		public const string XmlElementInterface = "Interface";
		public const string XmlElementInterfaceName = "InterfaceName";
		public const string XmlElementOutputConfig = "InterfaceOutputConfig";
		public const string XmlElementSensorNumber = "SensorNumber";
		public const string XmlElementSensorName = "SensorName";
		public const string XmlElementSensorOrientation = "SensorOrientation";
		public const string XmlElementSensorNotes = "SensorNotes";
		public const string XmlElementNvhBoxConfig = "NVHBox";
		public const string XmlElementNvhBoxCalibration = "NVHBoxCalibration";
		/// <summary>
		/// The element name for the box voltage range is SensorLocation, so match on this value
		/// rather than on the constant name.
		/// </summary>
		public const string XmlElementNvhBoxVoltageRange = "SensorLocation";
		public const string XmlElementNvhBoxMode = "NVHBoxMode";
		public const string XmlElementAdvancedOptionsRoot = "AdvancedOptions";
		public const string XmlElementAdvancedOptionsLowThreshold = "LowThreshold";
		public const string XmlElementAdvancedOptionsHighThreshold = "HighThreshold";
		public const string XmlElementAdvancedOptionsFilterSize = "FilterSize";
		public const string XmlElementAdvancedOptionsLowPassActive = "LowPassActive";
		public const string XmlElementAdvancedOptionsHighPassActive = "HighPassActive";
		public const string XmlElementAdvancedOptionsBandPassActive = "BandPassActive";
		public const string XmlElementAdvancedOptionsBandRejectActive = "BandRejectActive";
		/// <summary>
		/// The stored value reads UserRulers, not UserRules.
		/// </summary>
		public const string XmlElementAdvancedOptionsUserRules = "UserRulers";
		public const string XmlElementAdvancedOptionsWindowType = "WindowType";
		public const string XmlElementAdvancedOptionsShortTimeFftTime = "ShortTimeFFT_Time";
		public const string XmlElementAdvancedOptionsFftBinCount = "FFTBinCount";
		/// <summary>
		/// Unlike its neighbours this value is all lowercase, and because XML names are
		/// case-sensitive, ScanTime would not match it.
		/// </summary>
		public const string XmlElementAdvancedOptionsScanTime = "scantime";
		public const string XmlElementAdvancedOptionsMaxSignalHistorySize = "MaxSignalHistorySize";
		public const string XmlElementAdvancedOptionsSplWeighting = "SplWeighting";
		/// <summary>
		/// The acceleration unit type is stored under GScale, the same name as the gScale parameter
		/// of GetAccelerationUnit, whose type AccelerationUnitType has the members G, DbG and Ms2.
		/// </summary>
		public const string XmlElementAdvancedOptionsAccelerationType = "GScale";
		public const string XmlElementAdvancedOptionsMaxFreqOfInterest = "MaxFreqOfInterest";
		public const string XmlElementAdvancedOptionsFrequencyUnits = "FrequencyUnits";
		public const string XmlElementAdvancedOptionsHarmonicMarkerCount = "HarmonicMarkerCount";
	}
}
