/*
 * Collects plug-in wide values: the save destination enum, setting keys for three warning or
 * confirmation prompts, the load state of vehicle type definitions, and fixed names for saving
 * signal history and frequency tracker views plus a three-axis interface name.
 */
namespace NoiseVibrationHarshness
{
	public enum FileSavingDestination
	{
		SavingToCustomSettingsFile,
		SavingToPddataFile,
	}

	public static class PlugInConstants
	{
		public const string ShowChangingSettingsClearsDatatWarnings = "plugins.nvh.showchangingsettingsclearsdatatwarnings__dnsad";
		public const string ShowConfirmationDialogWhenResettingCapture = "plugins.nvh.showconfirmationdialogwhenresettingcapture__dnsad";
		public const string ShowConfirmationDialogWhenRemovingVibration = "plugins.nvh.showconfirmationdialogwhenremovingvibration__dnsad";
	}

	/// <summary>
	/// The four states keep apart never tried, tried with no definitions present, loaded, and a
	/// failed last attempt.
	/// </summary>
	public enum VehicleTypeDefinitionsLoadedState
	{
		NotYetLoaded,
		NoVehicleTypeDefinitionsPresent,
		Loaded,
		LastLoadFailed,
	}

	public static class VibrationConstants
	{
		public const string SaveSignalHistory = "SaveSignalHistory";
		public const string SingleSignalHistory = "SingleSignalHistory";
		public const string SaveSignalHistoryWithZoom = "SaveSignalHistoryWithZoom";
		public const string SaveFrequencyTracker = "SaveFrequencyTracker";
		public const string ThreeAxisInterfaceName = "TA149";
	}
}
