namespace GarraRio.Wpf.DigitalChannels
{
    /// <summary>
    /// Interaction logic for DigitalPortHysteresisView.xaml
    /// </summary>
    internal sealed partial class DigitalPortHysteresisView
    {
        public DigitalPortHysteresisView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
