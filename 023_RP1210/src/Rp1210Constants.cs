namespace RP1210
{
	public static class Rp1210Constants
	{
		/// <summary>
		/// This constant identifies a non-blocking library instance.
		/// When a library instance is non-blocking nothing should occur that will prevent another thread within the calling process from safely calling any DLL library function. 
		/// (PF, GG)
		/// </summary>
		public const short NonBlockingIo = 0;

		/// <summary>
		/// This constant identifies a blocking library instance.
		/// When a library instance is blocking its calling thread may potentially be blocked until information is available. 
		/// Therefore a multithreaded system must take care when calling any library function in blocking mode.
		/// Indefinite blocking is currently not supported. 
		/// When a blocking library instance is expected to block indefinitely, a default timeout value will be assumed and the function will return with the appropriate return value. (PF, GG)
		/// </summary>
		public const short BlockingIo = 1;

		/// <summary>
		/// To be put in the Rx Queue when the address being claimed is lost.
		/// </summary>
		public const int AddressLostError = 153;

		/// <summary>
		/// Source address that means no address has been claimed.
		/// </summary>
		public const int NullAddress = 254;

		/// <summary>
		/// Destination address for broadcasts to every node.
		/// </summary>
		public const int GlobalAddress = 255;

		/// <summary>
		/// Meant for blocking calls that return only once the work is finished.
		/// </summary>
		public const int BlockUntilDone = 0;

		/// <summary>
		/// Meant for calls that post the result instead of waiting for it.
		/// </summary>
		public const int PostMessage = 1;

		/// <summary>
		/// Meant for calls that return before the work has completed.
		/// </summary>
		public const int ReturnBeforeCompletion = 2;

		/// <summary>
		/// The maximum allowed data size for a J1939 message is 1785 (for use with IRp1210Library.SendMessage – GG and newer)
		/// </summary>
		public const int MaximumMessageDataSizeForAJ1939Message = 1785;
	}
}
