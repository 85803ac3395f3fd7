using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.ChannelOptions
{
  /// <summary>
  /// Used to allow a listview to view the underlying selected item as its index, for binding purposes.
  /// </summary>
  internal sealed class IndexConverter : IValueConverter
  {
    #region Class Functions

    /// <summary>
    /// Converts the value to an index when it is an integer, otherwise returns zero.
    /// </summary>
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      // Boxed ints pass through unchanged; null or any other type maps to index 0, the first item.
      return (value as int?) ?? 0;
    }

    /// <summary>
    /// Not used
    /// </summary>
    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    #endregion
  }
}
