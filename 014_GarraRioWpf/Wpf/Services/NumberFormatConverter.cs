using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;

namespace Velbebex.Services.Engineering.NumberFormat
{
    /// <summary>
    /// A calculator box's number as it shows it: to significant figures while its keypad is closed,
    /// to the keypad's decimal places while it is open, after the box's prefix text (the parameter).
    /// </summary>
    internal sealed class NumberFormatConverter : IMultiValueConverter
    {
        private readonly INumberFormatSignificantFigures _significantFigures;
        private readonly INumberFormatSiDecimalPlaces _siDecimalPlaces;
        private readonly Func<bool> _keypadClosed;

        public NumberFormatConverter(INumberFormatSignificantFigures significantFigures, INumberFormatSiDecimalPlaces siDecimalPlaces, Func<bool> keypadClosed)
        {
            _significantFigures = significantFigures;
            _siDecimalPlaces = siDecimalPlaces;
            _keypadClosed = keypadClosed;
        }

        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0 || !(values[0] is EngineeringNumber number))
            {
                return string.Empty;
            }

            string text = _keypadClosed() ? _significantFigures.GetFormattedText(number) : _siDecimalPlaces.GetFormattedText(number);
            return parameter is string prefix && prefix.Length > 0 ? prefix + " " + text : text;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
