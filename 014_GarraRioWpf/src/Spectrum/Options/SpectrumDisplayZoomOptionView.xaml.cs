/*
 * Code-behind pairing the start and stop zoom up-down fields with their own calculators; a mouse
 * press on either field asks that calculator to show a popup.
 */
namespace GarraRio.Wpf.Spectrum.Options
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SpectrumDisplayZoomOptionView.xaml
    /// </summary>
    internal sealed partial class SpectrumDisplayZoomOptionView : System.Windows.Controls.UserControl
    {
        public SpectrumDisplayZoomOptionView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// ShowPopup's result becomes Handled, so a true result stops further routing of this
        /// press.
        /// </summary>
        private void OnStartZoomUpDownControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = this.StartCalculator.ShowPopup();
        }

        private void OnStopZoomUpDownControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = this.StopCalculator.ShowPopup();
        }
    }
}
