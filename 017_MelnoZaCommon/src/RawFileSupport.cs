namespace MelnoZa.Common
{
	/// <summary>
	/// FileSupported is zero, so an unset value reads as supported. Unknown is returned by a
	/// plugin that handles the file itself and reports no verdict.
	/// </summary>
	public enum RawFileSupport
	{
		FileSupported,
		FileNotSupported,
		Unknown,
		NotSupported = FileNotSupported
	}
}
