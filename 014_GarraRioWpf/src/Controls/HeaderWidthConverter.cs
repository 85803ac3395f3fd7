using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// Return the given width / 14. This fixed width is used for the singular set of category tabs (left outer column of
	/// the Settings page).
	/// </summary>
	internal sealed class HeaderWidthConverter : IValueConverter
	{
		/// <summary>
		/// Throws if the bound value is not a boxed double; for example a width of 700 gives 50.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => (double)value / 14;
		/// <summary>
		/// One-way binding only.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
	}
}
