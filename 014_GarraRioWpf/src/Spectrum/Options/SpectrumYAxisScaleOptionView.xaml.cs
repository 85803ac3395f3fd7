/*
 * Code-behind that only loads this control's XAML through InitializeComponent; layout and
 * behaviour come from the markup.
 */
namespace GarraRio.Wpf.Spectrum.Options
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpectrumYAxisScaleOptionView.xaml
    /// </summary>
    internal sealed partial class SpectrumYAxisScaleOptionView : UserControl
    {
        public SpectrumYAxisScaleOptionView()
        {
            this.InitializeComponent();
        }
    }
}
