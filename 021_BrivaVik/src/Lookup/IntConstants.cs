using Converters;

namespace Lookup
{
	/// <summary>
	/// The obfuscator's numeric constants read by the view controls. Its values are held in a
	/// resource this source does not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class IntConstants
	{
		public static int GetInt32(int index) { throw new HiddenValueException("Lookup.IntConstants.GetInt32", index); }
		public static double GetDouble(int index) { throw new HiddenValueException("Lookup.IntConstants.GetDouble", index); }
		public static float GetSingle(int index) { throw new HiddenValueException("Lookup.IntConstants.GetSingle", index); }
		public static double h(int index) { throw new HiddenValueException("Lookup.IntConstants.h", index); }
	}
}
