using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// When this is ready, the radio button should receive the scrollable highlight provided by the user
  /// </summary>
  internal sealed class RangeHintedButtonIsHintedLogicConverter : IMultiValueConverter
  {
    # region Class Functions

    /// <summary>
    /// Inputs are the is selected value, the view option's selectedness, and the radio button's enabled state, respectively.
    /// If the first two are set, give it the highlight.
    /// </summary>
    public object Convert(
      object[] values,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      // Only the first two inputs are read; the enabled state at index 2 has no effect here,
      // though the length must still be 3.
      if (values is { Length: 3 } && values[1] is bool enabled && values[0] is bool selected)
      {
        // The index-1 value (the option's selectedness) is held in a variable named enabled.
        return enabled && selected;
      }

      return false;
    }

    /// <summary>
    /// Throws, only exists to implement the interface
    /// </summary>
    public object[] ConvertBack(
      object value,
      Type[] targetTypes,
      object parameter,
      CultureInfo culture)
    { throw new NotImplementedException(); }

    #endregion
  }
}
