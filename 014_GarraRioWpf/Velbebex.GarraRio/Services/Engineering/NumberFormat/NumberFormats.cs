using System;
using System.Globalization;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// How a calculator shows and rounds an engineering number.
    /// </summary>
    public interface INumberFormat
    {
        /// <summary>
        /// <paramref name="value"/> rounded as the format shows it.
        /// </summary>
        double GetFormattedValue(EngineeringNumber value);

        /// <summary>
        /// <paramref name="value"/> as text, with its prefixed unit.
        /// </summary>
        string GetFormattedText(EngineeringNumber value);
    }

    /// <summary>
    /// A number to a count of significant figures.
    /// </summary>
    public interface INumberFormatSignificantFigures : INumberFormat
    {
    }

    /// <summary>
    /// A number to a count of decimal places after its SI prefix (e.g. 12.35 mV to 2 places).
    /// </summary>
    public interface INumberFormatSiDecimalPlaces : INumberFormat
    {
        /// <summary>
        /// The count of decimal places in use.
        /// </summary>
        Func<int> PrecisionDefinitionFunc { get; }
    }

    /// <summary>
    /// The text of a formatted number: <c>{0}</c> the number, <c>{1}</c> its prefixed unit.
    /// </summary>
    internal static class NumberText
    {
        public static string Format(string format, double scaled, int decimals, EngineeringNumber value)
        {
            string number = scaled.ToString("F" + Math.Max(0, decimals), CultureInfo.CurrentCulture);
            string unit = value.GetUnitResourceString();
            return string.Format(CultureInfo.CurrentCulture, string.IsNullOrEmpty(format) ? "{0} {1}" : format, number, unit).Trim();
        }

        /// <summary>
        /// The power of ten the number is shown in: its SI prefix's, or none for a unit without prefixes.
        /// </summary>
        public static int Exponent(EngineeringNumber value) => (value.Unit?.UsePrefixes ?? false) ? value.EngineeringMagnitude : 0;
    }

    /// <summary>
    /// A number to a count of significant figures (the count read each time it is used).
    /// </summary>
    public sealed class NumberFormatSignificantFigures : INumberFormatSignificantFigures
    {
        private readonly Func<int> _figures;
        private readonly string _format;

        private NumberFormatSignificantFigures(Func<int> figures, string format)
        {
            _figures = figures;
            _format = format;
        }

        public static INumberFormatSignificantFigures CreateSignificantFigures(Func<int> figures, string format) =>
            new NumberFormatSignificantFigures(figures, format);

        /// <inheritdoc />
        public double GetFormattedValue(EngineeringNumber value)
        {
            double number = value.Value;
            if (number == 0 || double.IsNaN(number) || double.IsInfinity(number))
            {
                return number;
            }

            int figures = Math.Max(1, _figures());
            double scale = Math.Pow(10, figures - 1 - (int)Math.Floor(Math.Log10(Math.Abs(number))));
            return Math.Round(number * scale) / scale;
        }

        /// <inheritdoc />
        public string GetFormattedText(EngineeringNumber value)
        {
            double rounded = GetFormattedValue(value);
            int exponent = NumberText.Exponent(value);
            double scaled = rounded / Math.Pow(10, exponent);
            int integerDigits = scaled == 0 ? 1 : Math.Max(1, (int)Math.Floor(Math.Log10(Math.Abs(scaled))) + 1);
            return NumberText.Format(_format, scaled, Math.Max(1, _figures()) - integerDigits, value);
        }
    }

    /// <summary>
    /// A number to a count of decimal places after its SI prefix (the count read each time it is used).
    /// </summary>
    public sealed class NumberFormatSiDecimalPlaces : INumberFormatSiDecimalPlaces
    {
        private readonly string _format;

        private NumberFormatSiDecimalPlaces(Func<int> decimals, string format)
        {
            PrecisionDefinitionFunc = decimals;
            _format = format;
        }

        /// <inheritdoc />
        public Func<int> PrecisionDefinitionFunc { get; }

        public static INumberFormatSiDecimalPlaces CreateSiDecimalPlaces(Func<int> decimals, string format) =>
            new NumberFormatSiDecimalPlaces(decimals, format);

        /// <inheritdoc />
        public double GetFormattedValue(EngineeringNumber value)
        {
            double unit = Math.Pow(10, NumberText.Exponent(value));
            return Math.Round(value.Value / unit, Math.Max(0, PrecisionDefinitionFunc())) * unit;
        }

        /// <inheritdoc />
        public string GetFormattedText(EngineeringNumber value) =>
            NumberText.Format(_format, GetFormattedValue(value) / Math.Pow(10, NumberText.Exponent(value)), PrecisionDefinitionFunc(), value);
    }
}
