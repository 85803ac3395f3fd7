using System;

namespace Converters
{
	/// <summary>
	/// Raised by every accessor of the obfuscator's constant tables (ArrayCache, ResourceTable,
	/// BrivaVik.Strings, Lookup.*, PDS.*). The strings and numbers these tables serve are held in a
	/// resource that this source does not include, so each call fails alone with this exception.
	/// </summary>
	[Serializable]
	public class HiddenValueException : InvalidOperationException
	{
		public HiddenValueException(string table, int index)
			: base(string.Format("The value {0}[{1}] is held in a resource this source does not include.", table, index))
		{
		}
	}
}
