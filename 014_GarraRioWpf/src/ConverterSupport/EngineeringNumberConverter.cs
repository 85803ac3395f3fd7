/*
 * Turns an EngineeringNumber into localized unit text for one-way WPF bindings, looking up a
 * resource key built with the "Unit_" prefix through a Localizer passed as the binding parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.ExtensionMethods;
using EngineeringNumberExtension = Velbebex.Helpers.Extensions.Engineering.EngineeringNumberExtension;
using Velbebex.MVVM.Resources;

namespace ConverterSupport
{
    internal sealed class EngineeringNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value, null included, passes through unchanged.
            if (!(value is EngineeringNumber number))
            {
                return value;
            }

            // Without a Localizer parameter, the raw Value goes to the binding instead of text.
            if (!(parameter is Localizer localizer))
            {
                return number.Value;
            }

            string resource = EngineeringNumberExtension.ToResourceString(number, "Unit_");
            return localizer.GetObject(resource).ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
