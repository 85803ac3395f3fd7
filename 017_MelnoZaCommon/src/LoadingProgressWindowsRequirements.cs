namespace MelnoZa.Common
{
	/// <summary>
	/// DoNotDisplay is the zero value, so a default instance suppresses progress windows.
	/// </summary>
	public enum LoadingProgressWindowsRequirements
	{
		DoNotDisplay,
		DisplayWhereAvailable,

		// The names the host and the plugins use for the same two values.
		NoProgressWindow = DoNotDisplay,
		DoNotRequireProgressWindows = DoNotDisplay,
		ShowProgressWindow = DisplayWhereAvailable
	}
}
