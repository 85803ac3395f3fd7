namespace GarraRio.Wpf.DigitalChannels.Groups
{
    /// <summary>
    /// Interaction logic for DigitalGroupDeleteView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupDeleteView
    {
        public DigitalGroupDeleteView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
