/*
 * Turns an EngineeringNumber into display text, rounding to a digit count that a delegate supplies
 * on each conversion, and shows a localized fallback string when there is no number. The localizer
 * is resolved once for the type and shared by every instance, while the digit delegate belongs to
 * each instance. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.Common.Types.Engineering;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace ConverterSupport
{
    /// <summary>
    /// A value converter for converting an engineering number to a string with a supplied number
    /// of digits.
    /// </summary>
    internal sealed partial class EngineeringNumberToStringWithDigitsConverter : IValueConverter
    {
        #region Fields
        /// <summary>
        /// Resolved from the IoC container during type initialization, so a failed resolution
        /// appears as a TypeInitializationException the first time the type is used.
        /// </summary>
        private static readonly Localizer localizer =
            VelbebexIoC.Default.Resolve<Localizer>(StringVault.GetString(58025));

        /// <summary>
        /// Invoked on every Convert, so a changed digit count applies at the next binding update
        /// without building a new converter.
        /// </summary>
        private readonly Func<int> digitsProvider;
        #endregion // Fields

        #region Constructors
        public EngineeringNumberToStringWithDigitsConverter(Func<int> digitsProvider)
        {
            this.digitsProvider = digitsProvider;
        }
        #endregion // Constructors

        #region Methods
        #region Methods.IValueConverter
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A direct cast: a null value gives a null number, but a value of any other type
            // throws InvalidCastException.
            EngineeringNumber number = (EngineeringNumber)value;

            // The null-conditional call leaves readableValue null when number is null; both flags
            // come from the same lookup, so they always share one value.
            string readableValue =
                number?.ToString(digitsProvider.Invoke(), IntLookup.GetInt(0) != 0, IntLookup.GetInt(0) != 0);

            // Null here means the bound number was null, or its ToString returned null, and the
            // localized fallback text takes its place.
            if (readableValue == null)
            {
                readableValue = localizer.GetString(StringVault.GetString(58207));
            }

            return readableValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        #endregion // Methods.IValueConverter
        #endregion // Methods
    }
}
