namespace MelnoZa.Common
{
	/// <summary>
	/// FileSupported is zero, so an unset value reads as supported.
	/// </summary>
	public enum RawFileSupport
	{
		FileSupported,
		FileNotSupported
	}
}
