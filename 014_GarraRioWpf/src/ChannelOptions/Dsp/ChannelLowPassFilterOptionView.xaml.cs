/*
 * Code-behind for a user control that builds its XAML content and opens the filter calculator
 * popup when its container is left-clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace GarraRio.Wpf.ChannelOptions.Dsp;

/// <summary>
/// Interaction logic for ChannelLowPassFilterOptionView.xaml
/// </summary>
internal sealed partial class ChannelLowPassFilterOptionView : UserControl {
    public ChannelLowPassFilterOptionView() {
        InitializeComponent();
    }

    /// <summary>
    /// Sets Handled only when ShowPopup returns true, so an unhandled click keeps bubbling to
    /// parent elements.
    /// </summary>
    private void OnCalculatorContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        => e.Handled = FilterCalculator.ShowPopup();
}
