/*
 * Turns a pass/fail bool into localized button text from the PassFailScanView resource set: false
 * gives the fail string and true the pass string.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    internal sealed class BoolToResultConverter : IValueConverter
    {
        /// <summary>
        /// The localizer is resolved from the container once for each converter instance, when that
        /// instance is constructed.
        /// </summary>
        private readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>("PassFailScanView");

        public object Convert(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            // Null or a non-bool value throws here instead of showing either text.
            var res = value as bool? ?? throw new Exception("Bool value expected!");

            return res == false
                ? _localizer.GetString("PassFailScanView_Button_View_Fail_Text")
                : _localizer.GetString("PassFailScanView_Button_View_Pass_Text");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo cultureInfo)
        {
            throw new NotImplementedException();
        }
    }
}
