using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// When this is ready, the radio button should appear checked
  /// </summary>
  internal sealed class RangeHintedButtonIsSelectedLogicConverter : IMultiValueConverter
  {
    # region Class Functions

    /// <summary>
    /// Inputs are the is selected value, the view option's selectedness, and the radio button's enabled state, respectively.
    /// The button is checked when it is selected and enabled while the view option is not selected yet.
    /// </summary>
    public object Convert(
      object[] values,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      // Any missing, unset or non-bool input falls through to false, so the button shows unchecked
      // rather than throwing.
      if (values is { Length: 3 } && values[0] is bool selected && values[1] is bool optionSelected && values[2] is bool enabled)
      {
        // Example: selected and enabled with the option already selected gives false, so the
        // checked look only appears before the option takes the selection.
        return selected && enabled && !optionSelected;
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
