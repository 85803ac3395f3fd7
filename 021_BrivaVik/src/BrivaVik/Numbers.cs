using Converters;

namespace BrivaVik
{
	/// <summary>
	/// The obfuscator's numeric constants read by SignalI. Its values are held in a resource this
	/// source does not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class Numbers
	{
		public static double GetDouble(int index) { throw new HiddenValueException("Numbers.GetDouble", index); }
		public static float GetSingle(int index) { throw new HiddenValueException("Numbers.GetSingle", index); }
	}
}
