namespace Converters
{
	/// <summary>
	/// The obfuscator's table of numeric constants. Its values are held in a resource this source does
	/// not include; every accessor throws <see cref="HiddenValueException"/>.
	/// </summary>
	internal static class ArrayCache
	{
		public static int GetInt32(int index) { throw new HiddenValueException("ArrayCache.GetInt32", index); }
		public static double GetDouble(int index) { throw new HiddenValueException("ArrayCache.GetDouble", index); }
		public static float GetSingle(int index) { throw new HiddenValueException("ArrayCache.GetSingle", index); }
	}
}
