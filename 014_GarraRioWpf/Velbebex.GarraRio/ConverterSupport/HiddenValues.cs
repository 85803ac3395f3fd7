using Converters;

namespace ConverterSupport
{
    /// <summary>
    /// GarraRio's hidden strings (IoC keys, resource keys, format strings). Their text is held in a
    /// resource this source does not include, so each call fails alone.
    /// </summary>
    internal static class StringVault
    {
        public static string GetString(int index) => throw new HiddenValueException(nameof(StringVault), index);
    }

    /// <summary>
    /// GarraRio's hidden numbers (sizes, offsets, delays, stages). Their values are held in a
    /// resource this source does not include, so each call fails alone.
    /// </summary>
    internal static class IntLookup
    {
        public static int Get(int index) => throw new HiddenValueException(nameof(IntLookup), index);

        public static int GetInt(int index) => throw new HiddenValueException(nameof(IntLookup), index);

        public static double GetDouble(int index) => throw new HiddenValueException(nameof(IntLookup), index);

        public static int bqw(int index) => throw new HiddenValueException(nameof(IntLookup), index);

        public static int bqy(int index) => throw new HiddenValueException(nameof(IntLookup), index);

        public static int bqz(int index) => throw new HiddenValueException(nameof(IntLookup), index);
    }
}
