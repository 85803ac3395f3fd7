using Converters;

namespace PDS
{
	/// <summary>
	/// The obfuscator's numeric constants read by some unit bases. Its values are held in a resource
	/// this source does not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class Numbers
	{
		public static int e(int index) { throw new HiddenValueException("PDS.Numbers.e", index); }
	}
}
