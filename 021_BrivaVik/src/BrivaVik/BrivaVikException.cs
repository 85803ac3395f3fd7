using System;

namespace BrivaVik
{
	/// <summary> An error in the signal, range or view classes of this library. </summary>
	[Serializable]
	public class BrivaVikException : Exception
	{
		public BrivaVikException() { }
		public BrivaVikException(string message) : base(message) { }
		public BrivaVikException(string message, Exception innerException) : base(message, innerException) { }
	}
}
