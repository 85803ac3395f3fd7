namespace RP1210
{
	/// <summary>
	/// When other options besides Overwrite are specified in the DebugMode, 
	/// one of the various operating modes must be included as an option.
	/// </summary>
	public enum Rp1210DebugMode
	{
		/// <summary>
		/// Each time debugging is started, the file is cleared and debugging starts fresh.
		/// </summary>
		Overwrite = 0,

		/// <summary>
		/// Each time debugging is started, new information is added to the end of the file. 
		/// The file is not cleared.
		/// </summary>
		Append = 1
	}
}
