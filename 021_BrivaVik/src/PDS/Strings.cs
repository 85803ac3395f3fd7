using Converters;

namespace PDS
{
	/// <summary>
	/// The obfuscator's strings read by some unit bases. Its values are held in a resource this
	/// source does not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class Strings
	{
		public static string a(int index) { throw new HiddenValueException("PDS.Strings.a", index); }
	}
}
