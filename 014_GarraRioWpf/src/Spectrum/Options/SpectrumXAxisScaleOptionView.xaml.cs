/*
 * Code-behind that only loads this control's XAML through InitializeComponent; layout and
 * behaviour come from the markup.
 */
namespace GarraRio.Wpf.Spectrum.Options
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SpectrumXAxisScaleOptionView.xaml
    /// </summary>
    internal sealed partial class SpectrumXAxisScaleOptionView : UserControl
    {
        public SpectrumXAxisScaleOptionView()
        {
            this.InitializeComponent();
        }
    }
}
