/*
 * Sealed WPF user control whose constructor only calls InitializeComponent to build its content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel
{
    internal sealed partial class AwgDrawOptionsPanelView : UserControl
    {
        public AwgDrawOptionsPanelView() => this.InitializeComponent();
    }
}
