using System;

namespace BrivaVik.Data.Files
{
	/// <summary> A saved signal written in a format version this code does not read. </summary>
	[Serializable]
	public class BrivaVikFileVersionException : BrivaVikFileErrorException
	{
		public BrivaVikFileVersionException() { }
		public BrivaVikFileVersionException(string message) : base(message) { }
		public BrivaVikFileVersionException(string message, Exception innerException) : base(message, innerException) { }
	}
}
