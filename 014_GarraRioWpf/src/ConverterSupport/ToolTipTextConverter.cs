/*
 * Multi-value converter that picks tooltip text from a boolean flag in the second binding value
 * and an optional command in the third. It returns "Done" unless the flag is true; when the flag
 * is true it returns an empty string, or "something" if the command cannot execute.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace ConverterSupport
{
  internal sealed class ToolTipTextConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      String emptyValue = String.Empty;
      // Fewer than two values always gives the empty string.
      if (values.Length < 2)
      {
        return emptyValue;
      }
      if (values.Length == 3)
      {
        // CanExecute is asked with a null parameter, so the command's state alone decides.
        if (values[2] is ICommand command && !command.CanExecute(null))
        {
          emptyValue = "something";
        }
      }
      // A null or non-boolean second value counts as not true and falls through to "Done".
      if ((values[1] as Boolean?) == true)
      {
        return emptyValue;
      }
      return "Done";
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
