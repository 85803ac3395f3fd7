using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using ConverterSupport;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// Used to convert the width of a button into the appropriate font size for its content
  /// </summary>
  internal sealed class ButtonWidthToFontSizeConverter : IMultiValueConverter
  {
    #region Class Functions

    /// <summary>
    /// Converts the button width and corner radius gotten from the user into a font size that appears good given the
    /// text and size. Will not create text too small or too wide.
    /// </summary>
    public object Convert(
      object[] values,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      // Five inputs are required even though only indexes 0, 2 and 3 are read.
      if (values.Length < 5)
      {
        throw new ArgumentException();
      }
      // Subtracts 3.75 on each side from the width. Example: a width of 60 leaves 52.5 for text; a
      // missing width gives -7.5, so no text fits.
      double horizontalPadding = ((values[3] is double d) ? d : 0) - 2 * 3.75;
      // The corner radius doubles as the starting font size.
      double cornerRadius = ((values[2] is double d1) ? d1 : CornerRadii.CornerRadiusLarge);
      double size = cornerRadius - 2;
      if (values[0] is TextBlock textBlock && textBlock.Text is { Length: > 0 } text)
      {
        // formatted text allows us to frame the text exactly how it will appear in the UI, margins and all
        FormattedText formattedCase = new FormattedText(
          text,
          culture,
          FlowDirection.LeftToRight,
          new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch),
          cornerRadius,
          Brushes.Black,
          new NumberSubstitution(),
          TextFormattingMode.Ideal,
          4
        );

        // Text that already fits at the full size keeps that size.
        if (formattedCase.Width < horizontalPadding)
        {
          return cornerRadius;
        }

        // this loop keeps reducing the font size until the text fits within the button, without going below half of
        // the original size
        while (size > cornerRadius / 2 && size > 2)
        {
          // Widens the wrap limit before measuring so the single-line height is taken as the
          // reference.
          formattedCase.MaxTextWidth = 10000;
          formattedCase.SetFontSize(size);
          // The 1.3 factor gives headroom, so a wrapped second line makes the height exceed it.
          var height = formattedCase.Height * 1.3;
          formattedCase.MaxTextWidth = horizontalPadding >= 10000 ? horizontalPadding : 10000;

          // the text has to stay on a single line and within the button's width
          if (formattedCase.Height < height && formattedCase.Width < horizontalPadding) { return size; }

          size -= 2;
        }

        // When nothing fits, the last decremented size is returned, which can be at or below the
        // loop's lower bound.
        return size;
      }

      // Empty text or a non-TextBlock first input keeps the full corner-radius size.
      return cornerRadius;
    }

    /// <summary>
    /// Throws, only exists to implement the interface
    /// </summary>
    public object[] ConvertBack(
      object value,
      Type[] targetTypes,
      object parameter,
      CultureInfo culture)
    {
      throw new InvalidOperationException();
    }

    #endregion

  }
}
