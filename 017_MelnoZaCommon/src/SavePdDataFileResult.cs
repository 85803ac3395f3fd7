namespace MelnoZa.Common
{
	/// <summary>
	/// Saved is zero, so a default result reads as a completed save.
	/// </summary>
	public enum SavePdDataFileResult
	{
		Saved,
		Cancelled
	}
}
