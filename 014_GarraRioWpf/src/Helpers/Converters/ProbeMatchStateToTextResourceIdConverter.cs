/*
 * Maps a ProbeMatchItemState to a resource identifier string from StringVault, giving one
 * identifier for each recognised state and a shared fallback identifier for anything else. Only
 * one-way conversion is provided.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ConverterSupport;
using Velbebex.GarraRio.Reactive.Probes;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converter for the matching state flags of a required probe and the connected probes
    /// </summary>
    internal sealed class ProbeMatchStateToTextResourceIdConverter : IValueConverter
    {
        #region Methods
        #region Methods.IValueConverter
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern match rejects null and values of other types, which fall through to the
            // fallback identifier.
            if (value is ProbeMatchItemState flags)
            {
                // The enum's integer value is offset by a looked-up number, so the five cases
                // cover five consecutive integers starting at that number, and any other flag
                // combination reaches default.
                switch ((int)flags - IntLookup.GetInt(0))
                {
                case 0:
                    return StringVault.GetString(58356);
                case 1:
                    return StringVault.GetString(58310);
                case 2:
                    return StringVault.GetString(58123);
                case 3:
                    return StringVault.GetString(58209);
                case 4:
                    return StringVault.GetString(58172);
                default:
                    break;
                }
            }

            // Reached both for input that is not a ProbeMatchItemState and for states outside the
            // five cases.
            return StringVault.GetString(58197);
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion // Methods.IValueConverter
        #endregion // Methods
    } // GarraRio.Wpf.Helpers.Converters.ProbeMatchStateToTextResourceIdConverter
} // GarraRio.Wpf.Helpers.Converters
