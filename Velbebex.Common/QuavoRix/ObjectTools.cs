using System;

namespace QuavoRix
{
    public static class ObjectTools
    {
        /// <summary>
        /// Extension form of Argument.ThrowIfNull: throws ArgumentNullException naming the parameter.
        /// </summary>
        public static void ThrowIfNull(this object value, string parameterName)
        {
            if (value is null)
                throw new ArgumentNullException(parameterName);
        }
    }
}
