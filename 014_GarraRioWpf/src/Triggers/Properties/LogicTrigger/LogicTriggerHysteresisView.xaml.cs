/*
 * Loads the view's markup and opens its calculator popup when a mouse button event fires.
 */
namespace GarraRio.Wpf.Triggers.Properties.LogicTrigger;

using System.Windows.Input;
using GarraRio.Wpf.Controls;

internal sealed partial class LogicTriggerHysteresisView
{
    public LogicTriggerHysteresisView()
    {
        this.InitializeComponent();
    }

    private void OpenCalculator(object? sender, MouseButtonEventArgs e)
    {
        // The event is marked handled only when ShowPopup returns true.
        e.Handled = this.HysteresisCalculator.ShowPopup();
    }
}
