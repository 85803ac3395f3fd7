/*
 * Code-behind for the digital pins view; its constructor only loads the view's XAML.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.DigitalChannels.DigitalPins
{
    /// <summary>
    /// Interaction logic for DigitalPinsView.xaml
    /// </summary>
    internal sealed partial class DigitalPinsView : UserControl
    {
        public DigitalPinsView()
        {
            InitializeComponent();
        }
    }
}
