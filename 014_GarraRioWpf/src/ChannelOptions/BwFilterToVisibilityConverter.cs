/*
 * Shows a bound element only when the bound value is the boxed boolean true; false, null or any
 * non-boolean value collapses it, and converting back throws.
 */
#region Namespaces
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	internal sealed class BwFilterToVisibilityConverter : IValueConverter
	{
		public object Convert(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			return value is true
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		public object ConvertBack(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
