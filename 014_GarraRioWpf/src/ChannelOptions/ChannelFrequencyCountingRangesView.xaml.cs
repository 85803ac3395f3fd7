/*
 * Code-behind for a control with upper and lower threshold calculators, where a mouse-down on
 * either one asks that calculator to show its popup.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ChannelOptions
{
    internal sealed partial class ChannelFrequencyCountingRangesView : UserControl
    {
        public ChannelFrequencyCountingRangesView() => this.InitializeComponent();

        /// <summary>
        /// Handled takes ShowPopup's result, so routing of the mouse-down stops only when the popup
        /// reports true.
        /// </summary>
        private void UpperThresholdCalculator_OnMouseDownSelectAll(
            object sender,
            MouseButtonEventArgs e) => e.Handled = this.UpperThresholdCalculator.ShowPopup();

        private void LowerThresholdCalculator_OnMouseDownSelectAll(
            object sender,
            MouseButtonEventArgs e) => e.Handled = this.LowerThresholdCalculator.ShowPopup();
    }
}
