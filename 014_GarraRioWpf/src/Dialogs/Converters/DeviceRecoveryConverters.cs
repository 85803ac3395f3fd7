/*
 * Provides three one-way WPF binding converters for device recovery display, and each ConvertBack
 * throws NotSupportedException. Two of them map a nullable DeviceRecoveryStage. One maps it to a
 * StringVault string chosen by groups of stage values, and the other maps it to a
 * DeviceInstanceState or null. The third formats two bound values into one string.
 */
using ConverterSupport;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.ViewModels.Dialogs;
using System;
using System.Globalization;
using System.Windows.Data;

namespace GarraRio.Wpf.Dialogs.Converters
{
	internal sealed class RecoveryStageToStatusResourceIdConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value or a value of any other type gives no stage and gets the same string as
			// an unmatched stage.
			DeviceRecoveryStage? deviceRecoveryStage = value as DeviceRecoveryStage?;
			if (!deviceRecoveryStage.HasValue)
			{
				return StringVault.GetString(49785);
			}
			int stage = (int)deviceRecoveryStage.GetValueOrDefault();
			// The stage is compared as an int against the literals and IntLookup values, and the
			// first matching group wins; for example, stage 0 or 2 returns the first status
			// string.
			if (stage == 0 || stage == 2 || stage == IntLookup.Get(7) || stage == IntLookup.Get(124))
			{
				return StringVault.GetString(49876);
			}
			if (stage == IntLookup.Get(29) || stage == IntLookup.Get(142))
			{
				return StringVault.GetString(49717);
			}
			if (stage == IntLookup.Get(61))
			{
				return StringVault.GetString(49688);
			}
			return StringVault.GetString(49785);
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
	internal sealed class RecoveryStateToStatusIconConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			object result = null;
			// The result stays null when the value is not a DeviceRecoveryStage, so the binding
			// receives null.
			DeviceRecoveryStage? deviceRecoveryStage = value as DeviceRecoveryStage?;
			if (deviceRecoveryStage.HasValue)
			{
				// Only the stage equal to IntLookup.Get(61) gets the first state, and every other
				// stage gets the second; the text converter above uses the same comparison.
				if ((int)deviceRecoveryStage.GetValueOrDefault() == IntLookup.Get(61))
				{
					result = (DeviceInstanceState)IntLookup.Get(1);
				}
				else
				{
					result = (DeviceInstanceState)IntLookup.Get(15);
				}
			}
			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
	internal sealed class VariantAndSerialJoiner : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			object result = null;
			// This requires exactly two values; a null array or any other length yields null.
			if (values != null && values.Length == 2)
			{
				// The first format argument is indexed through IntLookup.Get(1), and the second is
				// values[1].
				result = string.Format(StringVault.GetString(49599), values[IntLookup.Get(1)], values[1]);
			}
			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
