/*
 * Converts temperatures linearly using the factor 1.8 and the offset 32.
 */
namespace BatteryTest
{
    public static class UnitConversion
    {
        /// <summary>
        /// Example: 212 °F gives (212 - 32) / 1.8 = 100 °C.
        /// </summary>
        public static double ConvertFahrenheitToCelsius(double value)
        {
            return (value - 32) / 1.8;
        }
        public static double ConvertCelsiusToFahrenheit(double value)
        {
            return (value * 1.8) + 32;
        }
    }
}
