/*
 * Code-behind pairing the arbitrary-dB and dBm up-down fields with their own calculators; a left
 * press on either field asks that calculator for a popup.
 */
namespace GarraRio.Wpf.Spectrum.Options
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for SpectrumLogarithmicUnitOptionView.xaml
    /// </summary>
    internal sealed partial class SpectrumLogarithmicUnitOptionView : UserControl
    {
        public SpectrumLogarithmicUnitOptionView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A true ShowPopup result marks the press handled; false lets routing continue.
        /// </summary>
        private void ArbitraryDbUpDownControlOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = this.ArbitraryDbCalculator.ShowPopup();
        }

        private void DbmUpDownControlOnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = this.DbmCalculator.ShowPopup();
        }
    }
}
