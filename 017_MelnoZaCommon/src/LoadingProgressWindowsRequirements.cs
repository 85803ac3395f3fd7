namespace MelnoZa.Common
{
	/// <summary>
	/// DoNotDisplay is the zero value, so a default instance suppresses progress windows.
	/// </summary>
	public enum LoadingProgressWindowsRequirements
	{
		DoNotDisplay,
		DisplayWhereAvailable
	}
}
