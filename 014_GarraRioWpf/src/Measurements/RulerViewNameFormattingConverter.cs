/*
 * Binding converter that wraps a non-empty string in parentheses, for example "A" becomes "(A)";
 * null, empty or non-string values yield an empty string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Measurements
{
	internal sealed class RulerViewNameFormattingConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			string text = value as string;
			if (text != null && text.Length > 0)
			{
				return "(" + text + ")";
			}
			return string.Empty;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Conversion back is not supported, so bindings must be one-way.
			throw new NotSupportedException();
		}
	}
}
