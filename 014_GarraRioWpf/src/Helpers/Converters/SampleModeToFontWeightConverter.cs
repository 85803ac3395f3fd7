/*
 * Returns bold when the bound SampleMode equals the mode named in the converter parameter, so
 * labels that are each bound with a different parameter can highlight the mode in use. Any
 * mismatch or unusable input gives normal weight.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NorleFen.Timebase;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts a <see cref="SampleMode"/> validation result into a font weight.
    /// </summary>
    internal sealed class SampleModeToFontWeightConverter : IValueConverter
    {
        #region Methods
        #region Methods.IValueConverter
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a SampleMode, including null, leaves this null.
            SampleMode? actualSampleMode = value as SampleMode?;
            string sampleModeParameter = parameter as string;

            // The conditions short-circuit: a null value, a non-string parameter or a name that
            // Enum.TryParse rejects each give Normal. TryParse is case-sensitive here and also
            // accepts numeric strings, so a parameter such as "2" parses even when no member has
            // that value.
            if (actualSampleMode != null &&
                sampleModeParameter != null &&
                Enum.TryParse(sampleModeParameter, out SampleMode paramSampleMode) &&
                actualSampleMode == paramSampleMode)
            {
                return FontWeights.Bold;
            }
            else
            {
                return FontWeights.Normal;
            }
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // Methods.IValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.SampleModeToFontWeightConverter
} // GarraRio.Wpf.Helpers.Converters
