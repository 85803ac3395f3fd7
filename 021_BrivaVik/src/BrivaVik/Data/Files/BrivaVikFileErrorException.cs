using System;

namespace BrivaVik.Data.Files
{
	/// <summary> A saved signal or unit that cannot be read: wrong length, truncated data, unknown id. </summary>
	[Serializable]
	public class BrivaVikFileErrorException : BrivaVikException
	{
		public BrivaVikFileErrorException() { }
		public BrivaVikFileErrorException(string message) : base(message) { }
		public BrivaVikFileErrorException(string message, Exception innerException) : base(message, innerException) { }
	}
}
