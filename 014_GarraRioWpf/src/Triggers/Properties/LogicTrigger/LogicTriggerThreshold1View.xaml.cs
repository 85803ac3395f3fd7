/*
 * Loads the view's markup and opens the first threshold's calculator popup on a mouse button
 * event.
 */
namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger;

using System.Windows.Input;
using GarraRio.Wpf.Controls;

internal sealed partial class LogicTriggerThreshold1View
{
    public LogicTriggerThreshold1View()
    {
        this.InitializeComponent();
    }

    private void OpenCalculator(object? sender, MouseButtonEventArgs e)
    {
        // The event is marked handled only when ShowPopup returns true.
        e.Handled = this.Threshold1Calculator.ShowPopup();
    }
}
