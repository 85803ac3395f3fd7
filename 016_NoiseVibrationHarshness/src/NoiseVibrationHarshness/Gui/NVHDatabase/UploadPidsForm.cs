/*
 * Declares enums for conflict dialog answers, where existing PIDs live, and the export scope.
 */
namespace NoiseVibrationHarshness.Gui.NVHDatabase;

public enum ConflictDialogResponse
{
	Cancel,
	Yes,
	No,
	YesToAll,
	NoToAll
}

public enum ExistingPidsLocation
{
	Library,
	CapturingList
}

public enum PidExportSelection
{
	AllPids,
	SelectedPids
}
