using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters
{
    /// <summary>
    /// Converts multiple values to a string 
    /// </summary>
    /// <remarks>
    /// Values are:
    /// [0] the text of the field
    /// [1] a bool indicating whether the field is required (optional)
    /// The ConverterParameter names the field; the validator message is only appended
    /// for fields that require validation.
    /// </remarks>
    internal sealed class ExtendedVehicleDetailsValidationRequiredConverter : IMultiValueConverter
    {
        /// <summary>
        /// Resolved once per type, so the localizer must already be registered under "GarraRio"
        /// before this converter is first used in a binding.
        /// </summary>
        private static readonly Localizer LocalizerInstance = VelbebexIoC.Default.Resolve<Localizer>("GarraRio");
        private static readonly string _validatorMessage;
        /// <summary>
        /// Fields of the Extended Vehicle Details for which the validator
        /// message is shown when they are required.
        /// </summary>
        private static readonly ObservableCollection<string> _validationRequiredFields 
            = new ObservableCollection<string>
            {
                "ECU",
                "IUPR",
                "MIL",
                "Hardware Calibration",
                "Software Calibration",
                "DTC",
                "Calibration Verification Numbers",
                "Calibration Identification Numbers"
            };


        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            
            // A null or empty value array yields null rather than an empty string.
            if(values == null || values.Length == 0)
                return null;
            
            // Only a string text value is accepted; a null text also fails this test and returns
            // null.
            if (!(values[0] is string))
                return null;


            var returnText = values[0] as string;
            if (string.IsNullOrEmpty(returnText))
                returnText = string.Empty;
            
            bool isRequired = false;
            // The required flag is read only when exactly two values are bound; with a third value
            // it stays false.
            if(values.Length == 2 && values[1] is bool)
                isRequired = (bool)values[1];

            
            // The message is appended only when the field is required and the parameter names one
            // of the listed fields; matching is exact and case-sensitive.
            if (isRequired && _validationRequiredFields.Contains(parameter as string))
                returnText += _validatorMessage;

            return returnText;
        }


        /// <inheritdoc />
        public object[] ConvertBack(object value, 
                                    Type[] targetTypes, 
                                    object parameter, 
                                    CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Runs after the static field initializers, so the localizer is already resolved when the
        /// message is fetched.
        /// </summary>
        static ExtendedVehicleDetailsValidationRequiredConverter()
        {
            _validatorMessage = LocalizerInstance.GetString("PSV_VCI_RecordOptions_Message_RequiredCorrectly");
        }
    }
}
