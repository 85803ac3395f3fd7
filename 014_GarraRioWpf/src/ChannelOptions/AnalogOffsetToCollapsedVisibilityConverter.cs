/*
 * Maps a bound analog offset to a visibility for one-way bindings: any nonzero offset shows the
 * element, while zero, null or a value of another type collapses it.
 */
#region Namespaces
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Velbebex.Common.Types.Engineering;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	internal sealed class AnalogOffsetToCollapsedVisibilityConverter : IValueConverter
	{
		public object Convert(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			if (!(value as EngineeringNumber is EngineeringNumber AnalogOffset))
			{
				return Visibility.Collapsed;
			}

			// The comparison is exact, so 0.0 collapses the element and 0.001 shows it.
			return AnalogOffset.Value == 0.0
				? Visibility.Collapsed
				: Visibility.Visible;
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
