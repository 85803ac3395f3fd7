/*
 * A trigger type entry that marks its own click handled and asks any subscriber to close the
 * popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.Trigger;

internal sealed partial class TriggerTypeSelectionItemView : UserControl
{
    public event Action? ClosePopupRequest;

    public TriggerTypeSelectionItemView()
    {
        this.InitializeComponent();
    }

    private void OnClick(object sender, RoutedEventArgs e)
    {
        // Marking the click handled keeps it from bubbling up to parent elements.
        e.Handled = true;

        // With no subscriber attached, the click does nothing further.
        this.ClosePopupRequest?.Invoke();
    }
}
