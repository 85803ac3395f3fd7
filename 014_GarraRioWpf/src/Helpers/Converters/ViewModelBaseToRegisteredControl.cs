using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace GarraRio.Wpf.Helpers.Converters;

/// <summary>
/// <see cref="IValueConverter"/> that converts a <see cref="ViewModelBase"/> to its registered <see cref="UIElement"/>.
/// </summary>
/// <remarks>
/// <para>
/// Performs a call to the <see cref="IViewLocator.CreateView(Type?, object?[])"/> method to create the view that the <see cref="ViewModelBase"/> is associated with.
/// </para>
/// <para>
/// If not found, it will return <see langword="null"/>.
/// </para>
/// </remarks>
internal sealed class ViewModelBaseToRegisteredControl : IValueConverter
{
    #region Members & Constructor
    /// <summary>
    /// The locator is resolved once for each converter instance.
    /// </summary>
    private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("ViewLocator");
    #endregion

    #region Methods
    /// <summary>
    /// A value that is not a view model gives null, and so does a created view that is not a
    /// UIElement.
    /// </summary>
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not ViewModelBase vm)
            return null;
        return viewLocator.CreateView(vm.GetType(), Array.Empty<object>()) as UIElement;
    }
    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) => throw new NotImplementedException();
    #endregion
}
