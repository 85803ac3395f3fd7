using System;

namespace QuavoRix
{
    /// <summary>
    /// Argument checks that throw the standard argument exceptions, named after the parameter.
    /// </summary>
    public static class Argument
    {
        public static void ThrowIfNull(object value, string parameterName)
        {
            if (value is null)
                throw new ArgumentNullException(parameterName);
        }

        public static void CheckIsWithinUInt16Range(int value, string parameterName)
        {
            if (value < ushort.MinValue || value > ushort.MaxValue)
                throw new ArgumentOutOfRangeException(parameterName, value, $"The value must be between {ushort.MinValue} and {ushort.MaxValue}.");
        }
    }
}
