/*
 * Chooses between two VelbebexResources button texts from a bool flag.
 */
using Velbebex.Resources;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class MaskEditModeToApplyCloseResourceIdConverter : IValueConverter
    {
        /// <summary>
        /// True selects the apply text; false, null or any non-bool value selects the close text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool isNew && isNew ? VelbebexResources.NameMaskApplyButtonText : VelbebexResources.NameMaskCloseButtonText;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
