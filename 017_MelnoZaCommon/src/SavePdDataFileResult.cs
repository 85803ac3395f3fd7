namespace MelnoZa.Common
{
	/// <summary>
	/// Saved is zero, so a default result reads as a completed save.
	/// </summary>
	public enum SavePdDataFileResult
	{
		Saved,
		Cancelled,

		// The names the plugins and the host use for the same two results.
		OperationCompleted = Saved,
		OperationCompleteSuccessfully = Saved,
		SavedSucceeded = Saved,
		Succeeded = Saved,
		Success = Saved,
		OperationCancelled = Cancelled,
		UserCancelled = Cancelled
	}
}
