using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Shows a view model's plain number in a calculator box (its <c>ValueSource</c> is an engineering number in
    /// the unit the converter's parameter names, e.g. "V" or "Hz"), and gives the box's value back as the number.
    /// </summary>
    internal sealed class NumberToEngineeringNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var unit = parameter as string ?? string.Empty;
            return value == null ? null : new EngineeringNumber(System.Convert.ToSingle(value, CultureInfo.InvariantCulture), new Velbebex.Common.EngineeringUnit(unit, unit, unit.Length > 0));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is EngineeringNumber number ? System.Convert.ChangeType(number.Value, targetType, CultureInfo.InvariantCulture) : Binding.DoNothing;
        }
    }
}
