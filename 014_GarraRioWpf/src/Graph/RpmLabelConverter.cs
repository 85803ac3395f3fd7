/*
 * Formats a float RPM value as a label. Values strictly between 0 and 100 show three decimals
 * below 1 and one decimal otherwise, followed by " RPM". Any other input, including a non-float,
 * yields just "RPM".
 */
using System;
using System.Windows.Data;

namespace GarraRio.Wpf.Graph
{
  internal sealed class RpmLabelConverter : IValueConverter
  {
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture )
    {
      if ( !( value is float ) )
      {
        return "RPM";
      }

      var rpm = (float) value;

      // NaN fails both comparisons and also gets the bare label.
      if ( !( rpm > 0.0 && rpm < 100.0 ) )
      {
        return "RPM";
      }

      // For example 0.25 gives "0.250 RPM" and 45.67 gives "45.7 RPM"; no format provider is
      // passed, so the current thread culture is used rather than the culture argument.
      var label = rpm < 1.0
                    ? string.Format( "{0:F3}", rpm )
                    : string.Format( "{0:F1}", rpm );

      return label + " RPM";
    }

    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      System.Globalization.CultureInfo culture )
    {
      throw new InvalidOperationException();
    }
  }
}
