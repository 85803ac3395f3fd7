/*
 * Code-behind for a WPF user control that does nothing beyond loading its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel
{
    internal sealed partial class AwgBitStreamOptionsPanelView : UserControl
    {
        public AwgBitStreamOptionsPanelView() => this.InitializeComponent();
    }
}
