/*
 * Turns a bound channel unavailable status into an icon resource id by handing it to a shared
 * lookup; converting back throws, so bindings must be one-way.
 */
#region Namespaces
using System;
using System.Globalization;
using System.Windows.Data;

using Velbebex.Common.DalDefinitions;
using Velbebex.Services.Converters;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	internal sealed class ChannelUnavailableStatusToIconResourceIdConverter : IValueConverter
	{
		public object Convert(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			var Status = value as Velbebex.Common.DalDefinitions.ChannelUnavailableStatus?;
			// A null or mistyped value reaches the lookup as the enum's zero value, not as null.
			return ChannelUnavailableStatusConverter.GetIconResourceId(Status.GetValueOrDefault());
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
