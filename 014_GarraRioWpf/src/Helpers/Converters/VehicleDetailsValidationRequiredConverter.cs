using ConverterSupport;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IMultiValueConverter"/> that builds the validation text of a vehicle details text box.
/// </summary>
/// <remarks>
/// <para>
/// The 1st value is the error text. If there are 2 values, the 2nd is a collection of <see cref="string"/> values;
/// when it contains the <c>parameter</c>, the required text is appended to the error text.
/// </para>
/// </remarks>
internal sealed class VehicleDetailsValidationRequiredConverter : IMultiValueConverter
{
    #region Members
    /// <summary>
    /// Both are resolved once, when the type is first used, so the required text follows the
    /// language that is active at that moment.
    /// </summary>
    private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>(StringVault.GetString(57350));
    private static readonly string required = localizer.GetString(StringVault.GetString(57438));
    #endregion

    #region Methods
    /// <summary>
    /// Null, empty or non-string first values give null. The required text is appended only when
    /// exactly two values are passed and the collection holds the parameter.
    /// </summary>
    public object? Convert(object?[] values, Type targetType, object? parameter, CultureInfo culture)
    {
        if (values is null || values.Length == 0)
            return null;
        if (values[0] is not string)
            return null;
        var errorText = (values[0] as string) ?? string.Empty;
        if (values.Length == 2)
        {
            if (values[1] as ObservableCollection<string> is { } tbCollection && tbCollection.Contains(parameter as string))
                errorText += required;
        }
        return errorText;
    }
    public object?[] ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture) => throw new NotSupportedException(StringVault.GetString(57360));
    #endregion
}
