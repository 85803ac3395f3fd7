/*
 * Code-behind for a XAML view that opens the FilterCalculator popup on a left click over its
 * container.
 */
namespace GarraRio.Wpf.ChannelOptions.Probes.ValidatingTabs.Options
{
    using System.Windows.Input;

    /// <summary>
    ///     Interaction logic for ProbeOptionsLowCutoffFrequencyView.xaml
    /// </summary>
    internal sealed partial class ProbeOptionsLowCutoffFrequencyView
    {
        public ProbeOptionsLowCutoffFrequencyView()
        {
            this.InitializeComponent();
        }

        private void CalculatorContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click stops routing only when ShowPopup returns true.
            e.Handled = this.FilterCalculator.ShowPopup();
        }
    }
}
