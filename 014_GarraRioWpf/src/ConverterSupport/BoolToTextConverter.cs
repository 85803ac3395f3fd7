/*
 * Maps a bool to the name of a Visibility member as a string; converting back throws.
 */
using System.Windows;
using System.Windows.Data;
namespace ConverterSupport;
internal sealed class BoolToTextConverter : IValueConverter
{
    public object Convert(object value, global::System.Type targetType, object parameter,
        global::System.Globalization.CultureInfo culture)
    {
        // A null or non-bool value becomes a null bool?, which defaults to false and so yields
        // "Collapsed".
        return (value as bool?).GetValueOrDefault() ? nameof(Visibility.Visible) : nameof(Visibility.Collapsed);
    }

    public object ConvertBack(object value, global::System.Type targetType, object parameter, global::System.Globalization.CultureInfo Culture)
    {
        throw new global::System.NotSupportedException();
    }
}
