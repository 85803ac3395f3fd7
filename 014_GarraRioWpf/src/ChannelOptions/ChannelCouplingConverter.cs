/*
 * Turns a bound channel coupling into its display text, taking each of the six listed couplings to
 * its own resource string, while values no case matches give an empty string. Converting back
 * throws, so bindings must be one-way.
 */
#region Namespaces
using System;
using System.Globalization;
using System.Windows.Data;

using NorleFen.DalDefinitions;
#endregion

namespace GarraRio.Wpf.ChannelOptions
{
	internal sealed class ChannelCouplingConverter : IValueConverter
	{
		public object Convert(
			object value,
			Type targetType,
			object parameter,
			CultureInfo culture)
		{
			var Couplings = value as Coupling?;
			// A null or non-Coupling value becomes the enum's zero value here, so it takes
			// whichever case has that value, or the default.
			switch (Couplings.GetValueOrDefault())
			{
				case Coupling.AcTwentyPercent:
					return GarraRio.Resources.Prefixes.ScaledValue05.Text;
				case Coupling.DcFiftyOhms:
					return GarraRio.Resources.Prefixes.ScaledValue06.Text;
				case Coupling.Ac:
					return GarraRio.Resources.Prefixes.ScaledValue03.Text;
				case Coupling.AcTenMega:
					return GarraRio.Resources.Prefixes.ScaledValue04.Text;
				case Coupling.Dc:
					return GarraRio.Resources.Prefixes.ScaledValue01.Text;
				case Coupling.DcTenMega:
					return GarraRio.Resources.Prefixes.ScaledValue02.Text;
				default:
					return string.Empty;
			}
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
