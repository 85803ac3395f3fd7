using Converters;

namespace BrivaVik
{
	/// <summary>
	/// The obfuscator's string table read by ArrayTools and SignalI. Its values are held in a
	/// resource this source does not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class Strings
	{
		public static string GetValue(int index) { throw new HiddenValueException("Strings.GetValue", index); }
	}
}
