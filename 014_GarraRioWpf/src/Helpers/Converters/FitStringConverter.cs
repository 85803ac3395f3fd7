using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ConverterSupport;
using Velbebex.Helpers.Extensions;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// This converter is used to fit a string within a set width, using elipsis wherever necessary.
    /// In order to use binding, we must specify the values 
    /// as typeface source, FontSize, Fit Width, Buffer, InitialString
    /// </summary>
    internal sealed class FitStringConverter : IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // ReSharper disable once InconsistentNaming
            const string DEFAULT_RTRN = "";
            
            
            //Must be at least 4 values
            //Values[0] - Object - source of the typeface (To perform pixel measuring) and the ellipsis position
            //Values[1] - Double - Font size
            //Values[2] - Double - Fit Width
            //Values[3] - Double - Buffer
            //Values[4] - String - initial String

            if (values.Length < 4)
                return DEFAULT_RTRN;
            
            // Captured in a local so the measuring lambdas below use the binding's culture.
            var myCulture = culture;
            
            // A missing or non-double font size falls back to the medium font rather than failing
            // the conversion.
            var fontSize = (values[1] as double?) ?? Velbebex.Services.Definitions.Fonts.Medium;
            double fitWidth;
            var widthValue = values[2];
            // The width and buffer must be boxed doubles; an int or string binding value returns
            // the empty string.
            if (!(widthValue is double))
                return DEFAULT_RTRN;

            fitWidth = (double) widthValue;

            double buffer;
            var bufferValue = values[3];
            if (!(bufferValue is double))
                return DEFAULT_RTRN;

            buffer = (double)bufferValue;
            
            //Must be a string
            if (!(values[4] is string initialString))
                return DEFAULT_RTRN;

            // Values[0] supplies both the typeface and the ellipsis position, so a source without
            // a usable typeface gives no text at all.
            if (!EllipsisHelper.TryGetTypeface(values[0], out Typeface face))
                return DEFAULT_RTRN;

            var fittingType = EllipsisHelper.GetEllipsisPosition(values[0]);
            
            // The measurers are passed as callbacks so the string can be measured at each trial
            // length during fitting.
            return DEFAULT_RTRN + initialString.GenericFitString(
                (float) fitWidth,
                (a) => MeasureStringWidthRatio(a, myCulture, face, fontSize),
                (float) buffer,
                (a) => MeasureStringHeightRatio(a, myCulture, face, fontSize),
                fittingType);
        }

        /// <summary>
        /// Measures the width of the text in pixels
        /// </summary>
        private static float MeasureStringWidthRatio(string text, CultureInfo culture, Typeface face, double fontSize)
        {
            // Measured in Ideal formatting mode at a pixels-per-dip of 1.0, so widths are in
            // device-independent units and do not follow display scaling.
            var formattedText = new FormattedText(text,
                                                  culture,
                                                  FlowDirection.LeftToRight,
                                                  face,
                                                  fontSize,
                                                  Brushes.Black,
                                                  new NumberSubstitution(),
                                                  TextFormattingMode.Ideal,
                                                  1.0);
            formattedText.SetFontSize(fontSize);
            return (float) formattedText.Width;
        }

        /// <summary>
        /// Measures the height of a single line of the text in pixels
        /// </summary>
        private static float MeasureStringHeightRatio(string text, CultureInfo culture, Typeface face, double fontSize)
        {
            var formattedText = new FormattedText(text,
                                                  culture,
                                                  FlowDirection.LeftToRight,
                                                  face,
                                                  fontSize,
                                                  Brushes.Black,
                                                  new NumberSubstitution(),
                                                  TextFormattingMode.Ideal,
                                                  1.0);
            formattedText.SetFontSize(fontSize);
            // Limiting to one line makes the height that of a single line, whatever the text
            // contains.
            formattedText.MaxLineCount = 1;
            return (float) formattedText.Height;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new InvalidOperationException();
        }
    }
}
