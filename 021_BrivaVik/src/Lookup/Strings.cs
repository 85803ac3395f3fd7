using Converters;

namespace Lookup
{
	/// <summary>
	/// The obfuscator's strings read by the view controls. Its values are held in a resource this
	/// source does not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class Strings
	{
		public static string a(int index) { throw new HiddenValueException("Lookup.Strings.a", index); }
	}
}
