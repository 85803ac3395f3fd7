namespace GarraRio.Wpf.DigitalChannels.Ports
{
    /// <summary>
    /// Interaction logic for DigitalPortDisplaySizeView.xaml
    /// </summary>
    internal sealed partial class DigitalPortDisplaySizeView
    {
        public DigitalPortDisplaySizeView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
