using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

namespace GarraRio.Wpf.Controls
{
	/// <summary>
	/// Return the actual width of the largest item (<see cref="TabItem"/>) in the given item collection.
	/// </summary>
	internal sealed class LargestTabWidthConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The appended 0 keeps Max from throwing on a collection with no OptionsPanelTabItem,
			// so an empty collection yields 0.0; only OptionsPanelTabItem entries are measured.
			return value is ItemCollection items
				? items.OfType<OptionsPanelTabItem>().Select(item => item.ActualWidth).Concat(new double[] { 0 }).Max()
				: 0.0;
		}

		/// <summary>
		/// One-way binding only.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
	}
}
