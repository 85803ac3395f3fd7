/*
 * Code-behind for an analog offset option view: a left press on the calculator container asks its
 * offset calculator to show a popup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions
{
    /// <summary>
    /// Interaction logic for ChannelAnalogOffsetOptionView.xaml
    /// </summary>
    internal sealed partial class ChannelAnalogOffsetOptionView : UserControl
    {
        public ChannelAnalogOffsetOptionView()
        {
            InitializeComponent();
        }

        private void OnCalculatorContainerMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press is marked handled only when ShowPopup returns true; otherwise the routed
            // event keeps bubbling to parent elements.
            e.Handled = this.OffsetCalculator.ShowPopup();
        }
    }
}
