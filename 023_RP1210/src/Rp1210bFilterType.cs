namespace RP1210
{
	/// <summary>
	/// Generic naming of inclusive and exclusive message filtering
	/// </summary>
	public enum Rp1210bFilterType
	{
		/// <summary>
		/// Specifies the that these messages should be received, all others should be skipped
		/// </summary>
		Inclusive = 0,

		/// <summary>
		/// Specifies the that these messages should be skipped, while all others should be received
		/// </summary>
		Exclusive = 1
	}
}
