using System;
using System.Linq;
using BatteryTest.Batteries;

/// <summary>
/// Converts battery rating values between rating units
/// </summary>
class RatingUnitConverter
{
    private const float EnConversionFactor = 0.94f;
    private const float DinConversionFactor = 0.56f;

    /// <summary>
    /// Converts a battery rating value.
    /// </summary>
    /// <param name="fromUnit">The battery rating unit we are converting from.</param>
    /// <param name="toUnit">The battery rating unit to convert to.</param>
    /// <param name="value">The value to be converted.</param>
    /// <returns>The converted battery rating value.</returns>
    public static int ConvertCapacity (BatteryRatingUnits fromUnit, BatteryRatingUnits toUnit, int value)
    {
        // This is a reference comparison. Two separate instances with the same name skip it, and
        // their equal names then match no pair below, so they reach the exception.
        if (fromUnit == toUnit)
            return value;
        if (toUnit.Name == "SAE" && fromUnit.Name == "DIN")
            return (int)(value/DinConversionFactor);
        if (toUnit.Name == "SAE" && fromUnit.Name == "EN")
            return (int)(value/EnConversionFactor);
        if (toUnit.Name == "DIN" && fromUnit.Name == "SAE")
            return (int)(value*DinConversionFactor);
        // EN is converted through SAE. For example, 500 EN / 0.94 ≈ 531.9 SAE, and × 0.56 ≈ 297.9,
        // which is truncated to 297. Every path truncates toward zero.
        if (toUnit.Name == "DIN" && fromUnit.Name == "EN")
            return (int)(value/EnConversionFactor*DinConversionFactor);
        if (toUnit.Name == "EN" && fromUnit.Name == "SAE")
            return (int)(value*EnConversionFactor);
        if (toUnit.Name == "EN" && fromUnit.Name == "DIN")
            return (int)((value/DinConversionFactor)*EnConversionFactor);
        // Any name other than exactly SAE, EN or DIN, including a case difference, ends here.
        throw new NotImplementedException();
    }
}
