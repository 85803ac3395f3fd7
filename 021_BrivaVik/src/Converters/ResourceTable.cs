namespace Converters
{
	/// <summary>
	/// The obfuscator's table of strings. Its values are held in a resource this source does not
	/// include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class ResourceTable
	{
		public static string GetValue(int index) { throw new HiddenValueException("ResourceTable.GetValue", index); }
	}
}
