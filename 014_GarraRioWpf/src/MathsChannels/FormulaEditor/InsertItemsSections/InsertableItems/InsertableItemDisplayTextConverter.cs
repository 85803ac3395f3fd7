#nullable enable
using System;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

/// <summary>The value converter for <see cref="InsertableItemViewModel"/>s.</summary>
internal sealed class InsertableItemDisplayTextConverter : IValueConverter
{
	/// <summary>Converts an insertable item to its displayed text via the localizer.</summary>
	public object? Convert(object? value, Type type, object? parameter, CultureInfo culture)
	{
		// Any value other than an InsertableItemViewModel, null included, throws instead of
		// returning a fallback text.
		if (value is not InsertableItemViewModel viewModel)
		{
			throw new ArgumentException();
		}

		// The text is looked up by resource id on every conversion; the culture argument is not
		// passed to the localizer.
		return this.localizer.GetString(viewModel.DisplayedTextResourceId);
	}

	/// <summary>
	/// One-way only; the display text cannot be turned back into an item.
	/// </summary>
	public object? ConvertBack(object? value, Type type, object? parameter, CultureInfo culture) => throw new NotImplementedException();

	/// <summary>The localizer.</summary>
	private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();

	/// <summary>
	/// Instantiates this class.
	/// </summary>
	public InsertableItemDisplayTextConverter() { }
}
