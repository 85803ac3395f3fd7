/*
 * Trigger type option control; its only code loads the XAML markup.
 */
using System.Collections.Immutable;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.Trigger;

internal sealed partial class TriggerTypeSelectionOptionView : UserControl
{
    public TriggerTypeSelectionOptionView()
    {
        this.InitializeComponent();
    }
}
