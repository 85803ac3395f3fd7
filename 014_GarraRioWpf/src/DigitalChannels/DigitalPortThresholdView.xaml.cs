/*
 * Code-behind for a threshold view whose left-clicks on the up/down group pass to
 * ThresholdCalculator first, and may be consumed there.
 */
using System.Windows;
using System.Windows.Input;

namespace GarraRio.Wpf.DigitalChannels
{
    /// <summary>
    /// Interaction logic for DigitalPortThresholdView.xaml
    /// </summary>
    internal sealed partial class DigitalPortThresholdView
    {
        public DigitalPortThresholdView()
        {
            InitializeComponent();
        }

        private void ThresholdUpDownGroup_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A true result marks the tunneling preview event handled, so controls inside the
            // group never receive this click; false lets it continue as usual.
            e.Handled = ThresholdCalculator.ShowPopup();
        }
    }
}
