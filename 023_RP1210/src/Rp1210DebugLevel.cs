namespace RP1210
{
	/// <summary>
	/// Debug levels defined in the RP1210 Spec.
	/// </summary>
	public enum Rp1210DebugLevel
	{
		/// <summary>
		/// Not Supported in current Application Interface. (JN, KK)
		/// </summary>
		NotSupported = -1,

		/// <summary>
		/// Debugging OFF
		/// </summary>
		DebuggingOff = 0,

		/// <summary>
		/// Connect, Disconnect and Errors.
		/// </summary>
		ConnectDisconnectAndErrors = 1,

		/// <summary>
		/// All SendCommand calls.
		/// </summary>
		SendCommandCalls = 2,

		/// <summary>
		/// All messages sent by application.
		/// </summary>
		AllSentMessages = 3,

		/// <summary>
		/// All messages received by application.
		/// </summary>
		AllReceivedMessages = 4
	}
}
