/*
 * Code-behind that only loads this control's XAML through InitializeComponent; any layout and
 * behaviour come from the markup.
 */
namespace GarraRio.Wpf.Spectrum.Options
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpectrumYAxisDisplayModeOptionView.xaml
    /// </summary>
    internal sealed partial class SpectrumYAxisDisplayModeOptionView : UserControl
    {
        public SpectrumYAxisDisplayModeOptionView()
        {
            this.InitializeComponent();
        }
    }
}
