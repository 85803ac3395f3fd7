using System.Runtime.CompilerServices;

namespace NoiseVibrationHarshness
{
    /// <summary>
    /// This class provides unit conversion functions.
    /// </summary>
    public static class UnitConversion
    {
        /// <summary>
        /// 1.609344 is the exact number of kilometres in an international mile. Example: 60 mph is
        /// 96.56064 km/h.
        /// </summary>
        private const double MilesPerHourToKilometresPerHourConversionFactor = 1.609344;
        /// <summary>
        /// This is the float copy of the factor, so float overloads avoid widening to double.
        /// </summary>
        private const float MilesPerHourToKilometresPerHourConversionFactorFloat = 1.609344F;
        
        /// <summary>
        /// Converts speed from miles per hour to kilometres per hour.
        /// </summary>
        /// <param name="value">The speed in miles per hour to convert to kilometres per hour.</param>
        /// <returns>The converted speed value in kilometres per hour.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertMilesPerHourToKilometersPerHour( double value )
        {
            return value * MilesPerHourToKilometresPerHourConversionFactor;
        }

        /// <summary>
        /// Converts speed from miles per hour to kilometres per hour.
        /// </summary>
        /// <param name="value">The speed in miles per hour to convert to kilometres per hour.</param>
        /// <returns>The converted speed value in kilometres per hour.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static float ConvertMilesPerHourToKilometersPerHour( float value )
        {
            // This is float arithmetic, so results carry float precision: about 7 significant
            // digits.
            return value * MilesPerHourToKilometresPerHourConversionFactorFloat;
        }

        /// <summary>
        /// Converts speed from kilometres per hour to miles per hour.
        /// </summary>
        /// <param name="value">The speed in kilometres per hour to convert to miles per hour.</param>
        /// <returns>The converted speed value in miles per hour.</returns>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static double ConvertKilometersPerHourToMilesPerHour( double value )
        {
            // This divides by the same factor, so converting there and back returns the input up
            // to rounding.
            return value / MilesPerHourToKilometresPerHourConversionFactor;
        }

        /// <summary>
        /// Converts speed from kilometres per hour to miles per hour.
        /// </summary>
        /// <param name="value">The speed in kilometres per hour to convert to miles per hour.</param>
        /// <returns>The converted speed value in miles per hour.</returns>
        [MethodImpl( MethodImplOptions.AggressiveInlining )]
        public static float ConvertKilometersPerHourToMilesPerHour( float value )
        {
            return value / MilesPerHourToKilometresPerHourConversionFactorFloat;
        }
    }
}
