/*
 * Checks that bound text parses as an engineering number in the unit of the EngineeringNumber held
 * by Source, and reports only pass or fail, with no error message.
 */
using System.Globalization;
using System.Windows.Controls;
using Velbebex.Common.Types.Engineering;
using Velbebex.Services.Engineering;

namespace ConverterSupport
{
    internal sealed class EngineeringValidationRule : ValidationRule
    {
        #region Properties

        public BindableValue Source { private get; set; }

        #endregion

        #region Methods

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var reference = Source?.Value as EngineeringNumber;
            // The parsed number is thrown away. When Source is null or its value is not an
            // EngineeringNumber, the parser gets a null unit.
            var isValid = EngineeringParser.TryParseString(value as string, reference?.Unit, out EngineeringNumber _);
            return new ValidationResult(isValid, null);
        }

        #endregion
    }
}
