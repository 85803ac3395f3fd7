/*
 * Multi-value converter that takes a command from the second binding value and an image URI from
 * the third, and passes both to FeatureSwitchedImageResourceConverter to choose the image; the
 * first value is ignored.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;
using Velbebex.Services.Converters;

namespace ConverterSupport
{
  internal sealed class CommandImageConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Needs at least three values; a non-command second value arrives as null.
      ICommand command = values[1] as ICommand;
      String imageUri = values[2].ToString();
      return FeatureSwitchedImageResourceConverter.Convert(command, imageUri);
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
